/*
 * Controls an overlay, found inside a given view, made of a scroll container holding an image, a
 * progress bar and text. SetProgress shows the spinner with text, SetImageAndText shows an icon
 * with text, and Hide collapses the whole container.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;

namespace BonusTrack.Overlays
{
    public class Info
    {
        private readonly NestedScrollView scrInfo;
        private readonly ImageView imgInfo;
        private readonly ContentLoadingProgressBar prgInfo;
        private readonly TextView txtInfo;

        /// <summary>
        /// Looks up the four overlay views once, so the given view must contain all four ids.
        /// </summary>
        public Info(View view)
        {
            scrInfo = view.FindViewById<NestedScrollView>(Resource.Id.scrInfo);
            imgInfo = view.FindViewById<ImageView>(Resource.Id.imgInfo);
            prgInfo = view.FindViewById<ContentLoadingProgressBar>(Resource.Id.prgInfo);
            txtInfo = view.FindViewById<TextView>(Resource.Id.txtInfo);
        }

        public void SetProgress(string text)
        {
            txtInfo.Text = text;

            // Gone rather than Invisible, so the hidden image takes no space next to the spinner.
            imgInfo.Visibility = ViewStates.Gone;
            prgInfo.Visibility = ViewStates.Visible;
            txtInfo.Visibility = ViewStates.Visible;
            scrInfo.Visibility = ViewStates.Visible;
        }

        public void SetImageAndText(int imageResource, string text)
        {
            txtInfo.Text = text;

            imgInfo.SetImageResource(imageResource);
            imgInfo.Visibility = ViewStates.Visible;
            prgInfo.Visibility = ViewStates.Gone;
            txtInfo.Visibility = ViewStates.Visible;
            // Showing the container again undoes an earlier Hide.
            scrInfo.Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            scrInfo.Visibility = ViewStates.Gone;
        }
    }
}
