/*
 * Drives the app from the console on the Device host. It starts Sites.Server, makes its address
 * HttpClient's default proxy, starts the device with the app's assembly, launches the main
 * activity, hooks the tracker's events and prints the first screen. Each input line then becomes a
 * tracker, preference or tap action. Afterwards the loop waits for open searches and background
 * loads, prints the queued event reports and started intents, and prints the screen again. The
 * searches counter is shared with the event handlers, which raise it on each Searching event and
 * lower it on each Found or NotFound.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading;
using Android.App;
using Android.Host;
using AndroidX.Preference;
using BonusTrack;
using BonusTrack.Metadata;

namespace Example
{
    /// <summary>
    /// The host's part: starts the websites' stand-in and the device, launches the app, then plays
    /// the user and the music player from standard input (play ARTIST - TRACK, set KEY VALUE,
    /// tap share, tap website, screen).
    /// </summary>
    public static class Program
    {
        private static readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        /// <summary>
        /// Counts searches that have started but not yet reported. The loop waits up to 15 s for it
        /// to reach zero, so a Searching event with no matching Found or NotFound makes each later
        /// command wait the full time.
        /// </summary>
        private static int searches;

        public static void Main()
        {
            HttpClient.DefaultProxy = new WebProxy(Sites.Server.Start());
            Device.Start(typeof(MainActivity).Assembly);

            var activity = Device.Launch();
            Listen(Tracker.Instance, activity);
            Console.Write(Device.Screen(activity));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // The line splits into at most two parts: "play A - B" gives command "play" and
                // argument "A - B". An empty line gives command "" and argument "", which falls to
                // the help text.
                var command = line.Trim().Split(' ', 2);
                var argument = command.Length > 1 ? command[1] : "";
                Console.WriteLine("> " + line.Trim());

                try
                {
                    switch (command[0])
                    {
                        case "play":
                            // "A - B" gives artist A and track B. With no " - ", the whole
                            // argument is the artist and the track is empty.
                            var names = argument.Split(" - ", 2);
                            Tracker.Instance.SetMetadata(names[0], names.Length > 1 ? names[1] : "");
                            break;
                        case "set":
                            var pair = argument.Split(' ', 2);
                            PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit()
                                .PutString(pair[0], pair.Length > 1 ? pair[1] : "").Apply();
                            break;
                        case "tap" when argument == "share":
                            Device.Tap(activity, Resource.Id.btnShareBiography);
                            break;
                        case "tap" when argument == "website":
                            Device.Tap(activity, Resource.Id.btnWebsiteBiography);
                            break;
                        case "screen":
                            break;
                        default:
                            Console.WriteLine("commands: play ARTIST - TRACK, set KEY VALUE, tap share, tap website, screen");
                            // continue skips the waits and the screen print, so an unknown command
                            // prints only the help.
                            continue;
                    }
                }
                catch (Exception e)
                {
                    // The error is only reported. The loop goes on to the waits and prints
                    // whatever the command did before it threw.
                    Console.WriteLine($"The app threw {e.GetType().Name}: {e.Message}");
                }

                // Once every search has reported and the photo has loaded.
                SpinWait.SpinUntil(() => Volatile.Read(ref searches) == 0, 15000);
                Device.WaitIdle();

                while (Events.TryDequeue(out var report))
                    Console.WriteLine(report);
                while (Device.Intents.TryDequeue(out var intent))
                    Console.WriteLine("Started " + intent);
                Console.Write(Device.Screen(activity));
            }

            Device.Destroy(activity);
        }

        private static void Listen(Tracker tracker, Activity activity)
        {
            tracker.MetadataChanged += (s, e) => Events.Enqueue($"MetadataChanged: {e.Artist} - {e.Track}");
            tracker.LyricsSearching += (s, e) =>
            {
                Interlocked.Increment(ref searches);
                Events.Enqueue($"LyricsSearching ({s.GetType().Name}): {e.Artist} - {e.Track}");
            };
            tracker.LyricsNotFound += (s, e) =>
            {
                Events.Enqueue($"LyricsNotFound ({s.GetType().Name}): {e.Artist} - {e.Track} {e.Exception?.Message}");
                // The counter is lowered only after the report is queued, so when the main loop
                // sees zero, every report is already in the queue.
                Interlocked.Decrement(ref searches);
            };
            tracker.LyricsFound += (s, e) =>
            {
                Events.Enqueue($"LyricsFound ({s.GetType().Name}): {e.Url}\n{e.Lyrics}");
                Interlocked.Decrement(ref searches);
            };
            tracker.BiographySearching += (s, e) =>
            {
                Interlocked.Increment(ref searches);
                Events.Enqueue($"BiographySearching ({s.GetType().Name}): {e.Artist}\n{Device.Screen(activity)}");
            };
            tracker.BiographyNotFound += (s, e) =>
            {
                Events.Enqueue($"BiographyNotFound ({s.GetType().Name}): {e.Artist} {e.Exception?.Message}");
                Interlocked.Decrement(ref searches);
            };
            tracker.BiographyFound += (s, e) =>
            {
                Events.Enqueue($"BiographyFound ({s.GetType().Name}): {e.Url} photo {e.PhotoUrl ?? "none"}\n{e.Biography}");
                Interlocked.Decrement(ref searches);
            };
        }
    }
}
