/*
 * Converts and resizes raw pixel buffers through two COM components: one converts pixel formats
 * and the other stretches images. Convert picks the path. Matching formats get a pure stretch,
 * matching sizes get a pure format conversion, and anything else takes two recursive steps through
 * an intermediate image held in the shared Section. The single Instance creates both components
 * once. Close (or Exit) disposes Section and closes both components.
 */
using DrateBex.ComWrappers;
using Common;

namespace DrateBex
{
    public class ConvertImage
    {
        private Com_ConvertImage ComConvert;
        /// <summary>
        /// Built over ComConvert's COM object in the constructor, so ComConvert must exist first;
        /// all conversion calls go through this wrapper, as stretch calls go through IComStretch.
        /// </summary>
        private Com_IConvertImage IComConvert;
        private Com_StretchImage ComStretch;
        private Com_IStretchImage IComStretch;
        
        public static readonly ConvertImage Instance = new ConvertImage();

        public static void Exit()
        { if (Instance != null) Instance.Close(); }

        private ConvertImage()
        {
            ComConvert = new Com_ConvertImage();
            ComConvert.NotifyWasError();
            IComConvert = new Com_IConvertImage(ComConvert.ComObject);

            ComStretch = new Com_StretchImage();
            ComStretch.NotifyWasError();
            IComStretch = new Com_IStretchImage(ComStretch.ComObject);
        }

        /// <summary>
        /// Scratch memory for the intermediate image in Convert; it is reused across calls of the
        /// single instance and disposed only in Close.
        /// </summary>
        MemorySection Section;
        public void Close()
        {
            if (Section != null) Section.Dispose();
            ComConvert.ComClose();
            ComStretch.ComClose();
        }

        private enum eColorFormat
        {
            FORMAT_FORWARD = 0,			// FORMAT_UYVY
            FORMAT_WIDE = 1,			// FORMAT_Y16
            FORMAT_WIDE_ALPHA = 2,		// FORMAT_Y16A
            FORMAT_DOUBLE = 3,			// FORMAT_Y32
            FORMAT_DOUBLE_ALPHA = 4,	// FORMAT_Y32A
            FORMAT_UYVY = 0,			// FORMAT_FORWARD
            FORMAT_YUY2 = 5,
            FORMAT_YVYU = 6,
            FORMAT_Y16 = 1,		// FORMAT_WIDE
            FORMAT_Y16A = 2,	// FORMAT_WIDE_ALPHA
            FORMAT_Y32 = 3,		// FORMAT_DOUBLE
            FORMAT_Y32A = 4,	// FORMAT_DOUBLE_ALPHA
            FORMAT_BGR = 7,
            FORMAT_BGRA = 8,
            FORMAT_WIDE_ALPHA_RLE = 9,
            FORMAT_Y16A_RLE = 9,
            FORMAT_YV12 = 10,
            FORMAT_IYUV = 11,
            FORMAT_Y32_2 = 12,
            FORMAT_Y32A_2 = 13,
            FORMAT_UYVY_HD = 14,
            FORMAT_YUY2_HD = 15,
            FORMAT_NV12 = 24,

            NUMBER_OF_FORMATS = 32
        }

