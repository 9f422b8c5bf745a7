/*
 * Holds the current artist and track in one process-wide instance and sends lookups to the
 * selected lyrics and biography finders. SetMetadata records changed names, raises MetadataChanged
 * and starts the finders. Each finder's events are re-raised through the tracker's own events, so
 * views subscribe only to the tracker. The finders are built from shared preferences at
 * construction and rebuilt, with the lookup repeated, when their preference key changes. Values
 * that match no case fall back to Genius and Last.fm.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Preference;
using BonusTrack.Metadata.BiographyFinders;
using BonusTrack.Metadata.LyricsFinders;

namespace BonusTrack.Metadata
{
    public class Tracker : Java.Lang.Object, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// Created on first access, when the constructor reads preferences through
        /// Application.Context.
        /// </summary>
        public static Tracker Instance { get; } = new Tracker();

        private string artist, track;
        private LyricsFinders.Base lyricsFinder;
        private BiographyFinders.Base biographyFinder;

        public event MetadataChangedHandler MetadataChanged;
        public event LyricsSearchingHandler LyricsSearching;
        public event LyricsNotFoundHandler LyricsNotFound;
        public event LyricsFoundHandler LyricsFound;
        public event BiographySearchingHandler BiographySearching;
        public event BiographyNotFoundHandler BiographyNotFound;
        public event BiographyFoundHandler BiographyFound;

        private Tracker()
        {
            SetLyricsFinder();
            SetBiographyFinder();

            // Deriving from Java.Lang.Object lets the tracker itself be passed as the Java
            // listener, and the static Instance keeps it alive.
            PreferenceManager.GetDefaultSharedPreferences(Application.Context)
                .RegisterOnSharedPreferenceChangeListener(this);
        }

        public void SetMetadata(string artist, string track)
        {
            // A null name throws here, before any state changes.
            artist = artist.Trim();
            track = track.Trim();

            // Comparing the trimmed names means repeated reports of the same song do nothing.
            if (this.artist != artist || this.track != track)
            {
                // Kept so the biography search below runs only when the artist actually changed.
                var oldArtist = this.artist;

                this.artist = artist;
                this.track = track;

                MetadataChanged?.Invoke(this, new MetadataChangedEventArgs(this.artist, this.track));

                lyricsFinder.Find(this.artist, this.track);

                // Example: going from (A, x) to (A, y) searches lyrics again but not the
                // biography, while (B, y) searches both.
                if (this.artist != oldArtist)
                    biographyFinder.Find(this.artist);
            }
        }
        
        public void RefreshMetadata()
        {
            // Raises nothing until both names are set; the lyrics and biography refreshes below
            // skip this check, and the finders themselves ignore blank names.
            if (string.IsNullOrWhiteSpace(artist) || string.IsNullOrWhiteSpace(track))
                return;
            
            MetadataChanged?.Invoke(this, new MetadataChangedEventArgs(artist, track));
        }

        public void RefreshLyrics()
        {
            lyricsFinder.Find(artist, track);
        }

        public void RefreshBiography()
        {
            biographyFinder.Find(artist);
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            if (key == Application.Context.Resources.GetString(Resource.String.pref_lyrics_finder))
            {
                // Stops the old finder's pending lookup before replacing it, then searches the
                // current song with the new finder.
                lyricsFinder.Cancel();
                SetLyricsFinder();
                lyricsFinder.Find(artist, track);
            }
            else if (key == Application.Context.Resources.GetString(Resource.String.pref_biography_finder))
            {
                biographyFinder.Cancel();
                SetBiographyFinder();
                biographyFinder.Find(artist);
            }
        }

        private void SetLyricsFinder()
        {
            // The default from resources applies when the preference has never been stored.
            var selection = PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString(
                Application.Context.Resources.GetString(Resource.String.pref_lyrics_finder),
                Application.Context.Resources.GetString(Resource.String.pref_lyrics_finder_default));

            switch (selection)
            {
                case "azlyrics":
                    lyricsFinder = new AzLyrics();
                    break;

                case "metrolyrics":
                    lyricsFinder = new MetroLyrics();
                    break;

                // "genius" and any unrecognised value both choose Genius.
                case "genius":
                default:
                    lyricsFinder = new Genius();
                    break;
            }
            
            // Each newly built finder is wired to the relays, which keep the finder as sender.
            lyricsFinder.LyricsSearching += LyricsFinder_LyricsSearching;
            lyricsFinder.LyricsNotFound += LyricsFinder_LyricsNotFound;
            lyricsFinder.LyricsFound += LyricsFinder_LyricsFound;
        }

        private void LyricsFinder_LyricsSearching(object sender, LyricsSearchingEventArgs e)
        {
            LyricsSearching?.Invoke(sender, e);
        }

        private void LyricsFinder_LyricsNotFound(object sender, LyricsNotFoundEventArgs e)
        {
            LyricsNotFound?.Invoke(sender, e);
        }

        private void LyricsFinder_LyricsFound(object sender, LyricsFoundEventArgs e)
        {
            LyricsFound?.Invoke(sender, e);
        }

        private void SetBiographyFinder()
        {
            var selection = PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString(
                Application.Context.Resources.GetString(Resource.String.pref_biography_finder),
                Application.Context.Resources.GetString(Resource.String.pref_biography_finder_default));
            
            switch (selection)
            {
                case "allmusic":
                    biographyFinder = new AllMusic();
                    break;

                case "lastfm":
                default:
                    // "lastfm" and any unrecognised value both choose Last.fm.
                    biographyFinder = new LastFm();
                    break;
            }
            
            biographyFinder.BiographySearching += BiographyFinder_BiographySearching;
            biographyFinder.BiographyNotFound += BiographyFinder_BiographyNotFound;
            biographyFinder.BiographyFound += BiographyFinder_BiographyFound;
        }

        private void BiographyFinder_BiographySearching(object sender, BiographySearchingEventArgs e)
        {
            BiographySearching?.Invoke(sender, e);
        }

        private void BiographyFinder_BiographyNotFound(object sender, BiographyNotFoundEventArgs e)
        {
            BiographyNotFound?.Invoke(sender, e);
        }

        private void BiographyFinder_BiographyFound(object sender, BiographyFoundEventArgs e)
        {
            BiographyFound?.Invoke(sender, e);
        }
    }
    
    public delegate void MetadataChangedHandler(object sender, MetadataChangedEventArgs e);

    public class MetadataChangedEventArgs : EventArgs
    {
        public string Artist { get; }
        public string Track { get; }

        public MetadataChangedEventArgs(string artist, string track)
        {
            Artist = artist;
            Track = track;
        }
    }
}
