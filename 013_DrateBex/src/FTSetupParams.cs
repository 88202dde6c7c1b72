/*
 * Returns named setup strings from a set loaded from GalsaToService on the first call and kept for
 * later calls; an unknown name gives null.
 */
using System.Collections.Generic;

namespace DrateBex
{
    public class FTSetupParams
    {
        private static Dictionary<string, string> Dictionary;
        public static string Value(string name)
        {
            if (Dictionary == null)
                Dictionary = GalsaToService.GetStrings("Software\\Privador-NSK\\ForwardTSoftware\\FTSetup_Params");
            string value;
            if (Dictionary.TryGetValue(name, out value))
                return value;
            return null;
        }
    }
}
