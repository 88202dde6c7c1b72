/*
 * Declares value types laid out like the Windows structures of the same names, and the user32 and
 * gdi32 calls for painting pixel data onto a window. A caller takes a device context with GetDC,
 * copies rows of pixels into it with SetDIBitsToDevice, then hands the context back with
 * ReleaseDC. The structures carry no layout attribute, so they keep C#'s default sequential field
 * order for structs, which the native side relies on.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTitlePreviewCtrl.Win32
{
    public struct BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        /// <summary>
        /// A positive height means rows are stored bottom-up; a negative one means top-down.
        /// </summary>
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;
    }

    public struct RGBQUAD
    {
        public byte rgbBlue;
        public byte rgbGreen;
        public byte rgbRed;
        public byte rgbReserved;
    }

    /// <summary>
    /// Three bytes in blue, green, red order; 24-bit rows are padded to four bytes, so a row 10
    /// pixels wide takes 30 bytes plus 2.
    /// </summary>
    public struct RGBTRIPLE
    {
        public byte rgbtBlue;
        public byte rgbtGreen;
        public byte rgbtRed;
    }

    public struct CREATESTRUCT
    {
        public IntPtr lpCreateParams;
        public IntPtr hInstance;
        public IntPtr hMenu;
        public IntPtr hwndParent;
        public int cy;
        public int cx;
        public int y;
        public int x;
        public int style;
        public IntPtr lpszName;
        public IntPtr lpszClass;
        public int dwExStyle;
    }

    public struct FONTSIGNATURE
    {
        /// <summary>
        /// The attribute keeps the array inline in the structure, 4 ints here and 2 below.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] fsUsb;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public int[] fsCsb;
    }

    public struct SMALL_RECT
    {
        public short Left;
        public short Top;
        public short Right;
        public short Bottom;
    }

    public struct SECURITY_QUALITY_OF_SERVICE
    {
        public int Length;
        public int ImpersonationLevel;
        public byte ContextTrackingMode;
        public byte EffectiveOnly;
    }

    public struct CONVCONTEXT
    {
        public int cb;
        public int wFlags;
        public int wCountryID;
        public int iCodePage;
        public int dwLangID;
        public int dwSecurity;
        public SECURITY_QUALITY_OF_SERVICE qos;
    }

    /// <summary>
    /// user32 device context calls used for painting frames.
    /// </summary>
    public static class User
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        /// <summary>
        /// Each context from GetDC is released here with the same window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    }

    /// <summary>
    /// gdi32 calls used for painting frames.
    /// </summary>
    public static class GDI
    {
        [DllImport("gdi32.dll")]
        public static extern int SetDIBitsToDevice(IntPtr hdc, int xDest, int yDest, int dwWidth, int dwHeight, int xSrc, int ySrc, int uStartScan, int cScanLines, IntPtr lpvBits, ref BITMAPINFO lpbmi, int fuColorUse);
    }
}
