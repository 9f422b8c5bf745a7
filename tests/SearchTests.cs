using System.Linq;
using BonusTrack.Metadata;
using BonusTrack.Metadata.BiographyFinders;
using BonusTrack.Metadata.LyricsFinders;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Lyrics and biography searches through Tracker.Instance, as the app joins them.
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// All three refreshes share one Recording. After Reset they should raise nothing, and
        /// after a played song they should raise MetadataChanged and both searches again.
        /// </summary>
        private static Recording Refresh() => Recording.Of(() =>
        {
            Tracker.Instance.RefreshMetadata();
            Tracker.Instance.RefreshLyrics();
            Tracker.Instance.RefreshBiography();
        });

        /// <summary>
        /// Every lyrics finder is expected to return exactly this text for the same song.
        /// </summary>
        private const string LowTide = "Low tide, the boats lie down,\nhigh water, the bells in town.\n" +
            "Salt on the window, rope on the pier,\ntell me the sea will bring you here.";

        [Theory]
        [InlineData("genius", typeof(Genius), "https://genius.com/simon-and-the-tides-low-tide--high-water-lyrics")]
        [InlineData("azlyrics", typeof(AzLyrics), "https://www.azlyrics.com/lyrics/simonthetides/lowtidehighwater.html")]
        [InlineData("metrolyrics", typeof(MetroLyrics), "https://www.metrolyrics.com/low-tide--high-water-lyrics-simon-and-the-tides.html")]
        public void LyricsFinderFindsSongAndReportsPageWithoutLyrics(string finder, System.Type type, string url)
        {
            App.Reset(lyricsFinder: finder);

            // The expected URLs show how each finder shapes this track. Genius and MetroLyrics
            // turn "&" into "and" and "/" into a double hyphen, while AzLyrics keeps only letters,
            // giving "simonthetides" and "lowtidehighwater".
            var found = App.Play("Simon & The Tides", "Low Tide / High Water.");
            Assert.Equal(LowTide, found.Single<LyricsFoundEventArgs>().Lyrics);
            Assert.Equal(url, found.Single<LyricsFoundEventArgs>().Url);
            // The sender's type shows which finder actually ran, not just that lyrics arrived.
            Assert.IsType(type, found.Events.Single(e => e.Args is LyricsFoundEventArgs).Sender);

            App.Reset(lyricsFinder: finder);
            // A null Exception means the page was read and simply held no lyrics, as opposed to a
            // failed load.
            var notFound = App.Play("The Night Owls", "Intermission").Single<LyricsNotFoundEventArgs>();
            Assert.Equal("Intermission", notFound.Track);
            Assert.Null(notFound.Exception);
        }

        [Theory]
        [InlineData("lastfm", "The  Night Owls", "https://www.last.fm/music/the+night+owls/+wiki",
            "https://www.last.fm/images/the-night-owls.png",
            "The Night Owls are a three-piece band from Leeds, formed in 2009 by Ada Marsh & Tom Reyes.\n" +
            "Their first album, Paper Moon, was recorded in a single night.")]
        [InlineData("lastfm", "Simon & The Tides", "https://www.last.fm/music/simon+%26+the+tides/+wiki", null,
            "Simon & The Tides play sea shanties on electric guitars.\nThey tour the harbours of the north every summer.")]
        [InlineData("allmusic", "The Night Owls", "https://www.allmusic.com/artist/the-night-owls-mn0000000001/biography",
            "https://www.allmusic.com/images/the-night-owls.png",
            "Led by Ada Marsh, The Night Owls write late-night pop songs about empty streets.\n" +
            "Their debut Paper Moon was recorded live in one take.")]
        public void BiographyFinderFindsArtistAndReportsNotFound(string finder, string artist, string url,
            string photoUrl, string biography)
        {
            App.Reset(biographyFinder: finder);

            var found = App.Play(artist, "Paper Moon").Single<BiographyFoundEventArgs>();
            Assert.Equal(biography, found.Biography);
            Assert.Equal(photoUrl, found.PhotoUrl);
            Assert.Equal(url, found.Url);

            App.Reset(biographyFinder: finder);
            // The Reset before this Play clears the song, so a new search always runs, and a null
            // Exception marks a plain miss.
            var notFound = App.Play("The Quiet Room", "Intermission").Single<BiographyNotFoundEventArgs>();
            Assert.Null(notFound.Exception);
        }

        [Fact]
        public void FailedLoadIsReportedWithItsException()
        {
            // The search result links by a relative address, which the second load can't take.
            App.Reset(biographyFinder: "allmusic");

            Assert.NotNull(App.Play("The Lost Tapes", "Paper Moon").Single<BiographyNotFoundEventArgs>().Exception);
        }

        [Fact]
        public void ChangingAFinderSearchesAgainWithTheNewFinder()
        {
            App.Reset();
            App.Play("The Night Owls", "Paper Moon");

            // Changing the preference is enough to start a new search for the current song, now
            // with MetroLyrics.
            var lyrics = App.Set("pref_lyrics_finder", "metrolyrics");
            Assert.IsType<MetroLyrics>(lyrics.Events.Single(e => e.Args is LyricsFoundEventArgs).Sender);
            Assert.Equal("https://www.metrolyrics.com/paper-moon-lyrics-the-night-owls.html",
                lyrics.Single<LyricsFoundEventArgs>().Url);

            var biography = App.Set("pref_biography_finder", "allmusic");
            Assert.IsType<AllMusic>(biography.Events.Single(e => e.Args is BiographyFoundEventArgs).Sender);
            // Switching the biography finder must not search the lyrics again.
            Assert.DoesNotContain(biography.Events, e => e.Args is LyricsSearchingEventArgs);
        }

        [Fact]
        public void BlankInputSearchesNothing()
        {
            App.Reset();
            // With the song cleared, a refresh raises nothing at all, not even MetadataChanged.
            Assert.Empty(Refresh().Events);

            var blankTrack = App.Play("The Night Owls", " ");
            // A blank track skips the lyrics search, but the artist's biography is still searched
            // and found.
            Assert.DoesNotContain(blankTrack.Events, e => e.Args is LyricsSearchingEventArgs);
            Assert.Single(blankTrack.Events, e => e.Args is BiographyFoundEventArgs);
        }

        [Fact]
        public void RepeatedPairIsIgnoredAndNewTrackBySameArtistSearchesOnlyLyrics()
        {
            App.Reset();
            App.Play("The Night Owls", "Paper Moon");
            // The pair is trimmed before comparison, so padded spaces count as the same song and
            // raise no events.
            Assert.Empty(App.Play(" The Night Owls ", "Paper Moon ").Events);

            var newTrack = App.Play("The Night Owls", "Intermission");
            // The same artist with a new track searches only the lyrics and keeps the biography it
            // already has.
            Assert.Single(newTrack.Events, e => e.Args is LyricsNotFoundEventArgs);
            Assert.DoesNotContain(newTrack.Events, e => e.Args is BiographySearchingEventArgs);
        }

        [Fact]
        public void RefreshRaisesMetadataAgainAndSearchesAgain()
        {
            App.Reset();
            App.Play("The Night Owls", "Paper Moon");

            // Unlike playing the same pair again, a refresh raises the metadata and both searches
            // even though nothing changed.
            var refresh = Refresh();
            Assert.Equal("Paper Moon", refresh.Single<MetadataChangedEventArgs>().Track);
            Assert.Equal("Paper Moon", refresh.Single<LyricsFoundEventArgs>().Track);
            Assert.Equal("The Night Owls", refresh.Single<BiographyFoundEventArgs>().Artist);
        }
    }
}
