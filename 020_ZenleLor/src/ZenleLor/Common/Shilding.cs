/*
 * Logs into a HASP feature and reports whether the licence is a trial, showing a one-time expiry
 * message, and turns strings into Base64 ciphertext. Start must run before CanWork, since the
 * trial check reads the stored session. Encode and Decode use the key's own encryption when a key
 * is present and logged in, and otherwise fall back to software Triple DES keyed from Vendor.Code.
 * Simple3Des derives its key and IV by hashing strings with SHA-256.
 */
using System;
using System.Linq;
using System.Text;
using Aladdin.HASP;
using System.Xml;
using System.Security.Cryptography;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Forms;



namespace ZenleLor.Common
{
    public static class Shilding
    {

        /// <summary>
        /// Returns 1 for a trial licence or when session info cannot be read, and 2 otherwise;
        /// throws NullReferenceException if Start was never called.
        /// </summary>
        public static int CanWork
        {
            get
            {
                int res = 1;
                using (RegistryKey Configuration = Registry.CurrentUser.OpenSubKey("Software\\BelnoTia\\ZenleLor"))
                {
                    if (Shilding.IsTrialPeriod)
                    {
                        res = 1; // триальный период
                    }
                    else
                        res = 2; // обычная работа
                }
                return res;
            }
        }

        private static Hasp _hasp = null;
        /// <summary>
        /// Cleared after the first trial message so it appears at most once per process.
        /// </summary>
        private static bool showmsg=true;

        private static bool IsTrialPeriod
        {
            get
            {
                string ErrorMsg = "";
                string hasp_info = null;
                string ses_inffo_doc = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><haspformat root=\"hasp_info\"><feature><attribute name=\"id\" /><element name=\"license\" /></feature></haspformat>";
                // A failed session query is treated as a trial.
                if (_hasp.GetSessionInfo(ses_inffo_doc, ref hasp_info) == HaspStatus.StatusOk)
                {
                    XmlDocument keyInfo = new XmlDocument();
                    keyInfo.LoadXml(hasp_info);

                    XmlNodeList hasp_list = keyInfo.GetElementsByTagName("license");
                    // Only the first license element is checked, case-insensitively; a missing
                    // license_type child throws NullReferenceException.
                    if (hasp_list.Count > 0 && hasp_list[0]["license_type"].InnerText.Equals("trial", StringComparison.CurrentCultureIgnoreCase))
                    {
                        //Триал-версия                                                      
                        ErrorMsg += String.Format((Thread.CurrentThread.CurrentUICulture.LCID == 1049)? "Программа работает в режиме ДЕМО\r\n": "Application work in the DEMO mode\r\n");
                        // total_time is in seconds and time_start in seconds since 1970, so
                        // 2592000 gives 30 days, and a start 12 days ago leaves 18.
                        int totalTime=Convert.ToInt32(hasp_list[0]["total_time"].InnerText) / 86400;
                        DateTime timeStart = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(hasp_list[0]["time_start"].InnerText));
                        int agoTime = totalTime - (int)(DateTime.Now - timeStart).TotalDays;
                        // UI culture LCID 1049 selects Russian text; its plural word is "дней" for
                        // 11–14, "день" for a last digit of 1, "дня" for 2–4 and "дней" otherwise,
                        // so 21 gives "день", 22 "дня", 18 "дней".
                        ErrorMsg += String.Format((Thread.CurrentThread.CurrentUICulture.LCID == 1049)? "Дата истечения триальной лицензии {0:dd MMMM yyyy} (через {1} {2}).": "The terminated date of trial version {0:dd MMMM yyyy} (after {1} days)", 
                                                  timeStart.AddDays(totalTime), totalTime-(int)Math.Round((DateTime.Now-timeStart).TotalDays), 
                                                  ((agoTime>10)&&(agoTime<15))? "дней":(((agoTime%10 <= 4) && (agoTime%10 != 0))?(((agoTime%10 == 1))? "день" : "дня") : "дней"));
                        if (!String.IsNullOrEmpty(ErrorMsg) && Shilding.showmsg)
                        {
                            Shilding.showmsg = false;
                            // The message is owned by the first open form, or has no owner if none
                            // is open.
                            System.Windows.Forms.MessageBox.Show(((System.Windows.Forms.Application.OpenForms.Count)>0)?(System.Windows.Forms.Application.OpenForms[0]):null, ErrorMsg, "Shilding");
                        }
                        return true;
                    }
                }
                else
                    return true;

                return false;
            }
        }

        private static int ft_id = 0;

        public static bool Start(int feature_id)
        {
            Shilding.ft_id = feature_id;
            // Replaces any earlier session without logging it out.
            _hasp = new Hasp(new HaspFeature(feature_id));

            if (_hasp.Login(Vendor.Code) == HaspStatus.StatusOk)
            {
               return true;
            }
            
            return false;
        }

        public static void Stop()
        {
            if (_hasp != null && _hasp.IsLoggedIn())
                _hasp.Logout();
        }

