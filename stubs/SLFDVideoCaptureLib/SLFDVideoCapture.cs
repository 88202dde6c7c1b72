// Stand-in for the SLFDVideoCapture COM capture engine (coclass SLFDVideoCapture, CLSID
// b8c33aad-aa2a-47ed-a19c-7c1385eae50e). The capture boards are not here: the capture devices are
// the video inputs the board manager stand-in (FDExtSrvdLib) lists, with a fixed PAL format and no
// frames. Its one output plug-in writes, for each output file its settings name, a text record of
// the capture: device, format, start, splits and stop. Status, delayed start and stop, hot
// (prepared) start, pause and splits at a time run on the engine clock (UTC file time), and are
// carried out when the engine is next called.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using FDExtSrvdLib;

namespace SLFDVideoCaptureLib
{
	/// <summary>Coclass interface: <c>new SLFDVideoCapture()</c> creates a <see cref="SLFDVideoCaptureClass"/>.</summary>
	[ComImport]
	[Guid("B8C33AAD-AA2A-47ED-A19C-7C1385EAE50E")]
	[CoClass(typeof(SLFDVideoCaptureClass))]
	public interface SLFDVideoCapture : ISLFDVideoCapture
	{
	}

	public class SLFDVideoCaptureClass : SLFDVideoCapture, ComSubstitute.ISLFDVideoCapture, ISLFDVideoCapture2, ISLFDVideoCapture3,
		ISLFDVideoCaptureEx, ISLFDVideoCaptureSplit, ISLFDVideoCapturePrepare, ISLFDVideoCaptureMonitor
	{
		const int E_FAIL = unchecked((int)0x80004005);
		const int E_INVALIDARG = unchecked((int)0x80070057);
		const int E_UNEXPECTED = unchecked((int)0x8000FFFF);

		public const int Stopped = 0, Preparing = 1, Prepared = 2, Waiting = 3, Running = 4, Failed = 5, StopOnError = 6;
		static readonly string[] StateNames = { "Stopped", "Preparing", "Prepared", "Waiting", "Running", "Failed", "Stopped on error" };

		/// <summary>The one output plug-in: a text record of the capture.</summary>
		public static readonly Guid RecordPlugin = new Guid("5A0E6C1D-3B2F-4E87-9C41-7D2B8F0A6E13");

		/// <summary>One output file: its plug-in, format, settings and the file being written.</summary>
		class Output
		{
			public Guid Plugin;
			public int Width, Height, Resize;
			public double FrameRate;
			public byte[] Params = new byte[0];
			public string FileOrMask, CurFile;
			public int SplitType, WavType, AudioMode = 1, ChangeFourcc;
			public double SplitSec;
			public ulong SplitBytes;
			public uint OutFourcc;
			public ulong OpenedAt;
			public bool Open;
			/// <summary>Splits asked for: the time and the next file.</summary>
			public List<KeyValuePair<ulong, string>> Splits = new List<KeyValuePair<ulong, string>>();
		}

		/// <summary>The plug-in's settings object: its file extension and codec field order.</summary>
		class PluginSettings : ISLFDVideoCapturePlugin, ISLFDVideoCapturePluginFieldOrder
		{
			public void GetFileExt(out string pstrExt, out string pstrFileFilter) { pstrExt = ".cap"; pstrFileFilter = "Capture records (*.cap)|*.cap"; }
			/// <summary>The inputs' order: top field first.</summary>
			public void GetCodecFieldOrder(out int pnFieldOrder) { pnFieldOrder = 0; }
		}

		readonly List<Output> outputs = new List<Output>();
		string device, audioDevice, logOwner, logType, guard;
		int useSeparateAudio, locale, priority, state;
		ulong affinity;
		ulong? startAt, stopAt;
		bool pauseOnStop;
		uint lastHr;
		string lastError;

		/// <summary>The engine clock: UTC file time, 100 ns units.</summary>
		public static Func<ulong> Clock = () => (ulong)DateTime.UtcNow.ToFileTimeUtc();

		/// <summary>Capture devices: the video inputs of the boards, as "board/registry name".</summary>
		static List<CFDObjectInfo> Devices()
		{
			var list = new List<CFDObjectInfo>();
			var mgr = new FDExtMgr();
			for(int i = 0; i < mgr.FDObjectsCount; i++)
				if(mgr[i].m_FDObjType == CFDObjType.FDObjType_VideoSrc && mgr[i].m_Valid != 0)
					list.Add(mgr[i]);
			return list;
		}

		static string Text(ushort[] chars)
		{
			var s = new System.Text.StringBuilder();
			foreach(ushort c in chars ?? new ushort[0])
			{
				if(c == 0)
					break;
				s.Append((char)c);
			}
			return s.ToString();
		}

		static string Id(CFDObjectInfo info) { return Text(info.m_BoardName) + "/" + Text(info.m_FDObjRegName); }

		CFDObjectInfo Device(string id)
		{
			foreach(CFDObjectInfo info in Devices())
				if(Id(info) == id)
					return info;
			throw Fail(E_INVALIDARG, "No capture device " + id);
		}

		COMException Fail(int hr, string text)
		{
			lastHr = (uint)hr;
			lastError = text;
			return new COMException(text, hr);
		}

		Output Out(int index)
		{
			if(index < 0 || index >= outputs.Count)
				throw Fail(E_INVALIDARG, "No output file " + index);
			return outputs[index];
		}

		#region ISLFDVideoCapture: setup and devices

		public void SetLocale(int nLocale) { locale = nLocale; }
		public void GetLocale(out int pnLocale) { pnLocale = locale; }
		public void SetLogStrings(string strLogOwner, string strLogType) { logOwner = strLogOwner; logType = strLogType; }
		public void GetLogStrings(out string pstrLogOwner, out string pstrLogType) { pstrLogOwner = logOwner; pstrLogType = logType; }
		public void SetCPUAffinity(uint dwCPUmask) { affinity = dwCPUmask; }
		public void GetCPUAffinity(out uint pdwCPUmask) { pdwCPUmask = (uint)affinity; }
		public void SetCPUAffinity64(ulong dwCPUmask) { affinity = dwCPUmask; }
		public void GetCPUAffinity64(out ulong pdwCPUmask) { pdwCPUmask = affinity; }
		public void SetPriority(int nPriority) { priority = nPriority; }
		public void GetPriority(out int pnPriority) { pnPriority = priority; }
		public void SetGuardName(string strGuard) { guard = strGuard; }

		public void GetNumCaptureDevices(out int pnCapDevices) { pnCapDevices = Devices().Count; }

		public void GetCaptureDeviceID(int nDeviceIndex, out string pstrDevID)
		{
			var list = Devices();
			if(nDeviceIndex < 0 || nDeviceIndex >= list.Count)
				throw Fail(E_INVALIDARG, "No capture device " + nDeviceIndex);
			pstrDevID = Id(list[nDeviceIndex]);
		}

		public void GetCaptureDeviceInfo(string strDevID, out string pstrFriendlyName, out string pstrDescription, string crlf)
		{
			CFDObjectInfo info = Device(strDevID);
			pstrFriendlyName = Text(info.m_BoardName) + " " + Text(info.m_FDObjFriendlyName);
			pstrDescription = "Board " + Text(info.m_BoardType) + crlf + "Input " + (info.m_IndexInBoard + 1);
		}

		/// <summary>The boards give no signal here: every input reads as PAL, 720x576 at 25 fps, top field first, 48 kHz.</summary>
		public void GetCaptureDeviceParams(string strDevID, out int pnWidth, out int pnHeight, out double pdFrameRate, out int pnFieldOrder, out int pnSampleRate, out int pnStereo)
		{
			CFDObjectInfo info = Device(strDevID);
			pnWidth = 720;
			pnHeight = 576;
			pdFrameRate = 25.0;
			pnFieldOrder = 0;
			pnSampleRate = 48000;
			pnStereo = info.m_SoundChannels;
		}

		public void GetCaptureDeviceLangNum(string strDevID, out int pnAudioLang) { pnAudioLang = Device(strDevID).m_SoundChannels / 2; }

		public void GetCaptureDeviceLangName(string strDevID, int nAudioLang, out string pstrLangName)
		{
			GetCaptureDeviceLangNum(strDevID, out int num);
			if(nAudioLang < 0 || nAudioLang >= num)
				throw Fail(E_INVALIDARG, "No audio pair " + nAudioLang);
			pstrLangName = "Stereo " + (nAudioLang + 1);
		}

		public void SetCaptureDevice(string strDevID)
		{
			Device(strDevID);
			device = strDevID;
		}

		public void GetCaptureDevice(out string pstrDevID) { pstrDevID = device; }

		public void SetSeparateAudioCapture(string strDevID, int nUseSeparateAudio)
		{
			if(nUseSeparateAudio != 0)
				Device(strDevID);
			audioDevice = strDevID;
			useSeparateAudio = nUseSeparateAudio;
		}

		public void GetSeparateAudioCapture(out string pstrDevID, out int pnUseSeparateAudio) { pstrDevID = audioDevice; pnUseSeparateAudio = useSeparateAudio; }

		#endregion

		#region ISLFDVideoCapture: plug-ins and output files

		public void GetNumOutputPlugins(out int pnPlugins) { pnPlugins = 1; }

		public void GetOutputPluginId(int nPluginType, out Guid pidPlugin)
		{
			if(nPluginType != 0)
				throw Fail(E_INVALIDARG, "No output plug-in " + nPluginType);
			pidPlugin = RecordPlugin;
		}

		public void GetOutputPluginInfo(Guid idPlugin, out string pstrPluginFormat, out string pstrPluginDescr, out string pstrFileExt, out string pstrFileFilter, string crlf)
		{
			if(idPlugin != RecordPlugin)
				throw Fail(E_INVALIDARG, "No output plug-in " + idPlugin);
			pstrPluginFormat = "Capture record";
			pstrPluginDescr = "Text record of the capture (no board here)";
			new PluginSettings().GetFileExt(out pstrFileExt, out pstrFileFilter);
		}

		public void GetNumOutputFiles(out int pnOutFiles) { pnOutFiles = outputs.Count; }

		public void AddOutputFileType(Guid idPlugin, out int pnOutFileIndex)
		{
			if(idPlugin != RecordPlugin)
				throw Fail(E_INVALIDARG, "No output plug-in " + idPlugin);
			outputs.Add(new Output { Plugin = idPlugin });
			pnOutFileIndex = outputs.Count - 1;
		}

		public void GetOutputFileType(int nOutFileIndex, out Guid pidPlugin) { pidPlugin = Out(nOutFileIndex).Plugin; }

		public void RemoveOutputFile(int nOutFileIndex)
		{
			Output o = Out(nOutFileIndex);
			if(o.Open)
				throw Fail(E_UNEXPECTED, "The output file is being written");
			outputs.RemoveAt(nOutFileIndex);
		}

		public void SetOutputFile(int nOutFileIndex, string strFileOrMask)
		{
			Output o = Out(nOutFileIndex);
			if(string.IsNullOrEmpty(strFileOrMask))
				throw Fail(E_INVALIDARG, "No file name");
			o.FileOrMask = strFileOrMask;
			if(!o.Open)
				o.CurFile = strFileOrMask;
		}

		public void GetOutputFile(int nOutFileIndex, out string pstrFileOrMask) { pstrFileOrMask = Out(nOutFileIndex).FileOrMask; }

		public void GetCurOutputFile(int nOutFileIndex, out string pstrFile) { Update(); pstrFile = Out(nOutFileIndex).CurFile; }

		public void SetVideoFormat(int nOutFileIndex, int nWidth, int nHeight, int nDeintResizeType, double dFrameRate)
		{
			Output o = Out(nOutFileIndex);
			if(nWidth <= 0 || nHeight <= 0 || dFrameRate <= 0)
				throw Fail(E_INVALIDARG, "Invalid video format " + nWidth + "x" + nHeight + " " + dFrameRate);
			o.Width = nWidth;
			o.Height = nHeight;
			o.Resize = nDeintResizeType;
			o.FrameRate = dFrameRate;
		}

		public void GetSettingsObject(int nOutFileIndex, out object ppObject)
		{
			Out(nOutFileIndex);
			ppObject = new PluginSettings();
		}

		public void GetParamSize(int nOutFileIndex, out int pnSize) { pnSize = Out(nOutFileIndex).Params.Length; }

		public void GetParams(int nOutFileIndex, int nSize, IntPtr pParam)
		{
			byte[] p = Out(nOutFileIndex).Params;
			if(nSize < p.Length)
				throw Fail(E_INVALIDARG, "Parameter buffer too small");
			if(p.Length > 0)
				Marshal.Copy(p, 0, pParam, p.Length);
		}

		public void SetParams(int nOutFileIndex, int nSize, IntPtr pParam)
		{
			Output o = Out(nOutFileIndex);
			var p = new byte[nSize];
			if(nSize > 0)
				Marshal.Copy(pParam, p, 0, nSize);
			o.Params = p;
		}

		public void SetFileSplitting(int nOutFileIndex, int nType) { Out(nOutFileIndex).SplitType = nType; }
		public void GetFileSplitting(int nOutFileIndex, out int pnType) { pnType = Out(nOutFileIndex).SplitType; }
		public void SetFileSplittingDuration(int nOutFileIndex, double dSplitSec) { Out(nOutFileIndex).SplitSec = dSplitSec; }
		public void GetFileSplittingDuration(int nOutFileIndex, out double pdSplitSec) { pdSplitSec = Out(nOutFileIndex).SplitSec; }
		public void SetFileSplittingSize(int nOutFileIndex, ulong nSplitBytes) { Out(nOutFileIndex).SplitBytes = nSplitBytes; }
		public void GetFileSplittingSize(int nOutFileIndex, out ulong pnSplitBytes) { pnSplitBytes = Out(nOutFileIndex).SplitBytes; }
		public void SetWriteWAV(int nOutFileIndex, int nWAVtype) { Out(nOutFileIndex).WavType = nWAVtype; }
		public void GetWriteWAV(int nOutFileIndex, out int pnWAVtype) { pnWAVtype = Out(nOutFileIndex).WavType; }

		/// <summary>Info 0: the video format; 2: the plug-in; 8: the size of the current file in bytes.</summary>
		public void GetFileInfo(int nOutFileIndex, int nInfoType, out string pstrFileInfo, string crlf)
		{
			Update();
			Output o = Out(nOutFileIndex);
			switch(nInfoType)
			{
				case 0:
					pstrFileInfo = FormatText(o);
					break;
				case 2:
					GetOutputPluginInfo(o.Plugin, out string format, out string descr, out string ext, out string filter, crlf);
					pstrFileInfo = format + " (" + ext + ")" + crlf + descr;
					break;
				case 8:
					pstrFileInfo = (o.CurFile != null && File.Exists(o.CurFile) ? new FileInfo(o.CurFile).Length : 0).ToString(CultureInfo.InvariantCulture);
					break;
				default:
					throw Fail(E_INVALIDARG, "No file info " + nInfoType);
			}
		}

		static string FormatText(Output o)
		{
			return o.Width + "x" + o.Height + ", " + o.FrameRate.ToString("0.##", CultureInfo.InvariantCulture) + " fps";
		}

		// The record plug-in writes no video, so it has no fourcc to change.
		public void GetFileFourccSet(int nOutFileIndex, out int pbFourccSet) { Out(nOutFileIndex); pbFourccSet = 0; }
		public void GetFileOriginalFourcc(int nOutFileIndex, out uint pdwFourcc) { Out(nOutFileIndex); pdwFourcc = 0; }
		public void GetFileAltFourccNum(int nOutFileIndex, out int pnAltFourcc) { Out(nOutFileIndex); pnAltFourcc = 0; }
		public void GetFileAltFourcc(int nOutFileIndex, int nAltFourccIndex, out uint pdwAltFourcc, out string pstrAltFourcc) { Out(nOutFileIndex); throw Fail(E_INVALIDARG, "No alternative fourcc " + nAltFourccIndex); }
		public void SetFileOutFourcc(int nOutFileIndex, uint dwFourcc) { Out(nOutFileIndex).OutFourcc = dwFourcc; }
		public void GetFileOutFourcc(int nOutFileIndex, out uint pdwFourcc) { pdwFourcc = Out(nOutFileIndex).OutFourcc; }
		public void SetFileChangeFourcc(int nOutFileIndex, int bChangeFourcc) { Out(nOutFileIndex).ChangeFourcc = bChangeFourcc; }
		public void GetFileChangeFourcc(int nOutFileIndex, out int pbChangeFourcc) { pbChangeFourcc = Out(nOutFileIndex).ChangeFourcc; }

		/// <summary>Audio modes 0..4: none, first stereo pair, all pairs, first pair as two mono tracks, all pairs as mono tracks.</summary>
		public void GetFileNumAudioModes(int nOutFileIndex, out int pnAudioModes) { Out(nOutFileIndex); pnAudioModes = 5; }

		public void SetFileAudioMode(int nOutFileIndex, int nAudioMode)
		{
			Output o = Out(nOutFileIndex);
			if(nAudioMode < 0 || nAudioMode > 4)
				throw Fail(E_INVALIDARG, "No audio mode " + nAudioMode);
			o.AudioMode = nAudioMode;
		}

		public void GetFileAudioMode(int nOutFileIndex, out int pnAudioMode) { pnAudioMode = Out(nOutFileIndex).AudioMode; }

		#endregion

		#region run state

		public void GetFifoFullness(out int pnPercent) { pnPercent = 0; }
		public void GetDroppedFrames(out int pnDropped) { pnDropped = 0; }

		public void GetStatus(out int pnState, out string pstrState)
		{
			Update();
			pnState = state;
			pstrState = StateNames[state];
		}

		public void GetLastErr(out uint pdwHr, out string pstrError)
		{
			pdwHr = lastHr;
			pstrError = lastError;
		}

		public void GetCurrentCaptureTime(out ulong pnTime) { pnTime = Clock(); }

		/// <summary>Checks the device and the outputs' formats; the engine is then prepared. The files are named by the start.</summary>
		public void Prepare()
		{
			if(state == Running || state == Waiting)
				throw Fail(E_UNEXPECTED, "Capture is running");
			if(device == null)
				throw Fail(E_FAIL, "No capture device set");
			if(outputs.Count == 0)
				throw Fail(E_FAIL, "No output file");
			foreach(Output o in outputs)
				if(o.Width <= 0)
					throw Fail(E_FAIL, "No video format set");
			startAt = stopAt = null;
			pauseOnStop = false;
			state = Prepared;
		}

		public void Start()
		{
			if(state != Prepared && state != Waiting)
				Prepare();
			Begin(Clock());
		}

		public void Stop()
		{
			Update();
			End(Clock(), false);
		}

		public void SetDelayedStart(ulong nTime)
		{
			if(state != Prepared)
				Prepare();
			startAt = nTime;
			state = Waiting;
			Update();
		}

		public void SetDelayedStop(ulong nTime)
		{
			stopAt = nTime;
			pauseOnStop = false;
			Update();
		}

		// Hot wait: the plug-ins are prepared ahead; Continue starts writing, Pause stops it and the
		// engine waits prepared for the next Continue.
		public void PreparePlugins() { Prepare(); }

		public void UnpreparePlugins()
		{
			Update();
			End(Clock(), false);
		}

		public void Continue()
		{
			if(state != Prepared && state != Waiting)
				throw Fail(E_UNEXPECTED, "The plug-ins are not prepared");
			Begin(Clock());
		}

		public void DelayedContinue(ulong nTime)
		{
			if(state != Prepared && state != Waiting)
				throw Fail(E_UNEXPECTED, "The plug-ins are not prepared");
			startAt = nTime;
			state = Waiting;
			Update();
		}

		public void Pause()
		{
			Update();
			End(Clock(), true);
		}

		public void DelayedPause(ulong nTime)
		{
			stopAt = nTime;
			pauseOnStop = true;
			Update();
		}

		/// <summary>At the time, the output file is closed and writing goes on in the next file.</summary>
		public void SplitAtTime(ulong nTime, int nOutFileIndex, string strNextFile)
		{
			Output o = Out(nOutFileIndex);
			if(string.IsNullOrEmpty(strNextFile))
				throw Fail(E_INVALIDARG, "No next file name");
			o.Splits.Add(new KeyValuePair<ulong, string>(nTime, strNextFile));
			Update();
		}

		/// <summary>Carries out what fell due up to now: a delayed start, splits, splits by duration, a delayed stop.</summary>
		void Update()
		{
			ulong now = Clock();
			if(state == Waiting && startAt.HasValue && startAt.Value <= now)
				Begin(startAt.Value);
			if(state != Running)
				return;
			ulong end = stopAt.HasValue && stopAt.Value <= now ? stopAt.Value : now;
			foreach(Output o in outputs)
			{
				while(true)
				{
					int next = -1;
					for(int i = 0; i < o.Splits.Count; i++)
						if(o.Splits[i].Key <= end && (next < 0 || o.Splits[i].Key < o.Splits[next].Key))
							next = i;
					ulong byDuration = o.SplitType == 1 && o.SplitSec > 0 ? o.OpenedAt + (ulong)(o.SplitSec * 1e7) : ulong.MaxValue;
					if(next >= 0 && o.Splits[next].Key <= byDuration)
					{
						string file = o.Splits[next].Value;
						ulong t = o.Splits[next].Key;
						o.Splits.RemoveAt(next);
						Split(o, t, file);
					}
					else if(byDuration <= end)
						Split(o, byDuration, NextPart(o.CurFile));
					else
						break;
					if(state != Running)
						return;
				}
			}
			if(stopAt.HasValue && stopAt.Value <= now)
				End(stopAt.Value, pauseOnStop);
		}

		/// <summary>The next part of a file split by duration: "name_0000.ext" goes on as "name_0001.ext", another name gets "_0001".</summary>
		public static string NextPart(string file)
		{
			string ext = Path.GetExtension(file);
			string name = file.Substring(0, file.Length - ext.Length);
			int us = name.LastIndexOf('_');
			if(us >= 0 && name.Length - us == 5 && int.TryParse(name.Substring(us + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int part))
				return name.Substring(0, us + 1) + (part + 1).ToString("0000") + ext;
			return name + "_0001" + ext;
		}

		static string Time(ulong time) { return DateTime.FromFileTimeUtc((long)time).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); }

		void Write(string file, string line)
		{
			File.AppendAllText(file, line + Environment.NewLine);
		}

		void Begin(ulong time)
		{
			startAt = null;
			try
			{
				foreach(Output o in outputs)
				{
					if(o.FileOrMask == null)
						throw Fail(E_FAIL, "No output file name");
					o.CurFile = o.FileOrMask;
					o.OpenedAt = time;
					o.Open = true;
					Write(o.CurFile, "Capture of " + device + (useSeparateAudio != 0 ? ", audio of " + audioDevice : "") + ", " + FormatText(o) + ", audio mode " + o.AudioMode);
					Write(o.CurFile, "Start " + Time(time));
				}
				state = Running;
			}
			catch(Exception e)
			{
				Abort(e);
			}
		}

		void Split(Output o, ulong time, string next)
		{
			try
			{
				Write(o.CurFile, "Split " + Time(time) + ", continued in " + next);
				o.CurFile = next;
				o.OpenedAt = time;
				Write(o.CurFile, "Continued from " + Time(time));
			}
			catch(Exception e)
			{
				Abort(e);
			}
		}

		void End(ulong time, bool pause)
		{
			stopAt = null;
			if(state == Running)
			{
				try
				{
					foreach(Output o in outputs)
					{
						Write(o.CurFile, "Stop " + Time(time));
						o.Open = false;
						o.Splits.Clear();
					}
				}
				catch(Exception e)
				{
					Abort(e);
					return;
				}
			}
			state = pause ? Waiting : Stopped;
		}

		/// <summary>A file that cannot be written stops the capture on error.</summary>
		void Abort(Exception e)
		{
			foreach(Output o in outputs)
				o.Open = false;
			lastHr = (uint)(e.HResult != 0 ? e.HResult : E_FAIL);
			lastError = e.Message;
			state = StopOnError;
		}

		#endregion
	}
}
