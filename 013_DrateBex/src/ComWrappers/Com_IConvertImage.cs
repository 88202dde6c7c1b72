/*
 * Wraps an image-conversion COM library in two pairs of classes. Com_ConvertImage and
 * Com_StretchImage create the library's coclasses through the inherited ECreate. Com_IConvertImage
 * and Com_IStretchImage cast a given object to the ComSubstitute interfaces through ECast. They
 * then forward each call through the inherited Do, tagged with the method name. Every class
 * exposes its COM reference through the overridden ComObject.
 */
using Common;
using System;
using System.Runtime.InteropServices;
using ICONVERTIMAGELib;
using ComSubstitute;
using IStretchImage = ComSubstitute.IStretchImage;

namespace DrateBex.ComWrappers
{
    public class Com_ConvertImage : ErrInfo
    {
        private ICONVERTIMAGELib.ConvertImage Com;

        public Com_ConvertImage() : base("ConvertImage")
        {
            ECreate(() => { Com = new ICONVERTIMAGELib.ConvertImage(); });
        }

        public override object ComObject { get { return Com; } }

    }
    public class Com_IConvertImage : ErrInfo
    {
        /// <summary>
        /// Typed as the ComSubstitute interface rather than a library type, so calls go through
        /// that declaration.
        /// </summary>
        private ComSubstitute.IConvertImage Com;

        public Com_IConvertImage(object obj) : base("ComSubstitute.IConvertImage")
        {
            ECast(obj, () => { Com = (ComSubstitute.IConvertImage)obj; });
        }

        public override object ComObject { get { return Com; } }

        /// <summary>
        /// The buffer pointers, sizes, strides and type codes pass through unchanged. The wrapper
        /// neither allocates nor checks the buffers, so the caller must keep both pointers valid
        /// for the whole call.
        /// </summary>
        public void ConvertImage([In] IntPtr lpvDst, [In] IntPtr lpvSrc, [In] int iWidth, [In] int iHeight, [In] int iStrideDst, [In] int iStrideSrc, [In] int iTypeDst, [In] int iTypeSrc)
        {
            Do(() => { Com.ConvertImage(lpvDst, lpvSrc, iWidth, iHeight, iStrideDst, iStrideSrc, iTypeDst, iTypeSrc); }, "ConvertImage");
        }
    }
    public class Com_StretchImage : ErrInfo
    {
        private ICONVERTIMAGELib.StretchImage Com;

        public Com_StretchImage() : base("StretchImage")
        {
            ECreate(() => { Com = new ICONVERTIMAGELib.StretchImage(); });
        }

        public override object ComObject { get { return Com; } }
    }
    public class Com_IStretchImage : ErrInfo
    {
        /// <summary>
        /// The IStretchImage alias resolves this name to the ComSubstitute interface, the same type
        /// the constructor casts to.
        /// </summary>
        private IStretchImage Com;

        public Com_IStretchImage(object obj) : base("ComSubstitute.IStretchImage")
        {
            ECast(obj, () => { Com = (ComSubstitute.IStretchImage)obj; });
        }

        public override object ComObject { get { return Com; } }

        /// <summary>
        /// Destination and source sizes are separate unsigned values here, unlike ConvertImage's
        /// single width and height. They pass through unchanged.
        /// </summary>
        public void StretchImage([In] IntPtr lpvDst, [In] IntPtr lpvSrc, [In] uint nWidthDst, [In] uint nHeightDst, [In] uint nWidthSrc, [In] uint nHeightSrc, [In] int iStrideDst, [In] int iStrideSrc, [In] int nFormat)
        {
            Do(() => { Com.StretchImage(lpvDst, lpvSrc, nWidthDst, nHeightDst, nWidthSrc, nHeightSrc, iStrideDst, iStrideSrc, nFormat); }, "StretchImage");
        }
    }
}
