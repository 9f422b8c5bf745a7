// Stand-in of the Glide binding (Xamarin.Android.Glide): only the members that the app calls. It
// fetches the picture over the process's network setting and reads its size from the PNG header.
using System;
using System.Buffers.Binary;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Load.Resource.Drawable;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;

namespace Bumptech.Glide.Load
{
    public enum DataSource
    {
        RemoteUrl
    }
}

namespace Bumptech.Glide.Load.Engine
{
    public class GlideException : Exception
    {
        public GlideException(string message, Exception cause = null) : base(message, cause)
        {
        }
    }
}

namespace Bumptech.Glide.Load.Resource.Drawable
{
    public class DrawableTransitionOptions
    {
        public static DrawableTransitionOptions WithCrossFade() => new DrawableTransitionOptions();
    }
}

namespace Bumptech.Glide.Request.Target
{
    public interface ITarget
    {
    }

    public class ImageViewTarget : ITarget
    {
        public ImageView View { get; }

        public ImageViewTarget(ImageView view)
        {
            View = view;
        }
    }
}

namespace Bumptech.Glide.Request
{
    public interface IRequestListener
    {
        bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource);

        bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target,
            DataSource dataSource, bool isFirstResource);
    }
}

namespace Bumptech.Glide
{
    public class Glide
    {
        /// <summary>
        /// The fragment is ignored here. Glide ties the request to the fragment's lifecycle and
        /// stops it when the fragment is destroyed.
        /// </summary>
        public static RequestManager With(Fragment fragment) => new RequestManager();
    }

    public class RequestManager
    {
        public RequestBuilder Load(string model) => new RequestBuilder(model);
    }

    public class RequestBuilder
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly string model;
        private IRequestListener listener;

        internal RequestBuilder(string model)
        {
            this.model = model;
        }

        public RequestBuilder Listener(IRequestListener requestListener)
        {
            listener = requestListener;
            return this;
        }

        /// <summary>
        /// The cross-fade is an animation, which this host does not show.
        /// </summary>
        public RequestBuilder Transition(DrawableTransitionOptions transitionOptions) => this;

        /// <summary>
        /// Clears the view, then loads in the background and reports on the UI thread: the
        /// listener first, and the picture is set unless the listener returns true.
        /// </summary>
        public ImageViewTarget Into(ImageView view)
        {
            // An earlier request into the same view is not cancelled here, so two loads can finish
            // in either order. Glide cancels a view's earlier request when a new one starts into
            // it.
            var target = new ImageViewTarget(view);
            var javaModel = model == null ? null : new Java.Lang.String(model);
            view.SetImageDrawable(null);

            Device.Run(async () =>
            {
                Drawable drawable = null;
                GlideException error = null;
                try
                {
                    drawable = await Fetch();
                }
                catch (Exception e)
                {
                    error = new GlideException("Failed to load resource", e);
                }

                lock (Device.Ui)
                {
                    if (drawable != null)
                    {
                        if (listener?.OnResourceReady(drawable, javaModel, target, DataSource.RemoteUrl, true) != true)
                            view.SetImageDrawable(drawable);
                    }
                    else if (listener?.OnLoadFailed(error, javaModel, target, true) != true)
                        view.SetImageDrawable(null);
                }
            });

            return target;
        }

        private async Task<Drawable> Fetch()
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model), "Received null model");

            var bytes = await Client.GetByteArrayAsync(model);

            // This stub accepts only PNG data. Glide also decodes other formats such as JPEG, GIF
            // and WebP.
            if (bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G')
                throw new FormatException("Not a PNG picture: " + model);

            return new Drawable
            {
                Source = model,
                IntrinsicWidth = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)),
                IntrinsicHeight = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20))
            };
        }
    }
}
