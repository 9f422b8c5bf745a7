/*
 * Sets up the launcher screen: it creates the Biography fragment from a string resource, copies
 * the fragment's title to the activity, and places the fragment in the root content view.
 */
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using BonusTrack.Fragments;

namespace BonusTrack
{
    /// <summary>
    /// The launcher activity: shows the Biography fragment and takes its title.
    /// </summary>
    [Activity(MainLauncher = true)]
    public class MainActivity : FragmentActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var biography = Biography.Instantiate(Resources.GetString(Resource.String.scrobbler_biography));
            Title = biography.Title;

            SupportFragmentManager.BeginTransaction()
                .Replace(Android.Resource.Id.Content, biography)
                .Commit();
        }
    }
}
