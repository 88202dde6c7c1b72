using System.Collections.Generic;
using EvveVex;

namespace GalbeTo
{
    /// <summary> Information about alternative values of FourCC codes. These are builtin values. </summary>
    public class AltFccInfo
    {
        /// <summary> True if set. </summary>
        public bool Set = false;

        /// <summary> Original FourCC. It is as last read from settings, or if not set from the devices FourCC. </summary>
        public uint Original;

        /// <summary> List of all builtin data. </summary>
        public List<AltFccInfo.Alt> Alts = new List<AltFccInfo.Alt>();

        /// <summary> Alt is one builtin data. </summary>
        public struct Alt
        {
            /// <summary> FourCC. </summary>
            public uint Fcc;

            /// <summary> Title. </summary>
            public string Description;
        }

        /// <summary> Adds alternative FourCC. </summary>
        /// <param name="fcc">  The FourCC. </param>
        /// <param name="descr"> The description. </param>
        public void Add(uint fcc, string descr) { Alts.Add(new AltFccInfo.Alt() { Fcc = fcc, Description = descr }); }

        /// <summary> Gets the alt. </summary> <param name="fcc"> The FourCC. </param> <returns> The alternative that corresponds to argument. </returns>
        public AltFccInfo.Alt GetAlt(uint fcc)
        {
            // For argument FourCC equal to original, the original alternative is returned.
            if(fcc == Original) return new Alt() { Fcc = fcc, Description = DOriginal };
            // Search in the standard alternatives.
            foreach(var ax in Alts) if (ax.Fcc == fcc) return ax;
            // Not found in standard alternatives, custom. Some arbitrary value is returned.
            return new Alt() { Fcc = fcc, Description = DCustom };
        }

        /// <summary> Gets all alternatives. </summary> <returns> All alternatives. </returns>
        public IEnumerable<Alt> GetAlts()
        {
            // The list always starts with the original and ends with a custom entry whose Fcc is
            // 0, so a UI can offer a free entry after the builtin ones.
            yield return new Alt() { Fcc = Original, Description = DOriginal };
            foreach (var ax in Alts) yield return ax;
            yield return new Alt() { Fcc = 0, Description = DCustom };
        }

        /// <summary> Translatable strings. </summary>
        static TransString DOriginal = "#Original"; static TransString DCustom = "#Custom";
    }
}
