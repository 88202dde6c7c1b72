using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common
{
    /// <summary>
    /// A picture in memory that this object does not own: address, size and pixel format.
    /// </summary>
    public class Pixels
    {
        public enum Format
        {
            RGB24,
            RGB32,
            ARGB32,
            AYUV,
            YUY2,
            UYVY,
            YV12,
            NV12,
            IMC1,
            IMC2,
            IMC3,
            IMC4,
        }

        public IntPtr Ptr;
        public int W;
        public int H;
        private readonly Format _format;

        public Pixels(IntPtr ptr, int w, int h, Format format)
        {
            Ptr = ptr;
            W = w;
            H = h;
            _format = format;
        }

        // Bytes of a line; of the luma plane for planar formats
        public int Stride
        {
            get { return W * BitsPerPixel(_format) / 8; }
        }

        public int BufferSize()
        {
            return CalcSize(W, H, _format);
        }

        private static int BitsPerPixel(Format format)
        {
            switch (format)
            {
                case Format.RGB24: return 24;
                case Format.RGB32:
                case Format.ARGB32:
                case Format.AYUV: return 32;
                case Format.YUY2:
                case Format.UYVY: return 16;
                default: return 8;
            }
        }

        public static int CalcSize(int w, int h, Format format)
        {
            switch (format)
            {
                // 4:2:0 planes; IMC1 and IMC3 give the chroma planes the luma stride
                case Format.YV12:
                case Format.NV12:
                case Format.IMC2:
                case Format.IMC4: return w * h * 3 / 2;
                case Format.IMC1:
                case Format.IMC3: return w * h * 2;
                default: return w * h * BitsPerPixel(format) / 8;
            }
        }
    }

    /// <summary>
    /// A block of shared memory (an unnamed file mapping) of at least Size bytes.
    /// </summary>
    public class MemorySection : IDisposable
    {
        public readonly uint Size;
        internal readonly System.IO.MemoryMappedFiles.MemoryMappedFile Mapping;
        private readonly MemoryMappedViewAccessor _view;
        public readonly IntPtr Address;

        public unsafe MemorySection(uint size)
        {
            Size = size;
            // Named, as Mono maps no unnamed sections
            Mapping = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateNew("MemorySection_" + Guid.NewGuid().ToString("N"), size);
            _view = Mapping.CreateViewAccessor(0, size);
            byte* ptr = null;
            _view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);
            Address = new IntPtr(ptr);
        }

        // Makes the section where it is missing or smaller than the size
        public static void Enough(ref MemorySection section, uint size)
        {
            if (section != null && section.Size >= size)
                return;
            if (section != null)
                section.Dispose();
            section = new MemorySection(size);
        }

        public void Dispose()
        {
            _view.SafeMemoryMappedViewHandle.ReleasePointer();
            _view.Dispose();
            Mapping.Dispose();
        }
    }

    /// <summary>
    /// A 32-bit BGRA bitmap shown by WPF whose pixels are written in place through Pixels; call
    /// IBitmap.Invalidate to show what was written.
    /// </summary>
    public class InteropBitmapSection : IDisposable
    {
        private readonly MemorySection _section;
        public readonly InteropBitmap IBitmap;
        public readonly Pixels Pixels;

        public InteropBitmapSection(int w, int h)
        {
            _section = new MemorySection((uint)Pixels.CalcSize(w, h, Pixels.Format.RGB32));
            Pixels = new Pixels(_section.Address, w, h, Pixels.Format.RGB32);
            IBitmap = (InteropBitmap)Imaging.CreateBitmapSourceFromMemorySection(
                _section.Mapping.SafeMemoryMappedFileHandle.DangerousGetHandle(), w, h, PixelFormats.Bgr32, Pixels.Stride, 0);
        }

        public void Dispose()
        {
            _section.Dispose();
        }
    }

    /// <summary>
    /// A file mapped into memory at Buffer, made with the given size; Valid and Error tell whether
    /// that worked.
    /// </summary>
    public class MemoryMappedFile
    {
        public readonly bool Valid;
        public readonly string Error;
        public readonly IntPtr Buffer;
        private System.IO.MemoryMappedFiles.MemoryMappedFile _file;
        private MemoryMappedViewAccessor _view;

        public unsafe MemoryMappedFile(string file, uint size)
        {
            try
            {
                _file = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateFromFile(file, System.IO.FileMode.Create, null, size);
                _view = _file.CreateViewAccessor(0, size);
                byte* ptr = null;
                _view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);
                Buffer = new IntPtr(ptr);
                Valid = true;
            }
            catch (Exception e)
            {
                Error = e.Message;
                Close();
            }
        }

        public void Close()
        {
            if (_view != null)
            {
                if (Buffer != IntPtr.Zero)
                    _view.SafeMemoryMappedViewHandle.ReleasePointer();
                _view.Dispose();
                _view = null;
            }
            if (_file != null)
                _file.Dispose();
            _file = null;
        }
    }

    /// <summary>
    /// One message of a log.
    /// </summary>
    public class LogMessage
    {
        public DateTime Time;
        public int Number;
        public string Type;
        public string Owner;
        public string Source;
        public string Message;
    }
}
