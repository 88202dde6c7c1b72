/*
 * Exchanges window messages with other windows of the same class, found by walking FindWindowEx
 * and skipping its own window. Init creates the message window and hooks OnMessage and OnCmdline.
 * Incoming device messages switch the logo or titling, or set OffTime. Command-line messages close
 * the application, load a title project or start a schedule. Outgoing device posts put DeviceId
 * plus an AirMessage code in wParam.
 */
using Common;
using EvveVex;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace DalriFen {

	public class Messager {
		public static Messager Instance = new Messager();
		/// <summary>
		/// Codes carried in the low byte of wParam; OnMessage handles the same four numbers.
		/// </summary>
		private enum AirMessage { Ask = 0, Logo = 1, Title = 2, Time = 3 }

		public const string ClassName = "TForwardMessager";
		private const int WM_USER = 0x400; //User event
		/// <summary>
		/// Message id for device commands, WM_USER + 10 = 0x40A; plain WM_USER carries the string
		/// commands.
		/// </summary>
		private const int WM_USER_AirTitling = WM_USER + 10;
		private const int FrwMsgShootCommand = 7;
		private const int FrwMsgShootState = 8;

		//---

		MsgWindow Window;

		/// <summary>
		/// Player time at which titling should go off, or DateTimeOffset.MinValue when none is set.
		/// </summary>
		public DateTimeOffset OffTime;

		//--- DLLs

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

		[DllImport("user32.dll")]
		static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		static extern int PostMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern bool SetWindowText(IntPtr hwnd, string lpString);

		//---

		public bool Init(bool ask) {
			Window = new MsgWindow(ClassName);
			Window.MessageHandler = OnMessage;
			AppInfo.OneManyMessage = OnCmdline;
			// The device query runs only when ask is true; otherwise Init returns false.
			return ask && AskDevice();
		}

		void OnMessage(WMessage msg) {
			if (msg.Msg != WM_USER_AirTitling)
				return; //quick out

			int cmd = msg.wParam.ToInt64().Lo();
			int param = msg.lParam.ToInt64().Lo();

			// The upper bits must match this device; e.g. DeviceId 0x02000300 accepts wParam
			// 0x02000301 as a logo command. With no target DeviceId is -1, whose low byte is set,
			// so no masked value matches and the message is ignored.
			if ((cmd & ~0xFF) != DeviceId()) //not for this device
				return;
			cmd &= 0xFF;

			if (cmd == 0) { //ask
				// Replies through a zero-delay AppTimer call instead of posting from inside the
				// handler.
				AppTimer.DoOnce(SendAnswer, 0);
			} else if (cmd == 1) { //logo on/off
				AirCommands.Instance.TitleCmd(SM.New + "Player.SetLogotip" - param);
			} else if (cmd == 2) { //titling on/off
				AirCommands.Instance.TitleCmd(SM.New + "Player.SetTitling" - param);
			} else if (cmd == 3) { //off time
				// A positive param is a delay in ms from the current player time; zero or negative
				// clears OffTime.
				OffTime = param > 0 ? AirPlayer.Instance.CurrentTime + TimeSpan.FromMilliseconds(param) : DateTimeOffset.MinValue;
			}
		}

		void SendAnswer() {
			Logo(AirPlayer.Instance.Logo);
			Titling(AirPlayer.Instance.Titling);
		}

		void OnCmdline(string name) {
			Log.Mess(SM.New + "Command line message: " + name);
			string[] s = name.SplitLines();
			// The fourth line is the command and the fifth is the project name; missing lines give
			// null, and an empty command is ignored.
			string cmd = s.ElementAtOrDefault(3);
			if (cmd.IsEmpty()) return;

			if (cmd[0] == '/') {
				// /close and /restart both just close the application here.
				if (cmd.EqualsNoCase("/close") || cmd.EqualsNoCase("/restart"))
					CloseApplication();
				else if (cmd.EqualsNoCase("/retitle"))
					LoadTitleProject(s.ElementAtOrDefault(4));
			} else
				LoadShedule(cmd);
		}

		void CloseApplication() {
			MainWindow.Info.Instance.CloseByCommand();
		}

		void LoadTitleProject(string name) {
			Settings.Instance.Titles.SetProject(name);
			AirPlayerSets.Instance.TitleConfigChanged(true);
		}

		/// <summary>
		/// Pauses, enables the running schedule, reads the file and only then starts.
		/// </summary>
		void LoadShedule(string name) {
			AirCommands.Instance.CmdlineCmd(SM.New + "Shedule.SetPause" - 1);
			AirCommands.Instance.CmdlineCmd(SM.New + "Shedule.SetRunShedule" - 1);
			AirCommands.Instance.CmdlineCmd(SM.New + "Shedule.ReadFromFile" - 1 - name);
			AirCommands.Instance.CmdlineCmd(SM.New + "Shedule.Start" - 0);
		}

		//---

		public void Logo(bool on) {
			PostDevice(AirMessage.Logo, on.ToInt());
		}

		public void Titling(bool on) {
			PostDevice(AirMessage.Title, on.ToInt());
		}

		public void TitlingOff(DateTimeOffset time) {
			// A request within 500 ms after the last sent OffTime is not posted again, e.g. one
			// 200 ms later is dropped.
			if (time >= OffTime && time < OffTime + TimeSpan.FromMilliseconds(500)) return;
			OffTime = time;
			// The posted value is the offset from the current player time in milliseconds.
			PostDevice(AirMessage.Time, (int)(time - AirPlayer.Instance.CurrentTime).TotalMilliseconds);
		}

		public void Exit() {
			TitlingOff(DateTimeOffset.MinValue);
			// OffTime is cleared here even when TitlingOff skipped the post.
			OffTime = DateTimeOffset.MinValue;
		}

		//+++++++
		//Send to all except this window

		void SendUser(IntPtr WParam, IntPtr LParam) {
			IntPtr ret = IntPtr.Zero;
			while (true) {
				// Passing the last found handle as childAfter walks every top-level window of this
				// class until zero comes back.
				ret = FindWindowEx(IntPtr.Zero, ret, ClassName, null);
				if (ret == IntPtr.Zero) return;
				if (ret != Window.Handle)
					SendMessage(ret, WM_USER, WParam, LParam);
			}
		}
		void Post(int cmd, IntPtr WParam, IntPtr LParam) {
			IntPtr ret = IntPtr.Zero;
			while (true) {
				ret = FindWindowEx(IntPtr.Zero, ret, ClassName, null);
				if (ret == IntPtr.Zero) return;
				if (ret != Window.Handle)
					PostMessage(ret, cmd, WParam, LParam);
			}
		}
		void PostUser(IntPtr WParam, IntPtr LParam) {
			Post(WM_USER, WParam, LParam);
		}

		void PostAirTitling(IntPtr WParam, IntPtr LParam) {
			Post(WM_USER_AirTitling, WParam, LParam);
		}

		//string message

		public void SendString(string text) {
			SetWindowText(Window.Handle, text);
			// The text is placed in this window's title, and the window handle is sent as lParam
			// with the command code.
			SendUser(new IntPtr(FrwMsgShootCommand), Window.Handle);
		}

		int Ask(int Msg, int cmd, IntPtr param) {
			IntPtr ret = IntPtr.Zero;
			while (true) {
				ret = FindWindowEx(IntPtr.Zero, ret, ClassName, null);
				if (ret == IntPtr.Zero)
					break;
				if (ret != Window.Handle) {
					int r = SendMessage(ret, Msg, new IntPtr(cmd), param);
					// Stops at the first window that answers non-zero; 0 means no other window
					// answered.
					if (r != 0) return r; //first answer wins
				}
			}
			return 0;
		}

		int AskUser(int cmd, IntPtr param) {
			return Ask(WM_USER, cmd, param);
		}

		int AskAirTitling(int cmd, IntPtr param) {
			return Ask(WM_USER_AirTitling, cmd, param);
		}

		public int AskString(string param) {
			SetWindowText(Window.Handle, param);
			return AskUser(FrwMsgShootState, Window.Handle);
		}

		int DeviceId() {
			SLWorkTarget w = AirPlayer.Instance.Target;
			if (w.Target == null) return -1;
			// Manager id fills the top byte and target index is shifted by 8, leaving the low byte
			// for the AirMessage code; e.g. Id 2, Index 3 gives 0x02000300.
			return ((int) w.Mgr.Id << 24) + (w.Target.Index << 8);
		}

		void PostDevice(AirMessage cmd, int param) {
			PostAirTitling(new IntPtr(DeviceId() + (int) cmd), new IntPtr(param));
		}

		public bool AskDevice() { //called with ask=true
			// Sends the Ask code (0) for this device and converts the first non-zero answer, or 0,
			// with ToBool.
			return AskAirTitling(DeviceId(), IntPtr.Zero).ToBool();
		}
	}
}
