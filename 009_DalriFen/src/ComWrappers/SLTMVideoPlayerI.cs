/*
 * Declares the player contracts that the background and sound players meet, and the generic base
 * that routes every engine call through Do, then gives one thin class per engine interface. Each
 * class either casts an object handed in or creates the engine object itself, as the 4TE classes
 * do. Its members forward to that object with a tag and, where useful, the file, id, index or line
 * as the call's parameter. Out results go through locals, because lambdas cannot capture out
 * parameters, and are copied back after Do.
 */
using System;
using DrateBex.ComWrappers;
using SLTitleRunTimeInterfaces;

namespace DalriFen
{
	/// <summary>What the background and the sound player share: their play and prepare states.</summary>
	public interface IBasePlayer : IErrInfo
	{
		/// <summary>
		/// PlaybackState and PrepareState are the two states the players share, each with its own
		/// error text.
		/// </summary>
		SLTMPlaybackState PlaybackState { get; }
		string PlaybackErrorDescription { get; }
		SLTMVideoPlayerPrepareState PrepareState { get; }
		string ErrorDescription { get; }
		void ResetPrepare();
		void Close();
	}

	/// <summary>
	/// Background video player: live, still image and video playback, with prepare and add steps
	/// that report the clip duration.
	/// </summary>
	public interface IBackPlayer : IBasePlayer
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

	/// <summary>
	/// Sound player; its volume and Mute are integers here.
	/// </summary>
	public interface IAudioPlayer : IBasePlayer
	{
		int Mute { get; set; }
		int volume { get; set; }
		void PrepareAudioPart(string file, double markIn, double markOut, out double duration);
		void PlayAudio(double start, double trans);
		void StopAudio(double start, double trans);
	}
}

namespace DalriFen.ComWrappers
{
	/// <summary>
	/// The wrappers of the video-player engine's interfaces: each call goes through Do, so a
	/// failure is recorded (and its default value returned) instead of thrown.
	/// </summary>
	public class Com_Engine<T> : ErrInfo where T : class
	{
		/// <summary>
		/// The engine object that every call is made on; a constructor sets it through ECast or
		/// ECreate.
		/// </summary>
		protected T Com;
		/// <summary>
		/// The cast to T runs inside ECast, so the base class sees it; Com stays null if the cast
		/// does not complete.
		/// </summary>
		public Com_Engine(string name, object obj) : base(name) { ECast(obj, () => Com = (T)obj); }
		/// <summary>
		/// Used by the classes that create their own engine object through ECreate instead of
		/// casting one handed in.
		/// </summary>
		protected Com_Engine(string name) : base(name) { }
		public override object ComObject => Com;

		protected R Get<R>(Func<T, R> get, string tag)
		{
			// ret starts at default(R) and is only replaced when get returns inside Do, so a read
			// that does not complete yields 0, false or null.
			R ret = default(R);
			Do(() => ret = get(Com), tag);
			return ret;
		}

		/// <summary>
		/// param is handed to Do beside the tag, for calls where a file, id or index identifies
		/// what was acted on.
		/// </summary>
		protected void Call(Action<T> call, string tag, string param = null) => Do(() => call(Com), tag, param);
	}

	public class Com_SLTMVideoPlayer4TE : Com_Engine<SLTMVideoPlayer4TE>
	{
		/// <summary>
		/// Com is assigned only if the creation inside ECreate completes.
		/// </summary>
		public Com_SLTMVideoPlayer4TE() : base("SLTMVideoPlayer4TE") { ECreate(() => Com = new SLTMVideoPlayer4TE()); }
	}

	public class Com_SLTMVideoPlayerExe4TE : Com_Engine<SLTMVideoPlayerExe4TE>
	{
		public Com_SLTMVideoPlayerExe4TE() : base("SLTMVideoPlayerExe4TE") { ECreate(() => Com = new SLTMVideoPlayerExe4TE()); }
	}