        /// <summary>
        /// Maps a Pixels.Format to the component's numeric code. IMC1 to IMC4, NV12, AYUV and any
        /// unlisted value yield NUMBER_OF_FORMATS (32), and RGB32 and ARGB32 both map to BGRA (8).
        /// </summary>
        public static int ColorFormat(Pixels.Format value)
        {
	        switch (value)
	        {
            case Pixels.Format.IMC1: return (int)eColorFormat.NUMBER_OF_FORMATS;
            case Pixels.Format.IMC2: return (int)eColorFormat.NUMBER_OF_FORMATS;
            case Pixels.Format.IMC3: return (int)eColorFormat.NUMBER_OF_FORMATS;
            case Pixels.Format.IMC4: return (int)eColorFormat.NUMBER_OF_FORMATS;
            case Pixels.Format.NV12: return (int)eColorFormat.NUMBER_OF_FORMATS;
		    case Pixels.Format.YV12: return (int)eColorFormat.FORMAT_YV12;
		    case Pixels.Format.YUY2: return (int)eColorFormat.FORMAT_YUY2;
		    case Pixels.Format.UYVY: return (int)eColorFormat.FORMAT_UYVY;
            case Pixels.Format.RGB24: return (int)eColorFormat.FORMAT_BGR;
            case Pixels.Format.RGB32: return (int)eColorFormat.FORMAT_BGRA;
            case Pixels.Format.ARGB32: return (int)eColorFormat.FORMAT_BGRA;
            case Pixels.Format.AYUV: return (int)eColorFormat.NUMBER_OF_FORMATS;
	        }
	        return (int)eColorFormat.NUMBER_OF_FORMATS;
        }

        private void ConvertFormat(Pixels dest, Pixels.Format fdest, Pixels src, Pixels.Format fsrc)
        {
            // Only the overlapping region is converted, e.g. dest 640x480 and src 800x400 give
            // 640x400.
            int w = dest.W.Minv(src.W);
            int h = dest.H.Minv(src.H);
            
            IComConvert.ConvertImage(dest.Ptr, src.Ptr, w, h, dest.Stride, src.Stride, 
                ColorFormat(fdest), 
                ColorFormat(fsrc));
        }

        /// <summary>
        /// Resamples src to dest's full size; both buffers share one format, so only one format
        /// code is passed.
        /// </summary>
        private void StretchImage(Pixels dest, Pixels src, Pixels.Format format)
        {
            IComStretch.StretchImage(dest.Ptr, src.Ptr, (uint)dest.W, (uint)dest.H, 
                (uint)src.W, (uint)src.H, dest.Stride, src.Stride, ColorFormat(format));
        }

        /// <summary>
        /// Puts the cheaper step at the smaller size. If dest's area is at least src's, the
        /// intermediate keeps src's size in dest's format (convert first, then stretch). Otherwise
        /// it takes dest's size in src's format (stretch first, then convert). Its Ptr starts as
        /// Zero and Convert supplies the memory.
        /// </summary>
        public PixelsEx InterFormat(Pixels dest, Pixels.Format fdest, Pixels src, Pixels.Format fsrc)
        {
            if (dest.W * dest.H >= src.W * src.H) return new PixelsEx(System.IntPtr.Zero, src.W, src.H, fdest);
            return new PixelsEx(System.IntPtr.Zero, dest.W, dest.H, fsrc);
        }

        public void Convert(Pixels dest, Pixels.Format fdest, Pixels src, Pixels.Format fsrc)
        {
            if (fdest == fsrc)
            { StretchImage(dest, src, fdest); return; }
            if (dest.W == src.W && dest.H == src.H)
            { ConvertFormat(dest, fdest, src, fsrc); return; }

            // Example: src 1920x1080 YUY2 to dest 720x576 BGRA. The dest area of 414720 is below
            // 2073600, so interm is 720x576 YUY2. The first call below stretches (same format) and
            // the second converts (same size), so the recursion never goes deeper than one level.
            PixelsEx interm = InterFormat(dest, fdest, src, fsrc);
            // Section is sized for the intermediate before its Address is taken; because both
            // recursive calls end in a direct branch, Section is not requested again while they
            // run.
            Common.MemorySection.Enough(ref Section, (uint)interm.PixelsSize());
            interm.Ptr = Section.Address;
            Convert(interm, interm.Format, src, fsrc);
            Convert(dest, fdest, interm, interm.Format);
        }

        /// <summary>
        /// Overload for PixelsEx, which carries its own Format.
        /// </summary>
        public void Convert(PixelsEx dest, PixelsEx src)
        { Convert(dest, dest.Format, src, src.Format); }
    }
}