        /// <summary>
        /// The output format depends on whether a key was present and logged in, so Decode must run
        /// with the same key state to reverse it. A failed login or encryption falls back to Triple
        /// DES, and any exception is swallowed, returning an empty string. The local _hasp hides
        /// the static session field.
        /// </summary>
        public static string Encode(string PlainString, bool S3dOnly)
        {
            byte[] OrgBytes = Encoding.Unicode.GetBytes(PlainString);

            string EncryptedString = "";
            Hasp _hasp = null;
            try
            {
                if ( !S3dOnly )
                    _hasp = new Hasp(HaspFeature.Default);
                
                if ( !S3dOnly && _hasp.Login(Vendor.Code) == HaspStatus.StatusOk && _hasp.Encrypt(OrgBytes) == HaspStatus.StatusOk)
                {
                    EncryptedString = Convert.ToBase64String(OrgBytes);
                }
                else
                {
                    //Программная замена на S3DES
                    Simple3Des TripleDes = new Simple3Des(Vendor.Code);
                    EncryptedString=Convert.ToBase64String(TripleDes.EncryptData(OrgBytes));
                }
            }
            catch
            {
            }
            // Logout runs even when login failed, as long as a session object was created.
            if (_hasp!=null) _hasp.Logout();

            return EncryptedString;
        }

        public static string Decode(string EncryptedString, bool S3dOnly)
        {
            // Malformed Base64 throws here, before the try.
            byte[] OrgBytes = Convert.FromBase64String(EncryptedString);

            string DecryptedString = "";
            Hasp _hasp = null;
            try
            {
                if ( !S3dOnly )
                    _hasp = new Hasp(HaspFeature.Default);

                // Decode cannot tell which path produced the data: when a key is present and
                // decrypts successfully, that result is used.
                if ( !S3dOnly && _hasp.Login(Vendor.Code) == HaspStatus.StatusOk && _hasp.Decrypt(OrgBytes) == HaspStatus.StatusOk)
                {
                    DecryptedString = Encoding.Unicode.GetString(OrgBytes);
                }
                else
                {
                    //Программная замена на S3DES
                    Simple3Des TripleDes = new Simple3Des(Vendor.Code);
                    // Wrong key or data makes the final block fail; the exception is swallowed and
                    // an empty string is returned.
                    DecryptedString=Encoding.Unicode.GetString(TripleDes.DecryptData(OrgBytes));
                }
            }
            catch
            {
            }
            if (_hasp!=null) _hasp.Logout();

            return DecryptedString;
        }
    }

    /// <summary>
    /// Triple DES with the provider's default mode and padding, keyed by hashing a string so the
    /// same key string always reproduces the same cipher.
    /// </summary>
    public sealed class Simple3Des
    {
        private  byte[] TruncateHash(string key, int length)
        {
            SHA256Managed hash = new SHA256Managed();
            byte[] initialVectorBytes = Encoding.ASCII.GetBytes(key);
            byte[] hashBytes = hash.ComputeHash(initialVectorBytes);

            // Truncates the 32-byte SHA-256 digest to the requested length.
            Array.Resize(ref hashBytes, length);

            return hashBytes;
        }

        private TripleDESCryptoServiceProvider TripleDes = new TripleDESCryptoServiceProvider();
        
        public Simple3Des(string key)
        {
            // Initialize the crypto provider.
            TripleDes.Key = TruncateHash(key, TripleDes.KeySize/8);
            // The IV comes from hashing an empty string, so every instance shares the same IV.
            TripleDes.IV = TruncateHash("", TripleDes.BlockSize/8);
        }

        public byte[] EncryptData(byte[] plain)
        {
            MemoryStream OutStream = new MemoryStream();
            CryptoStream EncStream = new
            CryptoStream(OutStream,TripleDes.CreateEncryptor(),CryptoStreamMode.Write);

            // Write the encrypted data to a memory stream.
            EncStream.Write(plain, 0, plain.Length);
            // FlushFinalBlock writes the padded last block; without it the output would be short
            // of its final 8-byte block.
            EncStream.FlushFinalBlock();

            //Возвращаем массив байтов
            return OutStream.ToArray();
        }

        public byte[] DecryptData(byte[] encrypted)
        {
            MemoryStream OutStream = new MemoryStream();
            CryptoStream DecStream = new
            CryptoStream(OutStream, TripleDes.CreateDecryptor(),
            CryptoStreamMode.Write);
            DecStream.Write(encrypted, 0, encrypted.Length);
            // Throws CryptographicException when the padding does not check out, for example with
            // the wrong key.
            DecStream.FlushFinalBlock();

            //Возвращаем массив байтов
            return OutStream.ToArray();
        }
    }

    /// <summary>
    /// Code is passed to every HASP login and is also the key string for the Triple DES fallback.
    /// </summary>
    public class Vendor
    {
        public static string Code
        {
            get
            {
                return "HASP_VENDOR_CODE_PLACEHOLDER";
            }
        }
    }
}
