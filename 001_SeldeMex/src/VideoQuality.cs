/*
 * Ranks video quality from Low to High, with implicit values 0, 1 and 2.
 */
namespace SeldeMex
{
    public enum VideoQuality
    {
        Low = 0,
        Medium,
        High
    }
}
