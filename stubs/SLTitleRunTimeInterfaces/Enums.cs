// Stand-in for the video-player engine's interface library: the enums its players, live lines
// and title objects use.
using System;

namespace SLTitleRunTimeInterfaces
{
	public enum SLTMVPVideoLineType
	{
		SLTMVPVideo_NoLive, SLTMVPVideo_Live1, SLTMVPVideo_Live2, SLTMVPVideo_Live3, SLTMVPVideo_Live4,
		SLTMVPVideo_Live5, SLTMVPVideo_Live6, SLTMVPVideo_Live4Aux1, SLTMVPVideo_Live4Genlock
	}

	public enum SLTMVPAudioVolumeType
	{
		SLTMVPAudio_None, SLTMVPAudio_OutputVolume, SLTMVPAudio_LiveVideo1, SLTMVPAudio_LiveVideo2,
		SLTMVPAudio_LiveVideo3, SLTMVPAudio_LiveVideo4, SLTMVPAudio_LiveVideo5, SLTMVPAudio_LiveVideo6,
		SLTMVPAudio_LiveAux1
	}

	public enum SLTMVPAudioFileType
	{
		SLTMVPAudioFile_Silence, SLTMVPAudioFile_Wav, SLTMVPAudioFile_WavA1, SLTMVPAudioFile_WavA1A2
	}

	public enum SLTMPreloadStatus
	{
		SLTMPreloadNone, SLTMPreloadBusy, SLTMPreloadReady, SLTMPreloadStarting, SLTMPreloadPlay, SLTMPreloadError
	}

	public enum SLTMVideoPlayerPrepareState
	{
		SLTMVideoPlayerPreparedVideo, SLTMVideoPlayerPreparingVideo, SLTMVideoPlayerInTransition, SLTMVideoPlayerWasError
	}

	public enum SLTMPlaybackState
	{
		SLTMPlaybackStopped, SLTMPlaybackPlaying, SLTMPlaybackStopOnError
	}

	/// <summary>The tracks a title task holds (flags).</summary>
	[Flags]
	public enum EMediaPresent
	{
		None = 0, VideoTrackPresent = 1, AudioTracksPresent = 2, AlphaTrackPresent = 4
	}
}
