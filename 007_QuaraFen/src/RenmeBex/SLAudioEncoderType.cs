/*
 * Audio encoder choices, marshaled as integers 0 and 1 in order.
 */
namespace RenmeBex
{
    public enum SLAudioEncoderType
    {
        VNT_MPEG,
        VNT_AAC
    }
}
