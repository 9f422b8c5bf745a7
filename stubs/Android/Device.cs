// Stand-in only: the host's side of the Android stand-in. It sets up the device for an app, launches
// an activity, destroys it, taps a button and prints the screen, and records the intents started.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public static class Device
    {
        internal static readonly object Ui = new object();
        private static int pending;
        private static Assembly app;

        public static ConcurrentQueue<Intent> Intents { get; } = new ConcurrentQueue<Intent>();

        /// <summary>
        /// Sets up the app's context and resources; the screen is widthPixels wide.
        /// </summary>
        public static void Start(Assembly appAssembly, int widthPixels = 1080)
        {
            app = appAssembly;
            Resources.App = new Resources(app);
            Resources.App.DisplayMetrics.WidthPixels = widthPixels;
            Application.Context = new Application();
        }

        /// <summary>
        /// Launches the activity whose Activity attribute says MainLauncher, as the launcher does.
        /// </summary>
        public static Activity Launch()
        {
            var type = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);

            lock (Ui)
                activity.OnCreate(null);

            return activity;
        }

        public static void Destroy(Activity activity)
        {
            lock (Ui)
                activity.OnDestroy();
        }

        public static void Tap(Activity activity, int buttonId)
        {
            lock (Ui)
                activity.ContentView.FindViewById<Button>(buttonId).PerformClick();
        }

        /// <summary>
        /// Background work whose end the host can wait for (image loads).
        /// </summary>
        internal static void Run(Func<Task> work)
        {
            Interlocked.Increment(ref pending);
            Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            });
        }

        /// <summary>
        /// Waits until no background work is left, at most the given time.
        /// </summary>
        public static bool WaitIdle(int milliseconds = 10000) =>
            SpinWait.SpinUntil(() => Volatile.Read(ref pending) == 0, milliseconds);

        /// <summary>
        /// The title, then each shown view, indented under its parent, with its id, text, image and
        /// size.
        /// </summary>
        public static string Screen(Activity activity)
        {
            var screen = new StringBuilder($"[{activity.Title}]\n");

            lock (Ui)
                Print(activity.ContentView, "", screen);

            return screen.ToString();
        }

        private static void Print(View view, string indent, StringBuilder screen)
        {
            if (view.Visibility != ViewStates.Visible)
                return;

            screen.Append(indent + view.GetType().Name);

            var name = Resources.App.Name(view.Id);
            if (name != null)
                screen.Append(" #" + name);
            if (view is TextView { Text: not null } textView)
                screen.Append($" \"{textView.Text.Replace("\n", "\\n")}\"");
            if (view is ImageView { Drawable: not null } imageView)
                screen.Append(" " + imageView.Drawable);
            if (view.Width != 0 || view.Height != 0)
                screen.Append($" {view.Width}x{view.Height}");

            screen.Append('\n');

            if (view is ViewGroup group)
                foreach (var child in group.Children)
                    Print(child, indent + "  ", screen);
        }
    }
}
