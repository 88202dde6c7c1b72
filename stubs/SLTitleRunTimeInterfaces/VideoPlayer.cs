// Stand-in for the video-player engine (the background, sound and live players of a playout
// board, and the title engine they play into). No board or decoder is here: the players keep
// what they are told (the prepared file and its marks, a PostPlay fragment as the PostPlay server
// stand-in holds it, live-line enables, volumes and mutes), report it back, and time runs on the
// board clock of the title runtime stand-in. The engine's registration check always refuses:
// RegistrationFailed reports failed, and nothing here makes it pass.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SLTitleRunTimeInterfaces
{
	public interface ISLTMBasePlayer
	{
		SLTMPlaybackState PlaybackState { get; }
		string PlaybackErrorDescription { get; }
		SLTMVideoPlayerPrepareState PrepareState { get; }
		string ErrorDescription { get; }
		void ResetPrepare();
	}

	public interface ISLTMVideoPlayer3 : ISLTMBasePlayer
	{
		double get_RestDuration(out double finish);
		void PauseVideo();
		void ShowLive(double start, double trans);
		void ShowImage(int num, double start, double trans);
		void PlayVideo(double start, double trans);
		void ShowPreparedVideo();
		void PrepareVideo(string file, double markIn, double markOut, SLTMVPAudioFileType audio, out double duration);
		void AddVideo(string file, double markIn, double markOut, SLTMVPAudioFileType audio, out double duration);
		int AutoScaleImage { get; set; }
		int AutoScaleMovie { get; set; }
		void LoadImage(int num, string file);
	}

	public interface ISLTMVideoPlayer4TE { void Init4TitleEngine(object engine, int memoryMB); }
	public interface ISLTMSetLogger { void SetLogger(object logger); }
	public interface ISLTMReadFifo { int ReadFifoMB { get; set; } }
	public interface ISLTMWatchDogVP { void SetWatchDogTimeout(int ms); }
	public interface ISLTMVideoPlayerRPM { void PrepareRemoteRPMClip(string server, string id, double skip, out double duration); }
	public interface ISLTMVideoPlayerPostPlay { void PrepareRemotePostPlayClip(string server, string id, double skip, out double duration); }
	public interface ISLTMLive4VideoPlayerNR { void SelectTitleEngine(Guid engineType, int index); }

	public interface ISLTMLive4VideoPlayer2
	{
		int get_EnableLive(SLTMVPVideoLineType line);
		void set_EnableLive(SLTMVPVideoLineType line, int enable);
		void ApplyEnables();
		string get_Name(SLTMVPVideoLineType line);
		void ConfigureLive(SLTMVPVideoLineType line, int hwnd);
		void ResetAllSettings();
		void SaveLiveSetToString(out string set);
		void LoadLiveSetFromString(string set);
		void PrepareLive(SLTMVPVideoLineType line);
	}

	public interface ISLTMVideoPlayerPreparedInfo
	{
		int PreparedItemNumber { get; }
		void GetPreparedItemInfo(int index, out string file, out double markIn, out double markOut, out int mask, out double offset, out double duration);
	}

	public interface ISLTMAudio4VideoPlayer
	{
		void set_Mute(SLTMVPAudioVolumeType line, int mute);
		int get_Enable(SLTMVPAudioVolumeType line);
		double get_volume(SLTMVPAudioVolumeType line);
		void set_volume(SLTMVPAudioVolumeType line, double volume);
		void GetLinePicks(SLTMVPAudioVolumeType line, out double left, out double right);
		void ReadPicks();
		void ReadVolumes();
	}

	public interface ISLTMLiveAudio4VideoPlayer2
	{
		void set_Enable(SLTMVPVideoLineType line, int enable);
		int get_Enable(SLTMVPVideoLineType line);
		int get_LineCount(SLTMVPVideoLineType line);
		string get_LineName(SLTMVPVideoLineType line, int index);
		void set_AssignedLine(SLTMVPVideoLineType line, int index);
		int get_AssignedLine(SLTMVPVideoLineType line);
		int get_Mute(SLTMVPVideoLineType line);
		void set_Mute(SLTMVPVideoLineType line, int mute);
		double get_volume(SLTMVPVideoLineType line);
		void set_volume(SLTMVPVideoLineType line, double volume);
		void GetLinePicks(SLTMVPVideoLineType line, out double left, out double right);
	}

	public interface ISLTMVideoPlayerSCTE35id
	{
		int EnableSCTE35 { get; }
		void MarkADs(double start, double end, ushort id);
		void SetAnchorTime(double engineTime, ulong fileTime);
	}

	public interface ISLTMAudioPlayer4TE : ISLTMBasePlayer
	{
		void AttachToVideoPlayer(object player);
		int Mute { get; set; }
		double volume { get; set; }
		void PrepareAudioPart(string file, double markIn, double markOut, out double duration);
		void PlayAudio(double start, double trans);
		void StopAudio(double start, double trans);
	}

	/// <summary>What a player has prepared and plays: the file, its marks, and when play began.</summary>
	public abstract class PlayerBase : ISLTMBasePlayer
	{
		protected readonly List<(string File, double In, double Out)> Prepared = new List<(string, double, double)>();
		protected (string File, double In, double Out)? Playing;
		protected double PlayStart;

		public SLTMPlaybackState PlaybackState => Playing == null ? SLTMPlaybackState.SLTMPlaybackStopped : SLTMPlaybackState.SLTMPlaybackPlaying;
		public string PlaybackErrorDescription => null;
		public SLTMVideoPlayerPrepareState PrepareState { get; protected set; } = SLTMVideoPlayerPrepareState.SLTMVideoPlayerPreparedVideo;
		public string ErrorDescription { get; protected set; }

		public void ResetPrepare()
		{
			Prepared.Clear();
			PrepareState = SLTMVideoPlayerPrepareState.SLTMVideoPlayerPreparedVideo;
		}

		/// <summary>The file must be there; the length is that between the marks.</summary>
		protected void Prepare(string file, double markIn, double markOut, out double duration, bool add)
		{
			if (!System.IO.File.Exists(file))
			{
				PrepareState = SLTMVideoPlayerPrepareState.SLTMVideoPlayerWasError;
				ErrorDescription = "File not found: " + file;
				throw new COMException(ErrorDescription, unchecked((int)0x80070002));
			}
			if (!add) Prepared.Clear();
			Prepared.Add((file, markIn, markOut));
			duration = Math.Max(0, markOut - markIn);
			PrepareState = SLTMVideoPlayerPrepareState.SLTMVideoPlayerPreparedVideo;
			ErrorDescription = null;
		}

		protected void Play(double start)
		{
			if (Prepared.Count == 0) return;
			Playing = (Prepared[0].File, Prepared[0].In, Prepared[Prepared.Count - 1].Out);
			PlayStart = start;
		}
	}

	/// <summary>The background video player of a board, with its live, audio and clip interfaces.</summary>
	[ComImport, Guid("3E6C0D21-6A5F-4B7E-8C1D-2F4A9B0E7D11"), CoClass(typeof(SLTMVideoPlayer4TEClass))]
	public interface SLTMVideoPlayer4TE : ISLTMVideoPlayer3 { }

	[ComImport, Guid("3E6C0D22-6A5F-4B7E-8C1D-2F4A9B0E7D11"), CoClass(typeof(SLTMVideoPlayerExe4TEClass))]
	public interface SLTMVideoPlayerExe4TE : ISLTMVideoPlayer3 { }

	public class SLTMVideoPlayer4TEClass : PlayerBase, SLTMVideoPlayer4TE, ISLTMVideoPlayer4TE, ISLTMSetLogger, ISLTMReadFifo,
		ISLTMWatchDogVP, ISLTMVideoPlayerRPM, ISLTMVideoPlayerPostPlay, ISLTMLive4VideoPlayerNR, ISLTMLive4VideoPlayer2,
		ISLTMVideoPlayerPreparedInfo, ISLTMAudio4VideoPlayer, ISLTMLiveAudio4VideoPlayer2, ISLTMVideoPlayerSCTE35id
	{
		public object Engine { get; private set; }
		public object Logger { get; private set; }
		public int ReadFifoMB { get; set; }
		public int WatchDogMs { get; private set; }
		public int AutoScaleImage { get; set; }
		public int AutoScaleMovie { get; set; }
		readonly string[] Images = new string[2];
		readonly int[] LiveEnable = new int[9], AudioEnable = new int[9], Assigned = new int[9], Mutes = new int[9];
		readonly double[] Volumes = new double[9], LiveVolumes = new double[9];
		public readonly List<(double Start, double End, ushort Id)> AdMarks = new List<(double, double, ushort)>();
		public int Shown { get; private set; }

		public void Init4TitleEngine(object engine, int memoryMB)
		{
			if (!(engine is SLTitleEngine)) throw new COMException("No title engine", unchecked((int)0x80004003));
			Engine = engine;
		}

		public void SetLogger(object logger) => Logger = logger;
		public void SetWatchDogTimeout(int ms) => WatchDogMs = ms;
		public void SelectTitleEngine(Guid engineType, int index) { }

		public double get_RestDuration(out double finish)
		{
			double now = SLTitleEngine.Clock;
			finish = Playing == null ? now : PlayStart + Playing.Value.Out - Playing.Value.In;
			return Math.Max(0, finish - now);
		}

		public void PauseVideo() => Playing = null;
		public void ShowLive(double start, double trans) { Playing = null; Shown = -1; }
		public void ShowImage(int num, double start, double trans) { Playing = null; Shown = num; }
		public void PlayVideo(double start, double trans) => Play(start);
		public void ShowPreparedVideo() => Play(SLTitleEngine.Clock);
		public void PrepareVideo(string file, double markIn, double markOut, SLTMVPAudioFileType audio, out double duration) => Prepare(file, markIn, markOut, out duration, false);
		public void AddVideo(string file, double markIn, double markOut, SLTMVPAudioFileType audio, out double duration) => Prepare(file, markIn, markOut, out duration, true);
		public void LoadImage(int num, string file)
		{
			if (!string.IsNullOrEmpty(file) && !System.IO.File.Exists(file))
				throw new COMException("File not found: " + file, unchecked((int)0x80070002));
			Images[num] = file;
		}

		public void PrepareRemoteRPMClip(string server, string id, double skip, out double duration)
			=> throw new COMException("RPM server is not here", unchecked((int)0x800706ba));
		/// <summary>The fragment as the PostPlay server holds it, from skip seconds after its In to its Out.</summary>
		public void PrepareRemotePostPlayClip(string server, string id, double skip, out double duration)
		{
			slpostplaysrvdLib.PostPlayServerClass.StorageOf(server).ReadFragment(new Guid(id), out var fragment);
			double length = (fragment.FiletimeOut - fragment.FiletimeIn) / 1e7;
			Prepared.Clear();
			Prepared.Add((fragment.Name, skip, length));
			duration = Math.Max(0, length - skip);
			PrepareState = SLTMVideoPlayerPrepareState.SLTMVideoPlayerPreparedVideo;
			ErrorDescription = null;
		}

		public int get_EnableLive(SLTMVPVideoLineType line) => LiveEnable[(int)line];
		public void set_EnableLive(SLTMVPVideoLineType line, int enable) => LiveEnable[(int)line] = enable;
		public void ApplyEnables() { }
		public string get_Name(SLTMVPVideoLineType line) => line.ToString().Replace("SLTMVPVideo_", "");
		public void ConfigureLive(SLTMVPVideoLineType line, int hwnd) { }
		public void ResetAllSettings() { Array.Clear(LiveEnable, 0, 9); Array.Clear(Assigned, 0, 9); }
		public void SaveLiveSetToString(out string set) => set = string.Join(",", LiveEnable) + ";" + string.Join(",", Assigned);
		public void LoadLiveSetFromString(string set)
		{
			string[] parts = (set ?? "").Split(';');
			if (parts.Length != 2) throw new COMException("Bad live set", unchecked((int)0x80070057));
			string[] e = parts[0].Split(','), a = parts[1].Split(',');
			for (int i = 0; i < 9 && i < e.Length && i < a.Length; i++) { LiveEnable[i] = int.Parse(e[i]); Assigned[i] = int.Parse(a[i]); }
		}
		public void PrepareLive(SLTMVPVideoLineType line) { }

		public int PreparedItemNumber => Prepared.Count;
		public void GetPreparedItemInfo(int index, out string file, out double markIn, out double markOut, out int mask, out double offset, out double duration)
		{
			var p = Prepared[index];
			file = p.File; markIn = p.In; markOut = p.Out; mask = -1; duration = Math.Max(0, p.Out - p.In);
			offset = 0;
			for (int i = 0; i < index; i++) offset += Math.Max(0, Prepared[i].Out - Prepared[i].In);
		}

		public void set_Mute(SLTMVPAudioVolumeType line, int mute) => Mutes[(int)line] = mute;
		public int get_Enable(SLTMVPAudioVolumeType line) => line == SLTMVPAudioVolumeType.SLTMVPAudio_OutputVolume ? 1 : 0;
		public double get_volume(SLTMVPAudioVolumeType line) => Volumes[(int)line];
		public void set_volume(SLTMVPAudioVolumeType line, double volume) => Volumes[(int)line] = volume;
		/// <summary>Nothing sounds here: the peaks are at the bottom of the scale.</summary>
		public void GetLinePicks(SLTMVPAudioVolumeType line, out double left, out double right) => left = right = -96;
		public void ReadPicks() { }
		public void ReadVolumes() { }

		public void set_Enable(SLTMVPVideoLineType line, int enable) => AudioEnable[(int)line] = enable;
		public int get_Enable(SLTMVPVideoLineType line) => AudioEnable[(int)line];
		public int get_LineCount(SLTMVPVideoLineType line) => 2;
		public string get_LineName(SLTMVPVideoLineType line, int index) => "Audio " + (index + 1);
		public void set_AssignedLine(SLTMVPVideoLineType line, int index) => Assigned[(int)line] = index;
		public int get_AssignedLine(SLTMVPVideoLineType line) => Assigned[(int)line];
		public int get_Mute(SLTMVPVideoLineType line) => Mutes[(int)line];
		public void set_Mute(SLTMVPVideoLineType line, int mute) => Mutes[(int)line] = mute;
		public double get_volume(SLTMVPVideoLineType line) => LiveVolumes[(int)line];
		public void set_volume(SLTMVPVideoLineType line, double volume) => LiveVolumes[(int)line] = volume;
		public void GetLinePicks(SLTMVPVideoLineType line, out double left, out double right) => left = right = -96;

		public int EnableSCTE35 => 1;
		public void MarkADs(double start, double end, ushort id) => AdMarks.Add((start, end, id));
		public void SetAnchorTime(double engineTime, ulong fileTime) { }
	}

	/// <summary>The same player, run in a process of its own on a real board.</summary>
	public class SLTMVideoPlayerExe4TEClass : SLTMVideoPlayer4TEClass, SLTMVideoPlayerExe4TE { }

	/// <summary>The sound player, attached to a video player or to the title engine.</summary>
	[ComImport, Guid("3E6C0D23-6A5F-4B7E-8C1D-2F4A9B0E7D11"), CoClass(typeof(SLTMAudioPlayer4TEClass))]
	public interface SLTMAudioPlayer4TE : ISLTMAudioPlayer4TE { }

	public class SLTMAudioPlayer4TEClass : PlayerBase, SLTMAudioPlayer4TE, ISLTMSetLogger
	{
		public object AttachedTo { get; private set; }
		public object Logger { get; private set; }
		public int Mute { get; set; }
		public double volume { get; set; }

		public void AttachToVideoPlayer(object player)
		{
			if (!(player is SLTMVideoPlayer4TEClass) && !(player is SLTitleEngine))
				throw new COMException("No player to attach to", unchecked((int)0x80004003));
			AttachedTo = player;
		}

		public void SetLogger(object logger) => Logger = logger;
		public void PrepareAudioPart(string file, double markIn, double markOut, out double duration) => Prepare(file, markIn, markOut, out duration, false);
		public void PlayAudio(double start, double trans) => Play(start);
		public void StopAudio(double start, double trans) => Playing = null;
	}

	/// <summary>The registration of the engine on this machine.</summary>
	public interface ISLTitleEngineRegistration
	{
		/// <summary>1 where the engine is not registered on this machine.</summary>
		int RegistrationFailed(out int expired);
		/// <summary>1 where the registration ends soon, with the days and hours left.</summary>
		int RegistrationExpires(out int days, out int hours);
	}

	public interface ISLTitleEngineTime
	{
		/// <summary>The engine clock, seconds.</summary>
		double EngineTime { get; }
		/// <summary>Output delay of the engine, seconds.</summary>
		double EngineDelay { get; }
	}

	public interface ISLTitleTargetLevel
	{
		/// <summary>Output level, dB (-96..0).</summary>
		int GetLevel();
	}

	/// <summary>
	/// The title engine of one board output. No licence is on this machine, so its registration
	/// check refuses.
	/// </summary>
	public class SLTitleEngine : ISLTitleEngineRegistration, ISLTitleEngineTime, ISLTitleTargetLevel
	{
		/// <summary>The board clock, seconds: the one the title objects run on.</summary>
		public static double Clock => SLTMTitleRunTime.SLTitleRunTime.Clock;

		public readonly int BoardIndex;
		public SLTitleEngine(int boardIndex) { BoardIndex = boardIndex; }

		public int RegistrationFailed(out int expired)
		{
			expired = 0;
			return 1;
		}

		public int RegistrationExpires(out int days, out int hours)
		{
			days = hours = 0;
			return 0;
		}

		public double EngineTime => Clock;
		public double EngineDelay => 0;
		public int GetLevel() => -96;
	}
}
