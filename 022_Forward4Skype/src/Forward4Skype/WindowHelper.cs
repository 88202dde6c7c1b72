using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using Tuple = System.Tuple;

namespace Forward4Skype {
	/// <summary>
	/// Функции для работы с окнами через WinApi
	/// </summary> 
	public static class WindowHelper {

		/// <summary>
		/// Подключает Windows API SetForegroundWindow для перемещения окна на передний план
		/// </summary>
		/// <param name="handle"></param>
		/// <returns></returns>
		[DllImport("User32.dll")]
		static extern bool SetForegroundWindow(IntPtr handle);

		/// <summary>
		/// Подключает Windows API ShowWindow для управления окном по хэндлу
		/// </summary>
		/// <param name="handle"></param>
		/// <param name="nCmdShow"></param>
		/// <returns></returns>
		[DllImport("User32.dll")]
		static extern bool ShowWindow(IntPtr handle, int nCmdShow);

		/// <summary>
		/// Подключает Windows API IsIconic для определения свернутости окна
		/// </summary>
		/// <param name="handle"></param>
		/// <returns></returns>
		[DllImport("User32.dll")]
		static extern bool IsIconic(IntPtr handle);

		/// <summary>
		/// Подключает Windows API SW_RESTORE для управления окном по хэндлу
		/// </summary>
		const int SW_RESTORE = 0x09;

		/// <summary>
		/// Подключает Windows API SW_SHOW для управления окном по хэндлу
		/// </summary>
		const int SW_SHOW = 0x05;

		const uint SWP_ASYNCWINDOWPOS = 0x4000;
		const uint SWP_NOMOVE = 0x0002;
		const uint SWP_NOSIZE = 0x0001;
		const uint SWP_SHOWWINDOW = 0x0040;

		/// <summary>
		/// Выводит главное окно процесса на передний план
		/// </summary>
		/// <param name="process"></param>
		public static void BringProcessToFront(this Process process) {
			IntPtr handle = process.MainWindowHandle;
			if(IsIconic(handle)) {
				ShowWindow(handle, SW_RESTORE);
			}

			ShowWindow(handle, SW_SHOW);
			SetForegroundWindow(handle);
		}

		/// <summary>
		/// Подключает Windows API MoveWindow для перемещения окна по хэндлу
		/// </summary>
		/// <param name="handle"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="nWidth"></param>
		/// <param name="nHeight"></param>
		/// <param name="bRepaint"></param>
		/// <returns></returns>
		[DllImport("User32.dll")]
		static extern bool MoveWindow(IntPtr handle, int x, int y, int nWidth, int nHeight, bool bRepaint);

		[DllImport("User32.dll")]
		static extern bool SetWindowPos(IntPtr handle, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

		/// <summary>
		/// Перемещает окно на новую позицию
		/// </summary>
		/// <param name="process"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="timeout"></param>
		public static void Restore(this Process process, int x, int y, int width, int height, int timeout) {
			process.WaitForInputIdle(500);
			// Each loop waits 2 ms, so halving makes the timeout roughly milliseconds. For
			// example, 5000 gives 2500 checks, about 5 s.
			timeout /= 2;

			while(process.MainWindowHandle == IntPtr.Zero && timeout-- > 0) {
				Thread.Sleep(2);
			}

			IntPtr handle = process.MainWindowHandle;
			if(handle != IntPtr.Zero) {
				if(IsIconic(handle)) {
					ShowWindow(handle, SW_RESTORE);
				}
				// Zero x and y means "keep the position", and zero width and height means "keep
				// the size". A target of exactly (0,0) is therefore never applied. ASYNCWINDOWPOS
				// keeps the caller from waiting on the target window's thread.
				uint flags = SWP_ASYNCWINDOWPOS | SWP_SHOWWINDOW | ((x == 0 && y == 0)? SWP_NOMOVE: 0) | ((width == 0 && height == 0)? SWP_NOSIZE: 0);
				SetWindowPos(handle, HWND_TOP, x, y, width, height, flags);

				SetForegroundWindow(handle);
			}
		}

        /// <summary>
        /// Queries WMI. Returns null if no row matches or the command line cannot be read.
        /// </summary>
        static string GetCommandLine(Process process) {
            using(var searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id)) {
                using(var objects = searcher.Get()) {
                    return objects.Cast<ManagementBaseObject>().SingleOrDefault()?["CommandLine"]?.ToString();
                }
            }
        }

        /// <summary>
        /// Returns (parameters, process, executable path). A quoted path ends at the next quote; an
        /// unquoted one ends at the first space. An unquoted command line without a space returns
        /// null, so that process is left out.
        /// </summary>
        static Tuple<string, Process, string> SplitCmdLine(Process process) {
            string commandLine = GetCommandLine(process);
            if(string.IsNullOrWhiteSpace(commandLine)) {
                return null;
            }
            commandLine = commandLine.Trim();
            string parameters, name;
            if(commandLine[0] == '\"') {
                int n = commandLine.IndexOf('\"', 1);
                if(n < 0) {
                    return null;
                }
                name = commandLine.Substring(1, n - 1);
                parameters = commandLine.Substring(n + 1, commandLine.Length - n - 1).Trim();
            } else {
                int n = commandLine.IndexOf(' ');
                if(n < 0) {
                    return null;
                }
                name = commandLine.Substring(0, n);
                parameters = commandLine.Substring(n, commandLine.Length - n).Trim();
            }
            return Tuple.Create(parameters, process, name);
        }

        /// <summary>
        /// Keyed by the trimmed parameter string. The path is compared case-insensitively. Two
        /// matching processes with identical parameters make Add throw.
        /// </summary>
        public static Dictionary<string, Process> GetRunningProcess(string processName, string fullPath) {
            Dictionary<string, Process> processes = new Dictionary<string, Process>();
            foreach(Process process in Process.GetProcessesByName(processName)) {
                Tuple<string, Process, string> paramsAndName = SplitCmdLine(process);
                if(paramsAndName != null) {
                    if(!string.IsNullOrEmpty(fullPath) && string.Compare(fullPath, paramsAndName.Item3, true) != 0) {
                        continue;
                    }
                    processes.Add(paramsAndName.Item1, paramsAndName.Item2);
                }
            }
            return processes;
        }

        static IntPtr HWND_BOTTOM = new IntPtr(1);
        static IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        static IntPtr HWND_TOP = new IntPtr(0);
        static IntPtr HWND_TOPMOST = new IntPtr(-1);
    }
}
