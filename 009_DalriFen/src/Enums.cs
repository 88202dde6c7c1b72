// The enums the schedule, the player and the file pages share.
namespace DalriFen
{
	/// <summary>
	/// Schedule commands. AirItemXml indexes its command table (40 slots) by this value, so every
	/// value stays below 40. The second names are those the XML table uses for the same commands.
	/// </summary>
	public enum CmdEnum
	{
		None,
		Comment,
		Summary,
		Pause,
		PauseAllFinish,
		Video,
		Def,
		Pict,
		Picture = Pict,
		Film,
		Movie = Film,
		RPM,
		Sound,
		SoundOff,
		SoundStop = SoundOff,
		AuxOn,
		AuxOff,
		Title,
		FullTitlePicture = Title,
		TitleFilm,
		FullTitleMovie = TitleFilm,
		TitleOff,
		FullTitleOff = TitleOff,
		TitleScript,
		FullTitleScript = TitleScript,
		TObjLoad,
		TObjReset,
		TObjOn,
		TObjOff,
		TObjWait,
		TObjAbort,
		TObjGroupOn,
		TObjGroupOff,
		TObjGroupAbort,
		WaitManual,
		WaitTime,
		WaitFollow,
		Shout,
		WaitShout,
		GpiShout,
		GpiWaitShout,
		MessageShout,
		RepeatBlock,
		RepeatScript,
		SwitchShedule,
		MarkStart,
		MarkStop,
	}

	/// <summary>State of a schedule item: while it is checked, prepared and played.</summary>
	public enum StateEnum
	{
		None,
		Normal,
		Invalid,
		Warning,
		Error,
		Fatal,
		Loading,
		Ready,
		Sealed,
		GlueLoading,
		GlueReady,
		GlueSealed,
		Taked,
		Taked2,
		Fore,
		Play,
		Pause,
		Finish,
		Complete,
	}

	/// <summary>State of a player's preparation of its next file.</summary>
	public enum PrepState { None, Busy, Ready, Error }

	/// <summary>Which player prepares: the background (video) one or the sound one.</summary>
	public enum PrepEnum { None, Back, Sound }

	/// <summary>The sound beside a movie: none asked (silence), no satellite found, a .wav, .a1, or .a1 and .a2.</summary>
	public enum WavModeEnum { None, No, Wav, A1, A1A2 }

	public enum FileTypeEnum { Other, Movie, Picture, Sound, Schedule }

	/// <summary>What a GPI command does to its output.</summary>
	public enum GpiEnum { On, Off, Pulse }

	/// <summary>State of a RPM/PostPlay fragment, from its capture flags.</summary>
	public enum RpmState { Future, Capture, Ready, Broken, RedBroken, Error }

	/// <summary>State of a title object on the title engine.</summary>
	public enum TObjStatusEnum { None, Preparing, Starting, Running, Stopping, Stopped }
}
