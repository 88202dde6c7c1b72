/*
 * Declares the enums the COM interface uses, each marked for type equivalence under one scope
 * GUID, with values crossing the boundary as plain integers.
 */
namespace SLAudioScannerLib {
    using System.Runtime.InteropServices;

    [TypeIdentifier("80ef9027-084e-4855-8bfd-9be94e50ba83", "SLAudioScannerLib.ForceProcessing")]
    public enum ForceProcessing
    {
        eFP_None,
        eFP_Force,
        eFR_ForceError
    }
    [TypeIdentifier("80ef9027-084e-4855-8bfd-9be94e50ba83", "SLAudioScannerLib.NormalizationCheckResult")]
    public enum NormalizationCheckResult
    {
        eNCR_Need,
        eNCR_NoNeed,
        eNCR_NoNeedOnError
    }
    [TypeIdentifier("80ef9027-084e-4855-8bfd-9be94e50ba83", "SLAudioScannerLib.NormalizeMode")]
    public enum NormalizeMode
    {
        eNormalizeMode_MaxPeak,
        eNormalizeMode_Rms,
        eNormalizeMode_BS1770_23
    }
    [TypeIdentifier("80ef9027-084e-4855-8bfd-9be94e50ba83", "SLAudioScannerLib.ProgressResult")]
    public enum ProgressResult
    {
        /// <summary>
        /// These values are explicit and must match the native codes; ePR_Error is -1, so a test
        /// such as result &gt; 0 covers only Completed and Aborted.
        /// </summary>
        ePR_Completed = 1,
        ePR_Aborted = 2,
        ePR_Continue = 0,
        ePR_Error = -1
    }
}