	/// <summary>
	/// Implements IBackPlayer directly against the engine interface, so the background player can
	/// be used through that contract.
	/// </summary>
	public class Com_ISLTMVideoPlayer3 : Com_Engine<ISLTMVideoPlayer3>, IBackPlayer
	{
		public Com_ISLTMVideoPlayer3(object obj) : base("ISLTMVideoPlayer3", obj) { }

		public SLTMPlaybackState PlaybackState => Get(c => c.PlaybackState, "get_PlaybackState");
		public string PlaybackErrorDescription => Get(c => c.PlaybackErrorDescription, "get_PlaybackErrorDescription");
		public SLTMVideoPlayerPrepareState PrepareState => Get(c => c.PrepareState, "get_PrepareState");
		public string ErrorDescription => Get(c => c.ErrorDescription, "get_ErrorDescription");
		public void ResetPrepare() => Call(c => c.ResetPrepare(), "ResetPrepare");
		/// <summary>
		/// Close goes to the base class's ComClose rather than to an engine method.
		/// </summary>
		public void Close() => ComClose();

		/// <summary>
		/// Returns the rest duration and its finish value through locals that are copied back after
		/// Do; both stay 0 if the engine does not assign them.
		/// </summary>
		public double get_RestDuration(out double finish)
		{
			double f = 0, ret = 0;
			Do(() => ret = Com.get_RestDuration(out f), "get_RestDuration");
			finish = f;
			return ret;
		}
		public void PauseVideo() => Call(c => c.PauseVideo(), "PauseVideo");
		public void ShowLive(double start, double trans) => Call(c => c.ShowLive(start, trans), "ShowLive");
		/// <summary>
		/// The image slot number is passed as the call's parameter text.
		/// </summary>
		public void ShowImage(int num, double start, double trans) => Call(c => c.ShowImage(num, start, trans), "ShowImage", num.ToString());
		public void PlayVideo(double start, double trans) => Call(c => c.PlayVideo(start, trans), "PlayVideo");
		public void ShowPreparedVideo() => Call(c => c.ShowPreparedVideo(), "ShowPreparedVideo");
		/// <summary>
		/// duration starts at 0 and keeps that value unless the engine sets it; AddVideo below
		/// follows the same pattern.
		/// </summary>
		public void PrepareVideo(string file, double markIn, double markOut, SLTMVPAudioFileType audio, out double duration)
		{
			double d = 0;
			Do(() => Com.PrepareVideo(file, markIn, markOut, audio, out d), "PrepareVideo", file);
			duration = d;
		}
		public void AddVideo(string file, double markIn, double markOut, SLTMVPAudioFileType audio, out double duration)
		{
			double d = 0;
			Do(() => Com.AddVideo(file, markIn, markOut, audio, out d), "AddVideo", file);
			duration = d;
		}
		/// <summary>
		/// Each setter sends value through Call; each getter reads through Get and so gives 0 if
		/// the read does not complete.
		/// </summary>
		public int AutoScaleImage { get => Get(c => c.AutoScaleImage, "get_AutoScaleImage"); set => Call(c => c.AutoScaleImage = value, "set_AutoScaleImage"); }
		public int AutoScaleMovie { get => Get(c => c.AutoScaleMovie, "get_AutoScaleMovie"); set => Call(c => c.AutoScaleMovie = value, "set_AutoScaleMovie"); }
		public void LoadImage(int num, string file) => Call(c => c.LoadImage(num, file), "LoadImage", file);
	}

	public class Com_ISLTMVideoPlayer4TE : Com_Engine<ISLTMVideoPlayer4TE>
	{
		public Com_ISLTMVideoPlayer4TE(object obj) : base("ISLTMVideoPlayer4TE", obj) { }
		/// <summary>
		/// engine is passed on as given, with the memory size in megabytes.
		/// </summary>
		public void Init4TitleEngine(object engine, int memoryMB) => Call(c => c.Init4TitleEngine(engine, memoryMB), "Init4TitleEngine");
	}

