/*
 * Video encoder choices, sent as integers: VNT_MPEG2 is 0, VNT_AVC 1.
 */
namespace RenmeBex
{
    public enum SLVideoEncoderType
    {
        VNT_MPEG2,
        VNT_AVC
    }
}
