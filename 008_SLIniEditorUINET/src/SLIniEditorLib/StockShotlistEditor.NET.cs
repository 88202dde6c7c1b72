/*
 * Declares the COM interop surface for editing properties loaded from a base file. It has enums
 * for categories, property flags and property types, a struct describing one property, and
 * ISLIniFileEdit. That interface reports per-category property counts, describes, reads and writes
 * each property by category and index, and saves, discards or resets changes.
 */
namespace SLIniEditorLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// SLIniCategory
    /// </summary>
    [TypeIdentifier("f7489e87-e82a-4e5b-8a30-010cefed46c2", "SLIniEditorLib.SLIniCategory")]
    public enum SLIniCategory
    {
        slIniStock = 0,
        slIniAudio = 1,
        /// <summary>
        /// Equals 4, one past the last category value, slIniStockWithAudio at 3.
        /// </summary>
        slIniCategoryCount = 4,
        slIniCustom = 2,
        slIniStockWithAudio = 3
    }

    /// <summary>
    /// SLIniPropertyFlags
    /// </summary>
    [TypeIdentifier("f7489e87-e82a-4e5b-8a30-010cefed46c2", "SLIniEditorLib.SLIniPropertyFlags")]
    public enum SLIniPropertyFlags
    {
        /// <summary>
        /// The values are distinct bits, so they combine: ReadOnly | Browsable is 3, and None means
        /// no bit is set.
        /// </summary>
        Browsable = 2,
        Mergable = 4,
        ReadOnly = 1,
        None = 0
    }

    /// <summary>
    /// EPropertyType Enum
    /// </summary>
    [TypeIdentifier("f7489e87-e82a-4e5b-8a30-010cefed46c2", "SLIniEditorLib.EPropertyType")]
    public enum EPropertyType : int
	{
        ePropertyTypeEnum = 2,
        /// <summary>
        /// -1 lies outside the 0 to 7 range bounded by ePropertyTypeCount at 8.
        /// </summary>
        ePropertyTypeUnk = -1,
        ePropertyTypeString = 0,
        ePropertyTypeBool = 1,
        ePropertyTypeArrayWithEnum = 7,
        ePropertyTypeFloat = 6,
        ePropertyTypeDouble = 5,
        ePropertyTypeInt = 4,
        ePropertyTypeTimeCode = 3,
        ePropertyTypeCount = 8,
	}

    /// <summary>
    /// SLIniPropertyInfo_t
    /// </summary>
    [TypeIdentifier("f7489e87-e82a-4e5b-8a30-010cefed46c2", "SLIniEditorLib.SLIniPropertyInfo"), StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct SLIniPropertyInfo
    {
        public int index;
        public EPropertyType type;
        public SLIniCategory category;
        [MarshalAs(UnmanagedType.BStr)]
        public string name;
        [MarshalAs(UnmanagedType.BStr)]
        public string displayName;
        [MarshalAs(UnmanagedType.BStr)]
        public string descr;
        public int defaultFromDirectoryFile;
        public SLIniPropertyFlags attributes;
        /// <summary>
        /// defaultVal and extra marshal as VARIANTs, so the boxed managed type depends on the
        /// variant type the native side stores.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public object defaultVal;
        [MarshalAs(UnmanagedType.Struct)]
        public object extra;
    }

    /// <summary>
    /// ISLIniFileEdit Interface
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("07374F14-7CA6-4EA2-A543-79D1E23DDC65"), TypeIdentifier]
    public interface ISLIniFileEdit
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Init([In, MarshalAs(UnmanagedType.BStr)] string baseFile, [In] uint langId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ResetToDefault();

        [DispId(0x60010004)]
        int IsDefault
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        void DiscardChanges();

        [DispId(0x60010006)]
        int IsChanged
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// IndexerName gives the count indexer the metadata name PropertiesCount, while C# reads it
        /// as edit[category].
        /// </summary>
        [IndexerName("PropertiesCount"), DispId(0x60010007)]
        uint this[[In] SLIniCategory category]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        SLIniPropertyInfo GetPropertyInfo([In] SLIniCategory category, [In] uint index);

        /// <summary>
        /// The value crosses as a VARIANT, so the object given to set_Value must be a type the
        /// marshaler can convert to one.
        /// </summary>
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Value([In] SLIniCategory category, [In] uint index);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        void set_Value([In] SLIniCategory category, [In] uint index, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
    }
}