	public class Com_ISLTMSetLogger : Com_Engine<ISLTMSetLogger>
	{
		public Com_ISLTMSetLogger(object obj) : base("ISLTMSetLogger", obj) { }
		public void SetLogger(object logger) => Call(c => c.SetLogger(logger), "SetLogger");
	}

	public class Com_ISLTMReadFifo : Com_Engine<ISLTMReadFifo>
	{
		public Com_ISLTMReadFifo(object obj) : base("ISLTMReadFifo", obj) { }
		public int ReadFifoMB { get => Get(c => c.ReadFifoMB, "get_ReadFifoMB"); set => Call(c => c.ReadFifoMB = value, "set_ReadFifoMB"); }
	}

	public class Com_ISLTMWatchDogVP : Com_Engine<ISLTMWatchDogVP>
	{
		public Com_ISLTMWatchDogVP(object obj) : base("ISLTMWatchDogVP", obj) { }
		/// <summary>
		/// The timeout is in milliseconds and is passed as the call's parameter text.
		/// </summary>
		public void SetWatchDogTimeout(int ms) => Call(c => c.SetWatchDogTimeout(ms), "SetWatchDogTimeout", ms.ToString());
	}

	public class Com_ISLTMVideoPlayerRPM : Com_Engine<ISLTMVideoPlayerRPM>
	{
		public Com_ISLTMVideoPlayerRPM(object obj) : base("ISLTMVideoPlayerRPM", obj) { }
		/// <summary>
		/// id, not the server, is the call's parameter text; skip and the out duration go straight
		/// to the engine.
		/// </summary>
		public void PrepareRemoteRPMClip(string server, string id, double skip, out double duration)
		{
			double d = 0;
			Do(() => Com.PrepareRemoteRPMClip(server, id, skip, out d), "PrepareRemoteRPMClip", id);
			duration = d;
		}
	}

	public class Com_ISLTMVideoPlayerPostPlay : Com_Engine<ISLTMVideoPlayerPostPlay>
	{
		public Com_ISLTMVideoPlayerPostPlay(object obj) : base("ISLTMVideoPlayerPostPlay", obj) { }
		public void PrepareRemotePostPlayClip(string server, string id, double skip, out double duration)
		{
			double d = 0;
			Do(() => Com.PrepareRemotePostPlayClip(server, id, skip, out d), "PrepareRemotePostPlayClip", id);
			duration = d;
		}
	}

	public class Com_ISLTMLive4VideoPlayerNR : Com_Engine<ISLTMLive4VideoPlayerNR>
	{
		public Com_ISLTMLive4VideoPlayerNR(object obj) : base("ISLTMLive4VideoPlayerNR", obj) { }
		public void SelectTitleEngine(Guid engineType, int index) => Call(c => c.SelectTitleEngine(engineType, index), "SelectTitleEngine");
	}

	public class Com_ISLTMLive4VideoPlayer2 : Com_Engine<ISLTMLive4VideoPlayer2>
	{
		public Com_ISLTMLive4VideoPlayer2(object obj) : base("ISLTMLive4VideoPlayer2", obj) { }
		/// <summary>
		/// Each video line is addressed by its type, which the setters and PrepareLive pass as
		/// parameter text.
		/// </summary>
		public int get_EnableLive(SLTMVPVideoLineType line) => Get(c => c.get_EnableLive(line), "get_EnableLive");
		public void set_EnableLive(SLTMVPVideoLineType line, int enable) => Call(c => c.set_EnableLive(line, enable), "set_EnableLive", line.ToString());
		public void ApplyEnables() => Call(c => c.ApplyEnables(), "ApplyEnables");
		public string get_Name(SLTMVPVideoLineType line) => Get(c => c.get_Name(line), "get_Name");
		public void ConfigureLive(SLTMVPVideoLineType line, int hwnd) => Call(c => c.ConfigureLive(line, hwnd), "ConfigureLive", line.ToString());
		public void ResetAllSettings() => Call(c => c.ResetAllSettings(), "ResetAllSettings");
		/// <summary>
		/// The saved set comes back through a local, which stays null if the engine does not assign
		/// it.
		/// </summary>
		public void SaveLiveSetToString(out string set)
		{
			string s = null;
			Do(() => Com.SaveLiveSetToString(out s), "SaveLiveSetToString");
			set = s;
		}
		public void LoadLiveSetFromString(string set) => Call(c => c.LoadLiveSetFromString(set), "LoadLiveSetFromString");
		public void PrepareLive(SLTMVPVideoLineType line) => Call(c => c.PrepareLive(line), "PrepareLive", line.ToString());
	}

