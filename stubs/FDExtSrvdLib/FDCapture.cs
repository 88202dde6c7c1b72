// Stand-in declarations for the FDExtSrvd capture interfaces, enums and structs that 013 (DrateBex)
// uses (the type library is not here; IIDs as in no copy the repo holds, so these are plain
// interfaces). The manager's capture sources (FDCaptureInput) answer them.
using System;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	public enum CFDObjValid
	{
		FDObjValid_Invalid = 0,
		FDObjValid_Valid = 1,
		FDObjValid_NoLicense = 2,
		FDObjValid_Disabled = 3
	}

	public enum CFDCaptureVideoFormat
	{
		FDCaptureVideoFormat_BGRA = 0,
		FDCaptureVideoFormat_UYVY = 1
	}

	public enum CFDCaptureSoundFormat
	{
		FDCaptureSoundFormat_PCM16 = 0,
		FDCaptureSoundFormat_PCM32 = 1
	}

	public enum CFDLngSoundFormat
	{
		FDLngSoundFormat_Stereo = 0,
		FDLngSoundFormat_Mono = 1
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CCaptureVideoModeInfoEx_I
	{
		public int m_IsVideoModeDetected;
		public int m_VideoMode;
		public int m_DX;
		public int m_DY;
		public int m_IsProgressive;
		public int m_VBIGeomMode;
		public int m_FrameRateUp;
		public int m_FrameRateDown;
		public int m_AspectRatioH;
		public int m_AspectRatioV;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public ushort[] m_VideoModeDescription;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CCaptureVideoModeInfoEx
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public ushort[] m_SelectedInputName;
		public int m_IsConfigFormatMatch;
		public CCaptureVideoModeInfoEx_I m_DetectedInfo;
		public CCaptureVideoModeInfoEx_I m_OriginalInfo;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CCaptureVideoModeInfo
	{
		public int m_IsConfigFormatMatch;
		public CCaptureVideoModeInfoEx_I m_DetectedInfo;
	}

	public interface IFDCaptureState
	{
		void GetInputState(out int pSignalExist, out int pDataExist, out double pFrameRate, out int pHasWSS);
		void GetLastValidFrameInfo(out long pSystemTime);
		void GetSelectedInputName(out string pCurrentInputName);
	}

	public interface IFDCaptureVideoModeInfoEx
	{
		void GetVideoModeInfo(out CCaptureVideoModeInfo pInfo);
		void GetVideoModeInfoEx(out CCaptureVideoModeInfoEx pInfo);
	}

	public interface IFDCaptureLng
	{
		void GetLngSoundFormat(out CFDLngSoundFormat pFormat);
		void GetLngsCount(out int pLngsCount);
		void GetLngName(int Index, out string pName);
	}

	public interface IFDExtMgrStatusReporting
	{
		void ClearAlarm(string ObjectName, string SubCategory);
		void SetAlarm(string ObjectName, string SubCategory, string Info, int EventStartTimeInSec, int TimeDurationInSec);
		void SetLabel(string ObjectName, string Label);
		void SetStatus(string ObjectName, string StatusID);
	}
}
