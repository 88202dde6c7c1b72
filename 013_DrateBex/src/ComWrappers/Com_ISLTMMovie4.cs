/*
 * Wraps a movie object from the MovieListLibraryLib COM library behind the ErrInfo base, exposing
 * each property and method of its ISLTMMovie4 interface under the same name. The constructor casts
 * the incoming object once and keeps the interface in Com. Every member afterwards makes its
 * single COM call inside a lambda passed to the inherited Do, together with a name such as
 * "get_duration" that identifies the call. Results are caught in locals inside the lambda and
 * returned after Do, so a member returns its local's starting value whenever the lambda does not
 * reach its assignment and Do still returns.
 */
using System;
using System.Runtime.InteropServices;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
	public class Com_ISLTMMovie4 : ErrInfo
	{
		/// <summary>
		/// Null until the constructor's cast completes; every member below dereferences it inside a
		/// Do lambda.
		/// </summary>
		private MovieListLibraryLib.ISLTMMovie4 Com { get; set; }
		/// <summary>
		/// The string handed to the base is the interface name; Do later receives a separate name
		/// for each call.
		/// </summary>
		public Com_ISLTMMovie4(object obj) : base("ISLTMMovie4")
		{
			this.ECast(obj, () =>
			{
				// Casting a COM object reference to an interface makes the runtime query the
				// object for that interface; here the cast runs inside ECast rather than directly
				// in the constructor.
				Com = (MovieListLibraryLib.ISLTMMovie4)obj;
			});
		}
		/// <summary>
		/// Returns the interface reference held in Com.
		/// </summary>
		override public object ComObject => Com;
		public Int32 BaseShot
		{
			get
			{
				// Starts at 0, which is what the getter returns if the lambda never assigns it;
				// every numeric getter below uses the same fallback.
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.BaseShot;
				}, "get_BaseShot");
				return ret;
			}
		}
		public Int32 CurrentShot
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.CurrentShot;
				}, "get_CurrentShot");
				return ret;
			}
		}
		public Int32 cx
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.cx;
				}, "get_cx");
				return ret;
			}
		}
		public Int32 cy
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.cy;
				}, "get_cy");
				return ret;
			}
		}
		public Int32 defDuration
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.defDuration;
				}, "get_defDuration");
				return ret;
			}
		}
		public Int32 defFadeIn
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.defFadeIn;
				}, "get_defFadeIn");
				return ret;
			}
		}
		public Int32 defFadeOut
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.defFadeOut;
				}, "get_defFadeOut");
				return ret;
			}
		}
		public Int32 duration
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.duration;
				}, "get_duration");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.duration = value;
				}, "set_duration");
			}
		}
		public Int32 fadeIn
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.fadeIn;
				}, "get_fadeIn");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.fadeIn = value;
				}, "set_fadeIn");
			}
		}
		public Int32 fadeOut
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.fadeOut;
				}, "get_fadeOut");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.fadeOut = value;
				}, "set_fadeOut");
			}
		}
		public string fileName
		{
			get
			{
				// Stays null if the call does not assign it, so callers may see null here.
				string ret = null;
				this.Do(() => {
					ret = Com.fileName;
				}, "get_fileName");
				return ret;
			}
		}
		public Int32 Is24Bits
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.Is24Bits;
				}, "get_Is24Bits");
				return ret;
			}
		}
		public SLTMMovieType type
		{
			get
			{
				// eMovieType_Pause is the fallback when the lambda does not assign; the cast
				// converts the library's enum to this type by numeric value.
				SLTMMovieType ret = SLTMMovieType.eMovieType_Pause;
				this.Do(() => {
					ret = (SLTMMovieType)Com.type;
				}, "get_type");
				return ret;
			}
		}
		public Int32 useDefDuration
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.useDefDuration;
				}, "get_useDefDuration");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.useDefDuration = value;
				}, "set_useDefDuration");
			}
		}
		public Int32 useDefFadeIn
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.useDefFadeIn;
				}, "get_useDefFadeIn");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.useDefFadeIn = value;
				}, "set_useDefFadeIn");
			}
		}
		public Int32 useDefFadeOut
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.useDefFadeOut;
				}, "get_useDefFadeOut");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.useDefFadeOut = value;
				}, "set_useDefFadeOut");
			}
		}
		public Int32 WithAlpha
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.WithAlpha;
				}, "get_WithAlpha");
				return ret;
			}
		}
		/// <summary>
		/// C# lambdas cannot capture out parameters, so the sizes land in pcx and pcy first and are
		/// copied to pCx and pCy after Do; if the call does not complete they come back as 0, and
		/// the pointer comes back as IntPtr.Zero.
		/// </summary>
		public IntPtr GetCurrShot(out Int32 pCx, out Int32 pCy)
		{
			Int32 pcx = 0;
			Int32 pcy = 0;
			IntPtr ret = IntPtr.Zero;
			this.Do(() => {
				ret = Com.GetCurrShot(out pcx, out pcy);
			}, "GetCurrShot");
			pCx = pcx; pCy = pcy;
			return ret;
		}
		/// <summary>
		/// Builds a fresh library struct instead of sending pVal, so the caller's incoming contents
		/// never reach the COM call.
		/// </summary>
		public void GetInfo(ref SLTMMovieInfo pVal)
		{
			MovieListLibraryLib.SLTMMovieInfo val = new MovieListLibraryLib.SLTMMovieInfo();
			// _cb is set to the struct's marshaled byte size before the call, so the struct
			// carries its own size into GetInfo.
			val._cb = Marshal.SizeOf<MovieListLibraryLib.SLTMMovieInfo>(val);
			this.Do(() => {
				Com.GetInfo(ref val);
			}, "GetInfo");
			// Fields are copied one by one into the caller's struct; any field of pVal not listed
			// here keeps the value the caller gave it.
			pVal._cb = val._cb;
			pVal._durationShots = val._durationShots;
			pVal._fadeIn = val._fadeIn;
			pVal._fadeOut = val._fadeOut;
			pVal._fileName = val._fileName;
			pVal._pictureSize.cx = val._pictureSize.cx;
			pVal._pictureSize.cy = val._pictureSize.cy;
			// The enum cast maps by underlying value, e.g. a library value of 2 becomes the
			// wrapper member numbered 2.
			pVal._type = (SLTMMovieType)val._type;
		}
		public Int32 IncrementShotNumber(Int32 shots)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.IncrementShotNumber(shots);
			}, "IncrementShotNumber");
			return ret;
		}
		public void Init(SLTMMovieType type, string fileName, Int32 duration, Int32 fadeIn, Int32 fadeOut)
		{
			this.Do(() => {
				// The type is converted to the library enum by numeric value, and fileName is also
				// handed to Do beside the call name.
				Com.Init((MovieListLibraryLib.SLTMMovieType)type, fileName, duration, fadeIn, fadeOut);
			}, "Init", fileName);
		}
		public Int32 Prepare(Int32 targetUpperFieldFirst)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.Prepare(targetUpperFieldFirst);
			}, "Prepare", targetUpperFieldFirst.ToString());
			return ret;
		}
		public void Unprepare()
		{
			this.Do(() => {
				Com.Unprepare();
			}, "Unprepare");
		}

		public double TargetFrameRate
		{
			get
			{
				double ret = 0;
				this.Do(() => {
					ret = Com.TargetFrameRate;
				}, "get_TargetFrameRate");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.TargetFrameRate = value;
				}, "set_TargetFrameRate");
			}
		}

		/// <summary>
		/// sampleType is cast to the library's ESoundSampleType by value; unlike Prepare, no
		/// argument text is handed to Do.
		/// </summary>
		public Int32 AVPrepare(UInt32 sampleRate, Int32 channels, ESoundSampleType sampleType, 	Int32 targetUpperFieldFirst)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.AVPrepare(sampleRate, channels, (MovieListLibraryLib.ESoundSampleType)sampleType, targetUpperFieldFirst);
			}, "AVPrepare");
			return ret;
		}
		public IntPtr GetCurrShotA(out Int32 pCx, out Int32 pCy, out Int32 pAlpha)
		{
			IntPtr ret = IntPtr.Zero;
			Int32 pcx = 0;
			Int32 pcy = 0;
			Int32 alpha = 0;
			this.Do(() => {
				ret = Com.GetCurrShotA(out pcx, out pcy, out alpha);
			}, "GetCurrShotA");
			pCx = pcx; pCy = pcy; pAlpha = alpha; 
			return ret;
		}
		/// <summary>
		/// ppShot is passed through unchanged as a raw pointer, while the three sizes come back
		/// through locals as in GetCurrShot; the Int32 result is 0 if the call does not assign it.
		/// </summary>
		public Int32 GetCurrShotHr(out Int32 pCx, out Int32 pCy, out Int32 pAlpha, IntPtr ppShot)
		{
			Int32 ret = 0;
			Int32 pcx = 0;
			Int32 pcy = 0;
			Int32 alpha = 0;
			this.Do(() => {
				ret = Com.GetCurrShotHr(out pcx, out pcy, out alpha, ppShot);
			}, "GetCurrShotHr");
			pCx = pcx; pCy = pcy; pAlpha = alpha; 
			return ret;
		}
		/// <summary>
		/// Follows GetInfo's pattern with the larger info struct: a fresh struct stamped via _cb,
		/// then a field-by-field copy into pVal.
		/// </summary>
		public void GetInfoEx(ref SLTMMovieInfoEx pVal)
		{
			MovieListLibraryLib.SLTMMovieInfoEx val = new MovieListLibraryLib.SLTMMovieInfoEx();
			val._cb = Marshal.SizeOf<MovieListLibraryLib.SLTMMovieInfoEx>(val);
			this.Do(() => {
				Com.GetInfoEx(ref val);
			}, "GetInfoEx");
			pVal._cb = val._cb;
			pVal._durationShots = val._durationShots;
			pVal._fadeIn = val._fadeIn;
			pVal._fadeOut = val._fadeOut;
			pVal._fileName = val._fileName;
			pVal._srcAudioChannels = val._srcAudioChannels;
			pVal._srcAudioPresent = val._srcAudioPresent;
			pVal._srcAudioSampleRate = val._srcAudioSampleRate;
			pVal._srcCX = val._srcCX;
			pVal._srcCY = val._srcCY;
			pVal._srcDurationShots = val._srcDurationShots;
			pVal._srcFrameRate = val._srcFrameRate;
			pVal._srcVideoPresent = val._srcVideoPresent;
			pVal._type = (SLTMMovieType)val._type;
		}
		/// <summary>
		/// Unlike the out-style members, rest is seeded from the caller's pRestShot, so the COM
		/// method sees the incoming value; whatever it writes back is copied to pRestShot after Do.
		/// </summary>
		public Int32 IncrementShotNumberHr(Int32 shots, ref Int32 pRestShot)
		{
			Int32 ret = 0;
			Int32 rest = pRestShot;
			this.Do(() => {
				ret = Com.IncrementShotNumberHr(shots, ref rest);
			}, "IncrementShotNumberHr");
			pRestShot = rest;
			return ret;
		}
		public Int32 Prepare2(Int32 targetUpperFieldFirst)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.Prepare2(targetUpperFieldFirst);
			}, "Prepare2", targetUpperFieldFirst.ToString());
			return ret;
		}
		/// <summary>
		/// The shot number also reaches Do as text.
		/// </summary>
		public Int32 SetPos(Int32 shot)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.SetPos(shot);
			}, "SetPos", shot.ToString());
			return ret;
		}
	}
}
