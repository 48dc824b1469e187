/*
 * Names the rear and front cameras, with explicit values 0 and 1.
 */
namespace SeldeMex
{
    public enum CameraDevice
    {
        Rear = 0,
        Front = 1
    }
}
