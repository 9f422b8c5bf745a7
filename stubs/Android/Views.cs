// Stand-in of Android's views and widgets (Mono.Android): only the members that the app, the
// example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal string Source { get; init; }
        public int IntrinsicWidth { get; init; }
        public int IntrinsicHeight { get; init; }

        public override string ToString() => IntrinsicWidth > 0 ? $"{Source} ({IntrinsicWidth}x{IntrinsicHeight} px)" : Source;
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View
    {
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        internal ViewGroup Parent { get; set; }
        internal int Width { get; private set; }
        internal int Height { get; private set; }

        public void Layout(int l, int t, int r, int b)
        {
            // Only the size is kept. Android also stores the position, calls OnLayout and lets a
            // later layout pass set new bounds.
            Width = r - l;
            Height = b - t;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        /// <summary>
        /// Throws when the child is already attached, as Android does.
        /// </summary>
        public void AddView(View child)
        {
            if (child.Parent != null)
                throw new InvalidOperationException(
                    "The specified child already has a parent. You must call removeView() on the child's parent first.");

            child.Parent = this;
            Children.Add(child);
        }

        internal override View Find(int id) =>
            base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }

    /// <summary>
    /// Builds the views of Resources/layout/NAME.xml by tag name: a plain tag is an Android.Widget
    /// class, a dotted one names its package ("androidx.core.widget.NestedScrollView").
    /// </summary>
    public class LayoutInflater
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Content.Res.Resources.Load($"layout/{Content.Res.Resources.App.Name(resource)}.xml"));

            if (root == null || !attachToRoot)
                return view;

            root.AddView(view);
            return root;
        }

        private static View Build(XElement element)
        {
            var tag = element.Name.LocalName;
            var typeName = tag.Contains('.')
                ? string.Join(".", tag.Split('.').Select(p => p == "androidx" ? "AndroidX" : char.ToUpper(p[0]) + p[1..]))
                : "Android.Widget." + tag;
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType(typeName, true));

            // Only android:id and android:text are read here. Android's inflater also applies the
            // other attributes, such as visibility, sizes and orientation.
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
                view.Id = Content.Res.Resources.App.ViewIds[id[(id.IndexOf('/') + 1)..]];

            if (view is TextView textView)
                textView.Text = (string)element.Attribute(AndroidNs + "text");

            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));

            return view;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public string Text { get; set; }
    }

    public class Button : TextView
    {
        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ImageView : Views.View
    {
        internal Drawable Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            // No image is loaded: the drawable only names the resource, where Android would decode
            // the picture.
            Drawable = new Drawable { Source = "@drawable/" + Content.Res.Resources.App.Name(resId) };
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }
    }

    public class ProgressBar : Views.View
    {
    }

    public class LinearLayout : Views.ViewGroup
    {
    }

    public class FrameLayout : Views.ViewGroup
    {
    }
}
