/*
 * Turns an ini-style settings file, reached through ISLIniFileEdit, into a property bag that a
 * property grid can show and edit. The constructor makes one property spec for each browsable
 * stock entry and for each custom entry. It then hooks the bag's GetValue and SetValue events, so
 * every read and write goes to all the files in SLIniFileItems. A read shows Resources.Different
 * when the files disagree. Each write is checked and clamped by ValidateValue, and any error is
 * reported through WarningBox. The nested classes supply the numeric drop-down editor, its range
 * model and the enum converter.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Globalization;
using ExtendedInterface.Windows.Forms;
using SLIniEditorLib;
using SLIniEditorUI_NET.Properties;

namespace SLIniEditorUI_NET
{
    // プロパティスペックの管理
    [TypeConverterAttribute(typeof(SLIniPropertyBagConverter))]
    public class SLIniPropertyBag : PropertyTable
    {
        ///////////////////////////////////////////////////////////////////////
        // public members
        ///////////////////////////////////////////////////////////////////////
        // コンストラクタ
        // iniFile SLIniparser管理クラス
        private SLIniPropertyBag()
        {
        }

        /// <summary>
        /// The constructor fills the bag from one file. Each failing index is traced and skipped,
        /// so one bad entry does not stop the others from loading.
        /// </summary>
        public SLIniPropertyBag(SLIniEditorLib.ISLIniFileEdit iniFileEdit)
        {
            // The collection must exist before the SLIniFile setter runs, because that setter
            // clears the collection and then adds to it.
            SLIniFileItems = new Collection<ISLIniFileEdit>();
            SLIniFile = iniFileEdit;

            // Bag内要素を消去
            this.Properties.Clear();
            // PropertySpecの追加
            uint size = SLIniFile[SLIniCategory.slIniStock];
            for (uint i = 0; i < size; ++i)
            {
                try
                {
                    SLIniPropertyInfo propInfo = SLIniFile.GetPropertyInfo(SLIniCategory.slIniStock, i);
                    // Stock entries without the Browsable flag get no spec and stay hidden from
                    // the grid.
                    if ((propInfo.attributes & SLIniPropertyFlags.Browsable) == 0)
                    {
                        continue;
                    }
                    // Array-with-enum entries get the aspect-ratio spec, which must match the
                    // AspectRatio wrapping done in the get and set handlers.
                    if (propInfo.type == EPropertyType.ePropertyTypeArrayWithEnum)
                    {
                        Properties.Add(new SLIniAspectRatioPropertySpec(propInfo, this));
                        continue;
                    }
                    Properties.Add(new SLIniPropertySpec(propInfo, this));
                }
                catch (Exception e)
                {
                    // The exception is only traced, and the loop moves on to the next index.
                    Trace.WriteLine("GetPropertyInfo(stock) error:{0}", e.ToString());
                }
            }
            size = SLIniFile[SLIniCategory.slIniCustom];
            for (uint i = 0; i < size; ++i)
            {
                try
                {
                    // Custom entries are not filtered by Browsable, so every custom entry that
                    // loads becomes a spec.
                    SLIniPropertyInfo propInfo = SLIniFile.GetPropertyInfo(SLIniCategory.slIniCustom, i);
                    // indexの確認
                    if (propInfo.index != i)
                    {
                        // This forces the index held by the spec to equal the position i it was
                        // fetched at. The handlers pass spec.Info.index back to get_Value and
                        // set_Value.
                        propInfo.index = (int)i;
                    }
                    Properties.Add(new SLIniPropertySpec(propInfo, this));
                }
                catch (Exception e)
                {
                    Trace.WriteLine("GetPropertyInfo(custom) error:{0}", e.ToString());
                }
            }
            // コールバックハンドル
            SetValue += new PropertySpecEventHandler(this.SLIniPropertyBag_SetValue);
            // Both handlers must be attached before ReAssignValues, whose OnSetValue and
            // OnGetValue calls only reach the files through these events.
            GetValue += new PropertySpecEventHandler(this.SLIniPropertyBag_GetValue);
            // This pushes the bag's stored values to the files, or reads them from the files, so
            // the grid and the files agree right after construction.
            ReAssignValues();
        }

        // SLIniFile
        public SLIniEditorLib.ISLIniFileEdit SLIniFile
        {
            // The getter returns the first edited file, or null when the list is empty.
            get
            {
                if(SLIniFileItems.Count > 0)
                    return SLIniFileItems[0];
                return null;
            }

            // Assigning replaces the whole list with this one file. A null value leaves the list
            // empty.
            set
            {
                SLIniFileItems.Clear();
                if(value != null)
                    SLIniFileItems.Add(value);
            }
        }
        /// <summary>
        /// All files are edited together. Reads compare the values across the files, and writes go
        /// to each file.
        /// </summary>
        public Collection<ISLIniFileEdit> SLIniFileItems { get; private set; }

        // 値の更新
        public void ReAssignValues()
        {
            // プロパティごとに現在の値で上書きする
            foreach (PropertySpec prop in Properties)
            {
                // A non-null stored value is written through OnSetValue, so it is validated and
                // clamped first. A null value is read back from the files through OnGetValue
                // instead.
                object v = this[prop.Name];
                PropertySpecEventArgs e = new PropertySpecEventArgs(prop, v);
                if (v != null)
                {
                    OnSetValue(e);
                }
                else
                {
                    OnGetValue(e);
                }
            }
        }
        ///////////////////////////////////////////////////////////////////////
        // protected methods
        ///////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////
        // private methods
        ///////////////////////////////////////////////////////////////////////
        // プロパティグリッドがプロパティの値を取得する際に呼ばれるコールバック
        void SLIniPropertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            // The first file's value becomes the reference, and each later file is compared with
            // it. For example, two files holding 30 and 30 give 30, but 30 and 25 give
            // Resources.Different and end the method early.
            SLIniPropertySpec spec = e.Property as SLIniPropertySpec;
            object value = null;
            // 全項目一致の場合のみ値を返す.それ以外はDefaultValueを返す
            foreach (ISLIniFileEdit fileItem in SLIniFileItems)
            {
                object curVal = null;
                curVal = fileItem.get_Value(spec.Info.category, (uint)spec.Info.index);
                if (value == null)
                {
                    value = curVal;
                }
                // Int arrays need MovieInfoUtils.intArrayCompare, because Equals on two arrays
                // only checks whether they are the same instance.
                if (curVal is int[])
                {
                    if (MovieInfoUtils.intArrayCompare((int[])curVal, value))
                        continue;
                    e.Value = Resources.Different;
                    return;
                }
                else
                {
                    if (!value.Equals(curVal))
                    {
                        e.Value = Resources.Different;
                        return;
                    }
                }
            }
            // 列挙型の場合SLIniEnumに変換する
            if (spec.Info.type == EPropertyType.ePropertyTypeEnum)
            {
                // The raw enum number is wrapped in SLIniEnum together with its spec, so
                // SLIniEnumConverter can show the matching label.
                e.Value = new SLIniEnum((UInt32)value, spec);
            }
            else if (spec.Info.type == EPropertyType.ePropertyTypeArrayWithEnum)
            {
                // Array-with-enum values reach the grid as AspectRatio, matching the spec created
                // for them in the constructor.
                e.Value = new AspectRatio(value);
            }
            else
            {
                // 値
                e.Value = value;
            }
        }
        // プロパティグリッドがプロパティをセットする際に呼ばれるコールバック
        void SLIniPropertyBag_SetValue(object sender, PropertySpecEventArgs e)
        {
            // This reverses the wrapping done in the get handler before writing. SLIniEnum gives
            // back its number, and an AspectRatio with X=16 and Y=9 becomes the array {16, 9}. Any
            // other value is written as it is.
            SLIniPropertySpec spec = e.Property as SLIniPropertySpec;
            object value = null;
            // 列挙型はSLIniEnumから値を取り出す
            if (spec.Info.type == EPropertyType.ePropertyTypeEnum)
            {
                value = ((SLIniEnum)e.Value).Value;
            }
            else if (spec.Info.type == EPropertyType.ePropertyTypeArrayWithEnum)
            {
                if (e.Value is AspectRatio)
                {
                    AspectRatio ar = (AspectRatio)e.Value;
                    value = new int[] { ar.X, ar.Y };
                }
                else
                {
                    value = e.Value;
                }
            }
            else
            {
                // 値
                value = e.Value;
            }
            // カテゴリー、インデックス、値でSLIniparserに要素を追加
            foreach (ISLIniFileEdit fileItem in SLIniFileItems)
            {
                // The same value goes to every file, so a multi-file selection stays in step.
                fileItem.set_Value(spec.Info.category, (uint)spec.Info.index, value);
            }
        }

        /// <summary>
        /// ValidateValue runs before base.OnSetValue, and the base call raises the SetValue event
        /// that writes to the files. An exception from either step opens a WarningBox. If the box
        /// returns No the exception is rethrown to the caller; otherwise it is swallowed.
        /// </summary>
        protected override void OnSetValue(PropertySpecEventArgs e)
        {
            try
            {
                ValidateValue(e);
                base.OnSetValue(e);
            }
            catch (Exception ex)
            {
                DialogResult result = DialogResult.None;
                result = WarningBox.Show(ex, e.Property.DisplayName, WarningBox.MessageType.Warning);
                if (result == DialogResult.No)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Only Int, Double and Float specs are checked. A string is converted with the property's
        /// own Converter, and a value already of the matching type is used directly. Any other type
        /// leaves e.Value unchanged.
        /// </summary>
        void ValidateValue(PropertySpecEventArgs e)
        {
            if ((e.Property as SLIniPropertySpec) == null)
                return;
            SLIniPropertyInfo propInfo = ((SLIniPropertySpec)e.Property).Info;
            if (propInfo.type == EPropertyType.ePropertyTypeInt)
            {
                int converted = 0;
                if (e.Value is string)
                {
                    TypeConverter converter = e.Property.Converter;
                    converted = (int)converter.ConvertFromString((string)e.Value);
                }
                else if (e.Value is int)
                {
                    converted = (int)e.Value;
                }
                else
                {
                    return;
                }
                // The range is used only when extra holds exactly two values with min <= max. If
                // it passes, e.Value is replaced by the clamped number, which also turns a string
                // into a number.
                int[] range = propInfo.extra as int[];
                if (range != null && range.Length == 2 && range[0] <= range[1])
                {
                    // With range {0, 100}, the input "150" becomes 100 and the input -5 becomes 0.
                    e.Value = Math.Max(range[0], Math.Min(range[1], converted));
                }
            }
            if (propInfo.type == EPropertyType.ePropertyTypeDouble)
            {
                double converted = 0;
                if (e.Value is string)
                {
                    TypeConverter converter = e.Property.Converter;
                    converted = (double)converter.ConvertFromString((string)e.Value);
                }
                else if (e.Value is double)
                {
                    converted = (double)e.Value;
                }
                else
                {
                    return;
                }
                double[] range = propInfo.extra as double[];
                if (range != null && range.Length == 2 && range[0] <= range[1])
                {
                    e.Value = Math.Max(range[0], Math.Min(range[1], converted));
                }
            }
            if (propInfo.type == EPropertyType.ePropertyTypeFloat)
            {
                float converted = 0;
                if (e.Value is string)
                {
                    TypeConverter converter = e.Property.Converter;
                    converted = (float)converter.ConvertFromString((string)e.Value);
                }
                else if (e.Value is float)
                {
                    converted = (float)e.Value;
                }
                else
                {
                    return;
                }
                float[] range = propInfo.extra as float[];
                if (range != null && range.Length == 2 && range[0] <= range[1])
                {
                    e.Value = Math.Max(range[0], Math.Min(range[1], converted));
                }
            }
        }

        /// <summary>
        /// This caches the site that GetSite builds, so later calls share one site and one UI
        /// service.
        /// </summary>
        ISite m_site;
        // プロパティスペック専用ダイアログプロバイダ
        public ISite GetSite()
        {
            // The site is built once, on first use. It offers an IPropertyValueUIService whose
            // handler adds state items to each SLIni property.
            if (m_site == null)
            {
                // シンプルなサイト生成
                SimpleSite site = new SimpleSite();
                // プロパティ編集サービス登録
                IPropertyValueUIService pvuiService = new PropertyValueUIService();
                pvuiService.AddPropertyValueUIHandler(this.GenericPropertyValueUIHandler);
                site.AddService<IPropertyValueUIService>(pvuiService);
                m_site = site;
            }
            return m_site;
        }

        // 列挙型選択リストの生成処理
        void GenericPropertyValueUIHandler(ITypeDescriptorContext context, PropertyDescriptor propDesc, ArrayList itemList)
        {
            // 列挙型情報の横取り
            PropertyBag.PropertySpecDescriptor spec = propDesc as PropertyBag.PropertySpecDescriptor;
            // プロパティスペック関連
            if (spec != null)
            {
                // Only descriptors backed by SLIniPropertySpec add items. Any other property
                // leaves itemList untouched.
                SLIniPropertySpec slspec = spec.spec as SLIniPropertySpec;
                // SLIni編集関連
                if (slspec != null)
                {
                    itemList.AddRange(slspec.StateItems as ICollection);
                }
            }
        }

        void UIItemClicked(ITypeDescriptorContext context, PropertyDescriptor propDesc, PropertyValueUIItem item)
        {
        }
        //イニエディ用数値型エディタ
        internal class SLIniNumEditor<T> : TitleNumEditor<T> where T : IConvertible
        {
            /// <summary>
            /// This version asks each spec for GetNumEditable instead of needing the spec itself to
            /// implement INumEditable.
            /// </summary>
            public override INumEditable<T>[] FindPropertySpec(ITypeDescriptorContext context)
            {
                ArrayList arrlist = new ArrayList();

                // A single bag gives at most one editable. An array of bags, from a multi-object
                // selection, gives one editable for each bag that has the property. A null return
                // makes TitleNumEditor leave the value unchanged.
                PropertyBag bag = context.Instance as PropertyBag;
                if (bag != null)
                {
                    //区間ごとにコールバックが来ているでしょうから必要なのは一つ
                    int idx = bag.Properties.IndexOf(context.PropertyDescriptor.Name);

                    if (idx != -1 && bag.Properties[idx] is SLIniPropertySpec)
                    {
                        INumEditable<T> prop = ((SLIniPropertySpec)bag.Properties[idx]).GetNumEditable() as INumEditable<T>;

                        if (prop != null)
                            arrlist.Add(prop);
                    }
                }
                else if (context.Instance is System.Array)
                {
                    //フォーム側で設定した場合
                    foreach (PropertyBag anitem in (System.Array)context.Instance)
                    {
                        int idx = anitem.Properties.IndexOf(context.PropertyDescriptor.Name);

                        if (idx != -1 && anitem.Properties[idx] is SLIniPropertySpec)
                        {
                            INumEditable<T> prop = ((SLIniPropertySpec)anitem.Properties[idx]).GetNumEditable() as INumEditable<T>;

                            if (prop != null)
                                arrlist.Add(prop);
                        }
                    }
                }

                if (arrlist.Count == 0)
                    return null;

                return (INumEditable<T>[])arrlist.ToArray(typeof(INumEditable<T>));
            }
        }

        //数値型用の先祖
        internal class NumEditable<T> : INumEditable<T> where T : IComparable, IComparable<T>
        {
            /// <summary>
            /// _min and _max stay at default(T) when the spec's type name differs from T.
            /// </summary>
            protected T _min;
            protected T _max;

            //絶対いじんない
            protected SLIniPropertySpec _parent { get; set; }

            public NumEditable(SLIniPropertySpec parent)
            {
                _parent = parent;
                // Range checking runs only when the spec declares exactly the type T, matched by
                // its assembly-qualified name.
                if (_parent.TypeName == typeof(T).AssemblyQualifiedName)
                {
                    //範囲指定
                    T[] mn = _parent.Info.extra as T[];

                    // The range must be a T[2] with min strictly below max. This is stricter than
                    // ValidateValue, which also accepts min equal to max.
                    if (mn == null || mn.Length != 2 || mn[0].CompareTo(mn[1]) >= 0)
                        throw new ArgumentException();

                    _min = mn[0];
                    _max = mn[1];
                }
            }

            public T Min { get { return _min; } }
            public T Max { get { return _max; } }

            //数値型は固定なんで使いません
            public int Precision
            {
                // This returns 2 for floating types and 0 otherwise. TitleNumEditor copies it into
                // the track bar's precision.
                get
                {
                    if (IsFloat(typeof(T)))
                        return 2;
                    return 0;
                }
            }


            /// <summary>
            /// The spec's DefaultValue must already be boxed as T, or this cast throws.
            /// </summary>
            T INumEditable<T>.DefaultValue { get { return (T)_parent.DefaultValue; } }

            public object Value
            {
                // Reading goes through the bag's get handler, so it returns the shared value or
                // Resources.Different.
                get
                {
                    PropertySpecEventArgs e = new PropertySpecEventArgs(_parent, null);
                    _parent.Bag.OnGetValue(e);
                    return e.Value;
                }
                set
                {
                    // Writing goes through the bag's OnSetValue, so it is clamped, sent to every
                    // file, and any error is shown in a WarningBox.
                    PropertySpecEventArgs e = new PropertySpecEventArgs(_parent, value);
                    _parent.Bag.OnSetValue(e);
                }
            }


            protected static bool IsInteger(Type type)
            {
                return type == typeof(SByte) |
                    type == typeof(Int16) |
                    type == typeof(Int32) |
                    type == typeof(Int64) |
                    type == typeof(Byte) |
                    type == typeof(UInt16) |
                    type == typeof(UInt32) |
                    type == typeof(UInt64);
            }

            protected static bool IsFloat(Type type)
            {
                return type == typeof(Single) |
                    type == typeof(Double) |
                    type == typeof(Decimal);
            }
        }

        // SLIni列挙型コンバータ
        // プロパティ情報を持つため
        internal class SLIniEnumConverter : System.ComponentModel.TypeConverter
        {
            /// <summary>
            /// A null context or an unmatched name gives null. For an array of bags only element 0
            /// is searched.
            /// </summary>
            public SLIniPropertySpec FindPropertySpec(ITypeDescriptorContext context)
            {
                if (context == null)
                {
                    return null;
                }
                PropertyBag bag = context.Instance as PropertyBag;
                if (bag == null && context.Instance is Array)
                {
                    bag = ((Array)context.Instance).GetValue(0) as PropertyBag;
                }
                if (bag != null)
                {
                    int idx = bag.Properties.IndexOf(context.PropertyDescriptor.Name);
                    if (idx != -1)
                    {
                        return bag.Properties[idx] as SLIniPropertySpec;
                    }
                }
                return null;
            }
            /// <summary>
            /// Only SLIniEnum instances count as valid.
            /// </summary>
            public override bool IsValid(ITypeDescriptorContext context, object value)
            {
                // どうせ描画されないので処理無し
                if (value is SLIniEnum)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Strings are accepted only when a spec can be found, because parsing needs that
            /// spec's labels.
            /// </summary>
            public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
            {
                // 文字列から変換可能か?
                if ((sourceType == typeof(System.String)) && (FindPropertySpec(context) != null))
                {
                    return true;
                }

                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// The text must exactly match one of spec.Strings, and its position becomes the enum
            /// value. With labels {"Off","On"}, "On" gives SLIniEnum(1). No match, or any
            /// exception, ends in ArgumentException carrying Resources.InvalidValue.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // 文字列から変換する
                if (value is string)
                {
                    try
                    {
                        SLIniPropertySpec spec = FindPropertySpec(context);
                        if (spec != null)
                        {
                            // アイテム検索
                            string item = value as string;
                            for (uint i = 0; i < spec.Strings.Length; ++i)
                            {
                                if (spec.Strings[i] == item)
                                {
                                    return new SLIniEnum(i, spec);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    throw new ArgumentException(Resources.InvalidValue);
                }
                
                return base.ConvertFrom(context, culture, value);
            }
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // プロパティが紐づいているならばリストに列挙する
                SLIniPropertySpec spec = FindPropertySpec(context);
                // One SLIniEnum is listed for each label, in label order, so the list position
                // equals the stored number.
                if (spec != null)
                {
                    ArrayList slist = new ArrayList();
                    // 列挙
                    for (uint i = 0; i < spec.Strings.Length; ++i)
                    {
                        slist.Add(new SLIniEnum(i, spec));
                    }
                    return new TypeConverter.StandardValuesCollection(slist);
                }
                else
                {
                    return base.GetStandardValues(context);
                }
            }
            /// <summary>
            /// This returns true, so the grid offers only the listed labels and no free text.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }
        }
    }
}
