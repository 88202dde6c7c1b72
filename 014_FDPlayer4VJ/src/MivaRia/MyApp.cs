using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using SLGPISERVERDLib;
using SLTMPlaybackLib;
using CynoRa;
using System.Linq;
using TalvaLix;

namespace MivaRia
{
    public class MyApp
    {
        /// <summary>
        /// Values are powers of two so categories can be combined into one filter mask.
        /// </summary>
        [Flags]
        public enum DbgType
        {
            None            = 0x0000,
            Invoke          = 0x0001,
            Timer           = 0x0002,
            InnerDebug      = 0x0004,
            MovieListLib    = 0x0008,
            Error           = 0x0010,
            Exception       = 0x0020,
            FileOperation   = 0x0040,
            AppOperation    = 0x0080,
            Midi            = 0x0100,
            Any             = 0xFFFF
        }
        public static DbgType DefaultDebugTypes = DbgType.Any;

        const string sSettings="Settings";
        public enum LoadConfResult { Ok,
                                      FileNotFound,
                                      FormatError };
        public static XDocument xdoc = new XDocument();
        private static string _sLastError = "";
        private Window w_Main;

        public MyApp(Window w)
        {
            w_Main = w;
        }
        public static string GetDefaultConfFile(out string ConfDir)
        {
            BravoNiaClass sldirs = new BravoNiaClass(); //real 'new'

            IBravoNia d = sldirs;
            string configdir = "";
            try
            {
                configdir = d.GetSettingsDirectory();
            }
            catch (Exception err)
            {
                if (LogFile == null)
                    LoggingUnavailable = true;
                ShowDebug(DbgType.Exception, "ERROR while getting settings dir: " + err.Message, 2);
                // On failure both the folder and the file name come back empty, so callers must
                // check for "".
                ConfDir = "";
                return "";
            }
            // Example: settings directory C:\S, project VJPlayer, session 2 gives ConfDir
            // C:\S\VJPlayer\ and file C:\S\VJPlayer\VJPlayer #2.cfg.
            ConfDir = configdir + "\\" + ProjectName + "\\";
            if (InstanceName != "")
                return ConfDir + InstanceName+".cfg";
            else
                return ConfDir + ProjectName + ".cfg";
        }
        static DirectoryInfo di_ConfigPath = null;

        //latest error reported. Reading this property resets its content
        public static string sLastError
        {
            get
            {
                // Reading clears the stored text, so a second read returns "" until a new error is
                // set.
                string s = _sLastError;
                _sLastError = "";
                return s;
            }
            set
            {
                _sLastError = value;
                // Every assignment is also logged as an Exception with four caller frames, so the
                // setter must not be used from inside ShowDebug's own error path before LogWrite
                // exists.
                ShowDebug(DbgType.Exception, _sLastError, 4);
            }
        }
        //center 'WinToShow' in 'Owner', and then show it. If 'IsModal' 
        //is true (default) then show it modally. 
        public static bool? ShowInCenterOfOwner(Window Owner, Window WinToShow, bool IsModal = true)
        {
            // Example: owner at Left 100, Width 800 and a window 200 wide gives Left 100 + (800 -
            // 200) / 2 = 400.
            WinToShow.Left = Owner.Left + (Owner.Width - WinToShow.Width) / 2;
            WinToShow.Top = Owner.Top + (Owner.Height - WinToShow.Height) / 2;

            if (IsModal)
                return WinToShow.ShowDialog();
            else
            {
                // A modeless window has no dialog result, hence null.
                WinToShow.Show();
                return null;
            }
        }
        //get project name
        static string sProjName = null;
        public static string ProjectName
        {
            get
            {
                if (sProjName != null)
                    return sProjName;

                // FullName looks like "Name, Version=..., Culture=..."; the part before the first
                // comma is the simple assembly name.
                sProjName = Assembly.GetExecutingAssembly().FullName;
                sProjName = sProjName.Substring(0, sProjName.IndexOf(','));
                return sProjName;
            }
        }
        /// <summary>
        /// returns the text we should present in the title bar
        /// </summary>
        private static string _InstanceName = "";
        public static string InstanceName
        {
            get
            {
                if (_InstanceName != "")
                    return _InstanceName;

                // The result depends on SessionNum at first read and is cached, e.g. project
                // VJPlayer with session 3 gives "VJPlayer #3".
                _InstanceName = string.Format("{0} #{1}", ProjectName, SessionNum);
                return _InstanceName;
            }
        }

        //the mail slot, used by this application to check if another instance is running
        //with the same session
        static MailSlotServer mss = null;
        //is session number assigned (by the user)
        public static bool SessionAssigned = false;


        public static int SessionNum;
        
        //this should be called by the closing event of the main window 
        public static void CloseMailSlots()
        {
            if (mss != null)
                mss.Close();
        }

