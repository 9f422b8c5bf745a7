// Stand-in of the AndroidX bindings (Xamarin.AndroidX.*): only the members that the app calls.
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using HtmlAgilityPack;

namespace AndroidX.Fragment.App
{
    public class Fragment
    {
        public FragmentActivity Activity { get; internal set; }

        /// <summary>
        /// This stub throws NullReferenceException while no activity is attached, where AndroidX
        /// throws IllegalStateException.
        /// </summary>
        public Resources Resources => Activity.Resources;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnDestroy()
        {
        }

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentManager SupportFragmentManager { get; }

        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        protected internal override void OnDestroy()
        {
            foreach (var fragment in SupportFragmentManager.Fragments)
                fragment.OnDestroy();

            base.OnDestroy();
        }
    }

    public class FragmentManager
    {
        internal readonly FragmentActivity Activity;
        internal readonly List<Fragment> Fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            Activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    /// <summary>
    /// Commit runs the transaction at once: the fragment is created, and its view added to the
    /// container. The app replaces only into an empty container, so nothing is removed first.
    /// </summary>
    public class FragmentTransaction
    {
        private readonly FragmentManager manager;
        private readonly List<(int, Fragment)> replacements = new List<(int, Fragment)>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            replacements.Add((containerViewId, fragment));
            return this;
        }

        public int Commit()
        {
            foreach (var (containerViewId, fragment) in replacements)
            {
                var container = manager.Activity.ContentView.FindViewById<ViewGroup>(containerViewId);

                fragment.Activity = manager.Activity;
                manager.Fragments.Add(fragment);
                fragment.OnCreate(null);

                var view = fragment.OnCreateView(manager.Activity.LayoutInflater, container, null);
                if (view != null)
                    container.AddView(view);
            }

            // This stub always returns 0. AndroidX returns the back stack entry's id after
            // AddToBackStack and a negative number otherwise, and runs the transaction later, not
            // inside Commit.
            return 0;
        }
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        private static readonly ISharedPreferences Preferences = new SharedPreferences();

        /// <summary>
        /// The context is ignored and one in-memory store serves the whole process. AndroidX
        /// returns the app's default preferences, kept in a file.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Preferences;
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : Android.Widget.FrameLayout
    {
    }

    public class ContentLoadingProgressBar : Android.Widget.ProgressBar
    {
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlModeCompact = 63;

        private static readonly HashSet<string> Blocks = new HashSet<string>
            { "p", "div", "ul", "ol", "li", "blockquote", "h1", "h2", "h3", "h4", "h5", "h6" };

        /// <summary>
        /// Text of the markup: tags and comments dropped, entities decoded, white space folded,
        /// br a line break and each block element on lines of its own (compact mode: one break).
        /// </summary>
        public static string FromHtml(string source, int flags)
        {
            // flags is ignored, so every call gives compact output. AndroidX's legacy mode (0)
            // puts two line breaks between blocks.
            var document = new HtmlDocument();
            document.LoadHtml(source);

            var text = new StringBuilder();
            Append(document.DocumentNode, text);
            return text.ToString();
        }

        private static void Append(HtmlNode node, StringBuilder text)
        {
            foreach (var child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    foreach (var c in HtmlEntity.DeEntitize(child.InnerText))
                        if (!" \t\r\n".Contains(c))
                            text.Append(c);
                        else if (text.Length > 0 && !" \n".Contains(text[^1]))
                            text.Append(' ');
                }
                else if (child.NodeType == HtmlNodeType.Element && child.Name == "br")
                    text.Append('\n');
                else if (child.NodeType == HtmlNodeType.Element)
                {
                    var block = Blocks.Contains(child.Name);
                    if (block)
                        NewLine(text);

                    Append(child, text);

                    if (block)
                        NewLine(text);
                }
            }
        }

        private static void NewLine(StringBuilder text)
        {
            if (text.Length > 0 && text[^1] != '\n')
                text.Append('\n');
        }
    }
}
