/*
 * Wraps a movie object through the MovieListLibraryLib interface ISLTMMovie8, on the same scheme
 * as the ISLTMMovie4 wrapper: one cast in the constructor, then each member making its single COM
 * call inside the inherited Do with a call name. Each member returns locals that keep their
 * defaults if the call does not assign them. Besides the shared members it carries timing values,
 * shot skipping, and extended info, prepare and shot-query calls that take whole library structs
 * by ref. Those struct calls differ in whether the caller's struct is sent in or a fresh one is
 * built, and in whether fields are copied or the struct is handed back whole.
 */
using System;
using System.Runtime.InteropServices;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
	public class Com_ISLTMMovie8 : ErrInfo
	{
		/// <summary>
		/// Null until the cast in the constructor completes.
		/// </summary>
		private MovieListLibraryLib.ISLTMMovie8 Com { get; set; }
		public Com_ISLTMMovie8(object obj) : base("ISLTMMovie8")
		{
			this.ECast(obj, () =>
			{
				// The cast makes the runtime query the COM object for ISLTMMovie8, and it runs
				// inside ECast.
				Com = (MovieListLibraryLib.ISLTMMovie8)obj;
			});
		}
		/// <summary>
		/// Returns the interface reference held in Com.
		/// </summary>
		override public object ComObject => Com;
		public Int32 defDuration
		{
			get
			{
				// 0 is returned when the lambda does not assign; every numeric getter here uses
				// the same fallback.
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
		public Int32 BaseShot
		{
			get
			{
				Int32 ret = 0;
				this.Do(() => {
					ret = Com.BaseShot;
				}, "get_BaseShot");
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
		public SLTMMovieType type
		{
			get
			{
				// eMovieType_Pause is the fallback; the cast converts the library enum by numeric
				// value.
				SLTMMovieType ret = SLTMMovieType.eMovieType_Pause;
				this.Do(() => {
					ret = (SLTMMovieType)Com.type;
				}, "get_type");
				return ret;
			}
		}
		public string fileName
		{
			get
			{
				// Null comes back if the call does not assign.
				string ret = null;
				this.Do(() => {
					ret = Com.fileName;
				}, "get_fileName");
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
		public double TargetFrameRate
		{
			get
			{
				// A double, unlike the Int32 shot counts; 0.0 is the fallback.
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
		public UInt32 Tag
		{
			get
			{
				// Nothing is stored in this wrapper: the value is written to and read back from
				// the COM object, with 0 as the fallback.
				UInt32 ret = 0;
				this.Do(() => {
					ret = Com.Tag;
				}, "get_Tag");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.Tag = value;
				}, "set_Tag");
			}
		}
		public double FullDuration
		{
			get
			{
				// Read and written straight through the COM object with 0.0 as the fallback;
				// MarkIn and MarkOut below follow the same pattern.
				double ret = 0;
				this.Do(() => {
					ret = Com.FullDuration;
				}, "get_FullDuration");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.FullDuration = value;
				}, "set_FullDuration");
			}
		}
		public double MarkIn
		{
			get
			{
				double ret = 0;
				this.Do(() => {
					ret = Com.MarkIn;
				}, "get_MarkIn");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.MarkIn = value;
				}, "set_MarkIn");
			}
		}
		public double MarkOut
		{
			get
			{
				double ret = 0;
				this.Do(() => {
					ret = Com.MarkOut;
				}, "get_MarkOut");
				return ret;
			}
			set
			{
				this.Do(() => {
					Com.MarkOut = value;
				}, "set_MarkOut");
			}
		}

		public void Init(SLTMMovieType type, string fileName, Int32 duration, 	Int32 fadeIn, Int32 fadeOut)
		{
			this.Do(() => {
				// fileName goes both to the COM call and to Do as extra text; type is cast to the
				// library enum by value.
				Com.Init((MovieListLibraryLib.SLTMMovieType)type, fileName, duration, fadeIn, fadeOut);
			}, "Init", fileName);
		}
		public void GetInfo(ref SLTMMovieInfo pVal)
		{
			// A fresh struct is sent, not pVal, so the caller's input contents never reach the COM
			// call.
			MovieListLibraryLib.SLTMMovieInfo val = new MovieListLibraryLib.SLTMMovieInfo();
			// _cb carries the marshaled size of the library struct into the call.
			val._cb = Marshal.SizeOf<MovieListLibraryLib.SLTMMovieInfo>(val);
			this.Do(() => {
				Com.GetInfo(ref val);
			}, "GetInfo");
			// Copied field by field into the caller's struct; fields not listed keep the caller's
			// values.
			pVal._cb = val._cb;
			pVal._durationShots = val._durationShots;
			pVal._fadeIn = val._fadeIn;
			pVal._fadeOut = val._fadeOut;
			pVal._fileName = val._fileName;
			pVal._pictureSize.cx = val._pictureSize.cx;
			pVal._pictureSize.cy = val._pictureSize.cy;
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
		public IntPtr GetCurrShot(out Int32 pCx, out Int32 pCy)
		{
			// Locals stand in for the out parameters because C# lambdas cannot capture out or ref
			// parameters; pCx and pCy receive them after Do, as 0 if unassigned.
			Int32 pcx = 0;
			Int32 pcy = 0;
			IntPtr ret = IntPtr.Zero;
			this.Do(() => {
				ret = Com.GetCurrShot(out pcx, out pcy);
			}, "GetCurrShot");
			pCx = pcx; pCy = pcy;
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
		public Int32 Prepare2(Int32 targetUpperFieldFirst)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.Prepare2(targetUpperFieldFirst);
			}, "Prepare2", targetUpperFieldFirst.ToString());
			return ret;
		}
		public Int32 AVPrepare(UInt32 sampleRate, Int32 channels, ESoundSampleType sampleType, 	Int32 targetUpperFieldFirst)
		{
			Int32 ret = 0;
			this.Do(() => {
				// sampleType is cast to the library's ESoundSampleType by value, and no argument
				// text reaches Do.
				ret = Com.AVPrepare(sampleRate, channels, (MovieListLibraryLib.ESoundSampleType)sampleType, targetUpperFieldFirst);
			}, "AVPrepare");
			return ret;
		}
		public Int32 IncrementShotNumberHr(Int32 shots, ref Int32 pRestShot)
		{
			Int32 ret = 0;
			// Seeded from the caller so the COM method sees the incoming value; the result written
			// back is copied to pRestShot after Do.
			Int32 rest = pRestShot;
			this.Do(() => {
				ret = Com.IncrementShotNumberHr(shots, ref rest);
			}, "IncrementShotNumberHr");
			pRestShot = rest;
			return ret;
		}
		public Int32 SetPos(Int32 shot)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.SetPos(shot);
			}, "SetPos", shot.ToString());
			return ret;
		}
		/// <summary>
		/// ppShot passes through unchanged, and the sizes and alpha come back through locals as in
		/// GetCurrShotA.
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
		public void GetInfoEx(ref SLTMMovieInfoEx pVal)
		{
			MovieListLibraryLib.SLTMMovieInfoEx val = new MovieListLibraryLib.SLTMMovieInfoEx();
			// Same as GetInfo with the larger struct: stamped with its marshaled size, then copied
			// into pVal field by field.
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
		/// Unlike GetInfo and GetInfoEx, the library struct is handed back whole: the fresh,
		/// size-stamped struct replaces pVal, and the file name arrives as a separate out string
		/// that stays null if the call does not assign it.
		/// </summary>
		public void GetInfoEx2(ref MovieListLibraryLib.SLTMMovieInfoEx2 pVal, out string pFileName)
		{
			MovieListLibraryLib.SLTMMovieInfoEx2 val = new MovieListLibraryLib.SLTMMovieInfoEx2();
			string fileName = null;
			val._cb = Marshal.SizeOf<MovieListLibraryLib.SLTMMovieInfoEx2>(val);
			this.Do(() => {
				Com.GetInfoEx2(ref val, out fileName);
			}, "GetInfoEx2");
			pVal = val; pFileName = fileName; 
		}
		public void PrepareEx(ref MovieListLibraryLib.PrepareInfo pPrepareInfo)
		{
			// Here the caller's struct is copied in and sent to the COM call, so its input values
			// count; whatever the call writes is copied back after Do.
			MovieListLibraryLib.PrepareInfo pinfo = pPrepareInfo;
			this.Do(() => {
				Com.PrepareEx(ref pinfo);
			}, "PrepareEx");
			pPrepareInfo = pinfo;
		}
		public Int32 GetCurrShotEx(ref MovieListLibraryLib.ShotInfo pShotInfo)
		{
			Int32 ret = 0;
			// The caller's ShotInfo is seeded into a local because a lambda cannot capture the ref
			// parameter; the returned Int32 is 0 if the call does not assign it.
			MovieListLibraryLib.ShotInfo shotInfo = pShotInfo;
			this.Do(() => {
				ret = Com.GetCurrShotEx(ref shotInfo);
			}, "GetCurrShotEx");
			pShotInfo = shotInfo;
			return ret;
		}
		/// <summary>
		/// Unlike SetPos, no argument text reaches Do.
		/// </summary>
		public Int32 SkipShots(Int32 shots)
		{
			Int32 ret = 0;
			this.Do(() => {
				ret = Com.SkipShots(shots);
			}, "SkipShots");
			return ret;
		}
		public void GetInfoEx3(ref MovieListLibraryLib.SLTMMovieInfoEx3 pInfo, out string pFileName)
		{
			// Same shape as GetInfoEx2 with the Ex3 struct: a fresh struct stamped with its
			// marshaled size replaces pInfo whole, and pInfo's incoming contents are never read.
			MovieListLibraryLib.SLTMMovieInfoEx3 val = new MovieListLibraryLib.SLTMMovieInfoEx3();
			string fileName = null;
			val._cb = Marshal.SizeOf<MovieListLibraryLib.SLTMMovieInfoEx3>(val);
			this.Do(() => {
				Com.GetInfoEx3(ref val, out fileName);
			}, "GetInfoEx3");
			pInfo = val; pFileName = fileName; 
		}
		public Int32 GetCurrShotEx2(ref MovieListLibraryLib.ShotInfo2 pShotInfo)
		{
			Int32 ret = 0;
			// The caller's ShotInfo2 goes in and the result comes back through the local copy, as
			// in GetCurrShotEx.
			MovieListLibraryLib.ShotInfo2 shotInfo = pShotInfo;
			this.Do(() => {
				ret = Com.GetCurrShotEx2(ref shotInfo);
			}, "GetCurrShotEx2");
			pShotInfo = shotInfo;
			return ret;
		}
	}
}
