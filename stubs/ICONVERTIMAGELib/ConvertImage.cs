// Stand-in for the ICONVERTIMAGE COM server: converts images between pixel formats and stretches
// them (nearest pixel). Formats by the server's codes: 0 UYVY, 5 YUY2, 6 YVYU (4:2:2, two pixels
// in four bytes), 7 BGR (3 bytes), 8 BGRA (4 bytes); YUV <-> RGB by ITU-R BT.601 (studio range).
// Other codes are not done here and fail with E_NOTIMPL.
using System;
using System.Runtime.InteropServices;

namespace ComSubstitute
{
	/// <summary>The stretch interface (IID as 019's declaration of it).</summary>
	[Guid("076F9D3D-D665-41EC-8DAE-71D679F9E118")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface IStretchImage
	{
		void StretchImage(IntPtr lpvDst, IntPtr lpvSrc, uint nWidthDst, uint nHeightDst, uint nWidthSrc, uint nHeightSrc, int iStrideDst, int iStrideSrc, int nFormat);
	}
}

namespace ICONVERTIMAGELib
{
	/// <summary>Coclass interface: <c>new ConvertImage()</c> creates a <see cref="ConvertImageClass"/>.</summary>
	[ComImport]
	[Guid("2ACC22E9-B881-4873-BC39-DE01DD49185E")]
	[CoClass(typeof(ConvertImageClass))]
	public interface ConvertImage : ComSubstitute.IConvertImage
	{
	}

	/// <summary>Coclass interface: <c>new StretchImage()</c> creates a <see cref="StretchImageClass"/>.</summary>
	[ComImport]
	[Guid("31E38A3B-4457-4227-95B0-AC737DAC583E")]
	[CoClass(typeof(StretchImageClass))]
	public interface StretchImage : ComSubstitute.IStretchImage
	{
	}

	static class PixelFormats
	{
		public const int UYVY = 0, YUY2 = 5, YVYU = 6, BGR = 7, BGRA = 8;
		const int E_NOTIMPL = unchecked((int)0x80004001);

		/// <summary>Bytes of one pixel; a 4:2:2 format counts 2 (a pair of pixels in 4 bytes).</summary>
		public static int Bytes(int format)
		{
			switch (format)
			{
				case UYVY: case YUY2: case YVYU: return 2;
				case BGR: return 3;
				case BGRA: return 4;
			}
			throw new COMException("Pixel format " + format + " not supported", E_NOTIMPL);
		}

		/// <summary>Offsets of Y0, U, Y1, V in a 4:2:2 pair.</summary>
		public static void Layout(int format, out int y0, out int u, out int y1, out int v)
		{
			switch (format)
			{
				case UYVY: u = 0; y0 = 1; v = 2; y1 = 3; return;
				case YUY2: y0 = 0; u = 1; y1 = 2; v = 3; return;
				default: y0 = 0; v = 1; y1 = 2; u = 3; return;
			}
		}

		public static byte Clip(int value)
		{
			return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
		}
	}

	public class ConvertImageClass : ConvertImage
	{
		public unsafe void ConvertImage(IntPtr lpvDst, IntPtr lpvSrc, int iWidth, int iHeight, int iStrideDst, int iStrideSrc, int iTypeDst, int iTypeSrc)
		{
			int bd = PixelFormats.Bytes(iTypeDst), bs = PixelFormats.Bytes(iTypeSrc);
			var row = new byte[iWidth * 4 + 8];
			fixed (byte* bgra = row)
				for (int y = 0; y < iHeight; y++)
				{
					byte* src = (byte*)lpvSrc + (long)y * iStrideSrc;
					byte* dst = (byte*)lpvDst + (long)y * iStrideDst;
					ToBgra(src, bgra, iWidth, iTypeSrc, bs);
					FromBgra(bgra, dst, iWidth, iTypeDst, bd);
				}
		}

		static unsafe void ToBgra(byte* src, byte* bgra, int width, int format, int bytes)
		{
			if (bytes == 2)
			{
				PixelFormats.Layout(format, out int y0, out int u, out int y1, out int v);
				for (int x = 0; x < width; x += 2, src += 4)
				{
					Rgb(src[y0], src[u], src[v], bgra + x * 4);
					Rgb(src[y1], src[u], src[v], bgra + x * 4 + 4);
				}
				return;
			}
			for (int x = 0; x < width; x++, src += bytes)
			{
				bgra[x * 4] = src[0];
				bgra[x * 4 + 1] = src[1];
				bgra[x * 4 + 2] = src[2];
				bgra[x * 4 + 3] = bytes == 4 ? src[3] : (byte)255;
			}
		}

		static unsafe void FromBgra(byte* bgra, byte* dst, int width, int format, int bytes)
		{
			if (bytes == 2)
			{
				PixelFormats.Layout(format, out int y0, out int u, out int y1, out int v);
				for (int x = 0; x < width; x += 2, dst += 4)
				{
					byte* p = bgra + x * 4;
					byte* q = x + 1 < width ? p + 4 : p;
					dst[y0] = Luma(p);
					dst[y1] = Luma(q);
					int b = (p[0] + q[0]) / 2, g = (p[1] + q[1]) / 2, r = (p[2] + q[2]) / 2;
					dst[u] = PixelFormats.Clip(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
					dst[v] = PixelFormats.Clip(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
				}
				return;
			}
			for (int x = 0; x < width; x++, dst += bytes)
			{
				dst[0] = bgra[x * 4];
				dst[1] = bgra[x * 4 + 1];
				dst[2] = bgra[x * 4 + 2];
				if (bytes == 4)
					dst[3] = bgra[x * 4 + 3];
			}
		}

		static unsafe byte Luma(byte* p)
		{
			return PixelFormats.Clip(((66 * p[2] + 129 * p[1] + 25 * p[0] + 128) >> 8) + 16);
		}

		static unsafe void Rgb(int y, int u, int v, byte* bgra)
		{
			int c = 298 * (y - 16), d = u - 128, e = v - 128;
			bgra[0] = PixelFormats.Clip((c + 516 * d + 128) >> 8);
			bgra[1] = PixelFormats.Clip((c - 100 * d - 208 * e + 128) >> 8);
			bgra[2] = PixelFormats.Clip((c + 409 * e + 128) >> 8);
			bgra[3] = 255;
		}
	}

	public class StretchImageClass : StretchImage
	{
		/// <summary>Each destination pixel takes the nearest source pixel; 4:2:2 images by pixel pairs.</summary>
		public unsafe void StretchImage(IntPtr lpvDst, IntPtr lpvSrc, uint nWidthDst, uint nHeightDst, uint nWidthSrc, uint nHeightSrc, int iStrideDst, int iStrideSrc, int nFormat)
		{
			int bytes = PixelFormats.Bytes(nFormat);
			if (nWidthSrc == 0 || nHeightSrc == 0)
				throw new ArgumentException("Empty source image");
			int unit = bytes == 2 ? 4 : bytes;
			uint wd = bytes == 2 ? (nWidthDst + 1) / 2 : nWidthDst, ws = bytes == 2 ? (nWidthSrc + 1) / 2 : nWidthSrc;
			for (uint y = 0; y < nHeightDst; y++)
			{
				byte* dst = (byte*)lpvDst + (long)y * iStrideDst;
				byte* src = (byte*)lpvSrc + (long)(y * nHeightSrc / nHeightDst) * iStrideSrc;
				for (uint x = 0; x < wd; x++)
				{
					byte* s = src + (x * ws / wd) * unit;
					for (int i = 0; i < unit; i++)
						dst[x * unit + i] = s[i];
				}
			}
		}
	}
}
