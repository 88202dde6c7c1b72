/*
 * Builds a diagnostic report as one HTML string: GetFDOInfo keeps only the digits of the requested
 * instance, then appends sections in a fixed order. The sections are OS data from WMI, installed
 * .NET Frameworks from the machine registry, HASP key info from GetHaspInfo, versions of three
 * executables from FindFile, and then one block per configured instance from the current-user
 * registry. Each instance block lists its registry values, resolves its connection string through
 * Decode, sizes the archive drive, and dumps several database tables. Most sections catch their
 * own exceptions and write a message instead, so a failure in one section does not stop the
 * sections before it. RegistryWow64 opens keys in the 64-bit registry view through P/Invoke and
 * wraps the native handles back into RegistryKey objects by reflection.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Aladdin.HASP;

namespace ZenleLorSaveInfo
{
    /// <summary>
    /// The fixed GUID gives COM interop a stable interface identity, and FDOInfo returns the same
    /// report as GetFDOInfo with an empty instance.
    /// </summary>
    [Guid("6146F19A-3B72-4AC7-B76B-BF4FDA920E20")]
    public interface IFDOSaveInfo
    {
        /// <summary>
        /// COM callers pass Instance as a BSTR, and only its decimal digits are used.
        /// </summary>
        string GetFDOInfo([In, MarshalAs(UnmanagedType.BStr)]string Instance);
        string FDOInfo { get; }
    }

    /// <summary>
    /// The fixed GUID gives the class a stable COM identity, and the parameterless constructor lets
    /// COM create it.
    /// </summary>
    [Guid("722821D1-E6EB-4B83-B11F-D4F2D8CE6A3B")]
    public class FDOSaveInfoClass : IFDOSaveInfo
    {
        /// <summary>
        /// An empty instance makes the report read "Instance not selected", and no instance is
        /// marked as executed, because both branches of the match test fail for an empty string.
        /// </summary>
        public string FDOInfo { get { return GetFDOInfo(string.Empty);  } }

        /// <summary>
        /// The root passed in is the trimmed drive root such as "D:", and the three outputs receive
        /// byte counts that the archive section scales to GB, MB, KB or B.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, [Out] out ulong lpFreeBytesAvailable, [Out] out ulong lpTotalNumberOfBytes, [Out] out ulong lpTotalNumberOfFreeBytes);
        public FDOSaveInfoClass() { }

        /// <summary>
        /// Collects every section into Out by string concatenation and returns it, so the output
        /// order is the order of the steps below.
        /// </summary>
        public string GetFDOInfo(string Instance)
        {
            // Оставляем только номер в Instance
            string tmp = "";
            // Keeps only the characters '0' to '9' in order, so "#12 (main)" becomes "12" and a
            // string without digits becomes empty.
            foreach (char ch in Instance.ToCharArray())
            {
                if (('0') <= ch && ch <= ('9'))
                    tmp += ch.ToString();
            }
            Instance = tmp;

            string Out="<H2>Information about OS</H2>\r\n<TABLE>\r\n";
            // The outer catch covers the searcher itself, while the per-property catches below
            // cover single missing fields.
            try
            {
            ManagementObjectSearcher osSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_OperatingSystem");
            // Each returned OS object appends its own set of rows to the same table.
            foreach (ManagementObject mo in osSearcher.Get())
            {
                string Caption = "";
                string Version = "";
                string OSArchitecture = "";
                string CSDVersion = "";
                // Each property is read in its own try, so a missing or null property leaves an
                // empty string instead of dropping the whole row.
                try { Caption = mo["Caption"].ToString(); }
                catch { };
                try { Version = mo["Version"].ToString(); }
                catch { };
                try { OSArchitecture = mo["OSArchitecture"].ToString(); }
                catch { };
                try { CSDVersion = mo["CSDVersion"].ToString(); }
                catch { };
                try
                {
                    // The placeholder order puts caption, architecture and service pack first and
                    // the version last, with a single space between each part.
                    Out = Out + string.Format("\t<TR><TD>OS:<TD>{0} {2} {3} Version: {1}</TR>\r\n", Caption, Version, OSArchitecture, CSDVersion);
                }
                catch { };
                try
                {
                    // The raw WMI value is formatted directly, and a null value prints as an empty
                    // cell because string.Format renders null as empty.
                    Out = Out + string.Format("\t<TR><TD>Country Code:<TD>{0}</TR>\r\n", mo["CountryCode"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>Language:<TD>{0}</TR>\r\n", mo["OSLanguage"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>Free Physical Memory:<TD>{0}</TR>\r\n", mo["FreePhysicalMemory"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>Free Virtual Memory:<TD>{0}</TR>\r\n", mo["FreeVirtualMemory"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>Status:<TD>{0}</TR>\r\n", mo["Status"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>System Device:<TD>{0}</TR>\r\n", mo["SystemDevice"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>System Directory:<TD>{0}</TR>\r\n", mo["SystemDirectory"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>System Drive:<TD>{0}</TR>\r\n", mo["SystemDrive"]);
                }
                catch { };
                try
                {
                    Out = Out + string.Format("\t<TR><TD>Windows Directory:<TD>{0}</TR>\r\n", mo["WindowsDirectory"]);
                }
                catch { };
            };
            }
            catch
            {
                // WMI is missing (e.g. under Mono): the OS table stays empty.
                Out = Out + "\t<TR><TD>Can't collected information about OS.</TR>\r\n";
            }
            // The table is closed even when the catch above ran, so the HTML stays balanced.
            Out = Out + "</TABLE>\r\n";

            Out = Out + "\r\n<H2>Information about .NET Frameworks:</H2>\r\n";
            // The key is opened read-only and is null when absent, which selects the "don't
            // installed" message instead of the loop.
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP", false))
            {
                if (ndpKey != null )
                {
                    // Each row pairs the subkey name under NDP with the label that is printed, for
                    // example the subkey "v4\full" is shown as "4 (full)".
                    string[,] Pr = { { "v2.0.50727", "2.0" }, { "v3.0", "3.0" }, { "v3.5", "3.5" }, { @"v4\client", "4 (client)" }, { @"v4\full", "4 (full)" } };
                    // GetLongLength(0) is the number of rows, which is five here, so every pair is
                    // checked.
                    for (int i = 0; i < Pr.GetLongLength(0); i++)
                    {
                        using (RegistryKey ndpProfile = ndpKey.OpenSubKey(Pr[i, 0], false))
                        {
                            if (ndpProfile != null)
                            {
                                // An Install value of 1 marks the profile as present, and a
                                // missing value defaults to 0, so the profile is then skipped.
                                if (Convert.ToInt32(ndpProfile.GetValue("Install", 0)) == 1)
                                {
                                    // With Version "x" and SP 1 under v3.5 the line reads
                                    // "Installed .NET 3.5 Version x with SP 1", while an SP of 0
                                    // adds no suffix.
                                    Out = Out + string.Format("Installed .NET {2} Version {0}{1}<BR>\r\n", ndpProfile.GetValue("Version", ""), Convert.ToInt32(ndpProfile.GetValue("SP", 0)) > 0 ? " with SP " + ndpProfile.GetValue("SP", 0).ToString() : "", Pr[i, 1]);
                                }
                                ndpProfile.Close();
                            }
                        }
                    }
                    ndpKey.Close();
                }
                else
                    Out = Out + "Any .NET Frameworks with version >=2.0 don't installed<BR>\r\n";
            }

            try
            {
                // Exceptions from the HASP library are turned into a heading here, while non-OK
                // status codes come back as text from GetHaspInfo.
                Out = Out + "<H2>HASP</H2>\r\n" + GetHaspInfo() + "\r\n";
            }
            catch
            {
                Out = Out + "<H2>Can't collected information about HASP.</H2>\r\n";
            }

            // Each call looks up one executable named ZenleLor plus the given suffix.
            Out = Out + "<H2>Information about programs from ZenleLor</H2>\r\n" + FindFile("List") + FindFile("Movie") + FindFile("Templates") + "\r\n";

            // Echoes the digits-only instance, which is later compared against the subkey names.
            Out = Out + (string.IsNullOrEmpty(Instance) ? "<H3>Instance not selected" : "<H3>Selected instance #" + Instance) + "</H3>\r\n";
            try
            {
                // Every instance lives under this current-user key, and a null key means no
                // instance is configured.
                using (RegistryKey OpenBaseKey = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-Nsk\\ZenleLor"))
                {
                    string ConnectionString = "";
                    if (OpenBaseKey != null)
                    {
                        // Slot 0 stays empty to stand for the base key itself, so the default
                        // instance is processed first, and subkeys "2" and "3" give the array ["",
                        // "2", "3"].
                        string[] tmpNames = new string[OpenBaseKey.SubKeyCount + 1];
                        tmpNames[0] = "";
                        if (OpenBaseKey.SubKeyCount > 0)
                            OpenBaseKey.GetSubKeyNames().CopyTo(tmpNames, 1);
                        foreach (string ValueName in tmpNames)
                        {
                            // An empty name opens the base key again, while any other name opens
                            // the base key plus "\" plus that name.
                            using (RegistryKey CtrlKey = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-Nsk\\ZenleLor" + (String.IsNullOrEmpty(ValueName) ? "" : "\\" + ValueName)))
                            {
                                // Resetting here stops one instance's connection string from
                                // carrying over into the next instance's database query.
                                ConnectionString = "";
                                if (string.IsNullOrEmpty(ValueName))
                                    Out = Out + "<H2>Default Instance";
                                else
                                    Out = Out + "<H2>Instance #" + ValueName;
                                // Because && binds tighter than ||, this reads as (a named subkey
                                // equal to the selected instance) or (the default key and instance
                                // "1"), so "1" marks the default and "2" marks subkey "2".
                                if (!string.IsNullOrEmpty(ValueName) && !string.IsNullOrEmpty(Instance) && ValueName == Instance || string.IsNullOrEmpty(ValueName) && Instance.Equals("1"))
                                    Out = Out + " - Executed instance";
                                Out = Out + "</H2>\r\n";
                                // Every value of the instance key becomes one output line, and two
                                // names get extra handling first.
                                foreach (string name in CtrlKey.GetValueNames())
                                {
                                    // The kind name is printed after the value name, for example
                                    // String or DWord.
                                    string type = CtrlKey.GetValueKind(name).ToString();
                                    string data = CtrlKey.GetValue(name).ToString();
                                    string info = "";
                                    // The value is used as is when it already contains "Data
                                    // Source", otherwise it is decoded with Triple DES alone, and
                                    // failing that with the HASP key before falling back to Triple
                                    // DES.
                                    if (name.Equals("Connection String", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        if (data.IndexOf("Data Source", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                            ConnectionString = data;
                                        else
                                        {
                                            // Decode returns an empty string on any internal
                                            // failure, so the "Data Source" test fails and the
                                            // next attempt runs.
                                            string S3Dec = Decode(data, true);
                                            if (S3Dec.IndexOf("Data Source", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                            {
                                                ConnectionString = S3Dec;
                                                data = S3Dec;
                                            }
                                            else
                                            {
                                                // This second attempt tries the HASP key first, and
                                                // Decode falls back to Triple DES inside if HASP
                                                // login or decryption fails.
                                                data = Decode(data, false);
                                                if (data.IndexOf("Data Source", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                                    ConnectionString = data;
                                                else
                                                    ConnectionString = "";
                                            }
                                        }
                                        // Only the printed text has its Password replaced, while
                                        // ConnectionString keeps the real value for the query
                                        // below, and text the builder cannot parse throws to the
                                        // outer catch.
                                        data = new SqlConnectionStringBuilder(data) { Password = "*HIDDEN*" }.ConnectionString;
                                    }
                                    if (name.Equals("Path to archive", StringComparison.CurrentCultureIgnoreCase))
                                    {

                                        // GetFullPath followed by GetPathRoot gives "D:\" for a
                                        // local path, and trimming the backslash leaves "D:", the
                                        // form both WMI Name and GetDiskFreeSpaceEx receive here.
                                        String root = Path.GetPathRoot(Path.GetFullPath(data)).TrimEnd('\\');
                                        // Paths that start with "\\" skip the WMI drive lookup,
                                        // since they have no drive letter to match.
                                        if (!data.StartsWith(@"\\"))
                                        try
                                        {
                                        // Backslashes and single quotes are escaped for the WQL
                                        // string literal, so the root "D:" is matched against
                                        // Win32_LogicalDisk.Name.
                                        using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Providername FROM Win32_LogicalDisk WHERE Name = '" + root.Replace("\\", "\\\\").Replace("'", "\\'") + "'"))
                                        {
                                            ManagementObjectCollection oResults = oSearcher.Get();

                                            if (oResults != null)
                                            { 
                                                foreach (ManagementObject oItem in oResults)
                                                {
                                                    try
                                                    {
                                                        // A non-empty ProviderName shows the network target
                                                        // of a mapped drive followed by the path after its
                                                        // first three characters, the drive prefix such as
                                                        // "Z:\".
                                                        string ProviderName = oItem["Providername"] == null ? string.Empty : oItem["Providername"].ToString();
                                                        if (!string.IsNullOrEmpty(ProviderName))
                                                            info = " (\"" + ProviderName.ToString() + data.Substring(3) + "\")";
                                                        else
                                                            info = " (LOCAL)";
                                                    }
                                                    catch
                                                    {
                                                        info = "";
                                                    }
                                                }
                                            }
                                        }
                                        }
                                        catch
                                        {
                                            // No WMI here: the provider is not shown.
                                        }

                                        // All three sizes start as "N/A" and keep that text if the
                                        // native call throws.
                                        ulong FreeBytesAvailable, TotalBytes, TotalFreeBytes;
                                        string strTFA = "N/A", strTB = "N/A", strTTFA = "N/A";
                                        try
                                        {
                                            GetDiskFreeSpaceEx(root, out FreeBytesAvailable, out TotalBytes, out TotalFreeBytes);
                                            // The largest unit the value reaches is used with
                                            // integer division, so 5368709120 bytes gives "5GB"
                                            // and 1610612736 bytes gives "1GB".
                                            if (FreeBytesAvailable >= 1024 * 1024 * 1024)
                                                strTFA = Convert.ToString(FreeBytesAvailable / (1024 * 1024 * 1024)) + "GB";
                                            else if (FreeBytesAvailable >= 1024 * 1024)
                                                strTFA = Convert.ToString(FreeBytesAvailable / (1024 * 1024)) + "MB";
                                            else if (FreeBytesAvailable >= 1024)
                                                strTFA = Convert.ToString(FreeBytesAvailable / 1024) + "KB";
                                            else strTFA = FreeBytesAvailable.ToString() + "B";

                                            // Total drive size is scaled with the same GB, MB, KB
                                            // or B rule.
                                            if (TotalBytes >= 1024 * 1024 * 1024)
                                                strTB = Convert.ToString(TotalBytes / (1024 * 1024 * 1024)) + "GB";
                                            else if (TotalBytes >= 1024 * 1024)
                                                strTB = Convert.ToString(TotalBytes / (1024 * 1024)) + "MB";
                                            else if (TotalBytes >= 1024)
                                                strTB = Convert.ToString(TotalBytes / 1024) + "KB";
                                            else strTB = TotalBytes.ToString() + "B";

                                            // Total free space is scaled with the same rule.
                                            if (TotalFreeBytes >= 1024 * 1024 * 1024)
                                                strTTFA = Convert.ToString(TotalFreeBytes / (1024 * 1024 * 1024)) + "GB";
                                            else if (TotalFreeBytes >= 1024 * 1024)
                                                strTTFA = Convert.ToString(TotalFreeBytes / (1024 * 1024)) + "MB";
                                            else if (TotalFreeBytes >= 1024)
                                                strTTFA = Convert.ToString(TotalFreeBytes / 1024) + "KB";
                                            else strTTFA = TotalFreeBytes.ToString() + "B";
                                        }
                                        catch { }
                                        // The sizes are printed in the order total, total free,
                                        // then free available to the caller.
                                        info = info + string.Format("(All:{0}, Free total:{1}, Free available:{2} ",
                                            strTB,
                                            strTTFA,
                                            strTFA);

                                        // The structure note is added only when neither the
                                        // "video" nor the "audio" subfolder exists under the
                                        // archive path.
                                        if (!Directory.Exists(data.TrimEnd('\\') + @"\video") && !Directory.Exists(data.TrimEnd('\\') + @"\audio"))
                                            info = info + @"[Structure not created]";
                                    }
                                    // Each value is printed as "name":Kind = "data" followed by
                                    // any info, where data is already masked for the connection
                                    // string.
                                    Out = Out + string.Format("\"{0}\":{1} = \"{2}\"{3}<BR>\r\n", name, type, data, info);
                                }
                                Out = Out + @"<H3>Information from DataBase:</H3>
";
                                // Database errors are caught per instance, and an empty
                                // ConnectionString makes Open throw, which is then reported as an
                                // Exception line.
                                try
                                {
                                    using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
                                    {
                                        sqlConnection.Open();
                                        // One command object is reused for all four queries by
                                        // changing CommandText, and each reader is closed before
                                        // the next execute because a connection without MARS
                                        // allows only one open reader.
                                        using (SqlCommand cmd = new SqlCommand("SELECT @@Version", sqlConnection))
                                        {
                                            Out = Out + cmd.ExecuteScalar().ToString() + @"<BR>
<B>Config:</B><BR><TABLE>
";
                                            cmd.CommandText = "SELECT * FROM Config";
                                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                                            {
                                                while (dataReader.Read())
                                                {
                                                    // The Config table is expected to have Key and Value
                                                    // columns, and each row becomes one table row.
                                                    Out = Out + string.Format("<TR><TD>{0}<TD>\"{1}\"</TR>\r\n", dataReader["Key"].ToString(), dataReader["Value"].ToString());
                                                }
                                                dataReader.Close();
                                            }
                                            Out = Out + @"</TABLE>
<B>FourCC codes:</B><BR>
<TABLE>
";
                                            // A type of 1 is labelled audio, and any other value,
                                            // including NULL, is labelled video.
                                            cmd.CommandText = "SELECT fourcc, CASE WHEN [type]=1 THEN 'audio' ELSE 'video' END AS tp FROM Allow_FourCC";
                                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                                            {
                                                while (dataReader.Read())
                                                {
                                                    Out = Out + string.Format("<TR><TD>\"{0}\"<TD>\"{1}\"</TR>\r\n", dataReader["fourcc"].ToString(), dataReader["tp"].ToString());
                                                }
                                                dataReader.Close();
                                            }
                                            Out = Out + @"</TABLE>
<B>Channels:</B>
<TABLE>
";
                                            cmd.CommandText = "SELECT * FROM Channels";
                                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                                            {
                                                while (dataReader.Read())
                                                {
                                                    // Each channel row shows its id, name and standart
                                                    // columns.
                                                    Out = Out + string.Format("<TR><TD>{0}<TD>{1}<TD>{2}</TR>\r\n", dataReader["id"].ToString(), dataReader["name"].ToString(), dataReader["standart"].ToString());
                                                }
                                                dataReader.Close();
                                            }
                                            Out = Out + @"</TABLE>
";
                                        }
                                        sqlConnection.Close();
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    // Only the message is appended, and the loop then continues
                                    // with the next instance.
                                    Out = Out + "Exception: " + Ex.Message + "\r\n";
                                }
                                // A horizontal rule separates the blocks of consecutive instances.
                                Out = Out + @"<HR>
";
                                CtrlKey.Close();
                            }
                        }
                    }
                    else
                        Out = Out + "Information about Instaces of Forward Office not exists.";
                }
            }
            catch (Exception Ex)
            {
                // An exception that escapes the instance loop ends this section, and the instances
                // after it are not reported.
                Out = Out + "Exception: " + Ex.Message;
            }

            // Returns the concatenated HTML.
            return Out;
        }

        /// <summary>
        /// Finds the install folder from an uninstall entry in the 64-bit registry view, builds the
        /// executable path from the fixed prefix plus fn, and reports its version, a not-found line
        /// or a missing-folder line.
        /// </summary>
        private string FindFile(string fn)
        {
            string Out = "";
            RegistryKey Uninstall = null;
            string AddPath = "";

            try
            {
                // RegistryWow64.OpenSubKey throws when the key cannot be opened, so the catch then
                // tries the second uninstall entry.
                Uninstall = RegistryWow64.OpenSubKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\ForwardOffice_is1", false, RegistryWow64.RegWow64Options.KEY_WOW64_64KEY);
            }
            catch
            {
                try
                {
                    Uninstall = RegistryWow64.OpenSubKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\ForwardOfficeFull_is1", false, RegistryWow64.RegWow64Options.KEY_WOW64_64KEY);
                    // AddPath is set only after the second key opens, and it adds a subfolder that
                    // the executable lives under for that entry.
                    AddPath = @"\ForwardOffice";
                }
                catch
                {
                }
            }

            // Both the key and its InstallLocation value must exist, otherwise the "Can't detected
            // install folder" line is returned.
            if (Uninstall != null && Uninstall.GetValue("InstallLocation") != null)
            {
                // Trailing backslashes are trimmed so that exactly one separator sits before
                // AddPath or the file name.
                string FileName = Uninstall.GetValue("InstallLocation").ToString().TrimEnd('\\') + AddPath + @"\ZenleLor" + fn + ".exe";
                if (File.Exists(FileName))
                {
                    try
                    {
                        // LoadFile succeeds only for a managed assembly, and the assembly version
                        // from its name is reported.
                        Assembly FAsm = Assembly.LoadFile(FileName);
                        Out = "Program \"" + FileName + "\". Version " + FAsm.GetName().Version.ToString() + "<BR>\r\n";
                    }
                    catch
                    {
                        // For a file LoadFile rejects, the ProductVersion from its file version
                        // resource is shown instead.
                        string FVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(FileName).ProductVersion;
                        Out = "Program \"" + FileName + "\" is not .NET application. Version " + FVersion + ".<BR>\r\n";
                    }
                }
                else
                    Out = "Program \"" + FileName + "\" not found.<BR>\r\n";
            }
            else
                Out = "Can't detected install folder for \"ZenleLor" + fn + ".exe\"<BR>\r\n";

            // The key is closed on every path, including the ones where no file was found.
            if (Uninstall != null) Uninstall.Close();
            return Out;
        }

        /// <summary>
        /// Turns a base64 value into text, either by HASP decryption in place or with Simple3Des,
        /// and returns an empty string when decryption fails.
        /// </summary>
        private static string Decode(string EncryptedString, Boolean S3dOnly)
        {
            // The base64 parse sits outside the try, so an invalid value throws FormatException to
            // the caller, which in GetFDOInfo is the outer catch.
            byte[] baKey = Convert.FromBase64String(EncryptedString);
            string Output = "";
            Hasp vendorHasp = null;

            try
            {
                // The HASP object is created only when S3dOnly is false, so vendorHasp stays null
                // on the Triple DES-only path.
                if (!S3dOnly)
                {
                    HaspFeature FR = HaspFeature.Default;
                    vendorHasp = new Hasp(FR);
                }

                // Short-circuit order matters here: S3dOnly skips the HASP calls entirely, and
                // otherwise login must succeed before Decrypt overwrites baKey in place.
                if (!S3dOnly && vendorHasp.Login(Vendor.Code) == HaspStatus.StatusOk && vendorHasp.Decrypt(baKey) == HaspStatus.StatusOk)
                    Output = Encoding.Unicode.GetString(baKey);
                else
                {
                    // The Triple DES key is derived from the same vendor code that is used for
                    // HASP login.
                    Simple3Des TripleDes = new Simple3Des(Vendor.Code);
                    // The plaintext bytes are read as UTF-16 little-endian text through
                    // Encoding.Unicode.
                    Output = Encoding.Unicode.GetString(TripleDes.DecryptData(baKey));
                }

            }
            catch
            {
            }

            // Logout runs after both success and failure whenever a HASP object was created.
            if (vendorHasp != null)
                vendorHasp.Logout();
            // An empty string signals failure to the caller, which tests the result for "Data
            // Source".
            return Output;
        }

        /// <summary>
        /// Logs into the HASP key with feature 0, requests the license data of each feature via the
        /// XML format query, and returns the result HTML-escaped or a status line.
        /// </summary>
        private string GetHaspInfo()
        {
            // Пример генерируемого запроса:
            String Query = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
            "<haspformat root=\"hasp_info\">" +
            "<feature><attribute name=\"id\" /><element name=\"license\" />" +
            "</feature>" +
            "</haspformat>";

            //Генерация кода для доступа к ключу:
            String vendorCode = Vendor.Code;

            // GetSessionInfo fills Info through the ref parameter.
            String Info = null;

            //Подключение к ключу
            var vendorHasp = new Hasp(new HaspFeature(0));
            // The status of this login is reused to hold the result of the session query below.
            var loginStatus = vendorHasp.Login(vendorCode);
            if (loginStatus != HaspStatus.StatusOk)
            {
                // This returns before Logout, because no session was opened.
                return string.Format("N/A: (Status: {0})<BR>\r\n", loginStatus);
            }

            // Получение информации из ключа:
            loginStatus = vendorHasp.GetSessionInfo(Query, ref Info);

            //Закрыть соединение с ключом
            vendorHasp.Logout();

            // Выдача результата
            if (loginStatus == HaspStatus.StatusOk)
            {
                // The angle brackets are escaped so that the returned XML shows as text in the
                // HTML report.
                return Info.Replace("<", "&lt;").Replace(">", "&gt");
            }
            else
            {
                // On failure the status is shown along with whatever Info holds, escaped in the
                // same way.
                return string.Format("N/A: (Status: {0})<BR>\r\n Info:{1}", loginStatus, Info.Replace("<", "&lt;").Replace(">", "&gt"));
            }
        }

        /*
        Simplyfied version of Triple Des
        see online help at:
        http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfsystemsecuritycryptographytripledescryptoserviceproviderclasstopic.asp
        */
        private sealed class Simple3Des
        {
            /// <summary>
            /// The provider keeps its default mode and padding, and only the key and IV are set in
            /// the constructor.
            /// </summary>
            private TripleDESCryptoServiceProvider TripleDes = new TripleDESCryptoServiceProvider();

            /// <summary>
            /// The key is the first KeySize/8 bytes of the SHA-256 of the string (24 bytes for the
            /// default 192-bit size), and the IV is the first 8 bytes of the SHA-256 of an empty
            /// string.
            /// </summary>
            public Simple3Des(string key)
            {
                // Initialize the crypto provider.
                TripleDes.Key = TruncateHash(key, TripleDes.KeySize / 8);
                TripleDes.IV = TruncateHash("", TripleDes.BlockSize / 8);
            }

            /// <summary>
            /// Writes the ciphertext through a decryptor into a memory stream and returns the
            /// plaintext bytes.
            /// </summary>
            public byte[] DecryptData(byte[] encrypted)
            {
                // Create the stream.
                MemoryStream ms = new MemoryStream();
                // Create the decoder to write to the stream.
                CryptoStream decStream = new CryptoStream(ms, TripleDes.CreateDecryptor(), CryptoStreamMode.Write);

                // Use the crypto stream to write the byte array to the stream.
                decStream.Write(encrypted, 0, encrypted.Length);
                // FlushFinalBlock processes the last block and removes padding, and it throws a
                // CryptographicException on a wrong key or bad data, which Decode catches.
                decStream.FlushFinalBlock();

                return ms.ToArray();
            }

            /// <summary>
            /// Return a length-byte array containing the hashed version of key,
            /// by padding characters with H(key) and then truncating the first
            /// length bytes. The length must be no greater than the number of
            /// bytes of a sha-256 hash (32).
            /// </summary>
            private byte[] TruncateHash(string key, int length)
            {
                // The SHA-256 output is 32 bytes, so a length of 24 truncates it and a length
                // above 32 would pad it with zeros through Array.Resize.
                SHA256Managed sha256 = new SHA256Managed();

                // Hash the key.
                byte[] keyBytes = Encoding.ASCII.GetBytes(key);
                // Encoding.ASCII turns each non-ASCII character into '?' before hashing.
                byte[] hash = sha256.ComputeHash(keyBytes);

                // Truncate or pad the hash.
                Array.Resize<byte>(ref hash, length);
                return hash;
            }
        }

        /// <summary>
        /// Holds the single code that both Decode and GetHaspInfo use for HASP login, and that
        /// Decode also uses as the Triple DES key source.
        /// </summary>
        private sealed class Vendor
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

    /// <summary>
    /// Opens or creates registry keys with an explicit WOW64 view flag through advapi32, and
    /// converts the native handles to RegistryKey objects using non-public framework members.
    /// </summary>
    internal static class RegistryWow64
    {
        #region PInvoke Signatures
        /// <summary>
        /// Releases a handle that ReadRegKey opened directly.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(
            IntPtr hKey);

        /// <summary>
        /// This overload reads string data into a StringBuilder, and ReadRegKey uses it.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(
            IntPtr hKey, string lpValueName,
            int lpReserved,
            out uint lpType,
            System.Text.StringBuilder lpData,
            ref uint lpcbData);

        /// <summary>
        /// This overload takes a raw byte buffer instead of a StringBuilder.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(
            IntPtr hKey, string lpValueName,
            int lpReserved,
            out uint lpType,
            byte[] lpData,
            ref uint lpcbData);

        /// <summary>
        /// Returns a Win32 error code, where 0 means success, and writes the new or opened handle
        /// into phkResult.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegCreateKeyEx(
            IntPtr hKey,
            string subKey,
            int reserved,
            string kclass,
            uint ulOptions,
            int samDesired,
            int secure,
            out IntPtr phkResult,
            out int Disposition);
        /// <summary>
        /// Returns a Win32 error code, where 0 means success, and OpenSubKey and ReadRegKey both
        /// check it against 0.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(
             IntPtr hKey,
             string subKey,
             int ulOptions,
             int samDesired,
             out IntPtr phkResult);
        #endregion

        #region Pre defined registry key handles
        /// <summary>
        /// The unchecked cast yields a negative int that IntPtr sign-extends in a 64-bit process,
        /// which matches the form Windows headers give these predefined handles.
        /// </summary>
        public readonly static IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        public readonly static IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        public readonly static IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        public readonly static IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        public readonly static IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        public readonly static IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        public readonly static IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));       
        #endregion

        /// <summary>
        /// These flags are ORed into the samDesired access mask, and KEY_WOW64_64KEY picks the
        /// 64-bit view even from a 32-bit process.
        /// </summary>
        [Flags]
        public enum RegWow64Options
        {

            None = 000000000,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200
        }
        /// <summary>
        /// These numbers are the access masks passed as samDesired, and OpenSubKey ORs WriteKey
        /// into ReadKey when write access is needed.
        /// </summary>
        [Flags]
        public enum RegistryRights
        {
            ReadKey = 131097,
            WriteKey = 131078,
        }

        /// <summary>
        /// Returns null for a null parent or a zero handle, and throws with the Win32 code wrapped
        /// when RegCreateKeyEx fails.
        /// </summary>
        public static RegistryKey CreateSubKey(RegistryKey parentKey, string subKeyName,
            RegWow64Options options)
        {
            if (parentKey == null || GetRegistryKeyHandle(parentKey) == IntPtr.Zero)
                return null;

            int CreateSubKeyDesire = (int)RegistryRights.WriteKey;
            int disposition = 0;
            IntPtr subKeyHandle = IntPtr.Zero;
            int CreateKeyError = RegCreateKeyEx(GetRegistryKeyHandle(parentKey), subKeyName, 0, String.Empty, 0x00000001, CreateSubKeyDesire | (int)options, 0, out subKeyHandle, out disposition);
            if (CreateKeyError != 0)
                throw new Exception("Exception encountered opening registry key.", new System.ComponentModel.Win32Exception(CreateKeyError));
            // With ownsHandle false, closing the returned key does not close the native handle.
            return PointerToRegistryKey(subKeyHandle, writable: true, ownsHandle: false);
        }

        /// <summary>
        /// Returns null only for a null parent or a zero parent handle, and any open error, a
        /// missing key included, throws, which FindFile depends on for its fallback.
        /// </summary>
        public static RegistryKey OpenSubKey(RegistryKey parentKey, string subKeyName, bool writable,
            RegWow64Options options)
        {
            if (parentKey == null || GetRegistryKeyHandle(parentKey) == IntPtr.Zero) return null;

            int samDesired = (int)RegistryRights.ReadKey;
            if (writable) // we have to open the key
            {
                samDesired |= (int)RegistryRights.WriteKey;
            }

            IntPtr hResult = IntPtr.Zero;
            int result = RegOpenKeyEx(GetRegistryKeyHandle(parentKey), subKeyName, 0, samDesired | (int)options, out hResult);

            if (result != 0)
                throw new Exception("Exception encountered opening registry key.", new System.ComponentModel.Win32Exception(result));

            // With ownsHandle true, closing the returned key, as FindFile does, also closes the
            // native handle.
            return PointerToRegistryKey(hResult, writable, true);
        }

        #region Private Methods
        /// <summary>
        /// Reads the non-public "hkey" field of RegistryKey by reflection, and if the runtime has
        /// no such field, info is null and the call throws.
        /// </summary>
        private static IntPtr GetRegistryKeyHandle(RegistryKey registryKey)
        {
            var info = typeof(RegistryKey).GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
            var handle = (Microsoft.Win32.SafeHandles.SafeRegistryHandle)info.GetValue(registryKey); 
            return handle.DangerousGetHandle(); 
        }

        /// <summary>
        /// Builds a SafeRegistryHandle through its non-public (IntPtr, bool) constructor, then
        /// passes it to the non-public (SafeRegistryHandle, bool) RegistryKey constructor.
        /// </summary>
        private static  RegistryKey PointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
        {
            // Create a new Registry key using the private constructor using a SafeRegistryHandle
            BindingFlags privateConstructors = BindingFlags.Instance | BindingFlags.NonPublic;
            Type safeRegistryHandleType = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            Type[] safeRegistryHandleConstructorTypes = new Type[] { typeof(IntPtr), typeof(bool) };
            var safeHandleInstance = safeRegistryHandleType.GetConstructor(privateConstructors, null, safeRegistryHandleConstructorTypes, null).Invoke(new Object[] { hKey, ownsHandle });
            var registryKeyType = typeof(Microsoft.Win32.RegistryKey);
            Type[] registryKeyConstructorTypes = new Type[] { safeRegistryHandleType, typeof(bool) };
            return (Microsoft.Win32.RegistryKey)registryKeyType.GetConstructor(privateConstructors, null, registryKeyConstructorTypes, null).Invoke(new Object[] { safeHandleInstance, writable });
        }

        /// <summary>
        /// Reads one string value from the 64-bit view, and returns null when either the open or
        /// the query fails.
        /// </summary>
        private static string ReadRegKey(
             System.IntPtr rootKey,
             string keyPath,
             string valueName)
        {
            IntPtr hKey = IntPtr.Zero;
            try
            {
                // The 0x0100 ORed in here has the same value as RegWow64Options.KEY_WOW64_64KEY.
                if (RegOpenKeyEx(rootKey, keyPath, 0, (int)RegistryRights.ReadKey | 0x0100, out hKey) == 0)
                {
                    // Both the StringBuilder capacity and the size passed in lpcbData start at
                    // this value.
                    const int maxDataLength = 1024;
                    uint lpType;
                    uint lpcbData = maxDataLength;
                    string Result = null;

                    var sb = new System.Text.StringBuilder(maxDataLength);
                    if (RegQueryValueEx(hKey, valueName, 0, out lpType, sb, ref lpcbData) == 0)
                    {
                        Result = sb.ToString();
                    }
                    return Result;
                }
            }
            finally
            {
                // The finally block closes the handle on every path once the open has set it,
                // including the early return with the value.
                if (hKey != System.IntPtr.Zero)
                {
                    RegCloseKey(hKey);
                }
            }
            return null;
        }
        #endregion
    }

}
