using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Android.App;
using Android.Host;
using AndroidX.Preference;
using BonusTrack;
using BonusTrack.Metadata;
using Xunit;

// The Tracker and the preferences are one per app, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The app on the device, its searches going to the websites' stand-in.
    /// </summary>
    internal static class App
    {
        static App()
        {
            HttpClient.DefaultProxy = new WebProxy(Sites.Server.Start());
            Device.Start(typeof(MainActivity).Assembly);
        }

        /// <summary>
        /// Clears the song, so that the next one is always new, and chooses the finders.
        /// </summary>
        public static void Reset(string lyricsFinder = "genius", string biographyFinder = "lastfm")
        {
            Tracker.Instance.SetMetadata("", "");
            Set("pref_lyrics_finder", lyricsFinder);
            Set("pref_biography_finder", biographyFinder);
        }

        public static Recording Set(string key, string value) => Recording.Of(() =>
            PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().PutString(key, value).Apply());

        public static Recording Play(string artist, string track) =>
            Recording.Of(() => Tracker.Instance.SetMetadata(artist, track));
    }

    /// <summary>
    /// The Tracker's events raised by an action, once its searches have reported and the photo
    /// has loaded.
    /// </summary>
    internal class Recording
    {
        public ConcurrentQueue<(object Sender, EventArgs Args)> Events { get; } = new();
        private int searches;

        public static Recording Of(Action action)
        {
            var recording = new Recording();
            var tracker = Tracker.Instance;

            tracker.MetadataChanged += recording.Add;
            tracker.LyricsSearching += recording.Searching;
            tracker.LyricsNotFound += recording.Ended;
            tracker.LyricsFound += recording.Ended;
            tracker.BiographySearching += recording.Searching;
            tracker.BiographyNotFound += recording.Ended;
            tracker.BiographyFound += recording.Ended;

            action();

            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref recording.searches) == 0, 15000));
            Assert.True(Device.WaitIdle());

            tracker.MetadataChanged -= recording.Add;
            tracker.LyricsSearching -= recording.Searching;
            tracker.LyricsNotFound -= recording.Ended;
            tracker.LyricsFound -= recording.Ended;
            tracker.BiographySearching -= recording.Searching;
            tracker.BiographyNotFound -= recording.Ended;
            tracker.BiographyFound -= recording.Ended;

            return recording;
        }

        public T Single<T>() => Events.Select(e => e.Args).OfType<T>().Single();

        private void Add(object sender, EventArgs e) => Events.Enqueue((sender, e));

        private void Searching(object sender, EventArgs e)
        {
            Interlocked.Increment(ref searches);
            Add(sender, e);
        }

        private void Ended(object sender, EventArgs e)
        {
            Add(sender, e);
            Interlocked.Decrement(ref searches);
        }
    }
}
