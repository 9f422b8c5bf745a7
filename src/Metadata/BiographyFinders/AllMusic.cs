/*
 * Two biography finders scrape artist pages. AllMusic searches for the artist, follows the first
 * result's link to its biography page, and reads the text and a gallery photo from there. LastFm
 * reads the artist's wiki page directly and pulls the photo address from a header's inline style.
 * Both build a lowercased address from the name, cancel their previous lookup, raise Searching,
 * then raise Found or NotFound. A cancelled load ends silently, and any other exception becomes
 * NotFound carrying it. Each instance keeps one CancellationTokenSource, replaced on every search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidX.Core.Text;
using HtmlAgilityPack;

namespace BonusTrack.Metadata.BiographyFinders
{
    public class AllMusic : Base
    {
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Being async void, callers cannot await this; the outcome arrives only through the
        /// events, and a blank name returns without raising any.
        /// </summary>
        public override async void Find(string artist)
        {
            if (string.IsNullOrWhiteSpace(artist))
                return;

            try
            {
                var replaceRules = new List<(string, string)>
                {
                    (@"[\s]+", "+")
                };

                // Escapes each word, so that a "/", "&", "?" or "#" stays part of the name.
                var artistDefinite = Regex.Replace(artist, @"\S+", m => Uri.EscapeDataString(m.Value));

                // Example: "Daft Punk/AC" becomes "Daft" and "Punk%2FAC" after escaping, then
                // "Daft+Punk%2FAC" once the run of whitespace turns into "+", and the whole
                // address is lowercased below.
                foreach (var rule in replaceRules)
                    artistDefinite = Regex.Replace(artistDefinite, rule.Item1, rule.Item2);

                var searchUrl = $"https://www.allmusic.com/search/artists/{artistDefinite}".ToLower();

                // Cancelling the previous token first means an earlier lookup still awaiting a
                // page ends in the swallowed OperationCanceledException instead of raising events
                // after this one starts.
                Cancel();

                cancellationTokenSource = new CancellationTokenSource();

                OnBiographySearching(new BiographySearchingEventArgs(artist));

                var htmlWeb = new HtmlWeb();

                var document = await htmlWeb.LoadFromWebAsync(searchUrl, cancellationTokenSource.Token);
                // The first div whose class is exactly "name" on the search page is taken as the
                // match.
                var artistNameNode = document.DocumentNode.SelectSingleNode("//div[@class='name']");
                    
                if (artistNameNode == null || string.IsNullOrWhiteSpace(artistNameNode.InnerText))
                {
                    OnBiographyNotFound(new BiographyNotFoundEventArgs(artist, null));
                    return;
                }

                // The relative path selects a child anchor of that div that has an href.
                artistNameNode = artistNameNode.SelectSingleNode("a[@href]");
                    
                if (artistNameNode == null || string.IsNullOrWhiteSpace(artistNameNode.InnerText))
                {
                    OnBiographyNotFound(new BiographyNotFoundEventArgs(artist, null));
                    return;
                }

                // The href with "/biography" appended is both the page loaded next and the Url
                // reported in the result.
                var biographyUrl = $"{artistNameNode.Attributes["href"].Value}/biography";

                document = await htmlWeb.LoadFromWebAsync(biographyUrl, cancellationTokenSource.Token);

                var biographyNode = document.DocumentNode.SelectSingleNode("//div[@class='text']");
                    
                if (biographyNode == null || string.IsNullOrWhiteSpace(biographyNode.InnerText))
                {
                    OnBiographyNotFound(new BiographyNotFoundEventArgs(artist, null));
                    return;
                }

                // Because the path starts with "//", it matches inline-image spans anywhere in the
                // document; removing those inside biographyNode drops them from its InnerHtml.
                var removableNodes = biographyNode?.SelectNodes("//span[contains(@class,'inline-image')]");

                if (removableNodes != null)
                    foreach (var node in removableNodes)
                        node.Remove();

                // Compact mode turns the markup into styled text with single line breaks between
                // blocks; ToString drops the styling and Trim strips surrounding whitespace.
                var bioRaw = HtmlCompat.FromHtml(biographyNode.InnerHtml, HtmlCompat.FromHtmlModeCompact);
                var bio = bioRaw.ToString().Trim();

                var photoNode = document.DocumentNode.SelectSingleNode(
                    "//img[contains(@class,'media-gallery-image')]");

                // Null when no gallery image or src exists; Found is still raised, just without a
                // photo.
                var photoUrl = photoNode?.Attributes["src"]?.Value;

                OnBiographyFound(new BiographyFoundEventArgs(artist, bio, photoUrl, biographyUrl));
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                OnBiographyNotFound(new BiographyNotFoundEventArgs(artist, e));
            }
        }

        public override void Cancel()
        {
            cancellationTokenSource?.Cancel();
        }
    }

    /// <summary>
    /// Reads the artist's Last.fm wiki page directly, with no search step.
    /// </summary>
    public class LastFm : Base
    {
        private CancellationTokenSource cancellationTokenSource;

        public override async void Find(string artist)
        {
            if (string.IsNullOrWhiteSpace(artist))
                return;

            try
            {
                var replaceRules = new List<(string, string)>
                {
                    (@"[\s]+", "+")
                };

                // Escapes each word, so that a "/", "&", "?" or "#" stays part of the name.
                var artistDefinite = Regex.Replace(artist, @"\S+", m => Uri.EscapeDataString(m.Value));

                foreach (var rule in replaceRules)
                    artistDefinite = Regex.Replace(artistDefinite, rule.Item1, rule.Item2);

                var url = $"https://www.last.fm/music/{artistDefinite}/+wiki".ToLower();

                Cancel();

                cancellationTokenSource = new CancellationTokenSource();

                OnBiographySearching(new BiographySearchingEventArgs(artist));

                var htmlWeb = new HtmlWeb();
                var document = await htmlWeb.LoadFromWebAsync(url, cancellationTokenSource.Token);

                // The class must equal "wiki-content" exactly; a div carrying extra classes does
                // not match.
                var biographyNode = document.DocumentNode.SelectSingleNode("//div[@class='wiki-content']");
                
                if (biographyNode == null || string.IsNullOrWhiteSpace(biographyNode.InnerText))
                {
                    OnBiographyNotFound(new BiographyNotFoundEventArgs(artist, null));
                    return;
                }

                var bioRaw = HtmlCompat.FromHtml(biographyNode.InnerHtml, HtmlCompat.FromHtmlModeCompact);
                var bio = bioRaw.ToString().Trim();

                string photoUrl = null;

                var photoUrlRaw = document.DocumentNode.SelectSingleNode(
                    "//div[@class='header-new-background-image']")?.Attributes["style"]?.Value;

                if (!string.IsNullOrWhiteSpace(photoUrlRaw))
                {
                    // The greedy group takes everything between "url(" and the last ")"; for
                    // example, "background-image: url(a.jpg);" yields "a.jpg".
                    var result = Regex.Match(photoUrlRaw, @"url\((.*)\)");

                    // Groups[0] is the Match object itself, so filtering on the exact Group type
                    // skips it and picks the captured group.
                    photoUrl = result?.Groups.Where<Group>(g => g.GetType() == typeof(Group))
                        .FirstOrDefault()?.Value;
                }

                OnBiographyFound(new BiographyFoundEventArgs(artist, bio, photoUrl, url));
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                OnBiographyNotFound(new BiographyNotFoundEventArgs(artist, e));
            }
        }

        public override void Cancel()
        {
            cancellationTokenSource?.Cancel();
        }
    }
}
