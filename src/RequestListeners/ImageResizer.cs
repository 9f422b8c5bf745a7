using Android.App;
using Android.Graphics.Drawables;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;

namespace BonusTrack.RequestListeners
{
    /// <summary>
    /// Sizes the image view from the loaded picture so that it spans the screen's width and keeps its
    /// aspect ratio; Glide still sets the picture, because both callbacks return false.
    /// </summary>
    public class ImageResizer : Java.Lang.Object, IRequestListener
    {
        public bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource)
        {
            return false;
        }

        public bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target,
            DataSource dataSource, bool isFirstResource)
        {
            if (resource is Drawable drawable && target is ImageViewTarget imageViewTarget)
            {
                var width = Application.Context.Resources.DisplayMetrics.WidthPixels;
                var height = width * drawable.IntrinsicHeight / drawable.IntrinsicWidth;

                imageViewTarget.View.Layout(0, 0, width, height);
            }

            return false;
        }
    }
}
