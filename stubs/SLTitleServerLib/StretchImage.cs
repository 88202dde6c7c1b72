// Stand-in for the StretchImage COM object (CLSID 31E38A3B-4457-4227-95B0-AC737DAC583E) that the
// preview control uses: a managed nearest-neighbour scaler for 32-bit BGRA images.
using System;

namespace SLTitleServerLib
{
	public class StretchImageClass
	{
		public const int FORMAT_BGRA = 8;

		public unsafe void StretchImage(IntPtr lpvDst, IntPtr lpvSrc, uint nWidthDst, uint nHeightDst, uint nWidthSrc, uint nHeightSrc, int iStrideDst, int iStrideSrc, int nFormat)
		{
			if(nFormat != FORMAT_BGRA)
				throw new NotSupportedException("Only BGRA images are scaled");
			if(lpvDst == IntPtr.Zero || lpvSrc == IntPtr.Zero || nWidthSrc == 0 || nHeightSrc == 0)
				throw new ArgumentException("Empty image");
			for(uint y = 0; y < nHeightDst; y++)
			{
				uint* dst = (uint*)((byte*)lpvDst + y * iStrideDst);
				uint* src = (uint*)((byte*)lpvSrc + (y * nHeightSrc / nHeightDst) * iStrideSrc);
				for(uint x = 0; x < nWidthDst; x++)
					dst[x] = src[x * nWidthSrc / nWidthDst];
			}
		}
	}
}
