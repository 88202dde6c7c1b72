using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace EvveVex
{
    public static class WindowHandle
    {
        // The window's handle, made where the window has none yet
        public static IntPtr GetHandle(this Window window)
        {
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).EnsureHandle();
        }

        // The active window of the program, else its main window
        public static Window ActiveWindow()
        {
            var app = Application.Current;
            return app == null ? null : app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
        }
    }

    /// <summary>
    /// A window message as MsgWindow gets it.
    /// </summary>
    public class WMessage
    {
        public IntPtr hWnd;
        public int Msg;
        public IntPtr wParam;
        public IntPtr lParam;
        public IntPtr Result;
        public bool Handled;
    }

    /// <summary>
    /// A hidden window of a class of the given name, so that other programs find it and send it
    /// messages; each message goes to HandleMessage (MessageHandler by default).
    /// </summary>
    public class MsgWindow : IDisposable
    {
        private delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WndClass
        {
            public int cbSize, style;
            public WndProc lpfnWndProc;
            public int cbClsExtra, cbWndExtra;
            public IntPtr hInstance, hIcon, hCursor, hbrBackground;
            public string lpszMenuName, lpszClassName;
            public IntPtr hIconSm;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClassExW(ref WndClass wc);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowExW(int exStyle, string className, string name, int style, int x, int y, int w, int h,
            IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern IntPtr DefWindowProcW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hWnd);

        private const int ErrorClassExists = 1410;
        private static readonly WndProc Proc = Dispatch;
        private static readonly Dictionary<IntPtr, MsgWindow> Windows = new Dictionary<IntPtr, MsgWindow>();

        public Action<WMessage> MessageHandler;
        public IntPtr Handle { get; private set; }

        // The system error where the window could not be made
        public int ErrCode { get; private set; }

        public bool Valid
        {
            get { return Handle != IntPtr.Zero; }
        }

        public MsgWindow(string className)
        {
            try
            {
                var wc = new WndClass { cbSize = Marshal.SizeOf(typeof(WndClass)), lpfnWndProc = Proc, lpszClassName = className };
                if (RegisterClassExW(ref wc) == 0 && Marshal.GetLastWin32Error() != ErrorClassExists)
                {
                    ErrCode = Marshal.GetLastWin32Error();
                    return;
                }
                Handle = CreateWindowExW(0, className, className, 0, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                if (Handle == IntPtr.Zero)
                    ErrCode = Marshal.GetLastWin32Error();
                else
                    lock (Windows)
                        Windows[Handle] = this;
            }
            catch (Exception e)
            {
                // No window system of this kind here
                ErrCode = e.HResult;
                Common.Trace.WriteLine("MsgWindow " + className + ": " + e.Message);
            }
        }

        private static IntPtr Dispatch(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            MsgWindow window;
            lock (Windows)
                Windows.TryGetValue(hWnd, out window);
            if (window != null)
            {
                var message = new WMessage { hWnd = hWnd, Msg = msg, wParam = wParam, lParam = lParam };
                window.HandleMessage(message);
                if (message.Handled)
                    return message.Result;
            }
            return DefWindowProcW(hWnd, msg, wParam, lParam);
        }

        protected virtual void HandleMessage(WMessage message)
        {
            if (MessageHandler != null)
                MessageHandler(message);
        }

        public void Dispose()
        {
            if (Handle == IntPtr.Zero)
                return;
            lock (Windows)
                Windows.Remove(Handle);
            DestroyWindow(Handle);
            Handle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Places on the screen, in the units that windows are placed in.
    /// </summary>
    public static class Screen
    {
        // The screen point of the element's top left corner
        public static Point Position(Visual element)
        {
            var source = PresentationSource.FromVisual(element);
            if (source == null || source.CompositionTarget == null)
                return new Point();
            return source.CompositionTarget.TransformFromDevice.Transform(element.PointToScreen(new Point()));
        }

        // Moves the window so that it lies within the screen
        public static void MoveInScreen(Window window)
        {
            Rect screen = SystemParameters.WorkArea;
            double width = double.IsNaN(window.ActualWidth) || window.ActualWidth == 0 ? window.Width : window.ActualWidth;
            double height = double.IsNaN(window.ActualHeight) || window.ActualHeight == 0 ? window.Height : window.ActualHeight;
            if (!double.IsNaN(width))
                window.Left = Math.Max(screen.Left, Math.Min(window.Left, screen.Right - width));
            if (!double.IsNaN(height))
                window.Top = Math.Max(screen.Top, Math.Min(window.Top, screen.Bottom - height));
        }
    }

    public static class CursorPos
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X, Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        public static void Get(out int x, out int y)
        {
            POINT p;
            GetCursorPos(out p);
            x = p.X;
            y = p.Y;
        }

        public static void Set(int x, int y)
        {
            SetCursorPos(x, y);
        }
    }

    public static class MouseHelper
    {
        // The mouse of the event is over the element
        public static bool MouseIn(FrameworkElement element, MouseEventArgs e)
        {
            Point p = e.GetPosition(element);
            return p.X >= 0 && p.Y >= 0 && p.X < element.ActualWidth && p.Y < element.ActualHeight;
        }
    }

    public static class Clipboard
    {
        // Another program may hold the clipboard for a moment: a few tries
        public static void SetText(string text)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    System.Windows.Clipboard.SetText(text ?? "");
                    return;
                }
                catch (COMException)
                {
                    if (i >= 4)
                        throw;
                    System.Threading.Thread.Sleep(50);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the computer from going to sleep while the program records or plays: call it now
    /// and then.
    /// </summary>
    public static class NoSleep
    {
        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        private const uint SystemRequired = 0x1, DisplayRequired = 0x2;

        public static void KeepAlive()
        {
            try
            {
                SetThreadExecutionState(SystemRequired | DisplayRequired);
            }
            catch (Exception e)
            {
                Common.Trace.WriteLine("NoSleep: " + e.Message);
            }
        }
    }

    /// <summary>
    /// The tools beside the program: a window listing the other programs of its folder, one of
    /// which a double click (or Start) starts.
    /// </summary>
    public static class ToolBox
    {
        public static void ShowBox()
        {
            string self = Process.GetCurrentProcess().MainModule.FileName;
            string folder = Path.GetDirectoryName(self);
            var list = new ListBox { Margin = new Thickness(4) };
            foreach (string file in Directory.GetFiles(folder, "*.exe").Where(f => !string.Equals(f, self, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f))
                list.Items.Add(new ListBoxItem { Content = Path.GetFileNameWithoutExtension(file), Tag = file });
            var start = new Button { Margin = new Thickness(4), Padding = new Thickness(16, 2, 16, 2), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            start.Trans().Text = "#Start";
            var window = new Window { Width = 320, Height = 360, Owner = WindowHandle.ActiveWindow(), WindowStartupLocation = WindowStartupLocation.CenterOwner };
            window.Trans().Title = "#Tools";
            Action run = () =>
            {
                var item = list.SelectedItem as ListBoxItem;
                if (item == null)
                    return;
                try
                {
                    Process.Start(new ProcessStartInfo((string)item.Tag) { WorkingDirectory = folder });
                    window.Close();
                }
                catch (Exception e)
                {
                    NotifyWindow.Error(TransString.Untranslatable(e.Message));
                }
            };
            start.Click += (s, e) => run();
            list.MouseDoubleClick += (s, e) => run();
            var dock = new DockPanel();
            DockPanel.SetDock(start, Dock.Bottom);
            dock.Children.Add(start);
            dock.Children.Add(list);
            window.Content = dock;
            window.Show();
        }
    }
}

namespace Common
{
    public static class FileDialog
    {
        // Shows the dialog over the active window; altPath is the start folder where the dialog's
        // own one does not exist
        public static bool? Show(Microsoft.Win32.FileDialog dialog, string altPath = null)
        {
            if (string.IsNullOrEmpty(dialog.InitialDirectory) || !Directory.Exists(dialog.InitialDirectory))
                dialog.InitialDirectory = altPath;
            Window owner = EvveVex.WindowHandle.ActiveWindow();
            return owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        }

        // Asks for a file to save to, starting at path; false where the user cancels
        public static bool SaveFile(ref string path, string filter, string defaultExt, string altPath = null)
        {
            var pi = new PathInfo(path ?? "");
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = filter,
                DefaultExt = defaultExt,
                InitialDirectory = pi.Directory,
                FileName = pi.FileName ?? "",
            };
            if (Show(dialog, altPath) != true)
                return false;
            path = dialog.FileName;
            return true;
        }
    }

    public static class FolderBrowserDialog
    {
        // Asks for a folder, starting at folder; false where the user cancels
        public static bool Show(ref string folder)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = folder ?? "" })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                folder = dialog.SelectedPath;
                return true;
            }
        }
    }

    public static class ColorDialog
    {
        // Asks for a colour, starting at color; false where the user cancels
        public static bool Show(ref Color color)
        {
            using (var dialog = new System.Windows.Forms.ColorDialog { FullOpen = true, Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B) })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                System.Drawing.Color c = dialog.Color;
                color = Color.FromArgb(c.A, c.R, c.G, c.B);
                return true;
            }
        }
    }

    /// <summary>
    /// A colour that lies on a ColorSurface, and the plane it belongs to.
    /// </summary>
    public class ColorPoint
    {
        public readonly double R, G, B;
        public readonly int Plane;

        public ColorPoint(double r, double g, double b, int plane)
        {
            R = r;
            G = g;
            B = b;
            Plane = plane;
        }
    }

    /// <summary>
    /// A surface in colour space between dark and light colours, made of three planes: each goes
    /// through grey (RGB) and the points given for it (a colour and its opposite). SurfaceFunc
    /// is a colour's distance from the plane of its strongest hue: above zero, the colour is
    /// lighter than the surface.
    /// </summary>
    public class ColorSurface
    {
        public ColorPoint R, G, B, RG, GB, RB, RGB;
        private readonly double[][] _planes = new double[3][];

        public void MakePlanes()
        {
            ColorPoint[] points = { R, G, B, RG, GB, RB };
            for (int k = 0; k < 3; k++)
            {
                ColorPoint[] on = points.Where(p => p != null && p.Plane == k).Concat(new[] { RGB }).Take(3).ToArray();
                double[] a = { on[1].R - on[0].R, on[1].G - on[0].G, on[1].B - on[0].B };
                double[] b = { on[2].R - on[0].R, on[2].G - on[0].G, on[2].B - on[0].B };
                double[] n = { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
                double length = Math.Sqrt(n.Sum(x => x * x));
                double d = n[0] * on[0].R + n[1] * on[0].G + n[2] * on[0].B;
                // Black lies below
                double sign = d > 0 ? 1 : -1;
                _planes[k] = new[] { sign * n[0] / length, sign * n[1] / length, sign * n[2] / length, sign * d / length };
            }
        }

        public double SurfaceFunc(Color color)
        {
            double[] c = { color.R, color.G, color.B };
            double mean = c.Average();
            int k = Enumerable.Range(0, 3).OrderByDescending(i => Math.Abs(c[i] - mean)).First();
            double[] p = _planes[k];
            return p[0] * c[0] + p[1] * c[1] + p[2] * c[2] - p[3];
        }
    }
}

namespace System
{
    /// <summary>
    /// The place of UI helpers that files import with "using static System.UI"; they use none of
    /// its members.
    /// </summary>
    public static class UI
    {
    }
}

namespace EvveVex.Classes.Essential
{
    // The namespace that files of the playout program import; they use nothing of it
    internal static class Namespace
    {
    }
}

namespace CommonWPF
{
    // The namespace of the framework's WPF part that files of the playout program import; they
    // use nothing of it
    internal static class Namespace
    {
    }
}