	public class Com_ISLTMVideoPlayerPreparedInfo : Com_Engine<ISLTMVideoPlayerPreparedInfo>
	{
		public Com_ISLTMVideoPlayerPreparedInfo(object obj) : base("ISLTMVideoPlayerPreparedInfo", obj) { }
		public int PreparedItemNumber => Get(c => c.PreparedItemNumber, "get_PreparedItemNumber");
		/// <summary>
		/// The engine returns mask before offset, so the locals m and r are passed in that order
		/// and mapped back to mask and offset.
		/// </summary>
		public void GetPreparedItemInfo(int index, out string file, out double markIn, out double markOut, out int mask, out double offset, out double duration)
		{
			string f = null; double i = 0, o = 0, r = 0, d = 0; int m = 0;
			Do(() => Com.GetPreparedItemInfo(index, out f, out i, out o, out m, out r, out d), "GetPreparedItemInfo", index.ToString());
			file = f; markIn = i; markOut = o; mask = m; offset = r; duration = d;
		}
	}

	public class Com_ISLTMAudio4VideoPlayer : Com_Engine<ISLTMAudio4VideoPlayer>
	{
		public Com_ISLTMAudio4VideoPlayer(object obj) : base("ISLTMAudio4VideoPlayer", obj) { }
		/// <summary>
		/// Mute and volume are set per audio volume line; volume is a double here, unlike the int
		/// volume of IAudioPlayer.
		/// </summary>
		public void set_Mute(SLTMVPAudioVolumeType line, int mute) => Call(c => c.set_Mute(line, mute), "set_Mute");
		public int get_Enable(SLTMVPAudioVolumeType line) => Get(c => c.get_Enable(line), "get_Enable");
		public double get_volume(SLTMVPAudioVolumeType line) => Get(c => c.get_volume(line), "get_volume");
		public void set_volume(SLTMVPAudioVolumeType line, double volume) => Call(c => c.set_volume(line, volume), "set_volume");
		public void GetLinePicks(SLTMVPAudioVolumeType line, out double left, out double right)
		{
			// Both pick values start at -96 and keep that value if the engine call does not assign
			// them.
			double l = -96, r = -96;
			Do(() => Com.GetLinePicks(line, out l, out r), "GetLinePicks");
			left = l; right = r;
		}
		public void ReadPicks() => Call(c => c.ReadPicks(), "ReadPicks");
		public void ReadVolumes() => Call(c => c.ReadVolumes(), "ReadVolumes");
	}

