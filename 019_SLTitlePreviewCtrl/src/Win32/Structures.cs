/*
 * Managed declarations of Win32 structures for platform invoke, each named after its native
 * counterpart. None carries a StructLayout attribute, so C# gives them sequential layout: the
 * marshaler places fields in declaration order with default alignment, and nested structures are
 * embedded by value rather than through pointers. The types hold data only and have no methods.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTitlePreviewCtrl.Win32
{
    /// <summary>
    /// Character widths in logical units: abcA is the space before the glyph, abcB the glyph itself
    /// and abcC the space after it.
    /// </summary>
    public struct ABC
    {
        public int abcA;
        public int abcB;
        public int abcC;
    }

    public struct ABCFLOAT
    {
        public double abcfA;
        public double abcfB;
        public double abcfC;
    }

    /// <summary>
    /// One keyboard accelerator entry: fVirt holds the flags, key the key code, and cmd the command
    /// identifier sent when the key is pressed.
    /// </summary>
    public struct ACCEL
    {
        public byte fVirt;
        public short key;
        public short cmd;
    }

    /// <summary>
    /// SidStart is only the first four bytes of a variable-length SID that continues past the
    /// struct inside the AceSize bytes of the ACE.
    /// </summary>
    public struct ACCESS_ALLOWED_ACE
    {
        public ACE_HEADER Header;
        public int Mask;
        public int SidStart;
    }

    public struct ACCESS_DENIED_ACE
    {
        public ACE_HEADER Header;
        public int Mask;
        public int SidStart;
    }

    /// <summary>
    /// AceSize is the total size in bytes of the ACE, header included.
    /// </summary>
    public struct ACE_HEADER
    {
        public byte AceType;
        public byte AceFlags;
        public int AceSize;
    }

    /// <summary>
    /// Header of an access control list; AceCount ACEs follow it within AclSize bytes, and the Sbz
    /// fields are reserved.
    /// </summary>
    public struct ACL
    {
        public byte AclRevision;
        public byte Sbz1;
        public short AclSize;
        public short AceCount;
        public short Sbz2;
    }

    public struct ACL_REVISION_INFORMATION
    {
        public int AclRevision;
    }

    public struct ACL_SIZE_INFORMATION
    {
        public int AceCount;
        public int AclBytesInUse;
        public int AclBytesFree;
    }

    /// <summary>
    /// Older bitmap header with 16-bit width and height; bcSize tells a reader which header variant
    /// it is holding.
    /// </summary>
    public struct BITMAPCOREHEADER
    {
        public int bcSize;
        public short bcWidth;
        public short bcHeight;
        public short bcPlanes;
        public short bcBitCount;
    }

    /// <summary>
    /// bmciColors holds only the first colour entry; any further entries of the colour table follow
    /// the struct in memory.
    /// </summary>
    public struct BITMAPCOREINFO
    {
        public BITMAPCOREHEADER bmciHeader;
        public RGBTRIPLE bmciColors;
    }

    /// <summary>
    /// bfOffBits is the byte offset from the start of the file to the pixel bits, and bfSize is the
    /// file size in bytes.
    /// </summary>
    public struct BITMAPFILEHEADER
    {
        public short bfType;
        public int bfSize;
        public short bfReserved1;
        public short bfReserved2;
        public int bfOffBits;
    }

    /// <summary>
    /// As with BITMAPCOREINFO, the single bmiColors entry is the start of a colour table that may
    /// continue past the struct.
    /// </summary>
    public struct BITMAPINFO
    {
        public BITMAPINFOHEADER bmiHeader;
        public RGBQUAD bmiColors;
    }

    /// <summary>
    /// fMouse is nonzero when the activation was caused by a mouse click.
    /// </summary>
    public struct CBTACTIVATESTRUCT
    {
        public int fMouse;
        public IntPtr hwndActive;
    }

    public struct CBT_CREATEWND
    {
        public CREATESTRUCT lpcs;
        public IntPtr hwndInsertAfter;
    }

    public struct CHARSETINFO
    {
        public int ciCharset;
        public int ciACP;
        public FONTSIGNATURE fs;
    }

    public struct CHAR_INFO
    {
        public short Char;
        public short Attributes;
    }

    /// <summary>
    /// Each coordinate is a fixed-point value with 2 integer bits and 30 fraction bits.
    /// </summary>
    public struct CIEXYZ
    {
        public int ciexyzX;
        public int ciexyzY;
        public int ciexyzZ;
    }

    public struct CIEXYZTRIPLE
    {
        public CIEXYZ ciexyzRed;
        public CIEXYZ ciexyzGreen;
        public CIEXYZ ciexyBlue;
    }

    public struct CLIENTCREATESTRUCT
    {
        public IntPtr hWindowMenu;
        public int idFirstChild;
    }

    /// <summary>
    /// Values are in milliseconds; a read's total timeout is ReadTotalTimeoutMultiplier times the
    /// bytes requested plus ReadTotalTimeoutConstant, so 10 and 100 give 1100 ms for 100 bytes.
    /// </summary>
    public struct COMMTIMEOUTS
    {
        public int ReadIntervalTimeout;
        public int ReadTotalTimeoutMultiplier;
        public int ReadTotalTimeoutConstant;
        public int WriteTotalTimeoutMultiplier;
        public int WriteTotalTimeoutConstant;
    }

    /// <summary>
    /// The owner of a sorted owner-drawn list or combo box receives this to decide which of item 1
    /// and item 2 sorts first.
    /// </summary>
    public struct COMPAREITEMSTRUCT
    {
        public int CtlType;
        public int CtlID;
        public IntPtr hwndItem;
        public int itemID1;
        public int itemData1;
        public int itemID2;
        public int itemData2;
    }

    /// <summary>
    /// fBitFields packs the native status flags into one int; cbInQue and cbOutQue are the byte
    /// counts waiting in the input and output queues.
    /// </summary>
    public struct COMSTAT
    {
        public int fBitFields;
        public int cbInQue;
        public int cbOutQue;
    }

    /// <summary>
    /// dwSize is the percentage of the character cell the cursor fills, from 1 to 100; a nonzero
    /// bVisible shows it.
    /// </summary>
    public struct CONSOLE_CURSOR_INFO
    {
        public int dwSize;
        public int bVisible;
    }

    public struct CONSOLE_SCREEN_BUFFER_INFO
    {
        public COORD dwSize;
        public COORD dwCursorPosition;
        public short wAttributes;
        public SMALL_RECT srWindow;
        public COORD dwMaximumWindowSize;
    }

    /// <summary>
    /// cb has to be set to the structure's size before the system fills in the conversation
    /// details.
    /// </summary>
    public struct CONVINFO
    {
        public int cb;
        public IntPtr hUser;
        public IntPtr hConvPartner;
        public IntPtr hszSvcPartner;
        public IntPtr hszServiceReq;
        public IntPtr hszTopic;
        public IntPtr hszItem;
        public int wFmt;
        public int wType;
        public int wStatus;
        public int wConvst;
        public int wLastError;
        public IntPtr hConvList;
        public CONVCONTEXT ConvCtxt;
        public IntPtr hwnd;
        public IntPtr hwndPartner;
    }

    /// <summary>
    /// Console character-cell position: x is the column and y the row.
    /// </summary>
    public struct COORD
    {
        public short x;
        public short y;
    }

    /// <summary>
    /// lpData addresses cbData bytes handed to the receiving window with WM_COPYDATA, and dwData is
    /// a value passed along with them.
    /// </summary>
    public struct COPYDATASTRUCT
    {
        public int dwData;
        public int cbData;
        public int lpData;
    }

    /// <summary>
    /// DefaultChar and LeadByte are inline arrays of 2 and 12 bytes; LeadByte lists lead-byte
    /// ranges as start and end pairs, ending with a zero pair.
    /// </summary>
    public struct CPINFO
    {
        public int MaxCharSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] DefaultChar;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] LeadByte;
    }

    public struct CREATE_THREAD_DEBUG_INFO
    {
        public IntPtr hThread;
        public int lpThreadLocalBase;
        public int lpStartAddress;
    }

    public struct CRITICAL_SECTION
    {
        public int pDebugInfo;
        public int LockCount;
        public int RecursionCount;
        public int pOwningThread;
        public int pLockSemaphore;
        public int Reserved;
    }

    public struct CWPSTRUCT
    {
        public int lParam;
        public int wParam;
        public int message;
        public IntPtr hwnd;
    }

    public struct DDEACK
    {
        public short bAppReturnCode;
        public short Reserved;
        public short fbusy;
        public short fack;
    }

    public struct DDEADVISE
    {
        public short Reserved;
        public short fDeferUpd;
        public short fAckReq;
        public short cfFormat;
    }

    public struct DDEDATA
    {
        public short unused;
        public short fresponse;
        public short fRelease;
        public short Reserved;
        public short fAckReq;
        public short cfFormat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte Value;
    }

    public struct DDELN
    {
        public short unused;
        public short fRelease;
        public short fDeferUpd;
        public short fAckReq;
        public short cfFormat;
    }

    public struct DDEML_MSG_HOOK_DATA
    {
        public int uiLo;
        public int uiHi;
        public int cbData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int Data;
    }

    public struct DDEPOKE
    {
        public short unused;
        public short fRelease;
        public short fReserved;
        public short cfFormat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte Value;
    }

    public struct DDEUP
    {
        public short unused;
        public short fAck;
        public short fRelease;
        public short fReserved;
        public short fAckReq;
        public short cfFormat;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte rgb;
    }

    public struct DEBUGHOOKINFO
    {
        public IntPtr hModuleHook;
        public int Reserved;
        public int lParam;
        public int wParam;
        public int code;
    }

    /// <summary>
    /// Sent to the owner of an owner-drawn list or combo box when an item is removed; itemData is
    /// the application value attached to that item.
    /// </summary>
    public struct DELETEITEMSTRUCT
    {
        public int CtlType;
        public int CtlID;
        public int itemID;
        public IntPtr hwndItem;
        public int itemData;
    }
}
