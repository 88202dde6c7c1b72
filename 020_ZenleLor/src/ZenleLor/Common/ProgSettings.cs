/*
 * Holds the program's settings in static fields behind instance properties of a struct, so every
 * ProgSettings value reads and writes one shared state. Values come from three stores: per-office
 * keys under HKEY_CURRENT_USER (archive path, tool paths, connection string, language, editor
 * geometry), a SQL Server database reached through the GetConfig and SetConfig procedures (names,
 * templates, flags, a second archive path), and an in-memory XmlDocument of window and control
 * layouts. Database-backed getters return a cached value whenever the query fails or yields NULL.
 * numberOfOffice must be set before LoadFromConfig, and until LoadFromConfig runs the connection
 * string is empty, so database properties return their defaults.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;


namespace ZenleLor.Common
{
    /// <summary>
    /// Has no instance fields: every property reads or writes a static field, so copying or
    /// default-constructing the struct never isolates its state, and a change made through one
    /// value is seen through all others.
    /// </summary>
    public struct ProgSettings
	{
        /// <summary>
        /// Feeds both the ApplicationName of every connection and the XML element name under which
        /// SaveForm and RestoreForm keep layouts.
        /// </summary>
        static string m_postfix = "";
		static int m_userid = 0;
		static string m_fio = "";
		static long m_rights = 0;
		/// <summary>
		/// Raw connection string as loaded or set; the ConnectionString getter rewrites
		/// ApplicationName from postfix on every read, so any ApplicationName stored here is
		/// overridden.
		/// </summary>
		static string m_cnstr = "";
        /// <summary>
        /// Values used until the registry or database supply a path; the arcdir getter seeds the
        /// registry with m_dir when its value is missing, and arcdirOA returns m_oadir whenever the
        /// database call yields nothing.
        /// </summary>
        static string m_dir = "D:\\TVARC", m_oadir = @"D:\TVARC";
		static string m_anm = "Новый архив";
		static bool m_video = false;
		static bool m_audio = false;
		/// <summary>
		/// Initialized from ForwardT_Folder while the static fields are set up, so the type's first
		/// use already performs a registry read through that property.
		/// </summary>
		static string m_onair = Path.Combine(ForwardT_Folder, "OnAir\\SolreTia.exe");
		static int m_exemplarofonair = 1024;
		static string m_titlepreview = Path.Combine(ForwardT_Folder, "SLTitlePreview\\SLTitlePreview.exe");
		/// <summary>
		/// Captured when the type's static fields are initialized, which happens no later than
		/// their first access, so it marks the first use of these settings rather than the process
		/// start.
		/// </summary>
		static readonly DateTime m_dtprogstart = DateTime.Now;
        /// <summary>
        /// Default templates for the ReclameTemplate and AnounceTemplate database entries, returned
        /// by tmplOfNameRB and tmplOfNameAB when the database has no value or cannot be reached.
        /// </summary>
        static string m_tmplofrcl = "[NID]_[DD][MM][YY]";
        static string m_tmplofans = "[NID]_[DD][MM][YY]";

        /// <summary>
        /// In-memory layout store shaped as save, then an element named by postfix, then frm_ plus
        /// the form name, then one element per control; SaveForm fills it, RestoreForm reads it,
        /// and only the config property turns it into or out of text.
        /// </summary>
        static XmlDocument m_config = new XmlDocument();
        /// <summary>
        /// Office number, kept at 1 or more by both setters below; it selects which registry key
        /// the registry-backed members use.
        /// </summary>
        static int m_noe = 1;
        /// <summary>
        /// Trim editor geometry, loaded and saved under the base key regardless of office; (-1,-1)
        /// and (0,0) are the values used when the registry has none.
        /// </summary>
        static Point m_trimEditorPosition = new Point(-1,-1);
        static Size m_trimEditorSize = new Size(0,0);

        static string m_prefixForAge = "+";
        static string m_prefixForName = "#";

        static bool m_IncludeBlockNames = false;
        static bool m_LngCh = true;

        static string m_descrparam = "Descr";    

        /// <summary>
        /// Clamps on both sides: a stored value of 0 or less reads back as 1, and setting 0 or -5
        /// stores 1.
        /// </summary>
        public int numberOfOffice
        {
            get 
            {
                if (m_noe <= 0)
                    return 1;
                return m_noe; 
            }
            set 
            {
                m_noe = value > 0 ? value : 1; 
            }
        }

        /// <summary>
        /// Text form of the office number with a leading '#'; office 3 reads as "#3".
        /// </summary>
        public string numstrOfOffice
        {
            get 
            {
                return String.Format("#{0}", m_noe > 0 ? m_noe : 1);
            }
            set
            {
                try
                {
                    // Drops the first character after trimming, whatever it is, and parses the
                    // rest: " #12 " gives 12, "#0" gives 1 through the clamp, and "#x", "#" or
                    // null throw and land in the catch, which also stores 1.
                    int i = Convert.ToInt32(value.Trim().Substring(1));
                    m_noe = i > 0 ? i : 1;
                }
                catch
                {
                    m_noe = 1;
                }
            }
        }

        /// <summary>
        /// Reads the Setup_Path string from a key under HKEY_LOCAL_MACHINE through
        /// CynoRa.SLLocalMachineKey; any exception from opening the key or querying the value
        /// yields a fixed Program Files folder instead. It is evaluated on each access, including
        /// by the m_onair and m_titlepreview initializers.
        /// </summary>
        public static string ForwardT_Folder //путь к папке ForwardT Software
        {
            get
            {
                // Standard Windows values for the HKEY_LOCAL_MACHINE root handle and the KEY_READ
                // access mask.
                const uint HKEY_LOCAL_MACHINE = 0x80000002;
                const uint KEY_READ = 0x20019;

                string path = "";
                try
                {
                    CynoRa.SLLocalMachineKey regKey = new CynoRa.SLLocalMachineKey();
                    ((CynoRa.ISLRegRoot)regKey).SetRootKey(HKEY_LOCAL_MACHINE, "SOFTWARE\\Privador-NSK\\ForwardTSoftware\\FTSetup_Params");
                    regKey.Open("", KEY_READ);
                    regKey.QueryStringValue("Setup_Path", out path);
                    regKey.Close();
                }
                catch
                {
                    path = @"C:\Program Files\ForwardT Software";
                }

                return path;
            }
        }

        /// <summary>
        /// Turns the layout document into indented text and parses text back into it; both
        /// directions use Encoding.Default, so the text round-trips through the system's ANSI code
        /// page.
        /// </summary>
        public string config
        {
            get
            {
                using (var ms = new MemoryStream())
                {
                    using (var xw = new XmlTextWriter(ms, System.Text.Encoding.Default))
                    {
                        xw.Formatting = System.Xml.Formatting.Indented;
                        m_config.Save(xw);
                        // Rewinds so the whole stream is read from its first byte into a buffer
                        // sized to its length.
                        ms.Position = 0;

                        byte[] b = new byte[ms.Length];
                        ms.Read(b, 0, (int)ms.Length);
                        ms.Close();
                        return System.Text.Encoding.Default.GetString(b);
                    }
                }
            }
            // Load replaces the document's current content, and malformed text makes it throw an
            // XmlException out of this setter.
            set
            {
                using (var ms = new MemoryStream())
                {
                    ms.Position = 0;
                    byte[] b = System.Text.Encoding.Default.GetBytes(value);
                    ms.Write(b, 0, b.Length);
                    ms.Position = 0;

                    using (var xw = new XmlTextReader(ms))
                    {
                        m_config.Load(xw);
                        ms.Close();
                        return;
                    }
                }
            }
        }

        public string prefixForAge
        {
            get
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'PrefixForAge', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                // A size of -1 declares the parameter as NVARCHAR(MAX), so values
                                // of any length come back whole, while @tp is limited to 50
                                // characters.
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                // An output parameter the procedure leaves unset comes back as
                                // DBNull.Value, which is the signal to use the cached default.
                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_prefixForAge;
                            }
                        }
                        catch
                        {
                            return m_prefixForAge;
                        }
                    }
                }

                return m_prefixForAge;
            }
            // Updates the cache before touching the database, so a failed write still changes what
            // later getter calls fall back to; errors are swallowed without notice to the caller.
            set
            {
                m_prefixForAge = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'PrefixForAge', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                // The type name stored beside the value; the getters here ignore
                                // @tp and interpret @vl by their own rules.
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same read-through pattern as prefixForAge for the PrefixForName entry, with
        /// m_prefixForName as the fallback.
        /// </summary>
        public string prefixForName
        {
            get
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'PrefixForName', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_prefixForName;
                            }
                        }
                        catch
                        {
                            return m_prefixForName;
                        }
                    }
                }

                return m_prefixForName;
            }
            set
            {
                m_prefixForName = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'PrefixForName', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        public bool includeBlockNames
        {
            get 
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'IncludeBlockNames', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                {
                                    try
                                    {
                                        return Convert.ToBoolean(cmd.Parameters["@vl"].Value);
                                    }
                                    catch
                                    {
                                        return m_IncludeBlockNames;
                                    }
                                }

                                return m_IncludeBlockNames;
                            }
                        }
                        catch
                        {
                            return m_IncludeBlockNames;
                        }
                    }
                }

                return m_IncludeBlockNames;
            }
            set 
            {
                // Sets the cache first, so a failed write still changes the value returned when
                // the database cannot be read; the type name recorded is "Boolean".
                m_IncludeBlockNames = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'IncludeBlockNames', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "Boolean";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changing it mid-session switches both the connection ApplicationName and the layout
        /// branch used by SaveForm and RestoreForm, so layouts saved under the old value are not
        /// found under the new one.
        /// </summary>
        public string postfix
        {
            get
            {
                return m_postfix;
            }
            set
            {
                m_postfix = value;
            }
        }

        private static readonly System.Collections.Generic.Dictionary<string, int> _hdattr = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>
        /// Exposes the single static dictionary itself, so every caller shares and may modify the
        /// same map; nothing in this struct reads or fills it.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> HiddenAttr
        {
          get 
          {
            return _hdattr;
          }
        }

        public DateTime DateStartOfProgram
        {
            get { return m_dtprogstart; }
        }

        /// <summary>
        /// The setter copies X and Y into a new Point; the value stays in memory until
        /// SaveTrimEditorPosition or SaveToConfig writes it.
        /// </summary>
        public Point TrimEditorPosition
        {
            get
            {
                return m_trimEditorPosition;
            }
            set
            {
                m_trimEditorPosition = new Point(value.X, value.Y);
            }
        }

        /// <summary>
        /// Same as TrimEditorPosition for width and height; LoadTrimEditorPosition replaces it with
        /// the stored values or (0,0).
        /// </summary>
        public Size TrimEditorSize
        {
            get
            {
                return m_trimEditorSize;
            }
            set
            {
                m_trimEditorSize = new Size(value.Width, value.Height);
            }
        }

        public bool LngCh
        {
            get 
            {
                return m_LngCh; 
            }
            set
            {
                m_LngCh = value;
            }
        }
        public int userid
		{
			get
			{
				return m_userid;
			}
			set
			{
				m_userid = value;
			}
		}

		public string fio
		{
			get
			{
				return m_fio;
			}
			set
			{
				m_fio = value;
			}
		}

        /// <summary>
        /// Read-through accessor for the ReclameTemplate entry with m_tmplofrcl as fallback; like
        /// prefixForAge, its setter updates the cache before the database write.
        /// </summary>
        public string tmplOfNameRB
        {
            get
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'ReclameTemplate', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_tmplofrcl;
                            }
                        }
                        catch
                        {
                            return m_tmplofrcl;
                        }
                    }
                }

                return m_tmplofrcl;
            }
            set
            {
                m_tmplofrcl = value;
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'ReclameTemplate', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other database setters, this one changes m_descrparam only after
        /// ExecuteNonQuery succeeds, so a failed write leaves the previous fallback in place.
        /// </summary>
        public string DescrParam
        {
            get
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'DescrParam', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_descrparam;
                            }
                        }
                        catch
                        {
                            return m_descrparam;
                        }
                    }
                }

                return m_descrparam;
            }
            set
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'DescrParam', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                                m_descrparam = value;
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for the AnounceTemplate entry, falling back to m_tmplofans.
        /// </summary>
        public string tmplOfNameAB
        {
            get
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'AnounceTemplate', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_tmplofans;
                            }
                        }
                        catch
                        {
                            return m_tmplofans;
                        }
                    }
                }

                return m_tmplofans;
            }
            set
            {
                m_tmplofans = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'AnounceTemplate', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the rights as a long and casts back to UserRights on read, so any bit combination
        /// survives, including bits with no named member.
        /// </summary>
        public UserRights rights
		{
			get
			{
				return (UserRights)m_rights;
			}
			set 
			{ 
				m_rights = (long)value;
			}

		}

        /// <summary>
        /// Setting true adds the constant only when Allow reports CanManagementUsers absent, and
        /// setting false subtracts it only when Allow reports it present, so repeated sets never
        /// add or remove it twice.
        /// </summary>
        public bool ccu
        {
            get
            {
                return Allow(UserRights.CanManagementUsers);
            }
            set
            {
                if (value)
                { //Хотим включить
                    if (!Allow(UserRights.CanManagementUsers))
                        //Если сейчас не ВКЛ, то включаем её
                        m_rights += 131072;
                }
                else//Хотим выключить
                    if (Allow(UserRights.CanManagementUsers))
                        //Если сейчас ВКЛ, то выключаем её
                        m_rights -= 131072;
            }
        }


		/// <summary>
		/// Builds the string handed to each SqlConnection here: the stored string plus an
		/// ApplicationName from postfix with its first letter upper-cased and the rest lower-cased,
		/// so "arCHIVE" gives "Archive" and an empty postfix gives an empty name. ToUpper and
		/// ToLower use the current culture, which the culture setter can change.
		/// </summary>
		public string ConnectionString
		{
			get
			{
			    var result = new SqlConnectionStringBuilder(m_cnstr);
                if (String.IsNullOrEmpty(m_postfix))
                    result.ApplicationName = "";
                else
                    result.ApplicationName = m_postfix.Substring(0, 1).ToUpper() + m_postfix.Substring(1).ToLower();

                return result.ConnectionString;
			}
			set
			{
				m_cnstr = value;
			}
		}

		public string arcdir
		{

			get
			{
				// Office 1 uses the base key, and office N uses a subkey named N. For example,
				// office 3 reads Software\...\ZenleLor\3. This getter opens the key for writing,
				// so a missing value is seeded with the current default.
				RegistryKey pkey = Registry.CurrentUser.OpenSubKey(String.Format("Software\\PrivaDor-Nsk\\ZenleLor{0}",numberOfOffice == 1 ? "" : "\\" + numberOfOffice.ToString()),true);
                try
                {
                    if (pkey != null)
                    {
                        if (pkey.GetValue("Path to archive") != null)
                            m_dir = pkey.GetValue("Path to archive").ToString();
                        else
                            pkey.SetValue("Path to archive", m_dir);

                    }
                }
                finally
                {
                    if (pkey != null)
                        pkey.Dispose();
                }

				return m_dir;
			}
			// Normalizes the path in memory only; the registry copy is written later by
			// SaveToConfig. Repeated replacement collapses any run of backslashes to one, so a
			// path with two adjacent backslashes after the drive ends with a single one. The value
			// must be non-null and non-blank, since the later Substring(0, 1) needs at least one
			// character.
			set
			{
				m_dir = value;
                while (m_dir.IndexOf(@"\\") != -1)
                    m_dir = m_dir.Replace(@"\\", @"\");

                m_dir = m_dir.Trim();

                if (m_dir.Substring(m_dir.Length) == @"\")
                    m_dir = m_dir.Substring(1, m_dir.Length - 1);

                // Collapsing also turned a UNC prefix into a single backslash, so a path now
                // starting with one backslash gets a second back: \\server\share collapses to
                // \server\share and is restored to \\server\share.
                if (m_dir.Substring(0, 1) == @"\")
                    m_dir = @"\" + m_dir;
			}
		}

        /// <summary>
        /// Database-backed path stored under the PathFromOA entry, read through the same pattern
        /// with m_oadir as fallback; unlike arcdir it never touches the registry.
        /// </summary>
        public string arcdirOA
        {

            get
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'PathFromOA', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_oadir;
                            }
                        }
                        catch
                        {
                            return m_oadir;
                        }
                    }
                }

                return m_oadir;
            }
            set
            {
                m_oadir = value;

                // Null or empty values skip normalization and are sent to the database as they
                // are; otherwise the same backslash collapsing and UNC restoring as arcdir
                // applies.
                if (!String.IsNullOrEmpty(m_oadir))
                {
                    while (m_oadir.IndexOf(@"\\") != -1)
                        m_oadir = m_oadir.Replace(@"\\", @"\");

                    m_oadir = m_oadir.Trim();

                    if (m_oadir.Substring(m_oadir.Length) == @"\")
                        m_oadir = m_oadir.Substring(1, m_oadir.Length - 1);

                    if (m_oadir.Substring(0, 1) == @"\")
                        m_oadir = @"\" + m_oadir;
                }

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'PathFromOA', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                // Writes the normalized m_oadir, not the raw value, so the
                                // database holds the collapsed form.
                                cmd.Parameters["@vl"].Value = m_oadir;
                                cmd.ExecuteNonQuery();
                                cn.Close();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Archive name under the Name entry, read through the same pattern with m_anm as fallback;
        /// the setter updates m_anm before the database write.
        /// </summary>
        public string arcname
		{
			get
			{
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'Name', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    return cmd.Parameters["@vl"].Value.ToString();

                                return m_anm;
                            }
                        }
                        catch
                        {
                            return m_anm;
                        }
                    }
                }

                return m_anm;
			}
			set
			{
				m_anm = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'Name', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "string";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Reads OnAirPath from the per-office key opened for writing, seeding it with the current
        /// m_onair when the value is absent; the key is disposed in finally even if GetValue or
        /// SetValue throws, and a missing key leaves the cache as it was.
        /// </summary>
        public string OnAirPath
        {
            get
            {
                RegistryKey pkey = Registry.CurrentUser.OpenSubKey(String.Format("Software\\PrivaDor-Nsk\\ZenleLor{0}", numberOfOffice == 1 ? "" : "\\" + numberOfOffice.ToString()), true);
                try
                {
                    if (pkey != null)
                    {
                        if (pkey.GetValue("OnAirPath") != null)
                            m_onair = pkey.GetValue("OnAirPath").ToString();
                        else
                            pkey.SetValue("OnAirPath", m_onair);
                    }
                }
                finally
                {
                    if (pkey != null)
                        pkey.Dispose();
                }

                // A path that does not name an existing file clears the cache to "", which also
                // makes CanPreviewInOnAir false until LoadFromConfig, the setter or the next read
                // of this property puts a path back; the registry copy is left unchanged.
                if (!File.Exists(m_onair))
                    m_onair = "";

                return m_onair;
            }
            set
            {
                m_onair = value;
            }
        }

        /// <summary>
        /// Reads the Exemplar value with a direct (int) cast, which needs the value stored as a
        /// DWORD; a missing value is seeded with the cached number, 1024 by default.
        /// </summary>
        public int OnAirExemplar
        {
            get
            {
                RegistryKey pkey = Registry.CurrentUser.OpenSubKey(String.Format("Software\\PrivaDor-Nsk\\ZenleLor{0}", numberOfOffice == 1 ? "" : "\\" + numberOfOffice.ToString()), true);
                try
                {
                    if (pkey != null)
                    {
                        if (pkey.GetValue("Exemplar") != null)
                            m_exemplarofonair = (int)pkey.GetValue("Exemplar");
                        else
                            pkey.SetValue("Exemplar", m_exemplarofonair);
                    }
                }
                finally
                {
                    if (pkey != null)
                        pkey.Dispose();
                }

                return m_exemplarofonair;
            }
            set
            {
                m_exemplarofonair = value;
            }
        }

        /// <summary>
        /// Same registry read-and-seed as OnAirPath for TitlePreviewPath, including clearing the
        /// cache when the file does not exist.
        /// </summary>
        public string TitlePreviewPath
        {
            get
            {
                RegistryKey pkey = Registry.CurrentUser.OpenSubKey(String.Format("Software\\PrivaDor-Nsk\\ZenleLor{0}", numberOfOffice == 1 ? "" : "\\" + numberOfOffice.ToString()), true);
                try
                {
                    if (pkey != null)
                    {
                        if (pkey.GetValue("TitlePreviewPath") != null)
                            m_titlepreview = pkey.GetValue("TitlePreviewPath").ToString();
                        else
                            pkey.SetValue("TitlePreviewPath", m_titlepreview);
                    }
                }
                finally
                {
                    if (pkey != null)
                        pkey.Dispose();
                }

                if (!File.Exists(m_titlepreview))
                    m_titlepreview = "";

                return m_titlepreview;
            }
            set
            {
                m_titlepreview = value;
            }
        }

        /// <summary>
        /// Starts from whether the cached m_onair file exists and, if so, checks DeviceCategory
        /// under the settings key for instance m_exemplarofonair, trying a second key path only
        /// when the first is missing. Uses the cached fields, not the registry-reading properties,
        /// so it reflects the last LoadFromConfig or property read.
        /// </summary>
        public bool CanPreviewInOnAir
		{
			get
			{
			    bool result = File.Exists(m_onair);
			    if (result)
			    {
			        using (RegistryKey pkey =
			            Registry.CurrentUser.OpenSubKey(String.Format("Software\\PrivaDor-NSK\\OnAir\\#{0}\\Settings",
			                                                          m_exemplarofonair)))
			        {
			            if (pkey != null)
			            {
			                int category = Convert.ToInt32(pkey.GetValue("DeviceCategory", 0));
                            // Category 4 requires the title preview executable to exist; every
                            // other category, including 0 for a missing value, allows preview.
                            // With the default instance 1024 the key name ends in #1024\Settings.
                            result = category == 4 && File.Exists(m_titlepreview) || category != 4;
			            }
			            else
			            {
			                // Reached only when the first key is absent; if neither key exists,
			                // result stays true from the file check.
			                using (RegistryKey oldKey =
			                    Registry.CurrentUser.OpenSubKey(String.Format("Software\\Brivatro Vision\\FDTM\\FdtmOnAir\\#{0}\\Settings",
			                                                                  m_exemplarofonair)))
			                {
			                    if (oldKey != null)
			                    {
			                        int category = Convert.ToInt32(oldKey.GetValue("DeviceCategory", 0));
                                    result = category == 4 && File.Exists(m_titlepreview) || category != 4;
			                    }
			                }
			            }
			        }
			    }
			    return result;
			}
		}

        /// <summary>
        /// Narrower than CanPreviewInOnAir: it begins with that result and, when the first settings
        /// key exists, is true only for DeviceCategory 5 with the title preview executable present;
        /// category 5 passes CanPreviewInOnAir because it is not 4. When neither settings key
        /// exists the result is false.
        /// </summary>
        public bool MastStartTitlePreview
        {
            get
            {
                bool result = CanPreviewInOnAir;
                if (result)
                {
                    using (RegistryKey pkey =
                        Registry.CurrentUser.OpenSubKey(String.Format("Software\\PrivaDor-NSK\\OnAir\\#{0}\\Settings",
                                                                      m_exemplarofonair)))
                    {
                        if (pkey != null)
                        {
                            int category = Convert.ToInt32(pkey.GetValue("DeviceCategory", 0));
                            result = category == 5 && File.Exists(m_titlepreview);
                        }
                        else
                        {
                            using (RegistryKey oldKey =
                                Registry.CurrentUser.OpenSubKey(String.Format("Software\\Brivatro Vision\\FDTM\\FdtmOnAir\\#{0}\\Settings",
                                                                              m_exemplarofonair)))
                            {
                                if (oldKey != null)
                                {
                                    int category = Convert.ToInt32(oldKey.GetValue("DeviceCategory", 0));
                                    result = category == 4 && File.Exists(m_titlepreview);
                                }
                                else
                                    result = false;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Combines the cached m_video, as last read or written through arcvd, with the CanVideo
        /// right; it does not query the database itself.
        /// </summary>
        public bool uservideo
		{
			get
			{
				return m_video && Allow(UserRights.CanVideo);
			}
		}

		/// <summary>
		/// Same as uservideo for m_audio, which arcau fills, and the CanAudio right.
		/// </summary>
		public bool useraudio
		{
			get
			{
				return m_audio && Allow(UserRights.CanAudio);
			}
		}

		/// <summary>
		/// True when the user holds CanProgramesClip and at least one of add, delete or change;
		/// CanProgramesClip with only CanDelClips is enough, CanAddClips alone is not.
		/// </summary>
		public bool userprograms
		{
			get
			{
				return Allow(UserRights.CanProgramesClip) && (Allow(UserRights.CanAddClips) || Allow(UserRights.CanDelClips) || Allow(UserRights.CanChangeClips));
			}
		}

		/// <summary>
		/// Same rule as userprograms with CanReclamesClip in place of CanProgramesClip.
		/// </summary>
		public bool userreclames
		{
			get
			{
				return Allow(UserRights.CanReclamesClip) && (Allow(UserRights.CanAddClips) || Allow(UserRights.CanDelClips) || Allow(UserRights.CanChangeClips));
			}
		}

		/// <summary>
		/// Unlike the string properties, this getter refreshes the cache from the database: "1"
		/// means true and any other non-NULL text, including "true", means false, while NULL or an
		/// error keeps the previous m_video.
		/// </summary>
		public bool arcvd
		{
			get
			{
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'Video', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    m_video = cmd.Parameters["@vl"].Value.ToString() == "1";

                                return m_video;
                            }
                        }
                        catch
                        {
                            return m_video;
                        }
                    }
                }

                return m_video;
			}
			set
			{
				m_video = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'Video', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "boolean";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                // Stored as "1" or "0" with type name "boolean", matching the
                                // getter's test for "1".
                                cmd.Parameters["@vl"].Value = value ? "1" : "0";
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Same as arcvd for the Audio entry and m_audio.
		/// </summary>
		public bool arcau
		{
			get
			{
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC GetConfig 'Audio', @tp out, @vl out", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Direction = System.Data.ParameterDirection.Output;
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Direction = System.Data.ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                if (cmd.Parameters["@vl"].Value != DBNull.Value)
                                    m_audio = cmd.Parameters["@vl"].Value.ToString() == "1";

                                return m_audio;
                            }
                        }
                        catch
                        {
                            return m_audio;
                        }
                    }
                }

                return m_audio;
			}
			set
			{
				m_audio = value;

                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    if (cn != null)
                    {
                        try
                        {
                            cn.Open();
                            using (SqlCommand cmd = new SqlCommand("EXEC SetConfig 'Audio', @tp, @vl", cn))
                            {
                                cmd.Parameters.Add("@tp", System.Data.SqlDbType.NVarChar, 50);
                                cmd.Parameters["@tp"].Value = "boolean";
                                cmd.Parameters.Add("@vl", System.Data.SqlDbType.NVarChar, -1);
                                cmd.Parameters["@vl"].Value = value ? "1" : "0";
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Reports the UI culture name, which the setter keeps equal to the formatting culture;
        /// LoadFromConfig and SaveToConfig keep it under the Language value.
        /// </summary>
        public string culture
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture.Name;
            }
            set
            {
                // Passing true means user overrides from the Windows regional settings apply. The
                // thread is set directly, as Application.CurrentCulture does (Mono's does not).
                Thread.CurrentThread.CurrentCulture = new CultureInfo(value, true);
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
        }

		/// <summary>
		/// True only when every bit of rt is set in rights, so a combined rt such as CanAddClips |
		/// CanDelClips needs both, and an rt of zero is always allowed.
		/// </summary>
		public bool Allow(UserRights rt)
		{
			return (this.rights & rt) == rt;
		}

        /// <summary>
        /// Writes the per-office key, created if needed, then the trim editor geometry under the
        /// base key; only registry-backed values are saved, since database-backed settings were
        /// written by their setters.
        /// </summary>
        public void SaveToConfig()
		{
            RegistryKey pkey = Registry.CurrentUser.CreateSubKey(string.Format("Software\\PrivaDor-Nsk\\ZenleLor{0}", numberOfOffice == 1 ? "" : "\\" + numberOfOffice.ToString()));
            if (pkey != null)
            {
                SqlConnectionStringBuilder con = new SqlConnectionStringBuilder(ConnectionString);
                // ApplicationName is blanked before saving so the name derived from postfix is not
                // persisted; the getter adds the current one again after LoadFromConfig.
                con.ApplicationName = "";
                pkey.SetValue("Connection string", Shilding.Encode(con.ConnectionString, false));
                pkey.SetValue("Path to archive", m_dir);
                pkey.SetValue("Language", culture);
                pkey.SetValue("OnAirPath", m_onair);
                pkey.SetValue("Exemplar", m_exemplarofonair);
                pkey.SetValue("TitlePreviewPath", m_titlepreview);
                pkey.Close();
            }

            SaveTrimEditorPosition();
		}

        /// <summary>
        /// Uses the base key for every office, opening it for writing or creating it, so all
        /// offices share one trim editor position and size.
        /// </summary>
        public void SaveTrimEditorPosition()
        {
            RegistryKey pkey = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-Nsk\\ZenleLor", true);
            
            if (pkey == null)
                pkey = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-Nsk\\ZenleLor");

            if (pkey != null)
            {
                pkey.SetValue("SLTrimEditor_X", m_trimEditorPosition.X);
                pkey.SetValue("SLTrimEditor_Y", m_trimEditorPosition.Y);
                pkey.SetValue("SLTrimEditor_Width", m_trimEditorSize.Width);
                pkey.SetValue("SLTrimEditor_Height", m_trimEditorSize.Height);
                pkey.Close();
            }
        }

        public void SavePLSettings()
        {
        }

		/// <summary>
		/// Loads per-office registry values into the static fields, writing the current values for
		/// any that are missing, then loads the trim editor geometry. CreateSubKey opens the key
		/// writable or creates it, so a first run ends with a fully seeded key; the key path
		/// depends on numberOfOffice, so the office must be set first.
		/// </summary>
		public void LoadFromConfig()
		{
			RegistryKey pkey = Registry.CurrentUser.CreateSubKey(String.Format("Software\\PrivaDor-Nsk\\ZenleLor{0}", numberOfOffice == 1 ? "" : "\\" + numberOfOffice.ToString()));
            if (pkey != null)
            {
                if (pkey.GetValue("Connection string") != null)
                {
                    string s = pkey.GetValue("Connection string").ToString();
                    // The stored connection string is tried in three forms in order: plain text
                    // containing "Data Source" in any case, then Shilding.Decode with true, then
                    // with false; the first result containing "Data Source" wins, and if none does
                    // the connection string becomes empty, which makes each database getter return
                    // its default.
                    if (s.IndexOf("Data Source",StringComparison.InvariantCultureIgnoreCase) >= 0)
                        ConnectionString = s;
                    else
                    {
                        string s1 = Shilding.Decode(s, true);
                        if (s1.IndexOf("Data Source",StringComparison.InvariantCultureIgnoreCase) >= 0)
                            ConnectionString = s1;
                        else
                        {
                            s = Shilding.Decode(s, false);
                            if (s.IndexOf("Data Source",StringComparison.InvariantCultureIgnoreCase) >= 0)
                                ConnectionString = s;
                            else
                                ConnectionString = "";
                        }
                    }
                }
                else
                {
                    // A missing value is seeded from the current connection string, passed through
                    // Shilding.Encode as SaveToConfig does.
                    pkey.SetValue("Connection string", Shilding.Encode(ConnectionString, false));
                }


                // Assigning through the arcdir setter runs its path normalization on the stored
                // value.
                if (pkey.GetValue("Path to archive") != null)
                    this.arcdir = pkey.GetValue("Path to archive").ToString();
                else
                {
                    // m_dir, not the arcdir getter: the getter opens and closes this same key,
                    // which leaves pkey unusable under Mono's registry.
                    pkey.SetValue("Path to archive", m_dir);
                }

                // The culture setter builds a CultureInfo from the stored name, so an unknown name
                // makes it throw out of this method.
                if (pkey.GetValue("Language") != null)
                    this.culture = pkey.GetValue("Language").ToString();
                else
                {
                    pkey.SetValue("Language", this.culture);
                }

                if (pkey.GetValue("OnAirPath") != null)
                    m_onair = pkey.GetValue("OnAirPath").ToString();
                else
                    pkey.SetValue("OnAirPath", m_onair);

                // Convert.ToInt32 accepts the value whether it was stored as a DWORD or as digits
                // in a string.
                if (pkey.GetValue("Exemplar") != null)
                    m_exemplarofonair = Convert.ToInt32(pkey.GetValue("Exemplar"));
                else
                    pkey.SetValue("Exemplar", m_exemplarofonair);

                if (pkey.GetValue("TitlePreviewPath") != null)
                    m_titlepreview = pkey.GetValue("TitlePreviewPath").ToString();
                else
                    pkey.SetValue("TitlePreviewPath", m_titlepreview);

                pkey.Close();
            }

            // Runs even when the per-office key could not be opened.
            LoadTrimEditorPosition();
		}

        /// <summary>
        /// Reads the four geometry values from the base key; each pair has its own try, so a bad X
        /// or Y resets only the position to (-1,-1) and a bad width or height resets only the size
        /// to (0,0).
        /// </summary>
        public void LoadTrimEditorPosition()
        {
            RegistryKey pkey = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-Nsk\\ZenleLor", true);

            if (pkey == null)
                pkey = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-Nsk\\ZenleLor");

            if (pkey != null)
            {
                try
                {
                    // The (int) casts need DWORD values; a value of another registry kind makes
                    // the cast throw and the pair falls back to its default, while missing values
                    // get the defaults passed to GetValue.
                    m_trimEditorPosition = new Point((int)pkey.GetValue("SLTrimEditor_X", -1), (int)pkey.GetValue("SLTrimEditor_Y", -1));
                }
                catch
                {
                    m_trimEditorPosition = new Point(-1, -1);
                }
                try
                {
                    m_trimEditorSize = new Size((int)pkey.GetValue("SLTrimEditor_Width", 0), (int)pkey.GetValue("SLTrimEditor_Height", 0));
                }
                catch
                {
                    m_trimEditorSize = new Size(0, 0);
                }
                
                pkey.Close();
            }

        }

		/// <summary>
		/// Walks the whole control tree below frm depth first and records state for named controls
		/// of a few exact types as child elements of root, one per control name. Nesting is
		/// flattened, so two controls sharing a Name anywhere in the tree share one element and the
		/// one visited later replaces the earlier. Types are matched with GetType() ==, so
		/// subclasses of DataGridView, TextBox and the others are not recorded.
		/// </summary>
		private void CreateXml(ref XmlNode root, Control frm)
		{
			XmlDocument doc = root.OwnerDocument;
			if (frm.Controls.Count > 0)
			{
                foreach (Control cn in frm.Controls)
                {
                    if (cn.Name != null && cn.Name != "")
                    {
                        // Finds an element written earlier under the same name; the new node n
                        // replaces it, or is appended when there is none, and for control types
                        // not handled below n is built and dropped. cn.Name must be a valid XML
                        // element name or CreateNode throws.
                        XmlNode m = root.SelectSingleNode(cn.Name);
                        XmlNode n = doc.CreateNode(XmlNodeType.Element, cn.Name, null);
                        XmlNode attrType = doc.CreateNode(XmlNodeType.Attribute, "type", null);

                        attrType.Value = StringType(cn);
                        n.Attributes.SetNamedItem(attrType);

                        // For a grid, records each column's name, display index, width and
                        // visibility, the sort direction on the sorted column, and, when possible,
                        // enough about the selected row to find it again by primary key.
                        if (cn.GetType() == typeof(DataGridView))
                        {
                            string pkname = "", pktype = "";
                            
                            DataColumn[] pka = new DataColumn[0];
                            try
                            {
                                // Follows the grid's BindingSource to its DataSet and the table
                                // named by DataMember; any other binding setup makes a cast return
                                // null and the chain throw, leaving pka empty so no selection is
                                // recorded.
                                pka = ((((DataGridView)cn).DataSource as System.Windows.Forms.BindingSource).DataSource as DataSet).Tables[(((DataGridView)cn).DataSource as System.Windows.Forms.BindingSource).DataMember].PrimaryKey;
                            }
                            catch { }
                            // Only a single-column key is recorded; composite or absent keys leave
                            // pkname empty.
                            if (pka.Length == 1)
                            {
                                pkname = pka[0].ColumnName;
                                // Keeps the last part of the full type name, so System.Int32
                                // becomes Int32, the form convertvl understands.
                                string[] pkat = pka[0].DataType.ToString().Split(new char[] { '.' });
                                pktype = pkat[pkat.Length - 1];
                            }
                            string cln = "";
                            foreach (DataGridViewColumn cl in ((DataGridView)cn).Columns)
                            {
                                // Remembers the grid column bound to the key column, needed to
                                // read the key value from a row's cells.
                                if (pkname != "" && cl.DataPropertyName == pkname)
                                    cln = cl.Name;

                                XmlNode c = doc.CreateNode(XmlNodeType.Element, "column", null);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "name", null);
                                attrType.Value = cl.Name;
                                c.Attributes.SetNamedItem(attrType);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "dispidx", null);
                                attrType.Value = cl.DisplayIndex.ToString();
                                c.Attributes.SetNamedItem(attrType);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "width", null);
                                attrType.Value = cl.Width.ToString();
                                c.Attributes.SetNamedItem(attrType);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "visible", null);
                                attrType.Value = cl.Visible.ToString();
                                c.Attributes.SetNamedItem(attrType);

                                // Only the column the grid is sorted by gets a sorted attribute,
                                // holding the SortOrder name such as Ascending or Descending.
                                if (cn != null && ((DataGridView)cn).SortedColumn != null
                                    && ((DataGridView)cn).SortedColumn.Equals(cl))
                                {
                                    attrType = doc.CreateNode(XmlNodeType.Attribute, "sorted", null);
                                    attrType.Value = ((DataGridView)cn).SortOrder.ToString();
                                    c.Attributes.SetNamedItem(attrType);
                                }
                                n.AppendChild(c);
                            }

                            // The key attributes are written only when all three names are known
                            // and a row is selected; pkv takes the first entry of SelectedRows.
                            if (pkname != "" && pktype != "" && cln != "" && ((DataGridView)cn).SelectedRows.Count > 0)
                            {
                                attrType = doc.CreateNode(XmlNodeType.Attribute, "pkn", null);
                                attrType.Value = pkname;
                                n.Attributes.SetNamedItem(attrType);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "pkt", null);
                                attrType.Value = pktype;
                                n.Attributes.SetNamedItem(attrType);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "cln", null);
                                attrType.Value = cln;
                                n.Attributes.SetNamedItem(attrType);

                                attrType = doc.CreateNode(XmlNodeType.Attribute, "pkv", null);
                                // Reads the key cell of the selected row as text; RestoreForm
                                // turns it back into a typed value with convertvl before
                                // searching.
                                attrType.Value = ((DataGridView)cn).SelectedRows[0].Cells[cln].Value.ToString();
                                n.Attributes.SetNamedItem(attrType);
                            }

                            if (m == null)
                                root.AppendChild(n);
                            else
                                root.ReplaceChild(n, m);
                        }

                        // RadioButton, CheckBox and TextBox values are recorded on every save,
                        // while RestoreForm reapplies them only when its SaveValues argument is
                        // true.
                        if (cn.GetType() == typeof(System.Windows.Forms.RadioButton))
                        {
                            attrType = doc.CreateNode(XmlNodeType.Attribute, "Checked", null);
                            attrType.Value = ((RadioButton)cn).Checked.ToString();
                            n.Attributes.SetNamedItem(attrType);

                            if (m == null)
                                root.AppendChild(n);
                            else
                                root.ReplaceChild(n, m);
                        }

                        if (cn.GetType() == typeof(System.Windows.Forms.CheckBox))
                        {
                            attrType = doc.CreateNode(XmlNodeType.Attribute, "Checked", null);
                            attrType.Value = ((CheckBox)cn).Checked.ToString();
                            n.Attributes.SetNamedItem(attrType);

                            if (m == null)
                                root.AppendChild(n);
                            else
                                root.ReplaceChild(n, m);
                        }

                        if (cn.GetType() == typeof(System.Windows.Forms.TextBox))
                        {
                            attrType = doc.CreateNode(XmlNodeType.Attribute, "Text", null);
                            attrType.Value = ((TextBox)cn).Text.ToString();
                            n.Attributes.SetNamedItem(attrType);

                            if (m == null)
                                root.AppendChild(n);
                            else
                                root.ReplaceChild(n, m);
                        }

                        if (cn.GetType() == typeof(SplitContainer))
                        {
                            attrType = doc.CreateNode(XmlNodeType.Attribute, "splitterdistance", null);
                            attrType.Value = ((SplitContainer)cn).SplitterDistance.ToString();
                            n.Attributes.SetNamedItem(attrType);

                            if (m == null)
                                root.AppendChild(n);
                            else
                                root.ReplaceChild(n, m);
                        }

                        // A ToolStrip's items are not controls, so its supported items are
                        // recorded here, each as its own element directly under root named after
                        // the item; the ToolStrip itself gets no element.
                        if (cn.GetType() == typeof(System.Windows.Forms.ToolStrip))
                        {
                            foreach (ToolStripItem tsi in ((ToolStrip)cn).Items)
                            {
                                if (tsi.GetType() == typeof(ToolStripComboBox))
                                {
                                    XmlNode tsin = root.SelectSingleNode(tsi.Name);
                                    XmlNode ts = doc.CreateNode(XmlNodeType.Element, tsi.Name, null);
                                    XmlNode tsat = doc.CreateNode(XmlNodeType.Attribute, "type", null);

                                    tsat.Value = StringType(tsi);
                                    ts.Attributes.SetNamedItem(tsat);

                                    tsat = doc.CreateNode(XmlNodeType.Attribute, "selectedindex", null);
                                    tsat.Value = ((ToolStripComboBox)tsi).SelectedIndex.ToString();
                                    ts.Attributes.SetNamedItem(tsat);

                                    if (tsin == null)
                                        root.AppendChild(ts);
                                    else
                                        root.ReplaceChild(ts, tsin);
                                }

                                if (tsi.GetType() == typeof(ToolStripCmbBox))
                                {
                                    XmlNode tsin = root.SelectSingleNode(tsi.Name);
                                    XmlNode ts = doc.CreateNode(XmlNodeType.Element, tsi.Name, null);
                                    XmlNode tsat = doc.CreateNode(XmlNodeType.Attribute, "type", null);
                                    tsat.Value = StringType(tsi);
                                    ts.Attributes.SetNamedItem(tsat);

                                    tsat = doc.CreateNode(XmlNodeType.Attribute, "selectedvalue", null);
                                    // A null selected value is written as the marker *NULL*; on
                                    // restore that text fails Convert.ToInt32 and the selection is
                                    // left as it is.
                                    if (((ToolStripCmbBox)tsi).CmbBoxControl.SelectedValue == null)
                                        tsat.Value = "*NULL*";
                                    else
                                        tsat.Value = ((ToolStripCmbBox)tsi).SelectedValue.ToString();
                                    ts.Attributes.SetNamedItem(tsat);

                                    if (tsin == null)
                                        root.AppendChild(ts);
                                    else
                                        root.ReplaceChild(ts, tsin);
                                }
                                if (tsi.GetType() == typeof(ToolStripDateTimePicker))
                                {
                                    XmlNode tsin = root.SelectSingleNode(tsi.Name);
                                    XmlNode ts = doc.CreateNode(XmlNodeType.Element, tsi.Name, null);
                                    XmlNode tsat = doc.CreateNode(XmlNodeType.Attribute, "type", null);

                                    tsat.Value = StringType(tsi);
                                    ts.Attributes.SetNamedItem(tsat);

                                    tsat = doc.CreateNode(XmlNodeType.Attribute, "value", null);
                                    // Saved as day, month and year without padding joined by
                                    // dashes; RestoreForm splits on '-' and rebuilds the date in
                                    // that order, dropping the time of day.
                                    tsat.Value = ((ToolStripDateTimePicker)tsi).Value.ToString("d-M-yyyy");
                                    ts.Attributes.SetNamedItem(tsat);

                                    if (tsin == null)
                                        root.AppendChild(ts);
                                    else
                                        root.ReplaceChild(ts, tsin);
                                }

                                if (tsi.GetType() == typeof(ToolStripSplitButton))
                                {
                                    XmlNode tsin = root.SelectSingleNode(tsi.Name);
                                    XmlNode ts = doc.CreateNode(XmlNodeType.Element, tsi.Name, null);
                                    XmlNode tsat = doc.CreateNode(XmlNodeType.Attribute, "type", null);

                                    tsat.Value = StringType(tsi);
                                    ts.Attributes.SetNamedItem(tsat);

                                    tsat = doc.CreateNode(XmlNodeType.Attribute, "tag", null);
                                    // Records the button's Tag as text; RestoreForm picks the
                                    // drop-down item whose Tag text matches.
                                    tsat.Value = ((ToolStripSplitButton)tsi).Tag.ToString();
                                    ts.Attributes.SetNamedItem(tsat);

                                    if (tsin == null)
                                        root.AppendChild(ts);
                                    else
                                        root.ReplaceChild(ts, tsin);
                                }

                            }
                        }
                    }   //name="" - пропустить
                    // Recurses into every control, named or not, so named controls inside unnamed
                    // containers are still recorded; an exception anywhere in a child's subtree is
                    // shown in a message box and the loop continues with the next sibling.
                    try
                    {
                        CreateXml(ref root, cn);
                    }
                    catch(Exception e)
                    {
                        MessageBox.Show( e.Message, "Error");
                    }

                }
			}
		}

		/// <summary>
		/// Depth-first search by Name that returns the first match in Controls order, checking ctrl
		/// itself before its children. For a ToolStrip it looks only at the strip's top-level
		/// Items, not drop-down items; the result is object because a ToolStripItem is not a
		/// Control.
		/// </summary>
		private object FindControl(Control ctrl, string name)
		{
			object obj = null;
			if (ctrl.Name == name)
				return ctrl;
			if (ctrl.GetType() == typeof(ToolStrip))
			{
				foreach (ToolStripItem tsi in ((ToolStrip)ctrl).Items)
				{
					if (tsi.Name == name)
					{
						obj = tsi;
						break;
					}
				}
			}
			else
			{
				foreach (Control cn in ctrl.Controls)
				{
					obj = FindControl(cn, name);
					if (obj != null)
						break;
				}
			}
			return obj;
		}

        /// <summary>
        /// Turns the saved key text back into the type recorded in pkt so BindingSource.Find gets a
        /// typed value: pkt Int32 with pkv 42 gives the int 42, Int64 gives a long, and any other
        /// type name passes the text through unchanged. Non-numeric text under an integer type
        /// throws FormatException to the caller.
        /// </summary>
        private object convertvl(string tp, string value)
        {
            switch (tp)
            {
                case "Int32":
                case "int":
                    return Convert.ToInt32(value);
                case "Int64":
                case "long":
                    return Convert.ToInt64(value);
                default:
                    return value;

            }
        }

        /// <summary>
        /// Restores layout only, leaving check box, radio button and text box values as they are.
        /// </summary>
        public void RestoreForm(Form frm)
        {
            RestoreForm(frm, false);
        }

        /// <summary>
        /// Looks up the form's element under the current postfix and reapplies window state,
        /// location and size, then each recorded control found by name whose runtime type name
        /// matches the recorded one. A form with no element is ignored, and most individual
        /// failures are swallowed so one bad entry does not stop the rest.
        /// </summary>
        public void RestoreForm(Form frm, bool SaveValues)
        {
            XmlNode frmnd = m_config.SelectSingleNode("save/" + m_postfix + "/frm_" + frm.Name);

            if (frmnd == null)
                return;

            // A saved state of 1, FormWindowState.Minimized, skips the whole window block, so a
            // form saved minimized keeps its current state, location and size; Normal (0) and
            // Maximized (2) are applied.
            if (frmnd.Attributes["state"].Value != null && Convert.ToInt32(frmnd.Attributes["state"].Value) != 1)
            {
                if (frmnd.Attributes["state"].Value != null)
                {
                    try
                    {
                        frm.WindowState = (FormWindowState)Convert.ToInt32(frmnd.Attributes["state"].Value);
                    }
                    catch { }
                }

                if (frmnd.Attributes["loc_x"].Value != null && frmnd.Attributes["loc_y"].Value != null)
                {
                    try
                    {
                        frm.Location = new Point(Convert.ToInt32(frmnd.Attributes["loc_x"].Value), Convert.ToInt32(frmnd.Attributes["loc_y"].Value));
                    }
                    catch { }
                }

                // Size is restored only for resizable borders, and only when the restored state is
                // Normal and the size meets the form's MinimumSize, so a maximized form keeps its
                // current Size underneath.
                if (frm.FormBorderStyle == FormBorderStyle.Sizable || frm.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    if (frmnd.Attributes["width"].Value != null && frmnd.Attributes["height"].Value != null)
                    {
                        try
                        {
                            int width = Convert.ToInt32(frmnd.Attributes["width"].Value);
                            int height = Convert.ToInt32(frmnd.Attributes["height"].Value);
                            if (width >= frm.MinimumSize.Width && height >= frm.MinimumSize.Height && frm.WindowState == FormWindowState.Normal)
                                frm.Size = new Size(width, height);
                        }
                        catch { }
                    }
                }
            }

            foreach (XmlNode cn in frmnd.ChildNodes)
            {
                if (cn.Attributes["type"].Value != null)
                {
                    object obj = FindControl(frm, cn.LocalName);

                    // The type check guards the casts below: an element whose control is now of
                    // another type is skipped.
                    if (obj != null && StringType(obj) == cn.Attributes["type"].Value)
                    {
                        switch (cn.Attributes["type"].Value)
                        {
                            case "DataGridView":
                                string stacl = "";
                                // Tracks the restored column with the smallest display index; for
                                // saved indexes 2, 0 and 1 it ends on the column saved with 0,
                                // which becomes the cell column when reselecting the row.
                                int stacli = Int32.MaxValue;
                                foreach (XmlNode cn1 in cn.ChildNodes)
                                {
                                    if (cn1.LocalName == "column")
                                    {
                                        try
                                        {
                                            string nm = cn1.Attributes["name"].Value;
                                            int nidx = Convert.ToInt32(cn1.Attributes["dispidx"].Value);
                                            int nw = Convert.ToInt32(cn1.Attributes["width"].Value);
                                            bool nvis = Convert.ToBoolean(cn1.Attributes["visible"].Value);
                                            // Sorting is applied while walking columns, before
                                            // this column's saved visibility, display index and
                                            // width are set.
                                            if (cn1.Attributes["sorted"] != null && cn1.Attributes["sorted"].Value != "None")
                                            {
                                                try
                                                {
                                                    ((DataGridView)obj).Sort(
                                                                                                   ((DataGridView)obj).Columns[nm],
                                                                                                    (cn1.Attributes["sorted"].Value == "Descending") ?
                                                                                                   ListSortDirection.Descending : ListSortDirection.Ascending);
                                                }
                                                catch { }
                                            }
                                            ((DataGridView)obj).Columns[nm].Visible = nvis && (((DataGridView)obj).Columns[nm].MinimumWidth == 2 ? false : true);
                                            ((DataGridView)obj).Columns[nm].DisplayIndex = nidx;
                                            ((DataGridView)obj).Columns[nm].Width = nw;
                                            if (nidx < stacli)
                                            {
                                                stacli = nidx;
                                                stacl = nm;
                                            }
                                        }
                                        catch { }
                                    }
                                }
                                try
                                {
                                    // Reaching the DataSet table first means grids not bound
                                    // through a BindingSource to a DataSet table throw here and
                                    // skip reselection; Find returns -1 when no row matches, and
                                    // the Rows[-1] lookup then throws into the same catch, leaving
                                    // the current cell as it is.
                                    DataColumn[] pka = ((((DataGridView)obj).DataSource as BindingSource).DataSource as DataSet).Tables[(((DataGridView)obj).DataSource as BindingSource).DataMember].PrimaryKey;
                                    if (cn.Attributes["pkn"] != null && cn.Attributes["pkn"].Value != null
                                                        && cn.Attributes["pkt"].Value != null && cn.Attributes["pkv"].Value != null)
                                    {
                                        ((DataGridView)obj).CurrentCell = 
                                                            ((DataGridView)obj).Rows[
                                                                        (((DataGridView)obj).DataSource as BindingSource).Find(  
                                                                                                        cn.Attributes["pkn"].Value,
                                                                                                        convertvl(  cn.Attributes["pkt"].Value, 
                                                                                                                    cn.Attributes["pkv"].Value
                                                                                                                )
                                                                                                    )].Cells[stacl];
                                    }
                                }
                                catch { }
                                break;
                            case "SplitContainer":  //Установить значение
                                try
                                {
                                    ((SplitContainer)obj).SplitterDistance = Convert.ToInt32(cn.Attributes["splitterdistance"].Value);
                                }
                                catch { }
                                break;
                            case "ToolStripComboBox":   //Установить индекс
                                try
                                {
                                    ((ToolStripComboBox)obj).SelectedIndex = Convert.ToInt32(cn.Attributes["selectedindex"].Value);
                                }
                                catch { }
                                break;
                            // The saved value is parsed as an integer, so only integer selected
                            // values are restored.
                            case "ToolStripCmbBox":
                                try
                                {
                                    try
                                    {
                                        ((ToolStripCmbBox)obj).SelectedValue = Convert.ToInt32(cn.Attributes["selectedvalue"].Value);
                                    }
                                    catch { }
                                }
                                catch { }
                                break;
                            case "ToolStripDateTimePicker":   //Установить значение
                                try
                                {
                                    // Expects at least three dash-separated numbers; a shorter or
                                    // non-numeric value throws and the picker keeps its value.
                                    string[] val = cn.Attributes["value"].Value.Split("-".ToCharArray());
                                    int[] nval = new int[3];
                                    for (int i = 0; i < 3; i++)
                                        nval[i] = Convert.ToInt32(val[i]);

                                    ((ToolStripDateTimePicker)obj).Value = new DateTime(nval[2], nval[1], nval[0]);
                                }
                                catch { }
                                break;
                            case "ToolStripSplitButton":   //Установить тэг
                                try
                                {
                                    // Uses the first drop-down item whose Tag text matches; its
                                    // image is copied only when it has one, so the button
                                    // otherwise keeps its current image, and its Tag always
                                    // becomes the button's Tag.
                                    foreach (ToolStripItem tsi in ((ToolStripSplitButton)obj).DropDownItems)
                                    {
                                        if (tsi.Tag.ToString() == cn.Attributes["tag"].Value)
                                        {
                                            if (tsi.Image != null)
                                                ((ToolStripSplitButton)obj).Image = tsi.Image;
                                            ((ToolStripSplitButton)obj).Tag = tsi.Tag;
                                            break;
                                        }
                                    }
                                }
                                catch { }
                                break;
                            case "RadioButton":
                                // Value entries for RadioButton, CheckBox and TextBox are applied
                                // only when SaveValues is true.
                                if (SaveValues)
                                {
                                    try
                                    {
                                        ((RadioButton)obj).Checked = Convert.ToBoolean(cn.Attributes["Checked"].Value);
                                    }
                                    catch { }
                                }
                                break;
                            case "CheckBox":
                                if (SaveValues)
                                {
                                    try
                                    {
                                        ((CheckBox)obj).Checked = Convert.ToBoolean(cn.Attributes["Checked"].Value);
                                    }
                                    catch { }
                                }
                                break;
                            case "TextBox":
                                if (SaveValues)
                                {
                                    try
                                    {
                                        ((TextBox)obj).Text = cn.Attributes["Text"].Value;
                                    }
                                    catch { }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the last dot-separated part of the runtime type's full name, so
        /// System.Windows.Forms.DataGridView gives DataGridView; SaveForm and RestoreForm compare
        /// these short names, so types sharing a short name in different namespaces match each
        /// other.
        /// </summary>
        private string StringType(object tp)
        {
            string[] s = tp.GetType().ToString().Split(new char[] { '.' });
            return s[s.Length - 1];
        }

        public void SaveForm(Form frm)
        {
            SaveForm(frm, false);
        }

        /// <summary>
        /// Builds a fresh frm_ element for the form with state, location and size, records the
        /// control tree into it, and places it in m_config under save and the postfix element,
        /// replacing any earlier element for the same form. Nothing is written to disk; the
        /// document leaves memory only through the config getter.
        /// </summary>
        public void SaveForm(Form frm, bool SaveValues)
        {
            XmlNode frmnd = m_config.CreateNode(XmlNodeType.Element, "frm_" + frm.Name, null);
            XmlNode attrType = m_config.CreateNode(XmlNodeType.Attribute, "state", null);
            // WindowState is saved as its integer value, which RestoreForm compares against 1.
            attrType.Value = ((int)frm.WindowState).ToString();
            frmnd.Attributes.SetNamedItem(attrType);

            attrType = m_config.CreateNode(XmlNodeType.Attribute, "loc_x", null);
            attrType.Value = frm.Location.X.ToString();
            frmnd.Attributes.SetNamedItem(attrType);

            attrType = m_config.CreateNode(XmlNodeType.Attribute, "loc_y", null);
            attrType.Value = frm.Location.Y.ToString();
            frmnd.Attributes.SetNamedItem(attrType);

            attrType = m_config.CreateNode(XmlNodeType.Attribute, "width", null);
            attrType.Value = frm.Size.Width.ToString();
            frmnd.Attributes.SetNamedItem(attrType);

            attrType = m_config.CreateNode(XmlNodeType.Attribute, "height", null);
            attrType.Value = frm.Size.Height.ToString();
            frmnd.Attributes.SetNamedItem(attrType);

            // The control tree is recorded only when Shilding.CanWork is non-zero; otherwise only
            // the window placement is saved.
            if (Shilding.CanWork != 0)
                CreateXml(ref frmnd, frm);

            // Finds or creates the save element; newly created elements are attached only by the
            // steps below.
            XmlNode save = m_config.SelectSingleNode("save");
            if (save == null)
                save = m_config.CreateNode(XmlNodeType.Element, "save", null);

            // m_postfix serves as an element name here, so it must be a valid, non-empty XML name
            // or CreateNode throws.
            XmlNode pnd = save.SelectSingleNode(m_postfix);
            if (pnd == null)
                pnd = m_config.CreateNode(XmlNodeType.Element, m_postfix, null);

            XmlNode frm1 = pnd.SelectSingleNode("frm_" + frm.Name);
            if (frm1 != null)
                pnd.ReplaceChild(frmnd, frm1);
            else
                pnd.AppendChild(frmnd);

            frm1 = save.SelectSingleNode(m_postfix);
            if (frm1 != null)
                save.ReplaceChild(pnd, frm1);
            else
                save.AppendChild(pnd);
            // When the document has no save element it is cleared before save is appended, because
            // an XML document may have only one root element; any other root content is lost.
            frm1 = m_config.SelectSingleNode("save");
            if (frm1 != null)
                m_config.ReplaceChild(save, frm1);
            else
            {
                m_config.RemoveAll();
                m_config.AppendChild(save);
            }
        }

        /// <summary>
        /// Creates a new CynoRa.BravoNia and returns its GetDefaultDirectory result unchanged.
        /// </summary>
        public string GetDefaultDirectory()
        {
            CynoRa.BravoNia dirObj = new CynoRa.BravoNia();
            return dirObj.GetDefaultDirectory();
        }
    }
}	
