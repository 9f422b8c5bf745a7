/*
 * Three lyrics finders each turn an artist and track into a lowercased page address using their
 * own character rules, fetch that page and extract the lyrics block as plain text. Each one
 * cancels its previous lookup, raises Searching, then raises Found with the text and address, or
 * NotFound. A missing or blank block gives NotFound with no exception. A cancelled load raises
 * nothing, and any other exception is passed along in NotFound. No search step is used; the
 * address is built straight from the names.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidX.Core.Text;
using HtmlAgilityPack;

namespace BonusTrack.Metadata.LyricsFinders
{
    public class AzLyrics : Base
    {
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Returns with no event when either name is blank; as async void, its outcome is seen only
        /// through the events.
        /// </summary>
        public override async void Find(string artist, string track)
        {
            if (string.IsNullOrWhiteSpace(artist) || string.IsNullOrWhiteSpace(track))
                return;

            try
            {
                // Deletes every character that is not a word character, spaces included: "Daft
                // Punk" and "One More Time" give ".../lyrics/daftpunk/onemoretime.html".
                var replaceRules = new List<(string, string)>
                {
                    (@"[^\w\d]", string.Empty)
                };

                var artistDefinite = artist;
                var trackDefinite = track;

                foreach (var rule in replaceRules)
                {
                    artistDefinite = Regex.Replace(artistDefinite, rule.Item1, rule.Item2);
                    trackDefinite = Regex.Replace(trackDefinite, rule.Item1, rule.Item2);
                }

                var url = $"https://www.azlyrics.com/lyrics/{artistDefinite}/{trackDefinite}.html".ToLower();

                // Stops an earlier lookup still awaiting its page, whose cancellation is then
                // swallowed below, before a new token is made.
                Cancel();

                cancellationTokenSource = new CancellationTokenSource();

                OnLyricsSearching(new LyricsSearchingEventArgs(artist, track));

                var web = new HtmlWeb();
                var document = await web.LoadFromWebAsync(url, cancellationTokenSource.Token);
                // The lyrics are taken from the div that directly contains a comment starting with
                // "<!-- Usage".
                var lyricsNode = document.DocumentNode.SelectSingleNode("//comment()[starts-with(.,'<!-- Usage')]/parent::div");

                if (lyricsNode == null || string.IsNullOrWhiteSpace(lyricsNode.InnerText))
                {
                    OnLyricsNotFound(new LyricsNotFoundEventArgs(artist, track, null));
                    return;
                }

                // Compact mode turns line-break markup into newlines; ToString drops the styling
                // and Trim removes surrounding whitespace.
                var lyricsRaw = HtmlCompat.FromHtml(lyricsNode.InnerHtml, HtmlCompat.FromHtmlModeCompact);
                var lyrics = lyricsRaw.ToString().Trim();

                OnLyricsFound(new LyricsFoundEventArgs(artist, track, lyrics, url));
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                OnLyricsNotFound(new LyricsNotFoundEventArgs(artist, track, e));
            }
        }

        public override void Cancel()
        {
            cancellationTokenSource?.Cancel();
        }
    }

    public class MetroLyrics : Base
    {
        private CancellationTokenSource cancellationTokenSource;

        public override async void Find(string artist, string track)
        {
            if (string.IsNullOrWhiteSpace(artist) || string.IsNullOrWhiteSpace(track))
                return;

            try
            {
                // Order matters: "&" must become "and" before the second rule deletes it. Then
                // each remaining whitespace character becomes "-", so a double space gives "--".
                // Example: "Simon & Garfunkel" becomes "Simon-and-Garfunkel", and "Mrs. Robinson"
                // becomes "Mrs-Robinson".
                var replaceRules = new List<(string, string)>
                {
                    (@"&", "and"),
                    (@"[^\w\d\s]", string.Empty),
                    (@"\s", "-")
                };

                var artistDefinite = artist;
                var trackDefinite = track;

                foreach (var rule in replaceRules)
                {
                    artistDefinite = Regex.Replace(artistDefinite, rule.Item1, rule.Item2);
                    trackDefinite = Regex.Replace(trackDefinite, rule.Item1, rule.Item2);
                }

                // This address puts the track before the artist, such as
                // ".../mrs-robinson-lyrics-simon-and-garfunkel.html".
                var url = $"https://www.metrolyrics.com/{trackDefinite}-lyrics-{artistDefinite}.html".ToLower();

                Cancel();

                cancellationTokenSource = new CancellationTokenSource();

                OnLyricsSearching(new LyricsSearchingEventArgs(artist, track));

                var web = new HtmlWeb();
                var document = await web.LoadFromWebAsync(url, cancellationTokenSource.Token);
                var lyricsNode = document.DocumentNode.SelectSingleNode("//div[@id='lyrics-body-text']");

                if (lyricsNode == null || string.IsNullOrWhiteSpace(lyricsNode.InnerText))
                {
                    OnLyricsNotFound(new LyricsNotFoundEventArgs(artist, track, null));
                    return;
                }

                // The "//" branch searches the whole document, while "span[@class='title']" is
                // relative to lyricsNode and matches only its direct children.
                var removableNodes = lyricsNode?.SelectNodes(
                    "//div[@class='driver-related' or @class='driver-photos'] | span[@class='title']");

                if (removableNodes != null)
                    foreach (var node in removableNodes)
                        node.Remove();

                var lyricsRaw = HtmlCompat.FromHtml(lyricsNode.InnerHtml, HtmlCompat.FromHtmlModeCompact);
                var lyrics = lyricsRaw.ToString().Trim();

                OnLyricsFound(new LyricsFoundEventArgs(artist, track, lyrics, url));
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                OnLyricsNotFound(new LyricsNotFoundEventArgs(artist, track, e));
            }
        }

        public override void Cancel()
        {
            cancellationTokenSource?.Cancel();
        }
    }

    public class Genius : Base
    {
        private CancellationTokenSource cancellationTokenSource;

        public override async void Find(string artist, string track)
        {
            if (string.IsNullOrWhiteSpace(artist) || string.IsNullOrWhiteSpace(track))
                return;

            try
            {
                // Unlike MetroLyrics, the second rule keeps "-", so "Up-Tempo Song" becomes
                // "up-tempo-song" rather than "uptempo-song".
                var replaceRules = new List<(string, string)>
                {
                    (@"&", "and"),
                    (@"[^\w\d\s-]", string.Empty),
                    (@"\s", "-")
                };

                var artistDefinite = artist;
                var trackDefinite = track;

                foreach (var rule in replaceRules)
                {
                    artistDefinite = Regex.Replace(artistDefinite, rule.Item1, rule.Item2);
                    trackDefinite = Regex.Replace(trackDefinite, rule.Item1, rule.Item2);
                }

                var url = $"https://genius.com/{artistDefinite}-{trackDefinite}-lyrics".ToLower();

                Cancel();

                cancellationTokenSource = new CancellationTokenSource();

                OnLyricsSearching(new LyricsSearchingEventArgs(artist, track));

                var web = new HtmlWeb();
                var document = await web.LoadFromWebAsync(url, cancellationTokenSource.Token);
                // Accepts a div whose class is exactly "lyrics" or contains "Lyrics__Root"; only
                // the first match is used.
                var lyricsNode = document.DocumentNode.SelectSingleNode(
                    "//div[@class='lyrics' or contains(@class, 'Lyrics__Root')]");

                if (lyricsNode == null || string.IsNullOrWhiteSpace(lyricsNode.InnerText))
                {
                    OnLyricsNotFound(new LyricsNotFoundEventArgs(artist, track, null));
                    return;
                }

                var lyricsRaw = HtmlCompat.FromHtml(lyricsNode.InnerHtml, HtmlCompat.FromHtmlModeCompact);
                var lyrics = lyricsRaw.ToString().Trim();

                OnLyricsFound(new LyricsFoundEventArgs(artist, track, lyrics, url));
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                OnLyricsNotFound(new LyricsNotFoundEventArgs(artist, track, e));
            }
        }

        public override void Cancel()
        {
            cancellationTokenSource?.Cancel();
        }
    }
}
