/*
 * Looks up a localized string through WPFLocalizeExtension using a prefixed key. It returns an
 * empty string when the key cannot be resolved or the lookup throws.
 */
using System;
using WPFLocalizeExtension.Extensions;

namespace SelmeVel.Localization
{
    public class Helper
    {
        public static string ResolveString(string locExtString, string prefix = "SelmeVel:Strings")
        {
            try
            {
                // The key is built as "prefix:key", so with the default prefix "Title_Main"
                // becomes "SelmeVel:Strings:Title_Main".
                LocExtension locExt_Err = new LocExtension(String.Format("{0}:{1}", prefix, locExtString));
                //
                String result;
                if (!locExt_Err.ResolveLocalizedValue(out result))
                {
                    result = String.Empty;
                }
                //
                return result;
            }
            catch 
            { 
                // Any exception from the lookup also yields an empty string, so callers such as
                // the title converter never see a throw.
                return String.Empty; 
            }
        }
    }
}
