/*
 * Drives the launched activity and checks the text that Device.Screen renders for it and the
 * intents its buttons start. xUnit builds a new instance for each test, so every test gets a fresh
 * activity. The constructor clears the song and selects the genius and lastfm finders before
 * launching, and Dispose destroys the activity. App.Play returns only after every search has
 * reported and the device is idle, so a screen read after it shows the settled result.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Host;
using BonusTrack;
using BonusTrack.Metadata;
using BonusTrack.Metadata.BiographyFinders;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app as the device launches it: the Biography screen and its buttons.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        private readonly Activity activity;

        public ScreenTests()
        {
            // Reset runs before Launch so the activity starts with no song, which the empty prompt
            // in the launch test depends on.
            App.Reset();
            activity = Device.Launch();
        }

        public void Dispose()
        {
            Device.Destroy(activity);
        }

        [Fact]
        public void LaunchShowsBiographyScreenHolding()
        {
            var screen = Device.Screen(activity);

            Assert.StartsWith("[Biography]\n", screen);
            Assert.Contains("ImageView #imgInfo @drawable/ic_info_empty\n" +
                "        TextView #txtInfo \"Play a song to see the biography of its artist.\"", screen);
        }

        [Fact]
        public void FoundBiographyShowsTextAndPhotoSizedFromItsRatio()
        {
            string searching = null;
            // The screen is captured inside the BiographySearching handler because Play returns
            // only after the search has ended, when the progress bar is already gone. The handler
            // is removed right after so later tests don't overwrite the capture.
            BiographySearchingHandler onSearching = (s, e) => searching = Device.Screen(activity);
            Tracker.Instance.BiographySearching += onSearching;
            App.Play("The Night Owls", "Paper Moon");
            Tracker.Instance.BiographySearching -= onSearching;

            Assert.Contains("ContentLoadingProgressBar #prgInfo\n        TextView #txtInfo \"Searching…\"", searching);

            var screen = Device.Screen(activity);
            // The 400x300 px photo is shown 1080 wide, and its height keeps the ratio: 1080 × 300
            // / 400 = 810.
            Assert.Contains("ImageView #imgBiography https://www.last.fm/images/the-night-owls.png (400x300 px) 1080x810\n", screen);
            Assert.Contains("TextView #txtBiography \"The Night Owls are a three-piece band", screen);
            Assert.DoesNotContain("#scrInfo", screen);
        }

        [Fact]
        public void UnknownArtistShowsNotFound()
        {
            App.Play("Nobody Known", "Paper Moon");

            Assert.Contains("ImageView #imgInfo @drawable/ic_info_not_found\n        TextView #txtInfo \"No biography found.\"",
                Device.Screen(activity));
        }

        [Fact]
        public void ShareAndWebsiteStartIntentsWithTheResult()
        {
            // Before any result, Website has nothing to open.
            Device.Intents.Clear();
            Device.Tap(activity, Resource.Id.btnWebsiteBiography);
            Assert.Empty(Device.Intents);

            var found = App.Play("Simon & The Tides", "Low Tide").Single<BiographyFoundEventArgs>();
            // Clearing after Play leaves only the two taps' intents, so First is the share intent
            // and Last is the website intent, in tap order.
            Device.Intents.Clear();

            Device.Tap(activity, Resource.Id.btnShareBiography);
            Device.Tap(activity, Resource.Id.btnWebsiteBiography);

            var share = Device.Intents.First();
            Assert.Equal(Intent.ActionSend, share.Action);
            Assert.Equal("text/plain", share.Type);
            Assert.Equal(found.Biography, share.GetStringExtra(Intent.ExtraText));
            Assert.Equal("Simon & The Tides · BonusTrack Biography", share.GetStringExtra(Intent.ExtraSubject));

            var website = Device.Intents.Last();
            Assert.Equal(Intent.ActionView, website.Action);
            // The expected address lowercases the artist, turns spaces into "+" and escapes "&" as
            // %26.
            Assert.Equal("https://www.last.fm/music/simon+%26+the+tides/+wiki", website.Data.ToString());
        }
    }
}
