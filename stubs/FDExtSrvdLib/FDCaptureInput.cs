// Stand-in for a board's capture source object, as the manager hands it out for a video, mix or
// audio aux source: a PAL input (720x576, 25 fps, top field first, 48 kHz) with no signal
// connected. Its clock runs (25 frames a second, UTC file time); a picture read gives a black
// frame or field, levels and sound are silence, and the state reports no signal and no data.
// It answers the capture interfaces (013's ComSubstitute.IFDCaptureVideoEx3 and IFDCaptureAudio,
// built in this assembly), the state and the mode interfaces; no others.
using System;
using System.Runtime.InteropServices;
using ComSubstitute;

namespace FDExtSrvdLib
{
	public class FDCaptureInput : IFDCaptureVideoEx3, IFDCaptureAudio, IFDCaptureState, IFDCaptureVideoModeInfoEx
	{
		const int Width = 720, Height = 576, SampleRate = 48000;
		const double FrameRate = 25;
		const int E_INVALIDARG = unchecked((int)0x80070057);

		readonly CFDObjectInfo info;

		public FDCaptureInput(CFDObjectInfo info)
		{
			this.info = info;
		}

		static ulong Time => (ulong)DateTime.UtcNow.ToFileTimeUtc();

		static ulong Frame => (ulong)(DateTime.UtcNow.Ticks / (long)(TimeSpan.TicksPerSecond / FrameRate));

		public void GetInputState(out int pSignalExist, out int pDataExist, out double pFrameRate, out int pHasWSS)
		{
			pSignalExist = 0;
			pDataExist = 0;
			pFrameRate = FrameRate;
			pHasWSS = 0;
		}

		public void GetLastValidFrameInfo(out long pSystemTime) => pSystemTime = 0;

		public void GetSelectedInputName(out string pCurrentInputName) => pCurrentInputName = FDExtMgr.Text(info.m_FDObjName);

		public void GetVideoModeInfo(out CCaptureVideoModeInfo pInfo)
		{
			pInfo = new CCaptureVideoModeInfo { m_IsConfigFormatMatch = 1, m_DetectedInfo = Mode() };
		}

		public void GetVideoModeInfoEx(out CCaptureVideoModeInfoEx pInfo)
		{
			pInfo = new CCaptureVideoModeInfoEx { m_SelectedInputName = info.m_FDObjName, m_IsConfigFormatMatch = 1, m_DetectedInfo = Mode(), m_OriginalInfo = Mode() };
		}

		public void FDGetVideoParams(out CBoardVideoParams pVideoParams)
		{
			pVideoParams = new CBoardVideoParams { m_DX = Width, m_DY = Height, m_FrameRate = FrameRate, m_UpperFieldTimerShift = 0, m_LowerFieldTimerShift = 0.5 / FrameRate, m_UpperFirst = 1 };
		}

		public void FDGetSoundParams(out CBoardSoundParams pSoundParams)
		{
			pSoundParams = new CBoardSoundParams { m_Valid = 1, m_SampleRate = SampleRate, m_Channels = info.m_SoundChannels, m_FrameRate = FrameRate };
		}

		public void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime)
		{
			pFrameNumber = Frame;
			pFrameTime = Time;
		}

		public void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pFrameNumber, out ulong pFrameTime)
		{
			pMaxFifoSizeInFrames = 1;
			pFifoSizeInFrames = 0;
			pFrameNumber = Frame;
			pFrameTime = Time;
		}

		public void FDReadWSSData(out ulong pWSSFlags) => pWSSFlags = 0;

		public void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask)
		{
			Marshal.Copy(new double[LevelsNumber], 0, pLevels, (int)LevelsNumber);
			pFrameNumber = Frame;
		}

		/// <summary>One frame of silence for the channels of the mask.</summary>
		public void FDReadSoundData(IntPtr Buffer, uint cb, ref ulong pFrameNumber, out uint prtSize, CFDCaptureSoundFormat DataFormat, uint ChannelMask)
		{
			int bytes = DataFormat == CFDCaptureSoundFormat.FDCaptureSoundFormat_PCM16 ? 2 : 4;
			uint size = Math.Min(cb, (uint)(SampleRate / FrameRate * bytes * Math.Min(info.m_SoundChannels, Count(ChannelMask))));
			Marshal.Copy(new byte[size], 0, Buffer, (int)size);
			pFrameNumber = Frame;
			prtSize = size;
		}

		public void FDReadVideoFrameDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, CFDCaptureVideoFormat DataFormat)
		{
			Black(Buffer, cb, stride, dx, dy, ref pFrameNumber, out pWSSFlags, DataFormat);
		}

		public void FDReadVideoFieldDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, CFDCaptureVideoFormat DataFormat, sbyte UpperField)
		{
			Black(Buffer, cb, stride, dx, dy, ref pFrameNumber, out pWSSFlags, DataFormat);
		}

		public void FDReadVideoFrameData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, CFDCaptureVideoFormat DataFormat)
		{
			Black(Buffer, cb, stride, Width, Height, ref pFrameNumber, out pWSSFlags, DataFormat);
		}

		public void FDReadVideoFieldData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, CFDCaptureVideoFormat DataFormat, sbyte UpperField)
		{
			Black(Buffer, cb, stride, Width, Height / 2, ref pFrameNumber, out pWSSFlags, DataFormat);
		}

		public void FDReadVideoFieldPreview(IntPtr Buffer, uint cb, int stride, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, CFDCaptureVideoFormat DataFormat, sbyte UpperField)
		{
			Black(Buffer, cb, stride, dx, dy, ref pFrameNumber, out pWSSFlags, DataFormat);
		}

		/// <summary>A black picture of the asked size, or of the input's frame or field.</summary>
		static void Black(IntPtr buffer, uint cb, int stride, int dx, int dy, ref ulong frame, out ulong wssFlags, CFDCaptureVideoFormat format)
		{
			if(format != CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA)
				throw new COMException("Only BGRA pictures are read here", E_INVALIDARG);
			if(dx < 0 || dy < 0 || stride < dx * 4 || cb < (uint)(stride * dy))
				throw new COMException("The buffer doesn't hold " + dx + "x" + dy + " pixels", E_INVALIDARG);
			var line = new byte[dx * 4];
			for(int x = 3; x < line.Length; x += 4)
				line[x] = 255;
			for(int y = 0; y < dy; y++)
				Marshal.Copy(line, 0, buffer + y * stride, line.Length);
			frame = Frame;
			wssFlags = 0;
		}

		/// <summary>The input's mode (PAL 4:3); with no signal none is detected.</summary>
		static CCaptureVideoModeInfoEx_I Mode()
		{
			return new CCaptureVideoModeInfoEx_I
			{
				m_DX = Width, m_DY = Height, m_FrameRateUp = (int)FrameRate, m_FrameRateDown = 1,
				m_AspectRatioH = 4, m_AspectRatioV = 3, m_VideoModeDescription = FDExtMgr.Chars("PAL 720x576 25i")
			};
		}

		static int Count(uint mask)
		{
			int n = 0;
			for(; mask != 0; mask &= mask - 1)
				n++;
			return n;
		}
	}
}