	public class Com_ISLTMLiveAudio4VideoPlayer2 : Com_Engine<ISLTMLiveAudio4VideoPlayer2>
	{
		public Com_ISLTMLiveAudio4VideoPlayer2(object obj) : base("ISLTMLiveAudio4VideoPlayer2", obj) { }
		public void set_Enable(SLTMVPVideoLineType line, int enable) => Call(c => c.set_Enable(line, enable), "set_Enable");
		public int get_Enable(SLTMVPVideoLineType line) => Get(c => c.get_Enable(line), "get_Enable");
		public int get_LineCount(SLTMVPVideoLineType line) => Get(c => c.get_LineCount(line), "get_LineCount");
		public string get_LineName(SLTMVPVideoLineType line, int index) => Get(c => c.get_LineName(line, index), "get_LineName");
		public void set_AssignedLine(SLTMVPVideoLineType line, int index) => Call(c => c.set_AssignedLine(line, index), "set_AssignedLine");
		public int get_AssignedLine(SLTMVPVideoLineType line) => Get(c => c.get_AssignedLine(line), "get_AssignedLine");
		public int get_Mute(SLTMVPVideoLineType line) => Get(c => c.get_Mute(line), "get_Mute");
		public void set_Mute(SLTMVPVideoLineType line, int mute) => Call(c => c.set_Mute(line, mute), "set_Mute");
		public double get_volume(SLTMVPVideoLineType line) => Get(c => c.get_volume(line), "get_volume");
		public void set_volume(SLTMVPVideoLineType line, double volume) => Call(c => c.set_volume(line, volume), "set_volume");
		/// <summary>
		/// Works like the audio wrapper's GetLinePicks, but the line is chosen by video line type.
		/// </summary>
		public void GetLinePicks(SLTMVPVideoLineType line, out double left, out double right)
		{
			double l = -96, r = -96;
			Do(() => Com.GetLinePicks(line, out l, out r), "GetLinePicks");
			left = l; right = r;
		}
	}

	public class Com_ISLTMVideoPlayerSCTE35id : Com_Engine<ISLTMVideoPlayerSCTE35id>
	{
		public Com_ISLTMVideoPlayerSCTE35id(object obj) : base("ISLTMVideoPlayerSCTE35id", obj) { }
		public int EnableSCTE35 => Get(c => c.EnableSCTE35, "get_EnableSCTE35");
		/// <summary>
		/// The ad range is given by start and end together with its id, which is also the call's
		/// parameter text.
		/// </summary>
		public void MarkADs(double start, double end, ushort id) => Call(c => c.MarkADs(start, end, id), "MarkADs", id.ToString());
		public void SetAnchorTime(double engineTime, ulong fileTime) => Call(c => c.SetAnchorTime(engineTime, fileTime), "SetAnchorTime");
	}

	/// <summary>
	/// Creates its own engine object and implements IAudioPlayer against it.
	/// </summary>
	public class Com_SLTMAudioPlayer4TE : Com_Engine<SLTMAudioPlayer4TE>, IAudioPlayer
	{
		public Com_SLTMAudioPlayer4TE() : base("SLTMAudioPlayer4TE") { ECreate(() => Com = new SLTMAudioPlayer4TE()); }

		/// <summary>
		/// Attaches this sound player to the video player object passed in, as given.
		/// </summary>
		public void AttachToVideoPlayer(object player) => Call(c => c.AttachToVideoPlayer(player), "AttachToVideoPlayer");
		public SLTMPlaybackState PlaybackState => Get(c => c.PlaybackState, "get_PlaybackState");
		public string PlaybackErrorDescription => Get(c => c.PlaybackErrorDescription, "get_PlaybackErrorDescription");
		public SLTMVideoPlayerPrepareState PrepareState => Get(c => c.PrepareState, "get_PrepareState");
		public string ErrorDescription => Get(c => c.ErrorDescription, "get_ErrorDescription");
		public void ResetPrepare() => Call(c => c.ResetPrepare(), "ResetPrepare");
		public void Close() => ComClose();
		public int Mute { get => Get(c => c.Mute, "get_Mute"); set => Call(c => c.Mute = value, "set_Mute"); }
		/// <summary>
		/// The getter casts the engine's volume to int, as IAudioPlayer needs; the setter passes
		/// the int back.
		/// </summary>
		public int volume { get => (int)Get(c => c.volume, "get_volume"); set => Call(c => c.volume = value, "set_volume"); }
		public void PrepareAudioPart(string file, double markIn, double markOut, out double duration)
		{
			double d = 0;
			Do(() => Com.PrepareAudioPart(file, markIn, markOut, out d), "PrepareAudioPart", file);
			duration = d;
		}
		public void PlayAudio(double start, double trans) => Call(c => c.PlayAudio(start, trans), "PlayAudio");
		public void StopAudio(double start, double trans) => Call(c => c.StopAudio(start, trans), "StopAudio");
	}
}
