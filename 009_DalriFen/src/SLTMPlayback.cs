/*
 * Drives one playback device: SetDevice opens a work target and builds a background video player,
 * an audio player and several COM interface wrappers over the same player object, and Close tears
 * them down. Live input lines, per-source audio (mute, volume, peaks), clip preparation, default
 * pictures, registration expiry checks and ad marks all go through those wrappers. Most methods do
 * nothing or return a neutral value when the wrapper they need is null, so they can run before
 * SetDevice or after a failed open. The Decl* fields hold what the caller asked for, and the En*
 * fields hold what the player actually accepted.
 */
using EvveVex;
using DrateBex.ComWrappers;
using System;
using System.Threading;
using System.Windows;
using DalriFen.ComWrappers;
using SLTitleRunTimeInterfaces;
using Common;
using System.Collections.Generic;

namespace DalriFen
{

	public class SLTMPlayback
	{
		/// <summary>
		/// Set true once the target opens in SetDevice, and cleared by Close. Close does nothing
		/// while it is false.
		/// </summary>
		public bool Valid;
		/// <summary>
		/// Latched by CheckEngine when registration fails or the expiry countdown runs out. After
		/// that, CheckEngine returns at once and stays inert.
		/// </summary>
		public bool EngineStopped;
		public bool ReportErrors;
		/// <summary>
		/// Filled from the target's texts when CheckEngine stops the engine.
		/// </summary>
		public TransString ErrorText;
		public SLWorkTarget Target;
		/// <summary>
		/// Requested state of the background and foreground players. SetDevice compares DeclBack
		/// with EnBack to decide whether the open succeeded.
		/// </summary>
		public bool DeclBack;
		public bool DeclFore;
		/// <summary>
		/// Actual state. EnBack is true only when Init4TitleEngine reported no error.
		/// </summary>
		public bool EnBack;
		public bool EnFore;
		public bool EnFull;
		public bool EnableSCTE35;

		/// <summary>
		/// Per-line live enables read back from the player. Index 0 is genlock, 1 to 6 are live
		/// lines, and 7 is aux, matching VLine.
		/// </summary>
		public bool En1, En2, En3, En4, En5, En6, EnGenLock;
		public bool EnAux;
		public bool AuxActive;
		public bool InputLocked;

		/// <summary>
		/// Caller-requested live lines from SetVLines. DeclAux is only set when the background
		/// player is enabled.
		/// </summary>
		public bool Decl1, Decl2, Decl3, Decl4, Decl5, Decl6, DeclAux, DeclGenLock;
		public bool DeclInput;
		public bool DeclDef1, DeclDef2;
		public bool EnDef1, EnDef2;
#region state
		/// <summary>
		/// Live line number last passed to PrepareVideoThrough. Close resets it to 0.
		/// </summary>
		public int PreparedVideo;
        protected bool ForeSeal;
        #endregion

        private IBackPlayer Back;
		private IAudioPlayer Wav;
		private Com_ISLTMLive4VideoPlayer2 Live;
		private Com_ISLTMLive4VideoPlayerNR LiveNR;
		private Com_ISLTMAudio4VideoPlayer AudioM;
		private Com_ISLTMLiveAudio4VideoPlayer2 AudioE;
		private Com_ISLTMVideoPlayerRPM Rpm;
		private Com_ISLTMVideoPlayerPostPlay PostPlay;
		private Com_ISLTMVideoPlayerPreparedInfo Clip;
		private Com_ISLTMWatchDogVP Dog;
		private Com_ISLTMVideoPlayerSCTE35id AMark;

		/// <summary>
		/// Level meter on the engine target. It is created only for a foreground-only device, and
		/// Peak(0) reads from it when present.
		/// </summary>
		private SLTitleTargetLevel TargetLevel;

		/// <summary>
		/// Logger objects, fetched once and kept across Close, so a reopen reuses them.
		/// </summary>
		private object LogBack, LogFore, LogWav;
		/// <summary>
		/// Per-source arrays indexed 0 to 7. Lines holds the assigned audio line, and PeaksSecond
		/// holds the maximum peak since the last PeakSecond call.
		/// </summary>
		private int[] Lines, PeaksSecond;

		/// <summary>
		/// Timing for background, foreground and sound transitions. The Seal and Stop methods read
		/// FStart and FTrans from these.
		/// </summary>
		protected Times TBack;
		protected Times TFore;
		protected Times TWav;

		private double OldTime;
		private int OldCount;


