/*
 * Checks a HASP dongle licence for one feature and compares it with a mode stored in the database,
 * keeping the logged-in session in static fields for later use. Start must run first: it stores
 * the connection string, asks the key for licence info, collects matching key ids, logs in scoped
 * to those ids, then reads the stored mode through Decrypt, which needs that session. Encrypt and
 * Decrypt each open a second, short session on the same physical key by id and log it out before
 * returning. Stop closes the main session.
 */
using System;
using System.Linq;
using System.Text;
using Aladdin.HASP;
using System.Xml;
using System.Data.SqlClient;
using System.Data;

namespace ZenleLor.Common
{
    // 0 - не получили данных о режиме
    // 1 - учебный
    // 2 - полный
    // отрицательный - оказались не в том режиме, который нужен, выключаем hasp

    public static class Shild
    {
        /// <summary>
        /// Main session opened by Start; Encrypt and Decrypt return an empty string while it is
        /// null or logged out.
        /// </summary>
        private static Hasp _hasp = null;
        private static string _cs="";
        /// <summary>
        /// Holds a negative pending code until the login in Start succeeds, at which point the sign
        /// is flipped.
        /// </summary>
        private static int startmode = 0;

        /// <summary>
        /// ScopeFeature takes the feature id, ScopeHASP takes a run of hasp elements, and GetInfo
        /// asks for each feature's disabled and license attributes plus its key id and type.
        /// </summary>
        private const string ScopeFeature = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope><feature id = ""{0}"" /></haspscope>";
        private const string ScopeHASP = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope>{0}</haspscope>";
        private const string GetInfo = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspformat root=""hasp_info""><feature><attribute name=""disabled"" /><attribute name=""license"" /><hasp><attribute name=""id"" /><attribute name=""type"" /></hasp></feature></haspformat>";

