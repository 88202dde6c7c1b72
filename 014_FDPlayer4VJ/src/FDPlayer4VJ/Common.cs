/*
 * Shared enumerations for the player: file kinds, pixel formats, button and border states, content
 * kinds, XML load results and flags that block releasing a movie.
 */
using System;
using System.IO.Ports;

namespace FDPlayer4VJ
{
    public enum eFileType
    {
        Picture,
        Video,
        NotDefined
    }

    public enum MovieFormats : uint
    {
        MF_UYVY = 0,
        MF_YUY2 = 5,
        MF_BGR = 7,
        MF_BGRA = 8,
        /// <summary>
        /// Casting -1 unchecked gives 0xFFFFFFFF, all bits set, because a negative literal does not
        /// fit uint.
        /// </summary>
        MF_EMPTY = unchecked((uint)(-1)),
    };
    
    public enum ButtonState
    {
        Inactive,
        Active,
        Preparing,
        Prepared,
        Playing
    }

    public enum ButtonBorder
    {
        DropAllowed,
        DropRejected,
        NoBorder,
    }
    public enum SmartContentType
    {
        Image,
        Shot
    }

    public enum OpenXMLResult
    {
        OK = 0,
        FileNotFound = 1,
        ElemNotFound = 2,
        BadFormat = 3,
    }
    [Flags()]
    public enum AllowToReleaseMovie
    {
        /// <summary>
        /// Zero means no flag is set, so release is allowed.
        /// </summary>
        Allowed = 0x0000,
        DialogOpened = 0x0001,
        ExtractShotWorking = 0x0002,
    }
}