		public SLTMPlayback()
		{
			Target = new SLWorkTarget();
			Lines = new int[8];
			PeaksSecond = new int[8];

			for (int i = 0; i < Lines.Length; i++)
			{
				Lines[i] = 0;
				PeaksSecond[i] = -96;
			}
		}
		/// <summary>
		/// Reopens the device from scratch: closes any current players, pauses one second, then
		/// opens the target and builds the requested players. Returns false if the target fails to
		/// open, or if the background player was wanted but could not be initialised (in that case
		/// everything is closed again).
		/// </summary>
		public bool SetDevice(string category, string device, string username, bool back, int backmb, int fifo, bool fore, int foremb, bool report, bool separate)
		{
			Close();

			Thread.Sleep(1000);

			ReportErrors = report;
			// Resetting the expiry counters lets CheckEngine announce the registration state
			// afresh on the new device.
			ExpireDays = ExpireHours = 0;
			DeclBack = back;
			DeclFore = fore;
			if (!Target.Open(category, device, username, fore, report)) return false;
			// This target type never gets a background player, whatever was asked for.
			if (Target.Target.IsTT) DeclBack = false;
			Valid = true;
			if (LogBack == null) LogBack = DrateBex.DorleBex.Instance.GetLogging("BackgroundPlayer");
			if (LogFore == null) LogFore = DrateBex.DorleBex.Instance.GetLogging("FullScreenPlayer");
			if (LogWav == null) LogWav = DrateBex.DorleBex.Instance.GetLogging("SoundPlayer");

			if (DeclBack)
			{
				// The flag chooses between two player classes. Both are used through the same
				// ComObject by all the wrappers below.
				var h = separate ? new Com_SLTMVideoPlayerExe4TE() : new Com_SLTMVideoPlayer4TE() as ErrInfo;
				if (report) h.NotifyWasError();
				Com_ISLTMVideoPlayer3 m;
				Back = m = new Com_ISLTMVideoPlayer3(h.ComObject);
				if (report) m.NotifyWasError();
				if (m.Valid)
				{
					var s = new Com_ISLTMSetLogger(m.ComObject);
					s.SetLogger(LogBack);
					if (report) s.NotifyWasError();

					var t = new Com_ISLTMReadFifo(m.ComObject);
					t.ReadFifoMB = fifo;
					if (report) t.NotifyWasError();

					Com_ISLTMVideoPlayer4TE v = new Com_ISLTMVideoPlayer4TE(m.ComObject);

					// Binds the player to the target's engine with the backmb argument. Its error
					// state alone decides EnBack.
					v.Init4TitleEngine(Target.Engine, backmb);
					EnBack = !v.WasError;
					if (!EnBack)
					{
						if (report) Target.ReportError(v);
					}
					else
					{
						Live = new Com_ISLTMLive4VideoPlayer2(m.ComObject);
						if (report) Live.NotifyWasError();
						// The engine-selection wrapper is created only when the target has an
						// engine, using the engine type's GUID and the target index.
						if (Target.Engine != null)
						{
							LiveNR = new Com_ISLTMLive4VideoPlayerNR(m.ComObject);
							LiveNR.SelectTitleEngine(Target.Engine.GetType().GUID, Target.Target.Index);
							if (report) LiveNR.NotifyWasError();
						}
						Rpm = new Com_ISLTMVideoPlayerRPM(m.ComObject);
						if (report) Rpm.NotifyWasError();
						PostPlay = new Com_ISLTMVideoPlayerPostPlay(m.ComObject);
						if (report) PostPlay.NotifyWasError();
						Dog = new Com_ISLTMWatchDogVP(m.ComObject);
						if (report) Dog.NotifyWasError();

						Clip = new Com_ISLTMVideoPlayerPreparedInfo(m.ComObject);
						if (report) Clip.NotifyWasError();

						AudioM = new Com_ISLTMAudio4VideoPlayer(m.ComObject);
						if (report) AudioM.NotifyWasError();
						AMark = new Com_ISLTMVideoPlayerSCTE35id(m.ComObject);
						if (report) AMark.NotifyWasError();

						// In this path the audio player attaches to the video player's COM object.
						// In the foreground-only path below, it attaches to the engine instead.
						Com_SLTMAudioPlayer4TE n;
						Wav = n = new Com_SLTMAudioPlayer4TE();
						n.AttachToVideoPlayer(m.ComObject);
						if (report) n.NotifyWasError();
						if (n.Valid)
						{
							var d = new Com_ISLTMSetLogger(n.ComObject);
							d.SetLogger(LogWav);
							if (report) d.NotifyWasError();
						}

						AudioE = new Com_ISLTMLiveAudio4VideoPlayer2(m.ComObject);
						if (report) AudioE.NotifyWasError();
					}
				}
			}
			// With a background player, the foreground needs no extra objects here. Without one,
			// the foreground gets its own audio player and a level meter.
			if (DeclFore)
			{
				if (!DeclBack)
				{
					Com_SLTMAudioPlayer4TE h;
					Wav = h = new Com_SLTMAudioPlayer4TE();
					h.AttachToVideoPlayer(Target.Engine);
					if (report) h.NotifyWasError();
					if (h.Valid)
					{
						var d = new Com_ISLTMSetLogger(h.ComObject);
						d.SetLogger(LogWav);
						if (report) d.NotifyWasError();
					}
					TargetLevel = new SLTitleTargetLevel(Target.EngineTarget.ComObject);
				}
			}

			// SCTE-35 counts as available only if the marker wrapper exists and the player reports
			// a positive flag.
			EnableSCTE35 = (AMark != null) && (AMark.EnableSCTE35 > 0);
			EnFore = DeclFore;
			// For example, DeclBack true with init failing gives EnBack false, so the half-built
			// device is closed and the call reports failure.
			if (EnBack != DeclBack)
			{
				Close();
				return false;
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// Releases everything SetDevice built. The level meter, title face, wrappers and players
		/// are closed first, then the target, and the declared and enabled flags are cleared last.
		/// Only Wav and Back get an explicit Close call; the other wrappers are just dropped.
		/// </summary>
		public void Close()
		{
			if (!Valid) return;

			Expired = false;
			ForeSeal = false;

			if (TargetLevel != null)
			{
				TargetLevel.Close();
				TargetLevel = null;
			}

            SLTMTitleFace.Instance.Close();

			AMark = null;
            Dog = null;
            Clip = null;
            Rpm = null;
            LiveNR = null;
            Live = null;
            AudioM = null;
            AudioE = null;
            if (Wav != null)
            {
                Wav.Close();
                Wav = null;
            }

            if (Back != null)
			{
				Back.Close();
				Back = null;
			}
			Valid = false;

            Target.Close();

			DeclBack = false;
			DeclFore = false;
			EnBack = false;
			EnFore = false;
			EnFull = false;
			DeclDef1 = false;
			DeclDef2 = false;
			EnDef1 = false;
			EnDef2 = false;

			PreparedVideo = 0;

			// Forces a full garbage collection after the references above have been dropped.
			GC.Collect();


		}

		#region line control
		/// <summary>
		/// Maps a source index to a live video line: 0 is genlock, 1 to 6 are live lines, 7 is aux,
		/// and anything else is NoLive.
		/// </summary>
		private SLTMVPVideoLineType VLine(int num)
		{
			switch (num)
			{
				case 0: return SLTMVPVideoLineType.SLTMVPVideo_Live4Genlock;
				case 1: return SLTMVPVideoLineType.SLTMVPVideo_Live1;
				case 2: return SLTMVPVideoLineType.SLTMVPVideo_Live2;
				case 3: return SLTMVPVideoLineType.SLTMVPVideo_Live3;
				case 4: return SLTMVPVideoLineType.SLTMVPVideo_Live4;
				case 5: return SLTMVPVideoLineType.SLTMVPVideo_Live5;
				case 6: return SLTMVPVideoLineType.SLTMVPVideo_Live6;
				case 7: return SLTMVPVideoLineType.SLTMVPVideo_Live4Aux1;
			}
			return SLTMVPVideoLineType.SLTMVPVideo_NoLive;
		}
		/// <summary>
		/// Used when no background player is present. Every line is off and input counts as locked.
		/// </summary>
		private void ResetLiveEnables()
		{
			EnGenLock = false;
			En1 = En2 = En3 = En4 = En5 = En6 = false;
			EnAux = false;
			InputLocked = true;
		}

		private void GetLiveEnables()
		{
			EnGenLock = Live.get_EnableLive(VLine(0)) != 0;
			En1 = Live.get_EnableLive(VLine(1)) != 0;
			En2 = Live.get_EnableLive(VLine(2)) != 0;
			En3 = Live.get_EnableLive(VLine(3)) != 0;
			En4 = Live.get_EnableLive(VLine(4)) != 0;
			En5 = Live.get_EnableLive(VLine(5)) != 0;
			En6 = Live.get_EnableLive(VLine(6)) != 0;
			EnAux = Live.get_EnableLive(VLine(7)) != 0;
			InputLocked = EnBack && !En1 && !En2 && !En3 && !En4 && !En5 && !En6;
		}
		/// <summary>
		/// Writes all eight enables, then applies them in a single ApplyEnables call.
		/// </summary>
		private void SetLiveEnables(bool egl, bool l1, bool l2, bool l3, bool l4, bool l5, bool l6, bool aux)
		{
			Live.set_EnableLive(VLine(0), egl.ToInt());
			Live.set_EnableLive(VLine(1), l1.ToInt());
			Live.set_EnableLive(VLine(2), l2.ToInt());
			Live.set_EnableLive(VLine(3), l3.ToInt());
			Live.set_EnableLive(VLine(4), l4.ToInt());
			Live.set_EnableLive(VLine(5), l5.ToInt());
			Live.set_EnableLive(VLine(6), l6.ToInt());
			Live.set_EnableLive(VLine(7), aux.ToInt());
			Live.ApplyEnables();
		}

		/// <summary>
		/// Records the requested lines, pushes them to the player and reads back the result, so the
		/// En* fields may differ from the arguments. Aux audio is switched off first if aux is no
		/// longer requested.
		/// </summary>
		public void SetVLines(bool egl, bool l1, bool l2, bool l3, bool l4, bool l5, bool l6, bool aux)
		{
			Decl1 = l1;
			Decl2 = l2;
			Decl3 = l3;
			Decl4 = l4;
			Decl5 = l5;
			Decl6 = l6;
			DeclAux = aux && EnBack;

			DeclInput = (Decl1 || Decl2 || Decl3 || Decl4 || Decl5 || Decl6 || DeclAux);

			if (AuxActive && !aux) SetAux(false);

			if (EnBack && (Live != null))
			{
				SetLiveEnables(egl, l1, l2, l3, l4, l5, l6, aux);
				GetLiveEnables();
			}
			else
			{
				ResetLiveEnables();
			}
			// Aux can never show as enabled without the background player.
			EnAux = EnAux && EnBack;
		}
		public bool LineEnabled(int num)
		{
			switch (num)
			{
				case 0: return true;
				case 1: return En1;
				case 2: return En2;
				case 3: return En3;
				case 4: return En4;
				case 5: return En5;
				case 6: return En6;
				case 7: return EnAux;
			}
			return false;
		}
		public string GetVLineName(int num)
		{
			if (Live == null) return null;
			return Live.get_Name(VLine(num));
		}
		public void ConfigureVLine(int num, Window parent)
		{
			if (Live == null) return;
			// The owner window handle is passed as a 32-bit integer.
			Live.ConfigureLive(VLine(num), ((IntPtr)WindowHandle.GetHandle(parent)).ToInt32());
		}


		public void ResetInputSettings()
		{
			if (Live == null)
				return;
			Live.ResetAllSettings();
			// Refreshes the En* fields after the reset.
			GetLiveEnables();
		}
		/// <summary>
		/// Returns null when there is no live wrapper.
		/// </summary>
		public string GetLiveSet()
		{
			string s = null;
			if (Live != null) Live.SaveLiveSetToString(out s);
			return s;
		}
		public void SetLiveSet(string value)
		{
			if (Live != null) Live.LoadLiveSetFromString(value);
		}

		protected void PrepareLive(int num)
		{
			if (Live != null) Live.PrepareLive(VLine(num));
		}
		#endregion

		#region audio control

		/// <summary>
		/// Audio counterpart of VLine. Source 0 is the overall output volume; the others follow
		/// VLine's numbering.
		/// </summary>
		private SLTMVPAudioVolumeType ALine(int num)
		{
			switch (num)
			{
				case 0: return SLTMVPAudioVolumeType.SLTMVPAudio_OutputVolume;
				case 1: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo1;
				case 2: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo2;
				case 3: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo3;
				case 4: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo4;
				case 5: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo5;
				case 6: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo6;
				case 7: return SLTMVPAudioVolumeType.SLTMVPAudio_LiveAux1;
			}
			return SLTMVPAudioVolumeType.SLTMVPAudio_None;
		}

		public void SetAux(bool on)
		{
			// Aux audio can only be active when the aux line is enabled.
			AuxActive = on && EnAux;
			if (AudioE != null) AudioE.set_Enable(VLine(7), AuxActive.ToInt());
		}

		/// <summary>
		/// Lists the audio line names available on a live source. Source 0 (output) always gives an
		/// empty list.
		/// </summary>
		public List<string> GetALines(int src)
		{
			List<string> ret = new List<string>();
			if (src == 0) return ret;
			if (AudioE != null)
			{
				var l = VLine(src);
				var c = AudioE.get_LineCount(l);
				for (int i = 0; i < c; i++) ret.Add(AudioE.get_LineName(l, i));
			}
			return ret;
		}


		public void SetALine(int src, int index)
		{
			// The source is clamped to 0 to 7, so, for example, -3 is treated as source 0 and 12
			// as source 7.
			src = src.Limit(0, 7);
			Lines[src] = index;
			if (AudioE != null) AudioE.set_AssignedLine(VLine(src), index);
		}
		public int GetALine(int src)
		{
			src = src.Limit(0, 7);
			if (AudioE != null) return AudioE.get_AssignedLine(VLine(src));
			return 0;
		}

		/// <summary>
		/// Source 0 reports the mute state of the audio player, not of the mixer output.
		/// </summary>
		public bool Mute(int src)
		{
			if (src == 0) return (Wav != null) && (Wav.Mute != 0);
			return ((AudioE != null) && (AudioE.get_Mute(VLine(src)) != 0));
		}
		public void SetMute(int src, bool mute)
		{
			// For source 0, both the mixer output and the audio player are muted, so the two stay
			// in step.
			if (src == 0)
			{
				if (AudioM != null) AudioM.set_Mute(ALine(src), mute.ToInt());
			}
			else
			{
				if (AudioE != null) AudioE.set_Mute(VLine(src), mute.ToInt());
			}
			if (src == 0)
			{
				if (Wav != null) Wav.Mute = mute.ToInt();
			}
		}
		public bool Active(int src)
		{
			if (src == 0)
			{
				return (AudioM != null) && (AudioM.get_Enable(ALine(src)) != 0);
			}
			return ((AudioE != null) && (AudioE.get_Enable(VLine(src)) != 0));
		}
		/// <summary>
		/// Converts a level to whole dB within -96 to 0. For example, -10.3 becomes -10.8 and
		/// truncates to -10, while 0.2 becomes -0.3, truncates to 0 and stays 0.
		/// </summary>
		private int INT(double v)
		{
			return ((int)(v - 0.5)).Limit(-96, 0);
		}

		/// <summary>
		/// Missing wrappers read as -96. Source 0 returns the raw value cast to int, without INT's
		/// clamping.
		/// </summary>
		public int Volume(int src)
		{
			if (src == 0)
			{
				return (AudioM == null) ? -96 : (int)AudioM.get_volume(ALine(src));
			}
			return (AudioE == null) ? -96 : INT(AudioE.get_volume(VLine(src)));
		}
		/// <summary>
		/// Source 0 sets the output volume on both the mixer and the audio player.
		/// </summary>
		public void SetVolume(int src, int volume)
		{
			if (src == 0)
			{
				if (AudioM != null) AudioM.set_volume(ALine(src), volume);
			}
			else
			{
				if (AudioE != null) AudioE.set_volume(VLine(src), volume);
			}
			if (src == 0)
			{
				if (Wav != null) Wav.volume = volume;
			}
		}

		/// <summary>
		/// Current peak in dB for a source. It also raises that source's running maximum in
		/// PeaksSecond. Source 0 prefers the level meter when one exists.
		/// </summary>
		public int Peak(int src)
		{
			if (src > 7) return 0;

			int peak;
			if ((src == 0) && (TargetLevel != null))
			{
				peak = TargetLevel.GetLevel();
			}
			else
			{
				double l = 0, r = 0;
				if (src == 0)
				{
					if (AudioM != null) AudioM.GetLinePicks(ALine(src), out l, out r);
				}
				else
				{
					if (AudioE != null) AudioE.GetLinePicks(VLine(src), out l, out r);
				}
				// The louder of the two channels is used.
				peak = INT(NumericExtensions.Maxv(l, r));
			}
			PeaksSecond[src] = NumericExtensions.Maxv(PeaksSecond[src], peak);
			return peak;
		}
		/// <summary>
		/// Returns the maximum since the previous call, then restarts the window at the current
		/// peak. For example, with a stored -20 and a current -40, it returns -20 and stores -40.
		/// </summary>
		public int PeakSecond(int src)
		{
			if (src > 7) return 0;
			int peak = PeaksSecond[src];
			PeaksSecond[src] = Peak(src);
			return peak;
		}

		/// <summary>
		/// Refreshes the mixer's peak values on the player side.
		/// </summary>
		public void ReadPeaks()
		{
			if (AudioM != null) AudioM.ReadPicks();
		}
		public void ReadVolumes()
		{
			if (AudioM != null) AudioM.ReadVolumes();
		}

		/// <summary>
		/// Reports an error only when the player stopped because of one, and returns its playback
		/// error text.
		/// </summary>
		private bool CheckError(IBasePlayer p, out string err)
		{
			if ((p == null) || (p.PlaybackState != SLTMPlaybackState.SLTMPlaybackStopOnError))
			{
				err = null;
				return false;
			}

			err = p.PlaybackErrorDescription;
			return true;
		}
		public bool CheckBackPlayError(out string err)
		{
			return CheckError(Back, out err);
		}
		public bool CheckWavPlayError(out string err)
		{
			return CheckError(Wav, out err);
		}
		#endregion

		#region video control

		/// <summary>
		/// Reads the remaining duration and finish time from the player before computing the
		/// timing. This is the only Calc call that passes true.
		/// </summary>
		protected void CalcBack(DateTimeOffset start, TimeSpan trans)
		{
			if (Back != null) TBack.FRemains = Back.get_RestDuration(out TBack.FFinish);
			TBack.Calc(Target, start, trans, true);
		}
		protected void CalcFore(DateTimeOffset start, TimeSpan trans)
		{
			TFore.Calc(Target, start, trans, false);
		}
		protected void CalcWav(DateTimeOffset start, TimeSpan trans)
		{
			TWav.Calc(Target, start, trans, false);
		}

		protected void StopBack()
		{
			if (Back != null) Back.PauseVideo();
		}

		protected void StopWav(Times times)
		{
			if (Wav != null) Wav.StopAudio(times.FStart, times.FTrans);
		}

		/// <summary>
		/// The Seal methods switch output at TBack's start with its transition, so TBack should be
		/// computed first.
		/// </summary>
		protected void SealVideo()
		{
			if (Back != null) Back.ShowLive(TBack.FStart, TBack.FTrans);
		}
		protected void SealDefault(int num)
		{
			if (Back != null) Back.ShowImage(num, TBack.FStart, TBack.FTrans);
		}
		protected void SealDefault(Times times)
		{
			if (Back != null) Back.ShowImage(0, times.FStart, times.FTrans);
		}
		protected void SealPrepBack()
		{
			if (Back != null) Back.PlayVideo(TBack.FStart, TBack.FTrans);
		}
		protected void SealPrepWav()
		{
			if (Wav != null) Wav.PlayAudio(TWav.FStart, TWav.FTrans);
		}

		protected void ShowPrepBack()
		{
			if (Back != null) Back.ShowPreparedVideo();
		}

		protected void ResetPrepBack()
		{
			if (Back != null) Back.ResetPrepare();
		}
		protected void ResetPrepWav()
		{
			if (Wav != null) Wav.ResetPrepare();
		}

		protected PrepState GetPrepBack()
		{
			return GetPrep(Back);
		}
		protected PrepState GetPrepWav()
		{
			return GetPrep(Wav);
		}

		/// <summary>
		/// Preparing and in-transition map to Busy, prepared to Ready, and error to Error. A null
		/// player or any other state maps to None.
		/// </summary>
		private PrepState GetPrep(IBasePlayer player)
		{
			if (player == null) return PrepState.None;
			switch (player.PrepareState)
			{
				case SLTMVideoPlayerPrepareState.SLTMVideoPlayerPreparingVideo:
				case SLTMVideoPlayerPrepareState.SLTMVideoPlayerInTransition: return PrepState.Busy;
				case SLTMVideoPlayerPrepareState.SLTMVideoPlayerPreparedVideo: return PrepState.Ready;
				case SLTMVideoPlayerPrepareState.SLTMVideoPlayerWasError: return PrepState.Error;
			}
			return PrepState.None;
		}
		protected IBasePlayer GetPlayer(PrepEnum prep)
		{
			switch (prep)
			{
				case PrepEnum.Back: return Back;
				case PrepEnum.Sound: return Wav;
			}
			return null;
		}

		public PrepState GetPrep(PrepEnum prep)
		{
			return GetPrep(GetPlayer(prep));
		}
		public void ResetPrepare(PrepEnum prep)
		{
			var p = GetPlayer(prep);
			if (p != null) p.ResetPrepare();
		}

		/// <summary>
		/// Returns the player's error description only when preparation ended in error.
		/// </summary>
		private bool CheckPrepError(IBasePlayer p, out string err)
		{
			if ((p == null) || (p.PrepareState != SLTMVideoPlayerPrepareState.SLTMVideoPlayerWasError))
			{
				err = null;
				return false;
			}
			err = p.ErrorDescription;
			return true;
		}
		protected bool GetPrepError(PrepEnum prep, out string err)
		{
			return CheckPrepError(GetPlayer(prep), out err);
		}

		/// <summary>
		/// Unknown modes fall back to silence, the same as None.
		/// </summary>
		private SLTMVPAudioFileType AudioType(WavModeEnum wav)
		{
			switch (wav)
			{
				case WavModeEnum.None: return SLTMVPAudioFileType.SLTMVPAudioFile_Silence;
				case WavModeEnum.Wav: return SLTMVPAudioFileType.SLTMVPAudioFile_Wav;
				case WavModeEnum.A1: return SLTMVPAudioFileType.SLTMVPAudioFile_WavA1;
				case WavModeEnum.A1A2: return SLTMVPAudioFileType.SLTMVPAudioFile_WavA1A2;
			}
			return SLTMVPAudioFileType.SLTMVPAudioFile_Silence;
		}

		/// <summary>
		/// Starts preparing a file on the chosen player and returns it as the error source. This
		/// assumes SetDevice created that player. An unknown target returns null with zero
		/// duration.
		/// </summary>
		protected IErrInfo Prepare(PrepEnum prep, string file, double min, double mout, WavModeEnum wav, out double duration)
		{
			switch (prep)
			{
				case PrepEnum.Back:
					Trace.WriteLine(SM.New + "Prepare" - file - min - mout - wav);
					Back.PrepareVideo(file, min, mout, AudioType(wav), out duration);
					Trace.WriteLine(SM.New + "Prepare finished");
					return Back;
				case PrepEnum.Sound:
					Wav.PrepareAudioPart(file, min, mout, out duration);
					return Wav;
			}
			duration = 0;
			return null;
		}

		/// <summary>
		/// Appends a further clip to the background player's prepared video.
		/// </summary>
		public IErrInfo AddPrepare(string file, double min, double mout, WavModeEnum wav, out double duration)
		{
			Back.AddVideo(file, min, mout, AudioType(wav), out duration);
			return Back;
		}

		/// <summary>
		/// Prepares a remote clip, either through the post-play wrapper or the RPM wrapper.
		/// Whichever wrapper was used is returned, so the caller reads its result.
		/// </summary>
		protected IErrInfo Prepare(string rpmid, string server, bool pp2, double skip, out double duration)
		{
			if (pp2)
			{
				PostPlay.PrepareRemotePostPlayClip(server, rpmid, skip, out duration);
				return PostPlay;
			}
			else
			{
				Rpm.PrepareRemoteRPMClip(server, rpmid, skip, out duration);
				return Rpm;
			}
		}

		/// <summary>
		/// Polls continuously, without sleeping, for up to one second until the player is no longer
		/// Busy. If it is still busy, returns Busy.
		/// </summary>
		protected PrepState WaitGetPrep(PrepEnum prep)
		{
			var t = DateTime.UtcNow;
			do
			{
				var s = GetPrep(prep);
				if (s != PrepState.Busy) return s;
			} while (DateTime.UtcNow - t < TimeSpan.FromSeconds(1));
			return PrepState.Busy;
		}
		/// <summary>
		/// Waits for any earlier preparation, then repeats Prepare for up to one second while the
		/// player answers E_PENDING. The last result is returned, even if it is still pending.
		/// </summary>
		public IErrInfo WaitPrepare(PrepEnum prep, string file, double min, double mout, WavModeEnum wav, out double duration)
		{
			WaitGetPrep(prep);
			var t = DateTime.UtcNow;
			IErrInfo e;
			do
			{
				e = Prepare(prep, file, min, mout, wav, out duration);
				if (e.Result != E_PENDING) return e;
			} while (DateTime.UtcNow - t < TimeSpan.FromSeconds(1));
			return e;
		}
		public IErrInfo WaitPrepare(string rpmid, string server, bool pp2, double skip, out double duration)
		{
			WaitGetPrep(PrepEnum.Back);
			var t = DateTime.UtcNow;
			IErrInfo e;
			do
			{
				e = Prepare(rpmid, server, pp2, skip, out duration);
				if (e.Result != E_PENDING) return e;

			} while (DateTime.UtcNow - t < TimeSpan.FromSeconds(1));
			return e;
		}

		/// <summary>
		/// 0 turns scaling off, 1 turns it on, and 2 selects advanced scaling. The same value is
		/// applied to images and movies.
		/// </summary>
		public void SetScale(bool on, bool advanced)
		{
			var v = on ? advanced ? 2 : 1 : 0;
			if (Back != null) Back.AutoScaleImage = Back.AutoScaleMovie = v;
		}
		/// <summary>
		/// Picture 1 loads into slot 0 and picture 2 into slot 1. A picture counts as declared only
		/// with a background player and a non-empty filename. Load errors are surfaced only for
		/// declared pictures, but the enabled flag always follows the load result.
		/// </summary>
		public void SetDefaultPict(int num, string filename)
		{
			if (!EnBack) return;
			if (num == 1)
			{
				DeclDef1 = DeclBack && !filename.IsEmpty();
				if (Back != null)
				{
					Back.LoadImage(0, filename);
					EnDef1 = !Back.LastError;
					if (DeclDef1) Back.NotifyLastError();
				}
			}
			else
				if (num == 2)
			{
				DeclDef2 = DeclBack && !filename.IsEmpty();
				if (Back != null)
				{
					Back.LoadImage(1, filename);
					EnDef2 = !Back.LastError;
					if (DeclDef2) Back.NotifyLastError();
				}
			}
		}
		/// <summary>
		/// Remembers the line and asks the player to prepare that live input.
		/// </summary>
		public void PrepareVideoThrough(int num)
		{
			PreparedVideo = num;
			if (Live != null) Live.PrepareLive(VLine(num));
		}
		#endregion


		#region targets
		public TargetParams GetTargetParams()
		{
			return Target.Params;
		}

		DateTimeOffset ExpireTime;
		int ExpireDays, ExpireHours;
		bool Expired;
		/// <summary>
		/// Called repeatedly. A failed registration stops the engine for good. An expired one
		/// starts a 24-hour countdown with hourly notices, and an upcoming expiry is announced
		/// whenever the day or hour count changes.
		/// </summary>
		public void CheckEngine()
		{
			if (!Valid) return;
			if (EngineStopped) return;
			if (EnBack)
			{
				bool failed = false;
				bool expired = Target.RegistrationFailed(ref failed);
				if (failed)
				{
					EngineStopped = true;
					ErrorText = Target.ErrText;
				}
				else
				{
					if (expired)
					{
						if (!Expired)
						{
							Expired = true;
							ExpireTime = DateTimeOffset.Now + TimeSpan.FromHours(24);
							// -1 can never equal a computed hour count, so the first notice is
							// always shown.
							ExpireHours = -1;
						}
						// Rounds the remaining hours up. For example, 23.5 hours gives 24.49,
						// which becomes 24, and 0.005 hours gives 0.995, which becomes 0 and stops
						// the engine.
						var diff = (int)((ExpireTime - DateTimeOffset.Now).TotalHours + 0.99);
						if (diff != ExpireHours)
						{
							NotifyWindow.Error(Target.DeviceWillUnavailableText(diff));
							ExpireHours = diff;
						}

						if (diff <= 0)
						{
							EngineStopped = true;
							ErrorText = Target.RegistrationFailedText();
						}

					}
					else
					{
						// Clearing the flag means a later expiry starts a fresh 24-hour countdown.
						Expired = false;
						int d, h;
						if (Target.RegistrationExpires(out d, out h))
						{
							// Days take precedence. Hours are announced only when fewer than one
							// day is left.
							if (d > 0)
							{
								if (d != ExpireDays)
								{
									ExpireDays = d;
									NotifyWindow.Error(Target.RegistrationExpiresDaysText(d));
								}
							}
							else
								if (h > 0)
							{
								if (h != ExpireHours)
								{
									ExpireHours = h;
									NotifyWindow.Error(Target.RegistrationExpiresHoursText(h));
								}
							}
						}
					}
				}
			}
		}

		public void SetWatchDogTimeout(int ms)
		{
			if (!Valid || (Dog == null)) return;
			Dog.SetWatchDogTimeout(ms);
		}

		/// <summary>
		/// Converts each prepared item's second values to TimeSpans. This assumes the prepared-info
		/// wrapper exists.
		/// </summary>
		public List<SuperInfo.Item2> GetClipInfo()
		{


			List<SuperInfo.Item2> ret = new List<SuperInfo.Item2>();
			int n = Clip.PreparedItemNumber;
			for (int idx = 0; idx < n; idx++)
			{
				string file;
				double i, o, r, d;
				int m;
				Clip.GetPreparedItemInfo(idx, out file, out i, out o, out m, out r, out d);
				ret.Add(new SuperInfo.Item2()
				{
					File = file,
					In = TimeSpan.FromSeconds(i),
					Out = TimeSpan.FromSeconds(o),
					Duration = TimeSpan.FromSeconds(d),
					Offset = TimeSpan.FromSeconds(r),
					Mask = m
				});
			}
			return ret;
		}
		#endregion

		#region spotguide
		public void SetAMark(double start, double end, int id)
		{
			// The id is cast to a 16-bit value, so ids above 65535 wrap.
			if (AMark != null) AMark.MarkADs(start, end, (ushort)id);
		}

		public void SetAMarkAnschor(DateTimeOffset time, double start)
		{
			// The anchor is passed as a Windows file time, in 100-nanosecond ticks.
			if (AMark != null) AMark.SetAnchorTime(start, (ulong)time.ToFileTime());
		}
		#endregion

		/// <summary>
		/// HRESULT returned while a player is still busy. The WaitPrepare loops retry on it.
		/// </summary>
		private const int E_PENDING = unchecked((int)0x8000000a);
		/// <summary>
		/// HRESULT form of the RPC "server unavailable" error.
		/// </summary>
		private const int RPC_S_SERVER_UNAVAILABLE = unchecked((int)0x800706ba);
	}
}
