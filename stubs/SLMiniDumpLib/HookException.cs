// Stand-in for the crash dump hook COM server (coclass HookException). No native dump writer is
// here: Hook installs a handler of the process's unhandled exceptions that writes the exception,
// with its dump kind, to a numbered text file in the temp folder; UnHook removes it. Boom and
// ThreadBoom raise a test fault (on this thread, or on a new one).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace SLMiniDumpLib
{
	[ComImport, Guid("1C6A2E90-4B7D-4F0A-9D3E-6E5B8A7C2F14"), CoClass(typeof(HookExceptionClass))]
	public interface HookException : IHookException
	{
		void Boom();
		void ThreadBoom();
	}

	public class HookExceptionClass : HookException, IHookException2
	{
		EDumpTypeFlags DumpType = EDumpTypeFlags.eDTMini;
		bool Hooked;

		public void Hook() => Hook(EShowDialogFlags.eSDNotShow, EDumpTypeFlags.eDTMini, 1);

		public void Hook(EShowDialogFlags showDialog, EDumpTypeFlags dumpType, int callPrevFilter)
		{
			DumpType = dumpType;
			if (Hooked) return;
			AppDomain.CurrentDomain.UnhandledException += OnException;
			Hooked = true;
		}

		public void UnHook()
		{
			if (!Hooked) return;
			AppDomain.CurrentDomain.UnhandledException -= OnException;
			Hooked = false;
		}

		public void Boom() => throw new AccessViolationException("Test fault (Boom)");

		public void ThreadBoom()
		{
			Thread th = new Thread(Boom) { Name = "ThreadBoom" };
			th.Start();
		}

		void OnException(object sender, UnhandledExceptionEventArgs e)
		{
			if (DumpType == EDumpTypeFlags.eDTNoDump) return;
			string path = Path.Combine(Path.GetTempPath(), "Dump_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
			File.WriteAllText(path, DumpType + Environment.NewLine + e.ExceptionObject);
		}
	}
}
