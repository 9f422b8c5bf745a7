/*
 * Gives derived fragments a title that only subclasses can set.
 */
using AndroidX.Fragment.App;

namespace BonusTrack.Fragments
{
    public class Base : Fragment
    {
        public string Title { get; protected set; }
    }
}
