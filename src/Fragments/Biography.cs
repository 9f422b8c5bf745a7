/*
 * Shows an artist biography from the shared Tracker. The fragment subscribes to the tracker's
 * biography events in OnCreate and removes them in OnDestroy. It builds the view and an Info
 * overlay in OnCreateView, then asks the tracker to search again so the new view gets a result for
 * the current artist. Each handler moves its work to the UI thread: searching and not-found states
 * go to the overlay, while a found result hides the overlay, loads the photo and shows the text.
 * The last result's artist, text and address stay in fields for the share and website buttons.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BonusTrack.Metadata;
using BonusTrack.Metadata.BiographyFinders;
using BonusTrack.Overlays;
using AndroidX.Fragment.App;
using BonusTrack.RequestListeners;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Drawable;

namespace BonusTrack.Fragments
{
    public class Biography : Base
    {
        /// <summary>
        /// Sets Title through the setter that only Base subclasses can reach.
        /// </summary>
        public static Biography Instantiate(string title)
        {
            return new Biography {Title = title};
        }

        private ImageResizer imageResizer;
        private Info info;

        /// <summary>
        /// Copied from the latest BiographyFound event and null until one arrives, which
        /// BtnWebsite_Click checks for url.
        /// </summary>
        private string artist, biography, url;

        private ImageView imgBiography;
        private TextView txtBiography;
        private Button btnShare;
        private Button btnWebsite;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The singleton tracker holds these delegates, and through them this fragment, until
            // OnDestroy removes the same handlers.
            Tracker.Instance.BiographySearching += Tracker_BiographySearching;
            Tracker.Instance.BiographyNotFound += Tracker_BiographyNotFound;
            Tracker.Instance.BiographyFound += Tracker_BiographyFound;

            imageResizer = new ImageResizer();
        }

        public override void OnDestroy()
        {
            Tracker.Instance.BiographySearching -= Tracker_BiographySearching;
            Tracker.Instance.BiographyNotFound -= Tracker_BiographyNotFound;
            Tracker.Instance.BiographyFound -= Tracker_BiographyFound;

            base.OnDestroy();
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates the layout against the container without attaching it; the fragment host adds
            // the returned view.
            var view = inflater.Inflate(Resource.Layout.main_biography, container, false);

            imgBiography = view.FindViewById<ImageView>(Resource.Id.imgBiography);
            txtBiography = view.FindViewById<TextView>(Resource.Id.txtBiography);

            btnShare = view.FindViewById<Button>(Resource.Id.btnShareBiography);
            btnShare.Click += BtnShare_Click;

            btnWebsite = view.FindViewById<Button>(Resource.Id.btnWebsiteBiography);
            btnWebsite.Click += BtnWebsite_Click;

            info = new Info(view);

            // Puts the overlay in its holding state before the refresh below, so a later
            // searching, not-found or found event replaces it.
            Activity.RunOnUiThread(() =>
            {
                info.SetImageAndText(Resource.Drawable.ic_info_empty, Resources.GetString(
                    Resource.String.info_holding));
            });

            // Results from this search come back through the handlers subscribed in OnCreate and
            // fill the view that was just built.
            Tracker.Instance.RefreshBiography();

            return view;
        }

        private void BtnShare_Click(object sender, EventArgs e)
        {
            var sendIntent = new Intent(Intent.ActionSend);

            sendIntent.PutExtra(Intent.ExtraText, biography);

            // Subject is the artist, " · ", the app name, a space and the biography label.
            sendIntent.PutExtra(Intent.ExtraSubject, artist + " · " + Resources.GetString(
                Resource.String.app_name) + " " + Resources.GetString(Resource.String.scrobbler_biography));

            sendIntent.SetType("text/plain");

            // An ACTION_SEND intent with a plain-text type lets the user pick which app receives
            // the biography text.
            StartActivity(sendIntent);
        }

        private void BtnWebsite_Click(object sender, EventArgs e)
        {
            // There is no address to open until the first result arrives.
            if (url == null)
                return;

            var webIntent = new Intent(Intent.ActionView);
            webIntent.SetData(Android.Net.Uri.Parse(url));
            
            StartActivity(webIntent);
        }

        private void Tracker_BiographySearching(object sender, BiographySearchingEventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                info.SetProgress(Resources.GetString(Resource.String.info_searching));
            });
        }

        private void Tracker_BiographyNotFound(object sender, BiographyNotFoundEventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                info.SetImageAndText(Resource.Drawable.ic_info_not_found, Resources.GetString(
                    Resource.String.info_not_found));
            });
        }

        private void Tracker_BiographyFound(object sender, BiographyFoundEventArgs e)
        {
            // The fields are written on the calling thread before the UI work is queued, so the
            // buttons use the newest result.
            artist = e.Artist;
            biography = e.Biography;
            url = e.Url;

            Activity.RunOnUiThread(() =>
            {
                info.Hide();

                // Collapses the image view's bounds before the new photo loads; imageResizer
                // receives Glide's load callbacks for it.
                imgBiography.Layout(0, 0, 0, 0);

                // Glide.With(this) ties the request to this fragment's lifecycle, and the
                // cross-fade blends the new photo in.
                Glide.With(this)
                    .Load(e.PhotoUrl)
                    .Listener(imageResizer)
                    .Transition(DrawableTransitionOptions.WithCrossFade())
                    .Into(imgBiography);

                txtBiography.Text = e.Biography;
            });
        }
    }
}