        /// <summary>
        /// Checks if another instance of the program is already loaded with the 
        /// same session number. If it's already loaded, front window. If not, 
        /// creates a new mailslot, set 'MailSlotReceived' as the callback for 
        /// messages from that mail slot. 
        /// </summary>
        /// <param name="w_Main"></param>
        /// <returns>Returns true if another instance is already running on the same session</returns>
		public static bool ProgramAlreadyRunning(Window w_Main)
		{
			string[]	Args = Environment.GetCommandLineArgs();
			string		str;

			if (Args.Count() > 1)
			{
				str	= Args[1];
				// "#3" gives session 3 and marks it as user assigned, "3" gives session 3
				// unassigned, and anything unparsable falls back to session 1.
				if (!Int32.TryParse(str.Replace("#",""), out SessionNum))
					SessionNum	= 1;		//can't run more then 1 instance without session
				else
				{
					if (str[0]=='#')
						SessionAssigned	= true;
				}
			}
			else
				SessionNum	= 1;			//can't run more then 1 instance without session;


			// The slot name ties the session to the project, e.g. "VJPlayer_3", so copies with
			// different session numbers run side by side.
			string mailslotname = string.Format("{0}_{1}", ProjectName, SessionNum);

			mss = new MailSlotServer(mailslotname, 512);
			// Any message arriving from a later copy with the same session brings this window to
			// the front.
			mss.Message += delegate(string value)
			{
				w_Main.Activate();
			};

			if (mss.Exist)
			{
				//ask the running instance to bring its window to the front
				MailSlotClient msc = new MailSlotClient("", mailslotname);
				// The text sent is not read by the handler; any message triggers activation.
				msc.Write("Activate");

				//this instance will close - another instance runs with the same process number
				return true;
			}

			return false;
		}

        private static SLLocalMachineKeyClass _slKey = null;

        //non multilanguage
        public static SLLocalMachineKeyClass SLKey
        {
            get
            {
                if (_slKey == null)
                {
                    try
                    {
                        _slKey = new SLLocalMachineKeyClass();
                        _slKey.Create(ProjectName);
                        return _slKey;
                    }
                    catch (Exception err)
                    {
                        ShowDebug(DbgType.Exception, "Can't open registry key ({0})", 3, err.Message);
                    }
                    return null;
                }
                return _slKey;
            }
        }
        private bool ReadXMLParams(XElement xNode, object Obj, params string[] ParamAndFieldNames)
        {
            string[] str;
            foreach (string s in ParamAndFieldNames)
            {
                // Each entry is either "Element" (element and field share the name) or
                // "Element:Field"; more than one colon aborts the whole read.
                str = s.Split(new char[] { ':' });
                if (str.Length > 2 || str.Length == 0)
                    return false;
                if (str.Length == 1)
                    str = new string[] { str[0], str[0] };

                XElement el = xNode.Element(str[0]);
                if (el != null)
                {
                    FieldInfo field = Obj.GetType().GetField(str[1]);
                    if (field != null)
                    {
                        // Only int and byte are converted; a conversion failure records the
                        // message in sLastError and stops processing the remaining entries.
                        if (field.FieldType == typeof(int) || field.FieldType == typeof(byte))
                        {
                            try
                            {
                                if (field.FieldType == typeof(int))
                                    field.SetValue(Obj, Convert.ToInt32(el.Value));
                                else
                                    field.SetValue(Obj, Convert.ToByte(el.Value));
                            }
                            catch(Exception err)
                            {
                                sLastError = err.Message;
                                return false;
                            }
                        }
                        else if (field.FieldType.IsEnum)
                        {
                            // Enum values are looked up by member name, and because enum members
                            // are static the instance passed to GetValue is ignored.
                            FieldInfo f = field.FieldType.GetField(el.Value);
                            field.SetValue(Obj, f.GetValue(Obj));
                        }
                        else
                        {
                            // Any other field type receives the raw element text, so it must be a
                            // string field.
                            field.SetValue(Obj, el.Value);
                        }
                    }
                }
            }
            return true;
        }

        public static void RunInSameThread(Action Act)
        {
            // BeginInvoke queues the delegate and returns at once, without waiting for it to run.
            Application.Current.Dispatcher.BeginInvoke(Act);
        }
        class stDelegates
        {
            public Delegate ExecuteNow;
            /// <summary>
            /// The stored delegates are used only through these casts, so work passed to
            /// RunInBackground has to be an Action.
            /// </summary>
            public Action ActNow { get { return ExecuteNow as Action; } }
            public Delegate ExecuteAfter;
            public Action ActAfter { get { return ExecuteAfter as Action; } }
        }

        //run an action in thread pool for time consuming or freeze causing tasks
        //whenever done, if ActAfter is not null it will be called in the SAME thread ('RunInSameThread')
        //so that it could access the UI
        public static void RunInBackground(Action ActNow, Action ActAfter = null)
        {
            stDelegates st = new stDelegates()
            {
                ExecuteAfter = ActAfter,
                ExecuteNow = ActNow
            };
            // The work runs on a thread-pool thread; ActAfter then goes through the WPF dispatcher
            // so it may touch the UI.
            System.Threading.ThreadPool.QueueUserWorkItem(BackgroundWork, st);
        }
        static void BackgroundWork(object Delegates)
        {
            stDelegates dg = Delegates as stDelegates;
            dg.ActNow();
            if (dg.ActAfter != null)
                MyApp.RunInSameThread(dg.ActAfter);
        }

