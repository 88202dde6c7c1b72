// Stand-in, for 014 (FDPlayer4VJ): the frame grab of a movie (prepare, position, current shot), the
// marks and rate, the file dialog filters by type, and the types these use. Frames are read from
// uncompressed (BI_RGB, 24 or 32 bit) AVI files, bottom-up as stored; other codecs are not here
// and fail in PrepareEx.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace MovieListLibraryLib
{
	public enum SLTMShotType
	{
		eShotType_BGRA32 = 0,
		eShotType_BGR24 = 1
	}

	public enum ESoundSampleType
	{
		eSoundSampleType_Int16 = 0,
		eSoundSampleType_Int32 = 1,
		eSoundSampleType_Float = 2
	}

	public enum SLTMHResults
	{
		SLTM_S_OK = 0,
		SLTM_W_FRAME_NOT_AVAILABLE = 0x00040201
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct PrepareInfo
	{
		public int _cb;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public uint[] _requestedFormatsOrder;
		public int _useSLIni;
		public int _useAudio;
		public uint _sampleRate;
		public ESoundSampleType _sampleType;
		public int _channels;
		public uint _resultFormat;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct ShotInfo
	{
		public int _cb;
		public int _cx;
		public int _cy;
		public IntPtr _pShot;
		public int _shotFormat;
		public int _shotSizeBytes;
	}

	public interface ISLTMMovieFilter
	{
		/// <summary>The filter string of a type, or an array of one per member type for a group of several.</summary>
		object GetFilters(SLTMMovieType type);
	}

	public partial class SLTMMovieCreatorClass : ISLTMMovieFilter
	{
		public virtual object GetFilters(SLTMMovieType type)
		{
			SLTMMovieType[] types = Members(type).ToArray();
			if (types.Length == 1)
				return GetFilter(types[0]);
			return types.Select(t => GetFilter(t)).ToArray();
		}
	}

	public partial class SLTMMovie
	{
		double? _markOut;
		double? _targetFrameRate;
		int _bits;
		List<int> _frames;          // offsets of the frame chunks' data, in file order
		List<int> _frameSizes;
		byte[] _data;
		int _pos;
		uint _shotFormat;
		IntPtr _shot = IntPtr.Zero;
		int _shotSize;

		public virtual string fileName => _file;

		/// <summary>The length of the source in seconds.</summary>
		double FullDuration => _info._srcFrameRate > 0 ? _info._srcDurationShots / _info._srcFrameRate : 0;

		public virtual double MarkIn { get; set; }

		/// <summary>The whole source until set.</summary>
		public virtual double MarkOut
		{
			get => _markOut ?? FullDuration;
			set => _markOut = value;
		}

		public virtual double TargetFrameRate
		{
			get => _targetFrameRate ?? _info._srcFrameRate;
			set => _targetFrameRate = value;
		}

		/// <summary>Indexes the frames and grants the first requested format of the two here.</summary>
		public virtual void PrepareEx(ref PrepareInfo info)
		{
			Unprepare();
			if (_info._type != SLTMMovieType.eMovieType_Avi)
				throw new COMException("No frame decoder for " + _info._type + " here: " + _file, unchecked((int)0x80040154));
			_data = File.ReadAllBytes(_file);
			_frames = new List<int>();
			_frameSizes = new List<int>();
			_bits = 0;
			IndexFrames(12, _data.Length, false);
			if (_info._srcFOURCC != 0 || (_bits != 24 && _bits != 32) || _frames.Count == 0)
				throw new COMException("No frame decoder for this AVI here (only uncompressed 24/32 bit): " + _file, unchecked((int)0x80040154));
			uint format = (uint)SLTMShotType.eShotType_BGRA32;
			foreach (uint f in info._requestedFormatsOrder ?? new uint[0])
				if (f == (uint)SLTMShotType.eShotType_BGRA32 || f == (uint)SLTMShotType.eShotType_BGR24)
				{
					format = f;
					break;
				}
			info._resultFormat = _shotFormat = format;
			_pos = 0;
		}

		void IndexFrames(int pos, int end, bool inMovi)
		{
			string stream = null;
			while (pos + 8 <= end)
			{
				string id = Encoding.ASCII.GetString(_data, pos, 4);
				int size = Math.Min(BitConverter.ToInt32(_data, pos + 4), _data.Length - pos - 8);
				int body = pos + 8;
				if (id == "LIST" && size >= 4)
					IndexFrames(body + 4, body + size, Encoding.ASCII.GetString(_data, body, 4) == "movi");
				else if (id == "strh" && size >= 4)
					stream = Encoding.ASCII.GetString(_data, body, 4);
				else if (id == "strf" && stream == "vids" && size >= 16)
					_bits = BitConverter.ToInt16(_data, body + 14);
				else if (inMovi && (id.EndsWith("db") || id.EndsWith("dc")))
				{
					_frames.Add(body);
					_frameSizes.Add(size);
				}
				pos = body + size + (size & 1);
			}
		}

		public virtual void Unprepare()
		{
			if (_shot != IntPtr.Zero)
				Marshal.FreeHGlobal(_shot);
			_shot = IntPtr.Zero;
			_data = null;
			_frames = null;
		}

		public virtual int SetPos(int shot)
		{
			if (_frames == null)
				throw new COMException("E_FAIL: movie is not prepared", unchecked((int)0x80004005));
			_pos = Math.Max(0, Math.Min(shot, _frames.Count - 1));
			return (int)SLTMHResults.SLTM_S_OK;
		}

		/// <summary>Decodes the frame at the position into the current shot, gives its number and moves on by step.</summary>
		public virtual int IncrementShotNumberHr(int step, ref int shot)
		{
			if (_frames == null)
				throw new COMException("E_FAIL: movie is not prepared", unchecked((int)0x80004005));
			int cx = _info._srcCX, cy = _info._srcCY, srcBpp = _bits / 8;
			int dstBpp = _shotFormat == (uint)SLTMShotType.eShotType_BGR24 ? 3 : 4;
			int srcStride = (cx * srcBpp + 3) & ~3, dstStride = (cx * dstBpp + 3) & ~3;
			int offset = _frames[_pos];
			if (_frameSizes[_pos] < srcStride * cy)
				return (int)SLTMHResults.SLTM_W_FRAME_NOT_AVAILABLE;     // a dropped (empty) frame
			byte[] shotBytes = new byte[dstStride * cy];
			for (int y = 0; y < cy; y++)
				for (int x = 0; x < cx; x++)
				{
					int s = offset + y * srcStride + x * srcBpp, d = y * dstStride + x * dstBpp;
					shotBytes[d] = _data[s];
					shotBytes[d + 1] = _data[s + 1];
					shotBytes[d + 2] = _data[s + 2];
					if (dstBpp == 4)
						shotBytes[d + 3] = srcBpp == 4 ? _data[s + 3] : (byte)255;
				}
			if (_shot != IntPtr.Zero)
				Marshal.FreeHGlobal(_shot);
			_shot = Marshal.AllocHGlobal(shotBytes.Length);
			Marshal.Copy(shotBytes, 0, _shot, shotBytes.Length);
			_shotSize = shotBytes.Length;
			shot = _pos;
			return SetPos(_pos + step);
		}

		public virtual void GetCurrShotEx(ref ShotInfo info)
		{
			info._pShot = GetCurrShot(out info._cx, out info._cy);
			info._shotFormat = (int)_shotFormat;
			info._shotSizeBytes = _shotSize;
		}
	}
}
