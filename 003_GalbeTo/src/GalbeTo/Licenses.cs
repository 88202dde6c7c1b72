using System;
using EvveVex;
using DrateBex;

namespace GalbeTo
{
    /// <summary> This class is an implementation of the concept of Licenses. It counts the licenses used for SD, HD and 4K
    /// channels and substitutes a higher license when a lower one is exhausted. Usually after use
    /// counters and error text must be restored just to have consistent text in error messages. Also <c>RemoveFree</c>
    /// function should be called after use, so that licenses not in use are released. </summary>
    public class Licenses
    {
        public Licenses()
        {
            SD = new FDResourceCounter(GalbeTo_SD);
            HD = new FDResourceCounter(GalbeTo_HD);
            K4 = new FDResourceCounter(GalbeTo_4K);
        }

        /// <summary> Check available licenses by lowest common counter. </summary>
        public void CheckAvailable(out int k4, out int hd, out int sd)
        {
            // Reads each total and then releases every counted usage, so the check leaves no
            // licenses held.
            hd = HD.GetAll(); HD.RemoveAll();
            sd = SD.GetAll(); SD.RemoveAll();
            k4 = K4.GetAll(); K4.RemoveAll();
        }

        /// <summary> Usage count for SD quality license. </summary>
        public FDResourceCounter SD;

        /// <summary> Total numbers of counted licenses. </summary>
        public int SDCount;

        /// <summary> Usage count for HD quality license. </summary>
        public FDResourceCounter HD;

        /// <summary> Total numbers of counted licenses. </summary>
        public int HDCount;

        /// <summary> Usage count for 4K quality license. </summary>
        public FDResourceCounter K4;

        /// <summary> Total number of counted licenses. </summary>
        public int K4Count;

        /// <summary> Number of substituted 4K licenses for HD. </summary>
        public int K4Substitutes;

        /// <summary> Number of substituted HD licenses for SD. </summary>
        public int HDSubstitutes;

        /// <summary> Information describing the error. </summary>
        public string ErrorText;

        // Values with Ingest License codes.
        private const int GalbeTo_SD = 12564;
        /// <summary>
        /// These check values are not used by the code shown.
        /// </summary>
        private const int GalbeTo_SD_Check2 = 9010;
        private const int GalbeTo_HD = 12565;
        private const int GalbeTo_HD_Check2 = 12835;
        private const int GalbeTo_4K = 12609;

        /// <summary> Removes the usages counters. </summary>
        public void Clear() { SDCount = 0; HDCount = 0; K4Count = 0; K4Substitutes = 0; HDSubstitutes = 0; }

        /// <summary> Adds license. </summary> <param name="li"> The license. </param> <returns> True if it succeeds, false if it fails. </returns>
        public bool Add(LicenseEnum li)
        {
            // K8 is always refused.
            if(li == LicenseEnum.K8) { ErrorText = "Not supported"; return false; }
            if(li == LicenseEnum.K4)
            {
                // Usages already held beyond the current count are reused first; a new one is
                // taken from the counter only when none are spare.
                if (K4Count < K4.Count || K4.Add()) { K4Count++; return true; }
                ErrorText = K4.ErrorText;
                return false;
            }
            if(li == LicenseEnum.HD)
            {
                // When HD runs out, a 4K license is used in its place, and the substitute counter
                // records this.
                if (HDCount < HD.Count || HD.Add()) { HDCount++; return true; }
                if (K4Count < K4.Count || K4.Add()) { K4Count++; K4Substitutes++; return true; }
                ErrorText = HD.ErrorText;
                return false;
            }
            // Any other value is treated as SD, which falls back to HD and then to 4K. ErrorText
            // reports the failure of the originally requested level.
            if (SDCount < SD.Count || SD.Add()) { SDCount++; return true; }
            if (HDCount < HD.Count || HD.Add()) { HDCount++; HDSubstitutes++; return true; }
            if (K4Count < K4.Count || K4.Add()) { K4Count++; K4Substitutes++; return true; }
            ErrorText = SD.ErrorText;
            return false;
        }

        /// <summary> Erase excessive licenses even if more counting. </summary>
        public void RemoveFree()
        {
            // Releases held usages down to the counts currently in use, and stops early if a
            // Remove fails.
            for(;SDCount < SD.Count && SD.Remove(););
            for(; HDCount < HD.Count && HD.Remove(););
            for(; K4Count < K4.Count && K4.Remove(););
            System.GC.Collect();
        }
    }
}
