using Android.Content;
using Android.Widget;

namespace SeldeMex
{
    /// <summary>
    /// Scroller proxy over an OverScroller; subclasses reach it through mScroller.
    /// </summary>
    public class GingerScroller
    {
        protected OverScroller mScroller;

        public GingerScroller (Context context)
        {
            mScroller = new OverScroller (context);
        }

        public virtual bool ComputeScrollOffset ()
        {
            return mScroller.ComputeScrollOffset ();
        }
    }
}
