using EvveVex;
using DrateBex;
using System;
using System.Windows;

using DrateBex;
using EvveVex;
using Common;

namespace GalbeTo
{
    #region Commands
    /// <summary> Server commands. </summary>
    public class Commands
    {
        /// <summary> The mirror that receives messages from control clients. </summary>
        private MirrorFace Mirror;

        /// <summary> The last received control message, used for answers. </summary>
        private DrateBex.SLMSMessage Message;

        /// <summary> The main window executing the commands. </summary>
        private MainWindow Main;

        /// <summary> Initialize the object. </summary>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.
        /// Can fail if there is already one instance running of the same application type. </returns>
        public bool Init()
        {
            // Instance fields are filled before Mirror.Init, so Close can still close the mirror
            // when Init returns false.
            Mirror = MirrorFace.Instance;
            Main = MainWindow.Info.Instance;
            // The mirror name adds the variant to the application name; a second running instance
            // of the same variant makes Init fail, and then no handlers are attached.
            if (!Mirror.Init(nameof(GalbeTo) + AppInfo.Variant)) { return false; }
            Mirror.OnControl += OnControl;
            Mirror.OnOther += OnOther;
            return true;
        }

        /// <summary> Close MirrorFace. </summary>
        public void Close() { if(Mirror != null) Mirror.Close(); }

        /// <summary> This method receives and recognizes commands and messages from control clients that connected with the running instance of this application. </summary>
        /// <param name="msg"> A SLMSMessage argument. </param>
        private void OnControl(DrateBex.SLMSMessage msg)
        {
            // Kept so that the Get commands can answer the client that sent this message; commands
            // called directly through Command answer the last client seen, or nobody if none has
            // sent a message yet.
            Message = msg;
            Command(msg.Body);
        }

        /// <summary> Execute command. </summary>
        public void Command(string cmd)
        {
            var sp = new Common.StringParser(cmd);
            string part="";
            // Parts are separated by ';', and empty or blank parts are skipped. The text after the
            // last separator is left in the parser and handled after the loop.
            while(sp.SplitChar(';', ref part))
            {
                part = part.Trim();
                if(!part.IsEmpty()) CommandPart(part);
            }
            part = sp.GetTail();
            if(!part.IsEmpty()) CommandPart(part);
        }

        /// <summary> Parse hexadecimal string. </summary>
        private int ParseHex(string hex)
        {
            // Skips the first two characters, expected to be a "0x" prefix; any parse failure or a
            // string shorter than two characters gives 0.
            try { return hex.Substring(2).ToHexInt(); } catch {}
            return 0;
        }

        /// <summary> Execute command part. </summary>
        public void CommandPart(string cmd)
        {
            var sp = new Common.StringParser(cmd);
            // Checks run in order and the first match wins, so a longer name that starts with an
            // earlier name must be placed before that one.
            if(sp.ScanStringNoCase("ExternalControlOn")) { Main.SetExternalControl(true); return; }
            if(sp.ScanStringNoCase("ExternalControlOff")) { Main.SetExternalControl(false); return; }
            if(sp.ScanStringNoCase("SplitAtTime"))
            {
                // Argument format is frame_0xHI_0xLO; any part that is missing or unreadable
                // becomes 0.
                var ss = sp.GetWord().Split('_');
                int frame = (ss == null || ss.Length < 1)? 0: ss[0].ToIInt();
                int hi = (ss == null || ss.Length < 2)? 0: ParseHex(ss[1]);
                long lo = (ss == null || ss.Length < 3)? 0: ParseHex(ss[2]);
                // The time is put together from two 32-bit halves, with the third part shifted
                // into the high word. For example "5_0x10_0x2" gives (2 << 32) + 0x10. The uint
                // cast keeps a negative hi from sign-extending into the high word.
                Main.SplitAtTime(frame, lo.Shift(32) + (uint)hi);
                return;
            }
            if(sp.ScanStringNoCase("GetCurFolder"))
            {
                if(Message == null) return;
                var str = (string)(SM.New + "GetCurFolder" - Main.GetCurFolder());
                Mirror.SendAnswer(Message, str);
                return;
            }
            // From here on a whole word must match, while the checks above match by prefix only.
            if(sp.ScanWordNoCase("ResetFolder")) { Main.ResetFolder(); return; }

            if(sp.ScanWordNoCase("GetState"))
            {
                if(Message == null) return;
                var str = (string)(SM.New + "GetState" - Main.GetState());
                Mirror.SendAnswer(Message, str);
                return;
            }
            if(sp.ScanWordNoCase("GetTime"))
            {
                if(Message == null) return;
                var ticks = DateTime.UtcNow.ToFileTimeUtc();
                // The answer puts the low word first, which matches the order SplitAtTime reads.
                var str = (string)(SM.New + "GetTime 0x" + ticks.Lo().ToHexString() + "_0x" + ticks.Hi().ToHexString());
                Mirror.SendAnswer(Message, str);
                return;
            }
            // Arguments are a name, then an integer limit, then the rest of the line as free
            // parameters.
            if(sp.ScanWordNoCase("StartRecord")) { var name = sp.GetWord(); var limit = sp.GetInt(); var param = sp.GetTail(); Main.StartRecord(name, limit, param); return; }
            if(sp.ScanWordNoCase("StopRecord")) { Main.StopRecord(); return; }
            if(sp.ScanWordNoCase("Exit")) { Main.Exit(); return; }
            Common.Trace.WriteLine("Unknown command");
        }

        /// <summary> Called if message of type other from a PMirror. </summary>
        private void OnOther(DrateBex.SLMSMessage msg)
        { }

        /// <summary> Instance of the object. </summary>
        public static Commands Instance = new Commands();
    }
    #endregion Commands
}
