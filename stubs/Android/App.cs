// Stand-in of the Android host (Mono.Android): only the types and members that the app, the example
// and the tests call. Not the real binding, which no registry serves here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Java.Lang
{
    public class Object
    {
    }

    public sealed class String : Object
    {
        private readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public string FullName { get; }
        public bool IsApplication { get; set; }

        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Xamarin renumbers the ids of library projects here; the app is the only resource
        /// owner on this host, so its ids stand as they are.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; internal set; }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: names from the designer class that the app's ResourceDesigner attribute
    /// names, values from the files under Resources/ beside the app.
    /// </summary>
    public class Resources
    {
        internal static Resources App { get; set; }

        private readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<string, string> strings;
        internal readonly Dictionary<string, int> ViewIds = new Dictionary<string, int>();

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        internal Resources(Assembly app)
        {
            var designer = app.GetType(app.GetCustomAttribute<Runtime.ResourceDesignerAttribute>().FullName);

            foreach (var kind in designer.GetNestedTypes())
                foreach (var field in kind.GetFields().Where(f => f.IsLiteral))
                {
                    names[(int)field.GetRawConstantValue()] = field.Name;
                    if (kind.Name == "Id")
                        ViewIds[field.Name] = (int)field.GetRawConstantValue();
                }

            strings = Load("values/strings.xml").Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        internal static XElement Load(string path) =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", path));

        internal string Name(int id) => names.TryGetValue(id, out var name) ? name : null;

        /// <summary>
        /// An unknown id throws KeyNotFoundException in this stub, where Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int id) => strings[names[id]];
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public Resources Resources => Resources.App;
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
        bool Commit();
    }

    /// <summary>
    /// In memory; listeners hear of each key whose value an edit changed.
    /// </summary>
    internal class SharedPreferences : ISharedPreferences
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners =
            new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        public string GetString(string key, string defValue) =>
            values.TryGetValue(key, out var value) ? value : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            // This stub keeps a strong reference to each listener and adds duplicates. Android
            // holds listeners weakly, so one that nothing else references can stop being called.
            listeners.Add(listener);
        }

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences preferences;
            private readonly Dictionary<string, string> edits = new Dictionary<string, string>();

            public Editor(SharedPreferences preferences)
            {
                this.preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                edits[key] = value;
                return this;
            }

            /// <summary>
            /// Apply here is Commit and does all its work before returning. Android's Apply updates
            /// memory at once but writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                var changed = edits.Where(e => preferences.GetString(e.Key, null) != e.Value).ToList();

                foreach (var edit in changed)
                    preferences.values[edit.Key] = edit.Value;

                foreach (var edit in changed)
                    foreach (var listener in preferences.listeners.ToList())
                        listener.OnSharedPreferenceChanged(preferences, edit.Key);

                return true;
            }
        }
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        private readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public string Action { get; }
        public string Type { get; private set; }
        public Net.Uri Data { get; private set; }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.GetValueOrDefault(name);

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        public override string ToString() =>
            $"Intent {{ act={Action} typ={Type} dat={Data} }}" +
            string.Concat(extras.Select(e => $"\n  {e.Key}: {e.Value}"));
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string uriString;

        private Uri(string uriString)
        {
            this.uriString = uriString;
        }

        /// <summary>
        /// Throws on null, as Android's does.
        /// </summary>
        public static Uri Parse(string uriString) =>
            new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public override string ToString() => uriString;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public class Application : Content.Context
    {
        public static Content.Context Context { get; internal set; }
    }

    public class Activity : Content.Context
    {
        internal readonly FrameLayout ContentView = new FrameLayout { Id = Android.Resource.Id.Content };

        public string Title { get; set; }

        internal LayoutInflater LayoutInflater { get; } = new LayoutInflater();

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Runs the action at once on the calling thread, one action at a time across the app.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            // Android runs the action at once only when called on the UI thread and otherwise
            // posts it to the UI thread's queue; this stub never posts.
            lock (Device.Ui)
                action();
        }

        public void StartActivity(Content.Intent intent)
        {
            // This stub only records the intent. Android resolves it and throws
            // ActivityNotFoundException when no activity can handle it.
            Device.Intents.Enqueue(intent);
        }
    }
}