        public static bool Start(int feature_id,string ConnectionString)
        {
            _cs = ConnectionString;
            string license = null;

            // let's look for feature availability
            
            if (Hasp.GetInfo(String.Format(ScopeFeature, feature_id), GetInfo, Vendor.Code, ref license) != HaspStatus.StatusOk)
            { return false; }
            
            // gainf access to the device only if dongle is not disabled
            XmlDocument keyInfo = new XmlDocument();
            keyInfo.LoadXml(license);
            string scopestr = "";
            // Enabled perpetual licences are tried first (pending -1); only if there are none are
            // other enabled licences tried (pending -2); with neither, startmode is 0 and Start
            // returns false.
            XmlNodeList hasps = keyInfo.SelectNodes(@"hasp_info/feature[@disabled=""false"" and @license_type=""perpetual""]/hasp");
            startmode = -1;
            if (hasps.Count == 0)
            {
                startmode = -2;
                hasps = keyInfo.SelectNodes(@"hasp_info/feature[@disabled=""false"" and @license_type!=""perpetual""]/hasp");
                if (hasps.Count == 0)
                {
                    startmode = 0;
                    return false;
                }
            }
            // The scope names every matching key, so keys 10 and 20 give <hasp id="10" /><hasp
            // id="20" /> inside haspscope.
            foreach (XmlNode node in hasps)
            {
                scopestr += String.Format(@"<hasp id=""{0}"" />", node.Attributes["id"].Value);
            }
            _hasp = new Hasp(new HaspFeature(feature_id));
            if ( _hasp.Login(Vendor.Code, String.Format(ScopeHASP, scopestr)) == HaspStatus.StatusOk)
            {
                // -1 becomes 1 for a perpetual licence and -2 becomes 2 otherwise.
                startmode = -startmode;
                int BeginYear = 0;
                using (SqlConnection cn=new SqlConnection(ConnectionString))
                {
                    string mode = "";
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        cn.Open();
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = "SELECT value FROM sys.extended_properties WHERE Name='Mode_DB' and class=0 and major_id=0 and minor_id=0";
                        try
                        {
                            // A missing property makes ExecuteScalar return null and ToString
                            // throw, so the catch leaves mode empty; Decrypt also yields an empty
                            // string on any failure.
                            mode = Shild.Decrypt(cmd.ExecuteScalar().ToString());
                        }
                        catch
                        {
                            mode = "";
                        }
                        if (!mode.StartsWith("TRIAL") && !mode.Equals("FULL"))
                        {
                            cmd.CommandText = "SELECT Count(*) FROM clipdel";
                            BeginYear = ((int)cmd.ExecuteScalar());
                            // The custom format pads the row count to four digits after the
                            // literal prefix, so a count of 7 gives "TRIAL0007".
                            string bmode = BeginYear.ToString("TRIAL0000");
                        }
                    }
                    // Only startmode 2 with a mode that is neither "FULL" nor prefixed "TRIAL"
                    // reaches the rejection: for example, startmode 2 with an empty mode sets -3
                    // and logs out, while startmode 2 with "FULL" skips the outer test.
                    if (startmode == 1 || !mode.Equals("FULL"))
                    {
                        if ((startmode == 1 && !mode.Equals("FULL")) || (startmode == 2 && !mode.StartsWith("TRIAL")))
                        {
                            if (startmode == 2)
                            {
                                startmode = -3;
                                if (_hasp.IsLoggedIn())
                                    _hasp.Logout();
                                return false;
                            }
                        }
                    }
                    cn.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Logout errors are swallowed so shutdown continues even if the key was removed.
        /// </summary>
        public static void Stop()
        {
            try
            {
                if (_hasp != null && _hasp.IsLoggedIn())
                    _hasp.Logout();
            }
            catch { }
        }

        public static string Encrypt(string str)
        {
            string rslt = "";
            if (_hasp != null && _hasp.IsLoggedIn())
            {
                // get HASP id from key for scope in session
                string scopestr = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspformat root=""hasp_info""><hasp><attribute name=""id"" /></hasp></haspformat>";
                string license = null;
                // Reads the id of the key behind the main session so the second login below
                // targets that same key.
                _hasp.GetSessionInfo(scopestr, ref license);
                XmlDocument keyInfo = new XmlDocument();
                keyInfo.LoadXml(license);
                XmlNode hasp_node = keyInfo.SelectSingleNode(@"hasp_info/hasp");
                if (hasp_node != null)
                {
                    // only work if its the same dongle
                    string scope = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope><hasp id=""{0}"" /></haspscope>";

                    scope = String.Format(scope, hasp_node.Attributes["id"].Value);

                    Hasp hasp = new Hasp(HaspFeature.Default);

                    if (hasp.Login(Vendor.Code, scope) == HaspStatus.StatusOk)
                    {
                        // Wraps the text as "length|text", padded with '+' to at least 8
                        // characters, then UTF-16 encodes it; "ab" becomes "2|ab++++", 16 bytes,
                        // which the key encrypts in place.
                        byte[] it = System.Text.Encoding.Unicode.GetBytes(String.Format("{0}|{1}", str.Length, str).PadRight(8,'+'));
                        if (hasp.Encrypt(it) == HaspStatus.StatusOk)
                        {
                            rslt = Convert.ToBase64String(it);
                        }
                    }
                    // The temporary session is closed whether or not encryption succeeded.
                    if (hasp.IsLoggedIn())
                        hasp.Logout();
                }
            }
            return rslt;
        }

        public static string Decrypt(string str)
        {
            string rslt = "";
            if (_hasp != null && _hasp.IsLoggedIn())
            {
                // get HASP id from key for scope in session
                string scopestr = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspformat root=""hasp_info""><hasp><attribute name=""id"" /></hasp></haspformat>";
                string license = null;
                _hasp.GetSessionInfo(scopestr, ref license);
                XmlDocument keyInfo = new XmlDocument();
                keyInfo.LoadXml(license);
                XmlNode hasp_node = keyInfo.SelectSingleNode(@"hasp_info/hasp");
                if (hasp_node != null)
                {
                    // only work if its the same dongle
                    string scope = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope><hasp id=""{0}"" /></haspscope>";

                    scope = String.Format(scope, hasp_node.Attributes["id"].Value);

                    Hasp hasp = new Hasp(HaspFeature.Default);

                    if (hasp.Login(Vendor.Code, scope) == HaspStatus.StatusOk)
                    {
                        // Malformed Base64 throws here, outside the try below.
                        byte[] it = Convert.FromBase64String(str);
                        if (hasp.Decrypt(it) == HaspStatus.StatusOk)
                        {
                            string bit = System.Text.Encoding.Unicode.GetString(it);
                            try
                            {
                                // The length before '|' says how many characters to keep, which
                                // drops the '+' padding: "2|ab++++" gives pos 1 and length 2, so
                                // "ab"; a missing '|' or bad number falls into the catch and
                                // yields an empty string.
                                int pos = bit.IndexOf('|');
                                rslt = bit.Substring(pos + 1, Convert.ToInt32(bit.Substring(0, pos)));
                            }
                            catch
                            {
                                rslt = "";
                            }
                        }
                    }
                    if (hasp.IsLoggedIn())
                        hasp.Logout();
                }
            }
            return rslt;
        }
    }
}
