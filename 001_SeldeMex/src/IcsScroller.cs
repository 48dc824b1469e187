/*
 * Subclasses GingerScroller, overriding only scroll-offset computation to delegate to the
 * inherited mScroller.
 */
using Android.Content;
using Android.Views.Animations;
using Android.Widget;

namespace SeldeMex
{
    public class IcsScroller : GingerScroller
    {
        public IcsScroller (Context context) : base (context) { }

        public override bool ComputeScrollOffset ()
        {
            // Returns mScroller's result unchanged, adding no logic of its own.
            return mScroller.ComputeScrollOffset ();
        }
    }
}
