/*
 * Supplies property-grid pieces for an INI editor: an X/Y pair type, a converter that maps it to
 * and from labelled choices held in an SLIniPropertySpec, and a spec subclass that builds those
 * choices. The converter finds its spec by property name in the PropertyBag being edited, and
 * converting from text writes the text into that bag and reads back the bag's own result. The file
 * also holds a ListView column comparer, a media-information record filled by one of two COM back
 * ends kept in lazily created static fields, and an enum wrapper that indexes into a spec's
 * labels.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

using ExtendedInterface.Windows.Forms;

using SLIniEditorLib;

namespace SLIniEditorUI_NET
{
	/// <summary>
	/// Plain X/Y pair; equality compares both numbers by value.
	/// </summary>
	public class AspectRatio : IEquatable<AspectRatio>
	{
		[Browsable(true)]
		public int X { get; set; }
		[Browsable(true)]
		public int Y { get; set; }

		public AspectRatio(int x, int y)
		{
			X = x;
			Y = y;
		}
		/// <summary>
		/// Accepts an int[] of exactly two items, or a long packing X in the low 32 bits and Y in
		/// the high 32, e.g. 0x0000000900000010 gives X=16, Y=9; any other input leaves both at 0.
		/// </summary>
		public AspectRatio(object val)
		{
			if (val is int[])
			{
				var arr = (int[])val;
				if (arr.Length == 2)
				{
					X = arr[0];
					Y = arr[1];
				}
			}
			else if (val is long)
			{
				var valLong = (long)val;
				X = (int)((valLong >> 0) & 0xffffffff);
				Y = (int)((valLong >> 32) & 0xffffffff);
			}
		}

		/// <summary>
		/// The invariant culture's list separator is a comma, so X=16, Y=9 prints as 16,9.
		/// </summary>
		public override string ToString()
		{
			return $"{X}{System.Globalization.CultureInfo.InvariantCulture.TextInfo.ListSeparator[0]}{Y}";
		}
		public bool Equals(AspectRatio other)
		{
			return X == other.X && Y == other.Y;
		}
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			AspectRatio par = obj as AspectRatio;
			if (par == null)
				return false;
			else
				return Equals(par);
		}
		public override int GetHashCode() => base.GetHashCode();
	}

	class AspectRatioTypeConverter : TypeConverter
	{
		/// <summary>
		/// Looks up the spec whose name matches the edited property; with several objects selected
		/// the grid passes an array and only its first element is searched. Returns null with no
		/// context, no bag or no match.
		/// </summary>
		public SLIniPropertySpec FindPropertySpec(ITypeDescriptorContext context)
		{
			if (context == null)
				return null;

			PropertyBag bag = context.Instance as PropertyBag;
			if (bag == null && context.Instance is Array)
				bag = ((Array)context.Instance).GetValue(0) as PropertyBag;

			if (bag != null)
			{
				int index = bag.Properties.IndexOf(context.PropertyDescriptor.Name);
				if (index != -1)
					return bag.Properties[index] as SLIniPropertySpec;
			}
			return null;
		}

		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			if (value is AspectRatio)
				return true;

			return false;
		}
		/// <summary>
		/// Text is accepted only when a spec can be found, because ConvertFrom needs that spec's
		/// bag to parse it.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType)
		{
			if (sourceType == typeof(string) && FindPropertySpec(context) != null)
				return true;

			return base.CanConvertFrom(context,sourceType);
		}
		/// <summary>
		/// The drop-down lists the spec's labels, and the exclusive flag below keeps the user to
		/// that list.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var spec = FindPropertySpec(context);
			if (spec != null)
			{
				ArrayList strVals = new ArrayList();
				for (uint i = 0;i < spec.Strings.Length;++i)
					strVals.Add(spec.Strings[i]);
				return new StandardValuesCollection(strVals);
			}
			return base.GetStandardValues(context);
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool CanConvertTo(ITypeDescriptorContext context,Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context,destinationType);
		}
		/// <summary>
		/// Converting has a side effect: the trimmed text is first stored in the bag under the
		/// spec's name, and whatever the bag then holds decides the result, a string returned as
		/// is, an int[] turned into an AspectRatio, anything else an ArgumentException.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context,CultureInfo culture,object value)
		{
			var spec = FindPropertySpec(context);
			var v = value as string;
			if (spec != null && v != null)
			{
				// 不要な空白を取る
				string str = v.Trim();

				// 値を渡し、文字列にして返す
				spec.Bag[spec.Name] = str;

				object val = spec.Bag[spec.Name];
				if (val is string)
				{
					return (string)val;
				}
				else if (val is int[])
				{
					return new AspectRatio(val);
				}

				// 失敗時は、無理やり例外を投げてみる
				throw new System.ArgumentException(string.Format("Can not covert from :" + str + " to :AspectRatio"));
			}
			return base.ConvertFrom(context,culture,value);
		}
		/// <summary>
		/// Only an SLIniAspectRatioPropertySpec can turn a value into its label; other specs, other
		/// value types and other targets go to the base converter.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new System.ArgumentNullException("destinationType");

			var spec = FindPropertySpec(context) as SLIniAspectRatioPropertySpec;
			if (spec != null && value is AspectRatio)
			{
				// valがAspectRatioであると仮定してキャスト
				if (destinationType == typeof(string))
				{
					// 文字列にして返す
					var ar = (AspectRatio)value;
					return spec.getString(ar);
				}
				else if (destinationType == typeof(InstanceDescriptor))
				{
					// 新しいインスタンスを作るためのデータを返す
					var ar = (AspectRatio)value;
					var ctor = typeof(Point).GetConstructor(new[] { typeof(int), typeof(int) });
					if (ctor != null)
						return new InstanceDescriptor(ctor, new object[] { ar.X, ar.Y });
				}
			}
			// destinationType が stringやInstanceDescriptor以外の場合
			return base.ConvertTo(context, culture, value, destinationType);
		}
		/// <summary>
		/// Throws ArgumentException unless both the X and Y entries are boxed ints.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			if (propertyValues == null)
				throw new ArgumentNullException("propertyValues");
			object x = propertyValues["X"];
			object y = propertyValues["Y"];
			if (x == null || y == null || !(x is int) || !(y is int))
			{
				throw new System.ArgumentException("CreateInstance PropertyValueInvalidEntry");
			}
			return new AspectRatio((int)x, (int)y);
		}
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Fixes the sub-property order to X then Y.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,object value,Attribute[] attributes)
		{
			// プロパティ一覧を返す
			PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(typeof(AspectRatio), attributes);
			return coll.Sort(new[] { "X", "Y" });
		}
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			// GetPropertiesが呼ばれるようにじ
			return true;
		}
	}

	/// <summary>
	/// Builds the label and value lists only when the info type is ePropertyTypeArrayWithEnum and
	/// extra holds two arrays of equal length: labels, then matching int[] pairs.
	/// </summary>
	class SLIniAspectRatioPropertySpec : SLIniPropertySpec
	{
		public SLIniAspectRatioPropertySpec(SLIniPropertyInfo info, SLIniPropertyBag bag) : base(info, bag)
		{
			if (info.type == EPropertyType.ePropertyTypeArrayWithEnum)
			{
				var arrays = info.extra as object[];
				if (arrays != null && arrays.Length == 2)
				{
					var strAry = arrays[0] as string[];
					var valAry = arrays[1] as object[];
					if (strAry != null && valAry != null && strAry.Length == valAry.Length)
					{
						Strings = strAry;

						// 配列配置をするためにいったんArrayList
						var alist = new ArrayList();
						// Each item must be an int[] with at least two entries, otherwise the cast
						// or the indexing throws.
						foreach (int[] val in valAry)
							alist.Add(new AspectRatio(val[0], val[1]));
						Values = alist.ToArray(typeof(AspectRatio)) as AspectRatio[];
					}

					// Winodws Form向けのAspectRatio型に変換する。
					if (DefaultValue != null && DefaultValue is int[])
					{
						DefaultValue = new AspectRatio(DefaultValue);
					}
				}
			}
		}

		public AspectRatio[] Values { get; private set; }

		/// <summary>
		/// Compares against every value but the last; an unmatched value, or one equal only to the
		/// last, yields the last label.
		/// </summary>
		public string getString(AspectRatio val)
		{
			for (int i = 0; i < Values.Length - 1; i++)
			{
				if (val.Equals(Values[i]))
				{
					return Strings[i];
				}
			}
			// 該当なしの場合、最後の要素。
			return Strings[Strings.Length - 1];
		}
		/// <summary>
		/// Returns the value of the first label that val starts with, matched ordinally, so an
		/// earlier label that is a prefix of a later one wins; throws when none matches.
		/// </summary>
		public AspectRatio getValue(string val)
		{
			for (int i = 0; i < Strings.Length; i++)
			{
				if (val.StartsWith(Strings[i], StringComparison.Ordinal))
				{
					return Values[i];
				}
			}
			throw new System.ArgumentException(string.Format("Can not covert from :" + val + " to :AspectRatio"));
		}

	}

	/// <summary>
	/// Orders ListView items by the text of column SortColumn, compared case-insensitively; both
	/// items must be ListViewItems that have that sub-item.
	/// </summary>
	public class ListViewColumnSorter : System.Collections.IComparer
	{
		private System.Collections.CaseInsensitiveComparer ObjectCompare { get; } = new System.Collections.CaseInsensitiveComparer();

		public int Compare(Object x, Object y)
		{
			System.Windows.Forms.ListViewItem listviewX, listviewY;

			// アイテムを文字列として比較できるよう設定する
			listviewX = (System.Windows.Forms.ListViewItem)x;
			listviewY = (System.Windows.Forms.ListViewItem)y;

			// 結果を比較する
			int compareResult = ObjectCompare.Compare(
			                        listviewX.SubItems[SortColumn].Text,
			                        listviewY.SubItems[SortColumn].Text);

			// 適切な値を返す
			if (Order == System.Windows.Forms.SortOrder.Ascending) {
				// 昇順で並べ替える場合には（通常は）正の値を返す
				return compareResult;
			} else if (Order == System.Windows.Forms.SortOrder.Descending) {
				// 降順で並べ替える場合には特に負の値を返す
				return (-compareResult);
			} else {
				// 並べ替えない場合（アルゴリズムが誤った動作をしないように）
				// ゼロを返す
				return 0;
			}
		}

		public int SortColumn { get; set; } = 0;
		public System.Windows.Forms.SortOrder Order { get; set; } = System.Windows.Forms.SortOrder.None;

		public ListViewColumnSorter()
		{
		}
	}

	public class MediaInfoEx
	{
		public string File { get; internal set; }

		/// <summary>
		/// Created at most once: _guardEventName is set before the server is created, so after a
		/// failure the getter keeps returning null without retrying; an exception is shown in a
		/// message box.
		/// </summary>
		public static SLMediaInfoServer.ISLMediaInfoCreator MediaCreator {
			get {
				if ( _mediaCreator == null && string.IsNullOrEmpty(_guardEventName) )
				{
					try
					{
						_guardEventName = typeof(MediaInfoEx).Namespace + System.Guid.NewGuid().ToString("D");
						// Named manual-reset event whose name is handed to PrimaryInit; the static
						// field keeps it alive after the getter returns.
						_guardObj = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, _guardEventName);
						_mediaCreator = SLMediaInfoServer.SLMediaInfo.Create() as SLMediaInfoServer.ISLMediaInfoCreator;
						var initialize = _mediaCreator as SLMediaInfoServer.ISLPrimaryInit;
						if (initialize != null)
							initialize.PrimaryInit((ushort)System.Windows.Forms.Application.CurrentCulture.LCID, _guardEventName);
					}
					catch (Exception e)
					{
						System.Windows.Forms.MessageBox.Show("SLMediaInfo Initialization failed.\nError:" + e.Message);
					}
				}
				return _mediaCreator;
			}
		}

		private static MovieListLibraryLib.ISLTMMovieCreator _movieCreator;

		/// <summary>
		/// Fallback back end, created and initialised with fixed arguments on first use; it also
		/// supplies type descriptions on the error path of CreateInfo.
		/// </summary>
		private static MovieListLibraryLib.ISLTMMovieCreator movieCreator
		{
			get
			{
				if ( _movieCreator == null )
				{
					_movieCreator = new MovieListLibraryLib.SLTMMovieCreator();
					_movieCreator.Init(25.0, 10, 0, 0, (ushort)System.Windows.Forms.Application.CurrentCulture.LCID);
				}
				return _movieCreator;
			}
		}

		public string TypeDescription { get; }

		public MediaInfoEx(string file, SLMediaInfoServer.MediaInfo info, string movieTypeStr)
		{
			_type = info._type;
			_durationSec = info._durationSec;
			_srcCX = info._srcCX;
			_srcCY = info._srcCY;
			_srcVideoPresent = info._srcVideoPresent;
			_srcFrameRate = info._srcFrameRate;
			_srcAudioPresent = info._srcAudioPresent;
			_srcAudioSampleRate = info._srcAudioSampleRate;
			_srcAudioChannels = info._srcAudioChannels;
			_srcFOURCC = info._srcFOURCC;
			_srcAlphaPresent = info._srcAlphaPresent;
			_srcFieldOrder = info._srcFieldOrder;
			_srcAspectRatioX = info._srcAspectRatioX;
			_srcAspectRatioY = info._srcAspectRatioY;
			_sliniFieldOrder = info._sliniFieldOrder;
			_sliniAspectRatioX = info._sliniAspectRatioX;
			_sliniAspectRatioY = info._sliniAspectRatioY;
			_sliniCrop = info._sliniCrop;
			TypeDescription = movieTypeStr;
			File = file;
		}

		/// <summary>
		/// Error record: every numeric field stays at its default of zero and TypeDescription gets
		/// an "Error " prefix.
		/// </summary>
		public MediaInfoEx(string file, string message, string movieTypeStr)
		{
			Message = message;
			TypeDescription = "Error " + movieTypeStr;
			File = file;
		}

		public readonly SLMediaInfoServer.SLMediaType _type;
		public readonly double _durationSec;
		public readonly int _srcCX;
		public readonly int _srcCY;
		public readonly int _srcVideoPresent;
		public readonly double _srcFrameRate;
		public readonly int _srcAudioPresent;
		public readonly int _srcAudioSampleRate;
		public readonly int _srcAudioChannels;
		public readonly uint _srcFOURCC;
		public readonly int _srcAlphaPresent;
		public readonly int _srcFieldOrder;
		public readonly int _srcAspectRatioX;
		public readonly int _srcAspectRatioY;
		public readonly int _sliniFieldOrder;
		public readonly int _sliniAspectRatioX;
		public readonly int _sliniAspectRatioY;
		public readonly int _sliniCrop;
		public readonly string Message;

		private static string _guardEventName = string.Empty;
		private static System.Threading.EventWaitHandle _guardObj = null;
		private static SLMediaInfoServer.ISLMediaInfoCreator _mediaCreator = null;

		/// <summary>
		/// Prefers the media-info server and falls back to the movie library only when the server
		/// is unavailable, releasing the COM movie object in finally. Any exception yields an error
		/// record whose type description comes from the movie library's lookup by file type, which
		/// creates that library even when the server path was taken; an exception there propagates.
		/// </summary>
		public static MediaInfoEx CreateInfo(string file)
		{
			string movieTypeStr = "Unknown";
			try
			{
				SLMediaInfoServer.MediaInfo info;

				if (MediaCreator != null)
				{
					info = MediaCreator.GetMediaInfo(file);
					movieTypeStr = MediaCreator.GetTypeDescr(info._type)._typeDescr;
				}
				else
				{
					var movie = movieCreator.CreateMovie(MovieListLibraryLib.SLTMMovieType.eMovieType_All, file, 100, 0, 0) as MovieListLibraryLib.ISLTMMovie4;
					try
					{
						movieTypeStr = movie.type.ToString();
						info = MovieInfoUtils.GetInfo(movie);
						var movieTypes = movieCreator as MovieListLibraryLib.ISLTMMovieTypes;
						if (movieTypes != null)
							movieTypeStr = movieTypes.GetTypeDescr((MovieListLibraryLib.SLTMMovieType)info._type)._typeDescr;
					}
					finally
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(movie);
					}
				}
				return new MediaInfoEx(file, info, movieTypeStr);
			}
			catch (Exception e)
			{
				var movieTypes = movieCreator as MovieListLibraryLib.ISLTMMovieTypes;
				if (movieTypes != null)
					movieTypeStr = movieTypes.GetTypeDescr(movieTypes.GetFileType(file))._typeDescr;

				return new MediaInfoEx(file, e.Message, movieTypeStr);
			}
		}

		/// <summary>
		/// Same server-first choice as CreateInfo, falling back to the movie library's filter for
		/// all movie types.
		/// </summary>
		static internal string GetFilter()
		{
			if (MediaCreator != null)
			{
				return MediaCreator.GetFilter(unchecked((SLMediaInfoServer.SLMediaType)(-1)));
			}
			else
			{
				var movieTypes = movieCreator as MovieListLibraryLib.ISLTMMovieTypes;
				return movieTypes.GetFilter(MovieListLibraryLib.SLTMMovieType.eMovieType_All);
			}
		}
	}

	/// <summary>
	/// Holds an index into the spec's label list; ToString shows the label at that index.
	/// </summary>
	class SLIniEnum
	{
		private uint _value;
		private readonly SLIniPropertySpec _spec;

		[Browsable(false)]
		public uint Value {
			get => _value;
			// Keeps Value within 0 to Strings.Length-1, e.g. with three labels a value of 3
			// throws.
			set
			{
				if (value >= _spec.Strings.Length)
					throw new System.ArgumentOutOfRangeException("value", "SLIniEnum.Value");
				_value = value;
			}
		}

		/// <summary>
		/// Rejects a spec with no labels; the initial value goes through the Value setter, so an
		/// out-of-range index throws here too.
		/// </summary>
		public SLIniEnum(uint val, SLIniPropertySpec spec)
		{
			if (spec.Strings == null)
				throw new ArgumentNullException("Strings");
			if (spec.Strings.Length == 0)
				throw new ArgumentOutOfRangeException("Strings");
			
			_spec = spec;
			Value = val;
		}

		public SLIniEnum(SLIniEnum copy) : this(copy._value, copy._spec) { }

		/// <summary>
		/// Two enums are equal when their specs share name and label count and the indexes match;
		/// the label texts themselves are not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			var o = obj as SLIniEnum;
			if (o == null || o._spec.Strings.Length != _spec.Strings.Length || o._spec.Name != _spec.Name)
				return false;

			return _value == o._value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return _spec.Strings[_value];
		}
	}
}
