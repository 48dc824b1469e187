namespace SeldeMex
{
    /// <summary>
    /// Receiver of the gestures an IGestureDetector recognises.
    /// </summary>
    public interface IOnGestureListener
    {
    }
}
