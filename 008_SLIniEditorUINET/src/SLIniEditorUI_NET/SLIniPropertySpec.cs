/*
 * Turns one SLIniPropertyInfo record into a property-grid PropertySpec. The name is prefixed by
 * category, and the CLR type, category label and type converter are chosen from the record's
 * EPropertyType. The constructor rebuilds the attribute list from the record's flags, wraps enum
 * defaults in SLIniEnum, and adds a state icon for values whose default comes from a file. Int32,
 * Double and Single properties whose extra data gives a usable [min, max] range get a numeric
 * editor through GetEditor and a NumEditable through GetNumEditable; every other property gets
 * neither. The static mapping helpers throw for an unrecognized EPropertyType, so building a spec
 * for such a record fails before the constructor body runs.
 */
using ExtendedInterface.Windows.Forms;
using SLIniEditorLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace SLIniEditorUI_NET
{
    class SLIniPropertySpec : ExtendedInterface.Windows.Forms.PropertySpec
    {
        SLIniPropertyFlags _flags;
        string[] _strings;
        Object _editorObject;
        public int Index
        {
            get { return Info.index; }
        }

        public SLIniPropertyInfo Info { get; private set; }
        public SLIniPropertyBag Bag { get; private set; }

        static String GetCategoryName(SLIniCategory category)
        {
            switch(category)
            {
                case SLIniCategory.slIniStock:
                    return Properties.Resources.GeneralCategory;

                case SLIniCategory.slIniAudio:
                    return Properties.Resources.AudioCategory;

                case SLIniCategory.slIniCustom:
                    return Properties.Resources.CustomCategory;
            }

            return "";
        }

        static String GetCategoryPrefix(SLIniCategory category)
        {
            switch (category)
            {
                case SLIniCategory.slIniStock:
                    return "";

                case SLIniCategory.slIniAudio:
                    return "Audio.";

                case SLIniCategory.slIniCustom:
                    return "Custom.";
            }

            return "";
        }
        /// <summary>
        /// The base arguments are computed by static helpers before the body runs. For an
        /// audio-category record named "X", the spec name becomes "Audio.X" and its category label
        /// comes from the AudioCategory resource.
        /// </summary>
        public SLIniPropertySpec(SLIniPropertyInfo info, SLIniPropertyBag bag) :
            base(GetCategoryPrefix(info.category) + info.name,info.displayName, GetTypeFromSLTMEnum(info), GetCategoryName(info.category), info.descr, info.defaultVal, GetUIEditor(info.type), GetTypeConverter(info.type))
        {
            this.Info = info;
            this.Bag = bag;
            this._flags = info.attributes;

            // A MergablePropertyAttribute is always added, true or false according to the flag.
            // BrowsableAttribute(false) is added only when the Browsable flag is clear.
            ArrayList al = new ArrayList();

            MergablePropertyAttribute mergable = new MergablePropertyAttribute((_flags & SLIniPropertyFlags.Mergable) != 0);
            al.Add(mergable);

            if ((_flags & SLIniPropertyFlags.Browsable) == 0)
            {
                BrowsableAttribute browsable = new BrowsableAttribute(false);
                al.Add(browsable);
            }

            if(info.type == EPropertyType.ePropertyTypeEnum)
            {
                // Strings is set only when extra is a non-empty string array; otherwise _strings
                // keeps its previous value, which is null for a new spec.
                String[] ss = info.extra as String[];
                if(ss != null && ss.Length != 0)
                {
                    _strings = ss;
                }

                // A string default is parsed as UInt32, so a non-numeric string throws here. A
                // UInt32 default is used as is, and any other type becomes 0. The result is
                // wrapped in an SLIniEnum that refers back to this spec.
                if(this.DefaultValue != null)
                {
                    UInt32 def = 0;
                    if(this.DefaultValue is String)
                        def = UInt32.Parse(this.DefaultValue as String);
                    else if (this.DefaultValue is UInt32)
                        def = (UInt32)this.DefaultValue;

                    this.DefaultValue = new SLIniEnum(def, this);
                }
            }

            // Any nonzero value marks the property as taking its default from a file and attaches
            // the state icon.
            if(info.defaultFromDirectoryFile != 0)
            {
                AddUIItem();
            }

            // Attributes already set on the spec are appended after the flag-derived ones, and the
            // combined list then replaces them.
            if (this.Attributes != null)
            {
                al.AddRange(this.Attributes);
            }

            this.Attributes = al.ToArray(typeof(Attribute)) as Attribute[];
        }

        void AddUIItem()
        {
            // Clearing first keeps at most one state item, even if this is called again.
            this.StateItems.Clear();

            var pic = Properties.Resources.Def;

            var pviItem = new PropertyValueUIItem(pic, UIItemClicked, Properties.Resources.FromDefaultSLIni);

            this.StateItems.Add(pviItem);
        }

        void UIItemClicked(ITypeDescriptorContext context, PropertyDescriptor descriptor, PropertyValueUIItem invokedItem)
        {
        }

        public override bool IsReadOnly
        {
            get
            {
                return (_flags & SLIniPropertyFlags.ReadOnly) != 0;
            }
        }

        public override bool IsBrowsable
        {
            get
            {
                return (_flags & SLIniPropertyFlags.Browsable) != 0;
            }
        }

        public String[] Strings
        {
            get { return _strings; }
            set { _strings = value; }
        }

        /// <summary>
        /// This is false only for Int32, Double or Single properties whose extra is a two-element
        /// array with min &lt; max and neither bound at the type's extreme. For example, Int32 {0,
        /// 100} yields false and so gets an editor, while {0, Int32.MaxValue} or {5, 5} yields
        /// true. The type test compares TypeName with assembly-qualified names.
        /// </summary>
        protected bool NoEditor
        {
            get
            {
                if (this.TypeName == typeof(Int32).AssemblyQualifiedName)
                {
                    Int32[] ii = this.Info.extra as Int32[];
                    return ii == null || ii.Length != 2 || ii[0] == Int32.MinValue || ii[1] == Int32.MaxValue || ii[0] >= ii[1];
                }

                if (this.TypeName == typeof(Double).AssemblyQualifiedName)
                {
                    Double[] ii = this.Info.extra as Double[];
                    return ii == null || ii.Length != 2 || ii[0] == Double.MinValue || ii[1] == Double.MaxValue || ii[0] >= ii[1];
                }

                if (this.TypeName == typeof(Single).AssemblyQualifiedName)
                {
                    Single[] ii = this.Info.extra as Single[];
                    return ii == null || ii.Length != 2 || ii[0] == Single.MinValue || ii[1] == Single.MaxValue || ii[0] >= ii[1];
                }

                return true;
            }
        }

        /// <summary>
        /// This uses the same type tests as GetEditor, so a NumEditable exists exactly when a
        /// numeric editor would be offered.
        /// </summary>
        internal Object GetNumEditable()
        {
            if (NoEditor) return null;

            if (this.TypeName == typeof(Int32).AssemblyQualifiedName)
            {
                return new SLIniPropertyBag.NumEditable<Int32>(this);
            }

            if (this.TypeName == typeof(Double).AssemblyQualifiedName)
            {
                return new SLIniPropertyBag.NumEditable<Double>(this);
            }

            if (this.TypeName == typeof(Single).AssemblyQualifiedName)
            {
                return new SLIniPropertyBag.NumEditable<Single>(this);
            }

            return null;
        }

        /// <summary>
        /// Only a request for a UITypeEditor gets an editor; any other base type gets null.
        /// </summary>
        public override Object GetEditor(Type editorBaseType)
        {
            if (NoEditor) return null;

            if (editorBaseType.Equals(typeof(UITypeEditor)))
            {
                // The editor is created once per spec and cached. Because NoEditor was false,
                // exactly one of the three type branches matches.
                if (_editorObject == null)
                {
                    if (this.TypeName == typeof(Int32).AssemblyQualifiedName)
                    {
                        _editorObject = new SLIniPropertyBag.SLIniNumEditor<Int32>();
                    }

                    if (this.TypeName == typeof(Double).AssemblyQualifiedName)
                    {
                        _editorObject = new SLIniPropertyBag.SLIniNumEditor<Double>();
                    }

                    if (this.TypeName == typeof(Single).AssemblyQualifiedName)
                    {
                        _editorObject = new SLIniPropertyBag.SLIniNumEditor<Single>();
                    }
                }

                return _editorObject;
            }

            return null;
        }

        /// <summary>
        /// This exposes the backing collection itself, so callers can add or remove state items
        /// directly.
        /// </summary>
        public ICollection<PropertyValueUIItem> StateItems
        {
            get { return m_colUIItem; }
        }

        public void BeginEdit() { }
        public void EndEdit() { }

        Collection<PropertyValueUIItem> m_colUIItem = new Collection<PropertyValueUIItem>();

        /// <summary>
        /// Time codes share the double CLR type with plain doubles; GetTypeConverter tells them
        /// apart by giving time codes TimeCodeConverter. The array-with-enum kind maps to
        /// AspectRatio.
        /// </summary>
        public static Type GetTypeFromSLTMEnum(SLIniPropertyInfo info)
        {
            switch (info.type)
            {
                case EPropertyType.ePropertyTypeInt:
                    return typeof(int);

                case EPropertyType.ePropertyTypeDouble:
                    return typeof(double);

                case EPropertyType.ePropertyTypeFloat:
                    return typeof(float);

                case EPropertyType.ePropertyTypeTimeCode:
                    return typeof(double);

                case EPropertyType.ePropertyTypeString:
                    return typeof(String);

                case EPropertyType.ePropertyTypeBool:
                    return typeof(bool);

                case EPropertyType.ePropertyTypeEnum:
                    return typeof(SLIniEnum);

                case EPropertyType.ePropertyTypeArrayWithEnum:
                    return typeof(AspectRatio);

                default:
                    throw new System.Exception(Properties.Resources.UnknownType);
            }
        }

        /// <summary>
        /// Every known kind returns null, so the base receives no editor type name. Numeric editing
        /// comes from the GetEditor override instead. An unknown kind throws the same exception as
        /// the other helpers.
        /// </summary>
        public static String GetUIEditor(EPropertyType t)
        {
            switch (t)
            {
                case EPropertyType.ePropertyTypeInt: return null;

                case EPropertyType.ePropertyTypeDouble:
                    return null;

                case EPropertyType.ePropertyTypeFloat:
                    return null;

                case EPropertyType.ePropertyTypeTimeCode:
                    return null;

                case EPropertyType.ePropertyTypeString:
                    return null;

                case EPropertyType.ePropertyTypeBool:
                    return null;

                case EPropertyType.ePropertyTypeEnum:
                    return null;

                case EPropertyType.ePropertyTypeArrayWithEnum:
                    return null;

                default:
                    throw new System.Exception(Properties.Resources.UnknownType);
            }
        }

        /// <summary>
        /// Int, string and bool use default conversion (null). Double and float get title
        /// converters, time codes and enums get dedicated converters, and the array-with-enum kind
        /// gets the aspect ratio converter.
        /// </summary>
        public static String GetTypeConverter(EPropertyType t)
        {
            switch (t)
            {
                case EPropertyType.ePropertyTypeInt: return null;

                case EPropertyType.ePropertyTypeDouble:
                    return typeof(TitleDoubleConverter).AssemblyQualifiedName;

                case EPropertyType.ePropertyTypeFloat:
                    return typeof(TitleFloatConverter).AssemblyQualifiedName;

                case EPropertyType.ePropertyTypeTimeCode:
                    return typeof(TimeCodeConverter).AssemblyQualifiedName;

                case EPropertyType.ePropertyTypeString:
                    return null;

                case EPropertyType.ePropertyTypeBool:
                    return null;

                case EPropertyType.ePropertyTypeEnum:
                    return typeof(SLIniPropertyBag.SLIniEnumConverter).AssemblyQualifiedName;

                case EPropertyType.ePropertyTypeArrayWithEnum:
                    return typeof(AspectRatioTypeConverter).AssemblyQualifiedName;

                default:
                    throw new System.Exception(Properties.Resources.UnknownType);
            }
        }
    }
}
