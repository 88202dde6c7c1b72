/*
 * Aspect ratio codes; the explicit values 2 and 3 are sent unchanged.
 */
namespace RenmeBex
{
    public enum SLAspectRatio
    {
        AR_4x3 = 2,
        AR_16x9 = 3
    }
}