        /// <summary>
        /// Get HResult from an SL exception
        /// </summary>
        public static long GetHResult(Exception ex)
        {
            PropertyInfo pi = ex.GetType().GetProperty("HResult");
            if (pi == null)
                pi = ex.GetType().GetProperty("ErrorCode");
            // -1 means the exception type exposes neither HResult nor ErrorCode.
            if (pi == null)
                return -1;
            // The value is cast to int first, so a negative HRESULT such as 0x80004005 stays
            // negative once widened to long.
            return (int)pi.GetValue(ex, null);
        }

        public static DefaultTraceListener DefTrace = new DefaultTraceListener();
        static FileInfo LogFile = null;
        static bool LoggingUnavailable = false; //if an error accurred while openning the log file for writing
        /// <summary>
        /// Writes a debug string to log file (if file is inaccesible, writes to 
        /// default debug). Diagnostic details should be not written to the file, 
        /// as it might only grow. On second thought, who doesn't have some more GB of space nowdays? ;O)
        /// </summary>
        /// <param name="Text">Request header. 
        /// * should NOT contain unique info (such as ID) 
        /// * should NOT end with a "." (oddness)
        /// * should not use "received", since Log might be missing quite a lot of messages 
        /// </param>
        /// <param name="StackHistory">In case it's needed to know where the debug is coming 
        /// from, puts the calling function and its calling function</param>
        /// <param name="list">optional parameters to fit inside the string, if it 
        /// includes format parameters like {0}</param>
        public static void ShowDebug(DbgType dbgType, string Text, int StackHistory=1, params object[] list)
        {
            // Categories are bit flags, so a message is dropped unless its category shares at
            // least one bit with DefaultDebugTypes; Any (0xFFFF) lets every category through and
            // None filters nothing in.
            if((dbgType & DefaultDebugTypes)==0)
                return;

            DateTime dtLog = DateTime.Now;

            //allow the application to work in spite of a debug file problem
            string configdir;
                // The log file is opened lazily on the first message that passes the filter and
                // then kept open in LogWrite for every later call.
                if (LogFile == null && !LoggingUnavailable)
                {
                    if (di_ConfigPath == null)
                    {
                        // GetDefaultConfFile reads InstanceName, which caches SessionNum on first
                        // use, so logging before the session number is parsed fixes the wrong
                        // instance name.
                        MyApp.GetDefaultConfFile(out configdir);
                        if (!LoggingUnavailable)
                            di_ConfigPath = new DirectoryInfo(configdir);
                    }
                    if (di_ConfigPath != null && !di_ConfigPath.Exists)
                    {
                        try
                        {
                            di_ConfigPath.Create();
                        }
                        catch (Exception err2)
                        {
                            LoggingUnavailable = true;
                            sLastError = err2.Message;
                        }
                    }
                    if (!LoggingUnavailable)
                        LogFile = new FileInfo(string.Format("{0}\\{1}.log", di_ConfigPath.FullName, ProjectName));
                    try
                    {
                        LogWrite = LogFile.AppendText();
                    }
                    catch 
                    {
                        //if the file can't be opened, give up logging to file
                        LoggingUnavailable = true; 
                    }
                    // The session header is written day.month.year, e.g. "New Session started:
                    // 5.3.2014 9:7:2", with fields not zero-padded.
                    if (!LoggingUnavailable)
                        LogWrite.WriteLine("\nNew Session started: {0}.{1}.{2} {3}:{4}:{5}\n",
                                                    dtLog.Day, dtLog.Month, dtLog.Year,
                                                    dtLog.Hour, dtLog.Minute, dtLog.Second);
                }

            string txt=string.Format("{0}:{1}:{2}.{3} <{4}> ", dtLog.Hour, dtLog.Minute, dtLog.Second,
                           dtLog.Millisecond, dbgType.ToString());

            // Frame 0 is ShowDebug itself, so counting down from StackHistory to 1 lists the
            // outermost caller first, e.g. StackHistory 2 gives "Outer.A => Caller.B".
            int l = 0;
            string Stack = "";
            l = StackHistory; //go backward in calling history
            for (; l > 0; l--)
            {
                StackFrame fr = new StackFrame(l);
                MethodBase m = fr.GetMethod();
                // Stopping early leaves l above zero, which is what makes the message text get
                // wrapped in parentheses below.
                if (m == null)
                    break;
                Stack += m.DeclaringType.Name + '.' + m.Name;
                if (l > 1)
                    Stack += " => ";
            }
            if (Stack != "")
                Stack = " [" + Stack + "]";

            // Text is always passed through string.Format, even with no list, so any literal
            // braces in it are read as format items.
            string sOptional = string.Format(Text, list);
            if (l > 0)
                sOptional = '(' + sOptional + ')';
            txt += sOptional + Stack;
            DefTrace.WriteLine(string.Format("<{0}>{1}", ProjectName, txt));
            if (!LoggingUnavailable)
            {
                LogWrite.WriteLine(txt);
                LogWrite.Flush();
            }
        }
        static StreamWriter LogWrite;
    }
}
