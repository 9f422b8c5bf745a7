/*
 * Defines the lyrics-finder contract, which mirrors the biography one but is keyed by artist and
 * track. Find starts a lookup whose outcome is reported only through the Searching, NotFound and
 * Found events, and Cancel stops it. The protected On methods raise those events with the finder
 * as sender. The event args carry both names, plus an exception or the lyrics and page address.
 */
using System;

namespace BonusTrack.Metadata.LyricsFinders
{
    public abstract class Base
    {
        public event LyricsSearchingHandler LyricsSearching;
        public event LyricsNotFoundHandler LyricsNotFound;
        public event LyricsFoundHandler LyricsFound;

        protected virtual void OnLyricsSearching(LyricsSearchingEventArgs e)
        {
            LyricsSearching?.Invoke(this, e);
        }

        protected virtual void OnLyricsNotFound(LyricsNotFoundEventArgs e)
        {
            LyricsNotFound?.Invoke(this, e);
        }

        protected virtual void OnLyricsFound(LyricsFoundEventArgs e)
        {
            LyricsFound?.Invoke(this, e);
        }

        /// <summary>
        /// Implementations return without raising any event when either name is blank.
        /// </summary>
        public abstract void Find(string artist, string track);

        public abstract void Cancel();
    }

    public abstract class LyricsEventArgs : EventArgs
    {
        public string Artist { get; }
        public string Track { get; }

        public LyricsEventArgs(string artist, string track)
        {
            Artist = artist;
            Track = track;
        }
    }

    public delegate void LyricsSearchingHandler(object sender, LyricsSearchingEventArgs e);

    public class LyricsSearchingEventArgs : LyricsEventArgs
    {
        public LyricsSearchingEventArgs(string artist, string track) : base(artist, track)
        {
        }
    }

    public delegate void LyricsNotFoundHandler(object sender, LyricsNotFoundEventArgs e);

    public class LyricsNotFoundEventArgs : LyricsEventArgs
    {
        /// <summary>
        /// Null when the page simply lacked lyrics, and set when an exception ended the lookup.
        /// </summary>
        public Exception Exception { get; }

        public LyricsNotFoundEventArgs(string artist, string track, Exception exception) : base(artist, track)
        {
            Exception = exception;
        }
    }

    public delegate void LyricsFoundHandler(object sender, LyricsFoundEventArgs e);

    public class LyricsFoundEventArgs : LyricsEventArgs
    {
        public string Lyrics { get; }
        public string Url { get; }

        public LyricsFoundEventArgs(string artist, string track, string lyrics, string url) : base(artist, track)
        {
            Lyrics = lyrics;
            Url = url;
        }
    }
}
