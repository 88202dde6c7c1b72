namespace RenmeBex
{
    /// <summary>
    /// The numeric values cross into native code, so they must not be renumbered.
    /// </summary>
    public enum SLFieldOrder
    {
        FO_PROGRESSIVE = 0,
        FO_UPPER_FIELD_FIRST = 1,
        FO_LOWER_FIELD_FIRST = 2
    }
}
