/*
 * Contract for passing Android MotionEvents to a detector, asking whether scaling is in progress,
 * and registering a gesture listener.
 */
using Android.Views;

namespace SeldeMex
{
    public interface IGestureDetector
    {
        bool OnTouchEvent(MotionEvent ev);
        bool IsScaling();
        void SetOnGestureListener(IOnGestureListener listener);
    }
}
