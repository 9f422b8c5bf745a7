/*
 * Defines the biography-finder contract. Find starts a lookup whose progress is reported only
 * through the Searching, NotFound and Found events, and Cancel stops it. The protected On methods
 * raise each event with the finder as sender. The event-args classes carry the artist name, plus
 * an exception on failure, or the text, photo address and page address on success.
 */
using System;

namespace BonusTrack.Metadata.BiographyFinders
{
    public abstract class Base
    {
        public event BiographySearchingHandler BiographySearching;
        public event BiographyNotFoundHandler BiographyNotFound;
        public event BiographyFoundHandler BiographyFound;

        protected virtual void OnBiographySearching(BiographySearchingEventArgs e)
        {
            // With no subscribers the null-conditional call does nothing.
            BiographySearching?.Invoke(this, e);
        }

        protected virtual void OnBiographyNotFound(BiographyNotFoundEventArgs e)
        {
            BiographyNotFound?.Invoke(this, e);
        }

        protected virtual void OnBiographyFound(BiographyFoundEventArgs e)
        {
            BiographyFound?.Invoke(this, e);
        }

        public abstract void Find(string artist);

        public abstract void Cancel();
    }

    public abstract class BiographyEventArgs : EventArgs
    {
        public string Artist { get; }

        public BiographyEventArgs(string artist)
        {
            Artist = artist;
        }
    }

    public delegate void BiographySearchingHandler(object sender, BiographySearchingEventArgs e);

    public class BiographySearchingEventArgs : BiographyEventArgs
    {
        public BiographySearchingEventArgs(string artist) : base(artist)
        {
        }
    }

    public delegate void BiographyNotFoundHandler(object sender, BiographyNotFoundEventArgs e);

    public class BiographyNotFoundEventArgs : BiographyEventArgs
    {
        /// <summary>
        /// Null when the page lacked the content, and set when an exception ended the lookup.
        /// </summary>
        public Exception Exception { get; }

        public BiographyNotFoundEventArgs(string artist, Exception exception) : base(artist)
        {
            Exception = exception;
        }
    }

    public delegate void BiographyFoundHandler(object sender, BiographyFoundEventArgs e);

    public class BiographyFoundEventArgs : BiographyEventArgs
    {
        public string Biography { get; }
        /// <summary>
        /// The only settable member, so a handler can replace the photo address after the args are
        /// built.
        /// </summary>
        public string PhotoUrl { get; set; }
        public string Url { get; }

        public BiographyFoundEventArgs(string artist, string biography, string photoUrl, string url) : base(artist)
        {
            Biography = biography;
            PhotoUrl = photoUrl;
            Url = url;
        }
    }
}
