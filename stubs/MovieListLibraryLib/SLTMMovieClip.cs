// Stand-in, for 013 (DrateBex): the members of ISLTMMovie / ISLTMMovie4 / ISLTMMovieTypes that its
// wrappers call (those of ISLTMMovie and ISLTMMovieTypes are extension members that reach the
// stand-in, as 020's interop copies of these interfaces are not partial; ISLTMMovie4, in
// SLTMMovieInfoEx.cs, declares its own), the picture frame of an image movie, and the declarations of
// the further movie interfaces 013 wraps (ISLTMMovie8, ISLTMMovieExtended, ISLTMMovieAudioNEx),
// which the stand-in movie does not implement.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
	[StructLayout(LayoutKind.Sequential)]
	public struct tagSIZE
	{
		public int cx;
		public int cy;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct SLTMMovieInfo
	{
		public int _cb;
		public SLTMMovieType _type;
		[MarshalAs(UnmanagedType.BStr)]
		public string _fileName;
		public int _durationShots;
		public int _fadeIn;
		public int _fadeOut;
		public tagSIZE _pictureSize;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct ShotInfo2
	{
		public int _cb;
		public int _cx;
		public int _cy;
		public IntPtr _pShot;
		public int _shotFormat;
		public int _shotSizeBytes;
		public int _alphaPresent;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct PrepareInfoMulti
	{
		public int _cb;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public uint[] _requestedFormatsOrder;
		public int _useSLIni;
		public int _useAudio;
		public uint _sampleRate;
		public ESoundSampleType _sampleType;
		public int _channels;
		public int _audioStreams;
		public uint _resultFormat;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct SLFrame
	{
		public int _cb;
		public int _shot;
		public ShotInfo2 _video;
		public IntPtr _pAudio;
		public int _audioSizeBytes;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct SLTMAudioStreamInfoEx
	{
		public int _cb;
		public int _index;
		public int _id;
		public double _durationSec;
		public int _channels;
		public uint _sampleRate;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public ushort[] language;
	}

	public interface ISLTMMovie8
	{
		int Prepare(int targetUpperFieldFirst);
		int Prepare2(int targetUpperFieldFirst);
		int AVPrepare(uint sampleRate, int channels, ESoundSampleType sampleType, int targetUpperFieldFirst);
		void PrepareEx(ref PrepareInfo pPrepareInfo);
		void Unprepare();
		IntPtr GetCurrShot(out int pCx, out int pCy);
		IntPtr GetCurrShotA(out int pCx, out int pCy, out int pAlpha);
		int GetCurrShotHr(out int pCx, out int pCy, out int pAlpha, IntPtr ppShot);
		int GetCurrShotEx(ref ShotInfo pShotInfo);
		int GetCurrShotEx2(ref ShotInfo2 pShotInfo);
		int IncrementShotNumber(int shots);
		int IncrementShotNumberHr(int shots, ref int pRestShot);
		int SetPos(int shot);
		int SkipShots(int shots);
		void Init(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut);
		void GetInfo(ref SLTMMovieInfo pVal);
		void GetInfoEx(ref SLTMMovieInfoEx pVal);
		void GetInfoEx2(ref SLTMMovieInfoEx2 pInfo, out string pFileName);
		void GetInfoEx3(ref SLTMMovieInfoEx3 pInfo, out string pFileName);
		int BaseShot { get; }
		int CurrentShot { get; }
		int cx { get; }
		int cy { get; }
		int defDuration { get; }
		int defFadeIn { get; }
		int defFadeOut { get; }
		int duration { get; set; }
		int fadeIn { get; set; }
		int fadeOut { get; set; }
		string fileName { get; }
		int Is24Bits { get; }
		SLTMMovieType type { get; }
		int useDefDuration { get; set; }
		int useDefFadeIn { get; set; }
		int useDefFadeOut { get; set; }
		int WithAlpha { get; }
		double TargetFrameRate { get; set; }
		double MarkIn { get; set; }
		double MarkOut { get; set; }
		double FullDuration { get; set; }
		uint Tag { get; set; }
	}

	public interface ISLTMMovieExtended : ISLTMMovie8
	{
		void PrepareExtended(ref PrepareInfoMulti pPrepareInfo);
		int GetCurrFrame(ref SLFrame pFrame);
	}

	public interface ISLTMMovieAudioNEx
	{
		void PrepareMulti(ref PrepareInfoMulti pPrepareInfo);
		void AudioStreamGetInfoEx(int index, ref SLTMAudioStreamInfoEx pInfo, out string pFileName);
		void AudioStreamSetPosition(int index, int shot);
		int AudioStreamGetNextShot(int index, IntPtr ppBuff);
		/// <summary>The current shot of an audio stream.</summary>
		int this[int index] { get; set; }
		void AudioSkipShots(int index, int shots);
		void AudioUseRemapping(int use);
	}

	/// <summary>The members of ISLTMMovie and ISLTMMovieTypes that 013 and 014 call; they reach the stand-in.</summary>
	public static class SLTMMovieDrateBexMembers
	{
		extension(ISLTMMovie movie)
		{
			SLTMMovie Movie => (SLTMMovie)movie;
			public int BaseShot => 0;
			public int CurrentShot => movie.Movie.CurrentShot;
			public int cx => movie.Movie.cx;
			public int cy => movie.Movie.cy;
			public int defDuration => movie.Movie.defDuration;
			public int defFadeIn => movie.Movie.defFadeIn;
			public int defFadeOut => movie.Movie.defFadeOut;
			public int duration { get => movie.Movie.duration; set => movie.Movie.duration = value; }
			public int fadeIn { get => movie.Movie.fadeIn; set => movie.Movie.fadeIn = value; }
			public int fadeOut { get => movie.Movie.fadeOut; set => movie.Movie.fadeOut = value; }
			public int useDefDuration { get => movie.Movie.useDefDuration; set => movie.Movie.useDefDuration = value; }
			public int useDefFadeIn { get => movie.Movie.useDefFadeIn; set => movie.Movie.useDefFadeIn = value; }
			public int useDefFadeOut { get => movie.Movie.useDefFadeOut; set => movie.Movie.useDefFadeOut = value; }
			public string fileName => movie.Movie.fileName;
			public int Is24Bits => movie.Movie.Is24Bits;
			public SLTMMovieType type => movie.Movie.type;
			public IntPtr GetCurrShot(out int pCx, out int pCy) => movie.Movie.GetCurrShot(out pCx, out pCy);
			public void GetInfo(ref SLTMMovieInfo pVal) => movie.Movie.GetInfo(ref pVal);
			public int IncrementShotNumber(int shots) => movie.Movie.IncrementShotNumber(shots);
			public void Init(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut) => movie.Movie.Init(type, fileName, duration, fadeIn, fadeOut);
			public int Prepare(int targetUpperFieldFirst) => movie.Movie.Prepare(targetUpperFieldFirst);
			public void Unprepare() => movie.Movie.Unprepare();
		}

		extension(ISLTMMovieTypes types)
		{
			/// <summary>The concrete types: eMovieType_Pause up to eMovieType_Count.</summary>
			public int GetTypesCount() => (int)SLTMMovieType.eMovieType_Count;
		}
	}

	public partial class SLTMMovie
	{
		int _useDefDuration, _useDefFadeIn, _useDefFadeOut;

		public virtual int CurrentShot => _pos;
		public virtual int cx => _info._srcCX;
		public virtual int cy => _info._srcCY;
		/// <summary>The source's own length, where it has one; else the length it was created with.</summary>
		public virtual int defDuration => _info._srcDurationShots > 0 ? _info._srcDurationShots : _info._durationShots;
		public virtual int defFadeIn => _info._fadeIn;
		public virtual int defFadeOut => _info._fadeOut;
		public virtual int duration { get => _useDefDuration != 0 ? defDuration : _info._durationShots; set => _info._durationShots = value; }
		public virtual int fadeIn { get => _info._fadeIn; set => _info._fadeIn = value; }
		public virtual int fadeOut { get => _info._fadeOut; set => _info._fadeOut = value; }
		public virtual int useDefDuration { get => _useDefDuration; set => _useDefDuration = value; }
		public virtual int useDefFadeIn { get => _useDefFadeIn; set => _useDefFadeIn = value; }
		public virtual int useDefFadeOut { get => _useDefFadeOut; set => _useDefFadeOut = value; }
		public virtual int Is24Bits => _info._srcAlphaPresent == 0 ? 1 : 0;

		public virtual void GetInfo(ref SLTMMovieInfo pVal)
		{
			pVal._type = _info._type;
			pVal._fileName = _file;
			pVal._durationShots = duration;
			pVal._fadeIn = _info._fadeIn;
			pVal._fadeOut = _info._fadeOut;
			pVal._pictureSize.cx = _info._srcCX;
			pVal._pictureSize.cy = _info._srcCY;
		}

		/// <summary>A movie is made for its file by the creator; it is not made again for another.</summary>
		public virtual void Init(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut)
		{
			if (type != _info._type || !string.Equals(fileName, _file, StringComparison.OrdinalIgnoreCase))
				throw new COMException("E_NOTIMPL: create a movie for another file with the creator", unchecked((int)0x80004001));
			_info._durationShots = duration;
			_info._fadeIn = fadeIn;
			_info._fadeOut = fadeOut;
		}

		/// <summary>Prepares 32-bit BGRA shots: an image is read into its one shot (bottom-up), a movie as PrepareEx does.</summary>
		public virtual int Prepare(int targetUpperFieldFirst)
		{
			if (_info._type != SLTMMovieType.eMovieType_Image)
			{
				var info = new PrepareInfo { _requestedFormatsOrder = new[] { (uint)SLTMShotType.eShotType_BGRA32 } };
				PrepareEx(ref info);
				return IncrementShotNumberHr(0, ref _pos);
			}
			Unprepare();
			using (var image = new Bitmap(_file))
			{
				var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				int stride = image.Width * 4;
				_shotSize = stride * image.Height;
				_shot = Marshal.AllocHGlobal(_shotSize);
				var row = new byte[stride];
				for (int y = 0; y < image.Height; y++)
				{
					Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, stride);
					Marshal.Copy(row, 0, _shot + (image.Height - 1 - y) * stride, stride);
				}
				image.UnlockBits(data);
			}
			_shotFormat = (uint)SLTMShotType.eShotType_BGRA32;
			_pos = 0;
			return (int)SLTMHResults.SLTM_S_OK;
		}

		public virtual int Prepare2(int targetUpperFieldFirst) => Prepare(targetUpperFieldFirst);

		/// <summary>No audio decoder is here.</summary>
		public virtual int AVPrepare(uint sampleRate, int channels, ESoundSampleType sampleType, int targetUpperFieldFirst)
		{
			throw new COMException("E_NOTIMPL: no audio decoder here: " + _file, unchecked((int)0x80004001));
		}

		public virtual IntPtr GetCurrShot(out int pCx, out int pCy)
		{
			if (_shot == IntPtr.Zero)
				throw new COMException("E_FAIL: no current shot", unchecked((int)0x80004005));
			pCx = _info._srcCX;
			pCy = _info._srcCY;
			return _shot;
		}

		public virtual IntPtr GetCurrShotA(out int pCx, out int pCy, out int pAlpha)
		{
			pAlpha = _info._srcAlphaPresent;
			return GetCurrShot(out pCx, out pCy);
		}

		/// <summary>Writes the shot's address where ppShot points.</summary>
		public virtual int GetCurrShotHr(out int pCx, out int pCy, out int pAlpha, IntPtr ppShot)
		{
			Marshal.WriteIntPtr(ppShot, GetCurrShotA(out pCx, out pCy, out pAlpha));
			return (int)SLTMHResults.SLTM_S_OK;
		}

		/// <summary>Reads the shot at the position and moves on by shots; gives the number of the shot read.</summary>
		public virtual int IncrementShotNumber(int shots)
		{
			int shot = _pos;
			if (_info._type != SLTMMovieType.eMovieType_Image)
				IncrementShotNumberHr(shots, ref shot);
			return shot;
		}
	}
}
