/*
 * Keeps the on-air playback state for one output device on top of SLTMPlayback. Four AirPlayItem
 * pools hold what is on screen: back video, sound, titles, and a Pause pool for waits and
 * title-object commands. GetTime samples the clock and must run before any method that reads
 * CurrentTime. Playlist items then go through CheckItemFull, CanPrepare/StartPrepare/TestPrepare,
 * CanSeal/Seal and Take, which routes each item to its pool. Tick advances the pools, drives the
 * watchdog and status label, and polls GPI and title waits. Every visible change bumps
 * ChangeCount, and play reports are written as XML through Log.Report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml.Linq;

using Common;

using EvveVex;
using DrateBex;
using DrateBex.ComWrappers;

namespace DalriFen {
	/// <summary>
	/// Derives from SLTMPlayback, so names such as Target, TBack, TWav, TFore, EnBack, DeclFore,
	/// CalcBack and SealVideo used below come from that base class.
	/// </summary>
	public class AirPlayer : SLTMPlayback {

		// сетки и локальные настройки
		static SetsGeneral Sets = Settings.Instance.General;
		static SetsTime SetsT = Settings.Instance.Time;

		// подготовка бэка
		static TBackPrep BackPrep = new TBackPrep();

		// состояние
		public int ChangeCount;
		/// <summary>
		/// Environment.TickCount value that matches CurrentTime at the last clock sample.
		/// GetTime(int) uses it to turn any later tick count into wall time.
		/// </summary>
		public int TickCount;
		/// <summary>
		/// Counts clock samples taken before drift checking starts. GetTime compares times only
		/// once this passes 2, and RestoreState resets it to 0.
		/// </summary>
		public int FirstTicks;
		public bool Paused;
		public bool LastLine;
		public bool Show;
		public bool Logo;
		public bool Titling;
		public bool Restore;
		public bool InTitleConfig;
		public bool DogActive;
		/// <summary>
		/// Set by Take while not restoring. The next Tick sends the titling-on message and clears
		/// the flag, so the message goes out after the take has finished.
		/// </summary>
		public bool NeedTitleMessOn;

		// Пулы итемов
		public AirPlayItem Video;
		public AirPlayItem Sound;
		public AirPlayItem Title;
		public AirPlayItem Pause;
		/// <summary>
		/// Pool that received the most recent Take2. It starts as Video.
		/// </summary>
		public AirPlayItem LastTake;

		/// <summary>
		/// Set by Tick to the item a GPI wait came from when the wait fails or times out and
		/// Pause.SkipBlock is set. It is only written here.
		/// </summary>
		public AirItem SkipRequest;

		// Продолжительность эффектов
		public TimeSpan LogoFadeDuration;
		public TimeSpan BackFadeDuration;

		// Система времени
		public DateTimeOffset CurrentTime;
		/// <summary>
		/// While paused, this is the current time plus TimePauseDelay. Otherwise it never moves
		/// backwards, because GetTime keeps the maximum of it and CurrentTime.
		/// </summary>
		public DateTimeOffset CurrentPauseTime;
		public DateTimeOffset RestoreCurrentTime;
		/// <summary>
		/// Raw clock reading after test-time offset and the TimeLimit clamp. While Restore freezes
		/// CurrentTime it keeps the last real sample, which Take uses to decide whether restored
		/// title objects are still running.
		/// </summary>
		public DateTimeOffset TrueCurrentTime;
		/// <summary>
		/// GetTime only shifts the pools on a detected clock jump when the new time is later than
		/// this value. It starts at MinValue, so shifting is allowed by default.
		/// </summary>
		public DateTimeOffset ShiftBlockTime;

		// Минимальный и текущий таймаут сторожевого таймера
		public int MinimalDogTimeout;
		/// <summary>
		/// In whole seconds. KickTheDog keeps it at least 1 and at least MinimalDogTimeout, and
		/// Tick multiplies it by 1000 before passing it to the base class.
		/// </summary>
		public int DogTimeout; 
		/// <summary>
		/// Last timeout passed to SetWatchDogTimeout, in milliseconds, together with the tick count
		/// when it was set. Both are used to detect that the next call came later than that
		/// timeout.
		/// </summary>
		int LastDogTimeout;
		int LastDogTimeoutTicks;
		
		// Замороженное время
		public bool TestTime;
		public bool TestTimeStarting;
		public bool TestTimeStopping;
		DateTimeOffset TestTimeStart;
		/// <summary>
		/// Difference between the requested test start and the real clock, fixed when test mode
		/// starts. GetTime adds it to every later reading.
		/// </summary>
		TimeSpan TestTimeOffset;

		// Уведомления на видео сервер в момент смены видео или закрытия видео в бэкграунде
		public StringBuilder BackNotifyBuf;
		/// <summary>
		/// Search entries gathered by AddSearchNotify. BackNotify sends them along with
		/// BackNotifyBuf and then clears both.
		/// </summary>
		List<NameValueParam> BackNotifySearch;

		// сервер заголовков
		SLTMTitleFace TitleFace;

		// нотификации FDExternControl
		FDExtStatusReporting StatusReporting;

		// Гашение лого, бэка, громкостей
		int LogoFadeTicks;
		int BackFadeTicks;
		/// <summary>
		/// Tick count of the last volume change for each of the sources 0..7, or 0 when none is
		/// pending. Tick logs a volume once 500 ms after its last change.
		/// </summary>
		int[] VolumeTicks = new int[8];

		// Ограничение даты/времени снизу. Ранние даты по некоторым причинам вызывают всякие косяки...
		public static DateTimeOffset TimeLimit = new DateTimeOffset( 1900, 1, 1, 0, 0, 0, TimeSpan.Zero );

		// кэш звука
		int PlayVolume = 0; 
		/// <summary>
		/// PlayVolume and PlayMute cache the source-0 values. Mute(0) and Volume(0) answer from
		/// this cache instead of the base class.
		/// </summary>
		bool PlayMute = false;

		// состояния подготовок
		public PrepState BackPrepareState = PrepState.None;
		public PrepState ForePrepareState = PrepState.None;
		public PrepState SoundPrepareState = PrepState.None;

		DateTimeOffset LastPrepare;
		bool Alarm;
		/// <summary>
		/// Marks that the status label must be rebuilt. TeleTick clears it after sending.
		/// </summary>
		bool TeleChanged;
		string FirstFrameLabel;
		string NextLabel;
		string NextStatus;
		DateTimeOffset LastTeleSend;
		/// <summary>
		/// CurrentTime of the last CheckEngine call. Tick uses it to run the check at most once per
		/// second.
		/// </summary>
		DateTimeOffset LastEngineCheck;

		static TransString mTimeChange = "#mTimeChange#Time change detected: expected ({0}), actual ({1}";
		static TransString mTimeBreak = "#mTimeBreak#Time break detected: past ({0}), current ({1})";

		public static TransString mNoDevice = "#TitleNoDevice#Title project is not loaded because video device is not valid";
		public static TransString mNoFore = "#TitleNoFore#Title project is not loaded because foreground (title) server is disabled";

		static TransString pErr = "#playback interrupted";
		static TransString pWarn = "#playback is not completed";

		/// <summary>
		/// A new player starts paused, with nothing shown, a 2-second watchdog and empty pools.
		/// CurrentTime is MinValue until the first GetTime call.
		/// </summary>
		public AirPlayer() {
			Video = new AirPlayItem() { ItemName="Video" };
			Sound = new AirPlayItem() { ItemName="Sound" };
			Title = new AirPlayItem() { ItemName="Title" };
			Pause = new AirPlayItem() { ItemName="Pause" };
			ChangeCount = 0;

			Paused = true;
			LastLine = false;
			Show = false;
			LogoFadeDuration = TimeSpan.Zero;
			BackFadeDuration = TimeSpan.Zero;

			CurrentTime = DateTimeOffset.MinValue;
			
			Logo = false;
			Restore = false;

			// Video is the default LastTake, so it is never null before the first take.
			LastTake = Video;

			ShiftBlockTime = DateTimeOffset.MinValue;

			SkipRequest = null;

			InTitleConfig = false;

			TitleFace = SLTMTitleFace.Instance;
			StatusReporting = FDExtStatusReporting.Instance;

			DogTimeout = 2;

			BackNotifyBuf = new StringBuilder();
			BackNotifySearch = new List<NameValueParam>();
		}

		public void Init() {
			// Copies whatever CurrentTime holds. Called before any GetTime, this sets every pool
			// start to DateTimeOffset.MinValue.
			Video.StartTime = CurrentTime;
			Sound.StartTime = CurrentTime;
			Title.StartTime = CurrentTime;
			Pause.StartTime = CurrentTime;

			StatusReporting.Init();
		}

		public void Close() {
			// Blanks the external status label and alarm before the base device closes.
			TeleClear();
			base.Close();
		}

		// сначала надо вызывать GetTime с нужным аргументом

		public DateTimeOffset GetTime( bool always = false ) {
			// While Restore is set, time is frozen at CurrentTime unless always is true;
			// RestoreState passes true to leave that mode. Otherwise the time comes from the time
			// server, or from the device when it is a time source (fake), or from the local clock.
			// It is then clamped to TimeLimit, drift-checked, and stored.
			if( Restore && !always ) { 
				CurrentPauseTime = CurrentTime;
				return CurrentTime; 
			} else {
				// получаем время
				bool fake = false;
				// Local tick count by default. The time-server and device paths overwrite it with
				// the tick count that belongs to their reading, so the drift checks compare
				// matching pairs.
				int ticks = Environment.TickCount;
				if( SetsT.UseTimeServer.Val ) {
					SLTimeServer.Instance.GetTime( out TrueCurrentTime, out ticks ); 
				} else if( Valid && Target.IsTimeSource ) { 
					Target.GetSourceTime( out TrueCurrentTime, out ticks ); 
					fake = true;
				} else TrueCurrentTime = DateTimeOffset.Now;

				// и обрежем
				TrueCurrentTime = TrueCurrentTime.Maxv( TimeLimit );

				// первые 3 тика игнорируем
				bool b = FirstTicks > 2 && CurrentTime > DateTimeOffset.MinValue + TimeSpan.FromDays( 1000 );
				// b stays false for the first three samples and while CurrentTime is still near
				// MinValue. All four drift checks below are skipped in that case.
				if( !b ) FirstTicks++;

				// а тут мы врём о времени
				if( TestTime ) {
					// Test mode turns off the drift checks and makes the anchor be set even on a
					// device time source. The first call after StartTestTime fixes the offset so
					// that this reading becomes TestTimeStart.
					fake = false;
					b = false;
					if( TestTimeStarting ) {
						// Example: requested start 10:00:00 with a real clock of 15:30:00 gives an
						// offset of -5.5 h, which every later reading in test mode gets added.
						TestTimeOffset = TestTimeStart - TrueCurrentTime;
						TestTimeStarting = false;
						Log.MessTime( TrueCurrentTime, SM.New + "Test time mode start at" - TestTimeStart );
						ChangeCount++;
						TrueCurrentTime = TestTimeStart;
					} else if( TestTimeStopping ) {
						// On stop, the real clock reading is kept for this sample with no offset,
						// so time jumps back to real time at once.
						TestTimeStopping = TestTime = false;
						Log.MessTime( TrueCurrentTime, "Test time mode stopped");
						ChangeCount++;
					} else TrueCurrentTime += TestTimeOffset;
				}

				if( b ) {
					// если время сервера расходится с ожидаемым на кучу секунд
					DateTimeOffset time0 = CurrentTime + TimeSpan.FromMilliseconds( ticks - TickCount );
					// Expected time is the last CurrentTime plus the elapsed ticks. Example: last
					// sample 12:00:00.000 at tick 1000, now tick 1500, so 12:00:00.500 is
					// expected; a reading of 12:00:06 is more than 5 s ahead, so it is logged and
					// all four pools are re-timed to the new clock.
					if( TrueCurrentTime + TimeSpan.FromSeconds( 5 ) < time0 || TrueCurrentTime > time0 + TimeSpan.FromSeconds( 5 ) ) {
						TransString s = mTimeChange.Format( time0.SsString(), TrueCurrentTime.SsString() );
						Log.Mess( s.Default );
						// Pools are not re-timed during Restore, or while the clock is still
						// before ShiftBlockTime.
						if( !Restore && TrueCurrentTime > ShiftBlockTime ) {
							Common.Trace.WriteLine( s );
							Video.TickShift( TrueCurrentTime );
							Sound.TickShift( TrueCurrentTime );
							Title.TickShift( TrueCurrentTime );
							Pause.TickShift( TrueCurrentTime );
						}
					}
				}

				// если время сервера расходится с ожидаемым больше допустимого
				if( b ) {
					DateTimeOffset time0 = CurrentTime + TimeSpan.FromMilliseconds( ticks - TickCount );
					// Same comparison against the configurable limits TimeChangeLess and
					// TimeChangeMore. It only raises a user warning and changes no state.
					if( TrueCurrentTime + SetsT.TimeChangeLess.Val < time0 || TrueCurrentTime > time0 + SetsT.TimeChangeMore.Val ) {
						TransString s = mTimeChange.Format( time0.SecString(), TrueCurrentTime.SecString() );
EvveVex.NotifyWindow.Warning( s );
					}
				}

				// Сохраняем тики
				TickCount = ticks;

				// Time-break check against the previous sample itself, not the tick-based
				// estimate: it logs a step back of more than 0.5 s or a step forward of more than
				// 60 s since the last call.
				if( b && ( TrueCurrentTime + TimeSpan.FromSeconds( 0.5 ) < CurrentTime || TrueCurrentTime > CurrentTime + TimeSpan.FromSeconds( 60 ) ) ) {
					TransString s = mTimeBreak.Format( CurrentTime.MsString(), TrueCurrentTime.MsString() );
					Log.Mess( s.Default );
				}

				// Configurable version of the time-break check. It shows a warning only.
				if( b && ( TrueCurrentTime + SetsT.TimeBreakLess.Val < CurrentTime || TrueCurrentTime > CurrentTime + SetsT.TimeBreakMore.Val ) ) {
					TransString s = mTimeBreak.Format( CurrentTime.MsString(), TrueCurrentTime.MsString() );
EvveVex.NotifyWindow.Warning( s );
				}


				CurrentTime = TrueCurrentTime;
				// The device anchor is skipped when the time came from the device itself.
				if( !fake ) Target.SetAnchorTime( CurrentTime, TickCount );

				// CurrentTime has to be updated before this line, because both branches derive
				// from it.
				CurrentPauseTime = Paused ? CurrentTime + TimePauseDelay() : CurrentPauseTime.Maxv( CurrentTime );
				return CurrentTime;
			}
		}

		public TimeSpan TimePauseDelay() {
			// Engine delay is taken as seconds. Example: an engine delay of 0.2 gives a 0.3 s
			// pause lead.
			return TimeSpan.FromSeconds( 0.1 + Target.GetEngineDelay() );
		}

		public DateTimeOffset GetTime( int ticks ) {
			// Converts a tick count to wall time relative to the last sample. Example: TickCount
			// 5000 and ticks 5250 give CurrentTime + 250 ms. The result is only as fresh as the
			// last GetTime call.
			return CurrentTime + TimeSpan.FromMilliseconds( ticks - TickCount );
		}

		public void StartTestTime( DateTimeOffset from ) {
			// Only raises flags; the offset is computed by the next GetTime call.
			TestTimeStart = from;
			TestTime = TestTimeStarting = true;
		}

		public void StopTestTime() {
			// Has no effect unless test mode is on, since TestTimeStopping copies TestTime.
			TestTimeStopping = TestTime;
		}

		public bool SetDevice( string category, string device, string username, bool back, int backmb, int fifo, bool fore, int foremb, bool report, bool separate ) {
			// Before the device changes, the open reports are closed at the current time and all
			// pools are emptied and paused. A failing base.SetDevice therefore still leaves the
			// player stopped.
			TeleClear();
			GetTime( false );
			FinishReport( Video, TimeSpan.Zero, CurrentTime, false );
			FinishReport( Sound, TimeSpan.Zero, CurrentTime, false );
			FinishReport( Title, TimeSpan.Zero, CurrentTime, false );
			Video.SetNone();
			Sound.SetNone();
			Title.SetNone();
			Pause.SetNone();
			SetPause( true, true );

			ChangeCount++;

			StatusReporting.Name = device;

			if( !base.SetDevice( category, device, username, back, backmb, fifo, fore, foremb, report, separate ) ) return false;

			if( fore ) {
				// The title server is only started when a foreground server is requested and it is
				// not already connected.
				if( !TitleFace.Connected ) TitleFace.Init();
			}

			return true;
		}

		public new void SetVLines( bool egl, bool l1, bool l2, bool l3, bool l4, bool l5, bool l6, bool aux ) {
			base.SetVLines( egl, l1, l2, l3, l4, l5, l6, aux );
			ChangeCount++;
		}

		public new void ConfigureVLine( int num, Window parent ) {
			base.ConfigureVLine( num, parent );
			ChangeCount++;
		}

		public new void ResetInputSettings() {
			base.ResetInputSettings();
			ChangeCount++;
		}

		public new void SetLiveSet( string value ) {
			base.SetLiveSet( value );
			ChangeCount++;
		}

		public new void SetAux( bool on ) {
			base.SetAux( on );
			ChangeCount++;
		}

		public new void SetALine( int src, int index ) {
			base.SetALine( src, index );
			ChangeCount++;
		}

		public new bool Mute( int src ) {
			// Source 0 answers from the local cache that SetMute and SetVolume keep; any other
			// source asks the base class.
			return src == 0 ? PlayMute : base.Mute( src );
		}

		public new void SetMute( int src, bool mute ) {
			// Source 0 is also forwarded to the title server, so title audio follows the main mute
			// and volume.
			base.SetMute( src, mute );
			if( src == 0 ) {
				TitleFace.SetMute( mute );
				PlayMute = mute;
			}
			ChangeCount++;
		}

		public new int Volume( int src ) {
			return src == 0 ? PlayVolume : base.Volume( src );
		}

		public new void SetVolume( int src, int volume ) {
			base.SetVolume( src, volume );
			if( src == 0 ) {
				TitleFace.SetVolume( volume );
				PlayVolume = volume;
			}
			ChangeCount++;
			// ChangeCount is bumped before this range check, so an out-of-range source still
			// counts as a change but starts no delayed log entry.
			if( src < 0 || src > 7 ) return;
			VolumeTicks[src] = Environment.TickCount;
		}

		public new void SetDefaultPict( int num, string filename ) {
			base.SetDefaultPict( num, filename );
			ChangeCount++;
		}

		public new void PrepareVideoThrough( int num ) {
			base.PrepareVideoThrough( num );
			ChangeCount++;
		}

		public void SwitchVideoThrough( int num ) {
			PrepareVideoThrough( num );
			// Only prepares the input unless the Video pool is playing a live input. Then the new
			// channel is switched in with the back fade without starting a new report.
			if( !Video.Play() || Video.Cmd != CmdEnum.Video ) return;
			Video.Channel = num;
			CalcBack( CurrentTime, BackFadeDuration );
			SealVideo();
			ChangeCount++;
			TeleChanged = true;
		}

		public void SetVideoThrough( int num ) {
			// Channel 0 means the input that is already prepared. Unlike SwitchVideoThrough, this
			// closes the previous video report, takes the input into the Video pool, pauses, and
			// arms the watchdog.
			if( num == 0 ) num = PreparedVideo;
			GetTime( false );
			FinishReport( Video, BackFadeDuration, CurrentTime, false );
			Video.SetNow( CmdEnum.Video, num, BackFadeDuration, CurrentTime );
			if( Settings.Instance.General.StopSoundOnInput.Val ) {
				FinishReport( Sound, TimeSpan.Zero, CurrentTime, false );
				Sound.SetNone();
			}
			StartReport( Video );
			SetPause( true, true );
			Show = true;
			DogActive = true;
			CalcBack( CurrentTime, BackFadeDuration );
			PrepareVideoThrough( num );
			SealVideo();
			// When no sound item is playing, the back's own sound is stopped.
			if( !Sound.Play() ) StopWav( TBack );
			ImmBackNotify();
			ChangeCount++;
			TeleChanged = true;
		}
		
		public void SetVideoDefault( int num ) {
			// Only default pictures 1 and 2 are accepted, and each one only when its EnDef flag is
			// set; anything else returns without change.
			if( ( num != 1 || !EnDef1 ) && ( num != 2 || !EnDef2 ) ) return;
			GetTime( false );
			FinishReport( Video, BackFadeDuration, CurrentTime, false );
			Video.SetNow( CmdEnum.Def, num, BackFadeDuration, CurrentTime );
			StartReport( Video );
			SetPause( true, true );
			Show = true;
			DogActive = true;
			CalcBack( CurrentTime, BackFadeDuration );
			SealDefault( num - 1 );
			ImmBackNotify();
			ChangeCount++;
			TeleChanged = true;
		}

		public int GetVideoThrough() {
			// 0 means the Video pool is not showing a live input. GetVideoDefault uses the same
			// convention for default pictures.
			return Video.Cmd == CmdEnum.Video ? Video.Channel : 0;
		}

		public int GetVideoDefault() {
			return Video.Cmd == CmdEnum.Def ? Video.DefaultId : 0;
		}

		public void SoundStop() {
			FinishReport( Sound, TimeSpan.Zero, GetTime( false ), false );
			Sound.SetNone();
			SetPause( true, true );
			// Sound is cut with a 0.1 s fade computed from the time sampled by the GetTime call in
			// FinishReport.
			CalcWav( CurrentTime, TimeSpan.FromSeconds( 0.1 ) );
			StopWav( TWav );
			ChangeCount++;
		}

		public void TitleStop() {
			FinishReport( Title, TimeSpan.Zero, GetTime( false ), false );
			Title.SetNone();
			CalcFore( CurrentTime, LogoFadeDuration );
			ChangeCount++;
		}

		public void VideoStop() {
			// Marks the Video pool idle without SetNone, then turns off titles and logo, stops the
			// back and stops the sound, which also pauses.
			Video.State = StateEnum.None;
			SetTitling( false, true );
			SetLogo( false );
			StopBack();
			SoundStop();
		}

		//

		public void SetLogo( bool on ) {
			// Title object 0 is the logo in TitleFace. It is faded on or off with
			// LogoFadeDuration.
			Logo = on;
			ChangeCount++;
			if( on ) 
				TitleFace.SetTitleObjOn( 0, true, LogoFadeDuration );
			else
				TitleFace.AbortTitleObj( 0, LogoFadeDuration );
		}

		public void SetTitling( bool on, bool hard = false ) {
			// Turning titling off also stops the Title pool through TitleStop before the title
			// server is disabled.
			Titling = on;
			if( !on ) {
				TitleStop();
				//F19123 Унищтожение надписи (не логотипа) при переходе на включённые титры... но только если её осталось меньше кадра...
				if( Pause.IsTObj() && Pause.EditDuration() && Pause.Remains < TimeSpan.FromMilliseconds(40) ) Pause.SetNone();
			}
			ChangeCount++;
			TitleFace.SetEnable( on, LogoFadeDuration, hard );
		}

		public void SetLogoFadeDuration( TimeSpan duration ) {
			LogoFadeDuration = duration;
			ChangeCount++;
			// LogoFadeTicks and BackFadeTicks delay the log entry: Tick writes the fade once it
			// has been unchanged for 500 ms.
			LogoFadeTicks = Environment.TickCount;
		}

		public void SetBackFadeDuration( TimeSpan duration ) {
			BackFadeDuration = duration;
			ChangeCount++;
			BackFadeTicks = Environment.TickCount;
		}

		public void SetPause( bool on, bool clear = true ) { // включает или отключает, пытается создать ожидание
			Paused = on;
			ChangeCount++;
			// Pausing clears the Pause pool unless clear is false, so a pending wait cannot
			// outlast the operator pause.
			if( on & clear ) {
				Pause.SetNone();
			}
		}

		public TimeSpan Remains() {
			TimeSpan remains = TimeSpan.Zero;
			// Longest remaining time among the pools that are playing and still waiting for their
			// duration. The Pause value is capped at its own duration. Example: Video 10 s left
			// and Sound 12 s left with WaitDuration off gives 10 s.
			if( Video.Play() && Video.WaitDuration ) remains = remains.Maxv( Video.Remains );
			if( Sound.Play() && Sound.WaitDuration ) remains = remains.Maxv( Sound.Remains );
			if( Title.Play() && Title.WaitDuration ) remains = remains.Maxv( Title.Remains );
			if( Pause.Play() && Pause.WaitDuration ) remains = remains.Maxv( Pause.Remains.Minv( Pause.Duration ) );
			return remains;
		}

		public TimeSpan RemainsAll() {
			TimeSpan remains = TimeSpan.Zero;
			// Same as Remains but ignores WaitDuration. Take2 uses it to predict when everything
			// on air ends.
			if( Video.Play() ) remains = remains.Maxv( Video.Remains );
			if( Sound.Play() ) remains = remains.Maxv( Sound.Remains );
			if( Title.Play() ) remains = remains.Maxv( Title.Remains );
			if( Pause.Play() ) remains = remains.Maxv( Pause.Remains.Minv( Pause.Duration ) );
			return remains;
		}

		public bool RemainsItem( AirItem item, out TimeSpan remains, out TimeSpan duration ) {
			remains = duration = TimeSpan.Zero;
			// The item is matched by reference against the source item of the Video, Sound and
			// Pause pools. When the matching pool is no longer playing, an item still marked Play
			// is set back to None.
			if( item == null ) return false;
			else if( Video.TookFrom == item ) {
				duration = Video.Duration;
				if( Video.Play() ) remains = Video.Remains;
				else if( item.State == StateEnum.Play ) item.State = StateEnum.None;
				return true;
			} else if( Sound.TookFrom == item ) {
				duration = Sound.Duration;
				if( Sound.Play() ) remains = Sound.Remains;
				else if( item.State == StateEnum.Play ) item.State = StateEnum.None;
				return true;
			} else if( Pause.TookFrom == item ) {
				duration = Pause.Duration;
				if( Pause.Play() ) remains = Pause.Remains.Minv( Pause.Duration );
				else if( item.State == StateEnum.Play ) item.State = StateEnum.None;
				return true;
			} else {
				// An item that no pool holds cannot be playing, so a stale Play state is cleared
				// and false is returned.
				if( item.State == StateEnum.Play ) item.State = StateEnum.None;
				return false;
			}
		}

		//

		public void NoWaitDuration() {
			// After this, Remains ignores every pool; RemainsAll still counts them.
			Video.WaitDuration = false;
			Sound.WaitDuration = false;
			Title.WaitDuration = false;
			Pause.WaitDuration = false;
		}

		//

		public bool TitleNoDevice() {
			// Title projects need a valid device, an enabled back when a back is declared, and an
			// enabled foreground.
			return !Valid || ( DeclBack && !EnBack ) || !EnFore;
		}

		public TransString TitleNoDeviceText() {
			// A declared foreground means the device is the cause; otherwise the foreground itself
			// is disabled.
			return DeclFore ? mNoDevice : mNoFore;
		}

		//

		public void SetTitleConfig( string file, string logo, bool warnings, int zorder ) {
			Log.Mess( SM.New + "Set title config " + file );
			if( TitleNoDevice() ) {
				Log.Mess( TitleNoDeviceText().Default );
				if( warnings || ReportErrors ) NotifyWindow.Error( TitleNoDeviceText() );
			}
			// InTitleConfig is true only while SetProject runs, and warnings are enabled only for
			// that call.
			InTitleConfig = true;
			TitleFace.SetWarnings( warnings );
			if( !TitleFace.SetProject( file, logo, Target, zorder ) ) TitleFace.Error.NotifyLastError();
			InTitleConfig = false;
			TitleFace.SetWarnings( false );
			// After a project load, titling and logo state are re-applied with no fade, and a
			// Pause holding a title object is dropped because the objects may have changed.
			TitleFace.SetEnable( Titling, TimeSpan.Zero, false );
			SetLogo( Logo );
			if( Pause.IsTObj() ) Pause.SetNone();
		}

		public List<string> GetTObjList( bool logo ) {
			return TitleFace.GetTObjList( logo );
		}

		public List<string> GetTObjListFiltered( string filter ) {
			return TitleFace.GetTObjListFiltered( filter );
		}

		public bool CheckTitleName( string name ) {
			return TitleFace.CheckTitleName( name );
		}

		public bool CheckTitleNames( string names ) {
			return TitleFace.CheckTitleNames( names );
		}

		public bool CheckTitleObj( int n ) {
			return TitleFace.CheckTitleObj( n );
		}

		public void SetTitleObjName( int n, string name ) {
			// The logo object is switched off before it is renamed and back on afterwards only if
			// Logo is set, both with no fade.
			if( n == 0 ) TitleFace.SetTitleObjOn( 0, false, TimeSpan.Zero );
			TitleFace.SetTitleObjName( n, name );
			if( n == 0 && Logo ) TitleFace.SetTitleObjOn( 0, true, TimeSpan.Zero );
		}

		public void SetTitleObjTask( int n, string name, bool report, TimeSpan duration ) {
			TitleFace.SetTitleObjTask( n, name, report, duration );
		}

		public void SetTitleNameTask( string id, string name, bool report, TimeSpan duration ) {
			TitleFace.LoadTask( id, name, report, duration );
			// If the Pause pool is waiting on this target, its remaining time is rebuilt from the
			// newly loaded task.
			if( Pause.Play() && id == Pause.Target ) {
				Pause.SetNowTitle( name, id, TObjRemains( id ), GetTime( false ) );
			}
		}

		public TObjFace FindTitleName( string name ) {
			return TitleFace.Find( name );
		}

		public TObjFace GetTitleObj( int n ) {
			return TitleFace.GetTitleObj( n );
		}

		public bool IsTitleObjLogotype( string name ) {
			return TitleFace.IsTitleObjLogotype( name );
		}

		public void SetTitleObjOn( int n, bool on ) {
			TitleFace.SetTitleObjOn( n, on, LogoFadeDuration );
		}

		public void AbortTitleObj( int n ) {
			TitleFace.AbortTitleObj( n, LogoFadeDuration );
		}

		public void SetTitleNameOn( string id, bool on ) {
			TitleFace.SetOn( id, on, LogoFadeDuration );
		}

		public void SetTitleNamesOn( string ids, bool on ) {
			TitleFace.SetGroupOn( ids, on, LogoFadeDuration );
		}

		public void SetTitleNamesOn( string ids, bool on, TimeSpan fade ) {
			TitleFace.SetGroupOn( ids, on, fade );
		}

		public void AbortTitleName( string id ) {
			TitleFace.SetAbort( id, LogoFadeDuration );
		}

		public void AbortTitleNames( string ids ) {
			TitleFace.SetGroupAbort( ids, LogoFadeDuration );
		}

		public void AbortTitleNames( string ids, TimeSpan fade ) {
			TitleFace.SetGroupAbort( ids, fade );
		}

		public void ReloadTitleObj( int n, bool report ) {
			TitleFace.ReloadTitleObj( n, report );
		}

		public void PropertiesTitleObj( int n, IntPtr hwnd ) {
			TitleFace.PropertiesTitleObj( n, hwnd );
		}

		public bool GetTitleObjProperties( int n ) {
			TObjFace tobj = GetTitleObj( n );
			return tobj != null && tobj.Properties;
		}

		public string GetTitleObjName( int n ) {
			TObjFace tobj = GetTitleObj( n );
			return tobj == null ? null : tobj.Name;
		}

		public bool GetTitleObjOn( int n ) {
			TObjFace tobj = GetTitleObj( n );
			return tobj != null && tobj.On;
		}

		public void InvertTitleObjOn( int n ) {
			TObjFace tobj = GetTitleObj( n );
			if( tobj == null ) return;
			SetTitleObjOn( n, !tobj.On );
		}

		public TimeSpan TObjRemains( string name ) {
			TObjFace tobj = FindTitleName( name );
			// Zero for an unknown object or while restoring. Otherwise at least 0.1 s, so a
			// running object never reports as finished early; for example a rest of 0.04 s becomes
			// 0.1 s.
			if( tobj == null || Restore ) return TimeSpan.Zero;
			if( tobj.RestTime == TimeSpan.Zero ) return TimeSpan.Zero; // Предварительно загруженные жэпэги выдают ревайнд = 0...
			return tobj.RestTime.Maxv( TimeSpan.FromSeconds(.1) );
		}

		public TimeSpan TObjWaitRemains( string name, out bool play, out TimeSpan d ) {
			TObjFace tobj = FindTitleName( name );
			// Outputs are reset first so every early return leaves play false and d zero. Looping
			// objects and objects of zero duration give 0 without reporting play.
			play = false;
			d = TimeSpan.Zero;
			if( tobj == null || Restore ) return TimeSpan.Zero;
			if( tobj.Loop ) return TimeSpan.Zero;
			if( tobj.Duration == TimeSpan.Zero ) return TimeSpan.Zero; // Предварительно загруженные жэпэги выдают длительность = 0... а эффекты выдают -1 игнорируем до запуска
			// play and d are set before the On check, so an object that is off still reports
			// whether it runs and how long it is, while the wait time returned is 0.
			play = tobj.Run || tobj.Stopping;
			d = tobj.Duration;
			if( !tobj.On ) return TimeSpan.Zero;
			if( tobj.RestTime == TimeSpan.Zero ) return TimeSpan.Zero;
			if( tobj.Stopping && tobj.Status == TObjStatusEnum.Stopped ) return TimeSpan.Zero;
			return tobj.RestTime.Maxv( TimeSpan.FromSeconds(.1) );
		}

		public bool CheckItemFull( AirItem item, bool file, out bool rpmchanged ) { 
			rpmchanged = false;
			string prep = null;
			// During Restore an item that was already checked keeps its last result without
			// re-checking.
			if( Restore && item.IsChecked ) return !item.ErrNoWarn();
			StateEnum state = item.CheckState;
			// Invalid is a placeholder: cases set Error or Warning over it, and at the end it
			// becomes None for a checked item or the previous state otherwise. A case that returns
			// false early leaves the placeholder in place.
			item.CheckState = StateEnum.Invalid;
			if( item.File == null ) item.IsChecked = true;
			switch( item.Cmd ) {
			case CmdEnum.GpiShout:
			case CmdEnum.GpiWaitShout:
				string title;
				TimeSpan timeout;
				// For GPI commands the title and timeout come from the GPI manager; only a waiting
				// command keeps the timeout as its duration.
				if( !CheckGpiCommand( item.GpiId, item.Cmd == CmdEnum.GpiWaitShout, item.GpiWhat, out title, out timeout ) ) return false;
				if( item.Cmd != CmdEnum.GpiWaitShout ) timeout = TimeSpan.Zero;
				item.Title = title;
				item.SetFileDuration( timeout );
				break;
			case CmdEnum.RPM:
				if( !DeclBack ) return false;
				if( item.Rpm == null ) return false;
				// rpmchanged reports whether the remote clip changed. RpmRepeat is set when the
				// clip has already been played.
				rpmchanged = item.Rpm.Changed();
				item.RpmRepeat = item.Rpm.WasPlayed != 0;
				if( !item.Rpm.Valid ) { item.ErrorText = item.Rpm.ErrorText; return false; }
				if( item.Rpm.State == RpmState.Error ) { item.CheckState = StateEnum.Error; item.ErrorText = item.Rpm.ErrorText; return false; }
				item.Duration = item.Rpm.Duration;
				break;
			case CmdEnum.Def:
				if( !DeclBack ) return false;
				if( item.DefaultId == 1 && DeclDef1 ) break;
				if( item.DefaultId == 2 && DeclDef2 ) break;
				return false;
			case CmdEnum.Video:
				if( !DeclBack ) return false;
				// Channel 1 is also accepted while the input is locked, even when it is not
				// declared.
				if( item.Channel == 1 && ( Decl1 || InputLocked ) ) break;
				if( item.Channel == 2 && Decl2 ) break;
				if( item.Channel == 3 && Decl3 ) break;
				if( item.Channel == 4 && Decl4 ) break;
				if( item.Channel == 5 && Decl5 ) break;
				if( item.Channel == 6 && Decl6 ) break;
				return false;
			case CmdEnum.Pict:
			case CmdEnum.Film:
			case CmdEnum.Sound:
				if( item.File != null ) {
					// With file checking on, a changed file that exists marks the item unchecked
					// so it is checked again.
					if( file && item.File.Changed( ref prep ) ) if( item.CheckFileExist() ) item.IsChecked = false;
					if( item.File.Error ) { item.CheckState = StateEnum.Error; item.ErrorText = item.File.ErrorText; }
					else if( item.IsChecked && item.WarningCondition() ) item.CheckState = StateEnum.Warning;
				}
				if( !DeclBack && item.Cmd != CmdEnum.Sound ) return false; // Невозможность включить заглушку или звук НЕ считать ошибкой!
				break;
			case CmdEnum.SoundOff:
				break;
			case CmdEnum.AuxOn:
			case CmdEnum.AuxOff:
				if( !DeclBack || !DeclAux ) return false;
				break;
			case CmdEnum.TitleOff:
			case CmdEnum.Title:
			case CmdEnum.TitleFilm:
			case CmdEnum.TitleScript:
				// Title commands other than TitleOff check their file the same way. All of them
				// need both the foreground and the full mode enabled.
				if( item.Cmd != CmdEnum.TitleOff && item.File != null ) {
					if( file && item.File.Changed( ref prep ) ) if( item.CheckFileExist() ) item.IsChecked = false;
					if( item.File.Error ) { item.CheckState = StateEnum.Error; item.ErrorText = item.File.ErrorText; }
				}
				if( !EnFore ) return false;
				if( !EnFull ) return false;
				break;
			case CmdEnum.TObjGroupOn:
			case CmdEnum.TObjGroupOff:
			case CmdEnum.TObjGroupAbort:
				if( !DeclFore ) return false;
				if( !CheckTitleNames( item.Target ) ) return false;
				break;
			case CmdEnum.TObjReset:
			case CmdEnum.TObjOn:
			case CmdEnum.TObjOff:
			case CmdEnum.TObjAbort:
				if( !DeclFore ) return false;
				if( !CheckTitleName( item.Target ) ) return false;
				if( IsTitleObjLogotype( item.Target ) ) return false; // !!! Погашение логотипов - через операции установки эффектов
				break;
			case CmdEnum.TObjLoad:
				if( !DeclFore ) return false;
				// The found object is stored on the item; a null TObj later selects the
				// non-preloaded load path in Take and CanPrepare.
				TObjFace tobj = FindTitleName( item.Target );
				item.TObj = tobj;
				if( tobj == null ) return false;
				if( !tobj.CanPreload ) item.TObj = null; // Старый проект, выбор из списка имён эффектов...
				// A looping object loses its fade and duration, so nothing waits for it to end.
				if( tobj.Loop ) {
					item.SetFade( TimeSpan.Zero );
					item.SetFileDuration( TimeSpan.Zero );
				}
				if( item.File != null ) {
					if( file && item.File.Changed( ref prep ) ) { item.IsChecked = false; }
					if( item.File.Error ) { item.CheckState = StateEnum.Error; item.ErrorText = item.File.ErrorText; }
				}
				break;
			case CmdEnum.TObjWait:
				if( !DeclFore ) return false;
				TObjFace tobj2 = FindTitleName( item.Target );
				if( tobj2 == null ) return false;
				if( IsTitleObjLogotype( item.Target ) ) return false;
				item.CheckState = StateEnum.Error; // Цикл почему-то - ошибка, а остальные - нет
				if( tobj2.Loop ) return false;
				item.CheckState = StateEnum.Invalid;
				break;
			case CmdEnum.MarkStart:
			case CmdEnum.MarkStop:
				// Ad marks need SCTE-35 enabled; other marks always pass.
				if( item.IsAdMark() && !EnableSCTE35 ) return false;
				break;
			}
			// A partial file error counts as an error unless the IgnorePartial setting is on.
			if( item.File != null && item.File.PartialError && !Settings.Instance.General.IgnorePartial.Val ) item.CheckState = StateEnum.Error;
			if( item.CheckState == StateEnum.Invalid ) item.CheckState = item.IsChecked ? StateEnum.None : state;
			return !item.ErrNoWarn();
		}

		//

		public void ShowFirst( AirItem item ) {
			// Shows the first frame of the next back item while nothing is on screen. It does
			// nothing during Restore, for a non-back item or for an item that is not ready.
			if( Show || Restore ) return;
			if( item == null ) return;
			if( !item.IsBack() ) return;
			if( !item.Ready() ) return;
			GetTime( false );
			FinishReport( Video, TimeSpan.Zero, CurrentTime, false );
			Video.SetNone();
			// The FirstFrame label is set before the back is recalculated with no fade and the
			// item is sealed.
			SetFirstFrame( item );
			Show = true;
			CalcBack( CurrentTime, TimeSpan.Zero );
			switch( item.Cmd ) {
			case CmdEnum.Video:
				PrepareVideoThrough( item.Channel );
				SealVideo();
				break;
			case CmdEnum.Def:
				SealDefault( item.DefaultId - 1 );
				break;
			case CmdEnum.Pict:
			case CmdEnum.Film:
			case CmdEnum.RPM:
				ShowPrepBack();
				break;
			}
			ChangeCount++;
		}

		public void Force( AirItem item = null ) {
			// Stops the pools waiting so the playlist can move on. Pause is emptied at once unless
			// it holds a title-object load.
			Video.WaitDuration = false;
			Sound.WaitDuration = false;
			Title.WaitDuration = false;
			if( Pause.Cmd == CmdEnum.TObjLoad ) Pause.WaitDuration = false; // Пауза - будем отключать в контроллере
			else Pause.SetNone();
		}

		//

		public bool CanSeal( AirItem item ) {
using( Dump.Of("AirPlayer.CanSeal") ) {
			// A back or sound item can only be sealed when its preparation is not busy and the
			// prepared start is less than 10 ms after now. Preloaded title objects only need their
			// own preparation to be not busy.
			if( item == null || !item.Ready() ) return false;
			if( item.IsBack() ) return GetPrepBack() != PrepState.Busy && TBack.Start < CurrentTime + TimeSpan.FromMilliseconds(10);
			if( item.IsSound() ) return GetPrepWav() != PrepState.Busy && TWav.Start < CurrentTime + TimeSpan.FromMilliseconds(10);
			if( item.TObj != null ) return item.TObj.GetPrepState() != PrepState.Busy;
			if( item.FreeSeal() ) return true;
}
			return false;
		}

		public void Seal( AirItem item ) {
using( Dump.Of("AirPlayer.Seal") ) {
			// Seal starts a prepared item at its StartTime. It changes nothing during Restore or
			// when the item is not ready.
			if( item == null || !item.Ready() ) return;
			if( Restore ) return;
			if( item.IsBack() ) {
				// The back timing is computed from the item's start and fade. Its FStart is copied
				// into the sub-item list so later reports and notifications line up with the
				// engine position.
				CalcBack( item.StartTime, item.FadeDuration );
				item.Items.FStart = TBack.FStart;
				switch( item.Cmd ) {
				case CmdEnum.Video:
					PrepareLive( item.Channel );
					SealVideo();
					if( Sets.StopSoundOnInput.Val ) StopWav( TBack );
					break;
				case CmdEnum.Def:
					SealDefault( item.DefaultId - 1 );
					break;
				case CmdEnum.Film:
				case CmdEnum.RPM:
				case CmdEnum.Pict:
					if( item.Cmd != CmdEnum.Pict && Sets.StopSoundOnMovie.Val ) StopWav( TBack );
					SealPrepBack();
					BackPrepareState = PrepState.Busy; // Ждём мониторами! А то вдруг не будем ждать?! Да и кэш отпустили ж!
					break;
				}
				// The item takes the start the back calculation actually produced, which can
				// differ from the one requested.
				item.StartTime = TBack.Start;
				item.State = StateEnum.Sealed;

				// When the title server wants back notifications, the buffer is restarted with
				// this back's timing and the item is appended; it is sent later by BackNotify.
				if( NeedBackNotify() ) {
					StartBackNotify();
					item.AddTo( BackNotifyBuf, null, false, null );
				}

			} else if( item.IsFore() ) {
				// Foreground items are skipped entirely while titling is off and stay unsealed.
				if( !Titling ) return;
				CalcFore( item.StartTime, item.FadeDuration );
				switch( item.Cmd ) {
				case CmdEnum.Title:
				case CmdEnum.TitleFilm:
				case CmdEnum.TitleScript:
					ForePrepareState = PrepState.Busy;
					break;
				}
				item.StartTime = TFore.Start;
				item.State = StateEnum.Sealed;
			} else if( item.IsSound() ) {
				CalcWav( item.StartTime, item.FadeDuration );
				switch( item.Cmd ) {
				case CmdEnum.SoundOff: StopWav( TWav ); break;
				case CmdEnum.Sound:
					//F20894 Попытка заглушку подстроить в соответствии с отменой механизма облегчений...
					if( Sets.ShowDefOnSound.Val ) SealDefault( TWav );
					SealPrepWav();
					SoundPrepareState = PrepState.Busy;
					break;
				}
				item.StartTime = TWav.Start;
				item.State = StateEnum.Sealed;
			} else if( item.TObj != null ) {
				if( !Titling ) return;
				// A preloaded title object is started at the item's own time and fade. Its
				// preparation is marked busy until it is reset.
				item.TObj.StartPreloaded( item.StartTime, item.FadeDuration );
				item.TObj.PrepState = PrepState.Busy;
				item.State = StateEnum.Sealed;
			} else if( item.FreeSeal() ) {
				item.State = StateEnum.Sealed;
			}
}
		}

		public void Take( AirItem item, out bool seal ) {
using( Dump.Of("AirPlayer.Take") ) {
			seal = false;
			// Waits and summaries are never taken. Outside Restore the item must also be ready,
			// sealed or glued.
			if( item.IsWait()|| item.IsSummary() || ( !Restore && !item.ReadyOrGlue() && !item.SealedOrGlue() ) ) return;
			if( EnBack ) {
				// Logo and Titles act only when set; a null value leaves the current state.
				// Messages go out only outside Restore.
				if( item.Logo == true ) {
					SetLogo( true );
					if( !Restore ) Messager.Instance.Logo( true );
				}
				else if( item.Logo == false ) {
					SetLogo( false );
					if( !Restore ) Messager.Instance.Logo( false );
				}

				if( item.Titles == true ) {
					SetTitling( true, true );
					if( !Restore ) NeedTitleMessOn = true;
				}
				else if( item.Titles == false ) {
					//F19123 Унищтожение надписи (не логотипа) при отмене титров... но только если её осталось меньше кадра...
					if( Pause.Play() && Pause.IsTObj() && Pause.EditDuration() && Pause.WaitDuration ) Pause.SetNone();
					SetTitling( false, true );
					if( !Restore ) Messager.Instance.Titling( false );
				}
			}
								
			// failtake marks the item as an error at the end. clearpause empties the Pause pool
			// after Take2 has filled it. tryseal starts the item on the timeline now.
			bool failtake = false;
			bool clearpause = false;
			bool needprepare = false;  // это некоторые команды - переходят в бэк, даже если там не сработали.
						        // Так что команды сами выясняют запущенности и выходят из спящего плана
			bool tryseal = false;
			bool skiperrors = Sets.SkipErrors.Val;

			switch( item.Cmd ) {
			case CmdEnum.Shout:
			case CmdEnum.GpiShout:
			case CmdEnum.MessageShout:
				if( !Restore ) ExecuteShoutCommand( item, false );
				break;
			case CmdEnum.GpiWaitShout:
				if( !Restore ) {
					TimeSpan timeout;
					SetWaitGpi( item.GpiId, out timeout );
					item.SetFileDuration( timeout );
				}
				break;
			case CmdEnum.AuxOn: SetAux( true ); break;
			case CmdEnum.AuxOff: SetAux( false ); break;
			case CmdEnum.TObjOn: { 
				TObjFace tobj = TitleFace.Find( item.Target );
				if( tobj == null ) break;
				// During Restore, a non-looping object is only turned back on if its span has not
				// ended by the last real clock sample; otherwise the pause entry is dropped.
				if( tobj.Loop || !Restore || item.StartTime + item.Duration > TrueCurrentTime ) TitleFace.SetOn( item.Target, true, item.FadeDuration );
				else clearpause = true;
				break;
			}
			case CmdEnum.TObjOff: TitleFace.SetOn( item.Target, false, item.FadeDuration ); break;
			case CmdEnum.TObjAbort: TitleFace.SetAbort( item.Target, item.FadeDuration ); break;
			case CmdEnum.TObjGroupOn: TitleFace.SetGroupOn( item.Target, true, item.FadeDuration ); break;
			case CmdEnum.TObjGroupOff: TitleFace.SetGroupOn( item.Target, false, item.FadeDuration ); break;
			case CmdEnum.TObjGroupAbort: TitleFace.SetGroupAbort( item.Target, item.FadeDuration ); break;
			case CmdEnum.TObjLoad:
				// A preloaded object is taken directly. Otherwise the task is loaded now, and the
				// same still-running test decides whether it is switched on.
				if( item.TObj != null ) {
					item.TObj.TakePreloaded();
					tryseal = true;
				} else {
					failtake = !TitleFace.LoadTask( item.Target, item.File.File, !skiperrors, item.Duration );
					if( !failtake && ( !Restore || item.StartTime + item.Duration > TrueCurrentTime ) ) {
						TObjFace tobj = TitleFace.Find( item.Target );
						if( tobj != null && !tobj.Loop ) TitleFace.SetOn( item.Target, true, item.FadeDuration );
					}
					else clearpause = true;
				}
				break;
			case CmdEnum.TObjReset: TitleFace.LoadTask( item.Target, "", false, TimeSpan.Zero ); break;
			case CmdEnum.Title:
			case CmdEnum.TitleFilm:
			case CmdEnum.TitleScript:
				needprepare = true;
				tryseal = true;
				break;
			default:
				tryseal = true;
				break;
			}

			// продолжаем по таймлайну
			if( tryseal && item.Ready() ) {
				// A ready item is sealed as starting now, whatever start it was planned for.
				item.StartTime = CurrentTime;
				Seal( item );
				seal = true;

				// Отмена логотипов по фронту запуска титр-сетки
				if( item.Cmd == CmdEnum.TitleOff ) SetLogo( false );
			}

			// Take1 must follow sealing: it unpauses and moves the item into its pool, replacing
			// what was there.
			Take1( item );

			// Cleared after Take2, because Take2 has just put the item into the Pause pool.
			if( clearpause ) Pause.SetNone();

			// некторые переходят в бэк и без запущенностей
			if( needprepare && !ForeSeal ) TitleStop();

			// При перепуске схемы - если титулка заменилась на пустую - отключим логотип
			if( TitleFace.Def[0] != null && TitleFace.Def[0].On != Logo ) {
				// The logo flag follows title object 0, so a project reloaded without a logo also
				// clears Logo.
				SetLogo( TitleFace.Def[0].On );
				if( !Restore ) Messager.Instance.Logo( TitleFace.Def[0].On );
			}

			// если зафейлили - отправляем в ошибки (это нужно самим ручкам ставить)
			if( failtake ) item.State = StateEnum.Error;
}
		}

		//

		void Take1( AirItem item ) {
			// Any take ends the operator pause without clearing the Pause pool.
			SetPause( false );

			Take2( item );
		}

		public void Take2( AirItem item ) {
			// Show is cleared because the first-frame preview is over; SetFirstFrame(null) at the
			// end also blanks its label.
			Show = false;
			switch( item.Cmd ) {
			case CmdEnum.PauseAllFinish: {
				// Wait time runs until the predicted end of everything playing. Example: now
				// 10:00:00, 30 s remaining, item start 09:59:50 and decrease 5 s give 35 s; a
				// negative value becomes zero.
				DateTimeOffset predict = CurrentTime + RemainsAll();
				item.WaitAllLate = predict - item.StartTime - item.WaitAllDecrease; //F19021 Сумма всего файла разошлась с предыдущей...
				item.Duration = item.WaitAllLate.Maxv( TimeSpan.Zero );
				// Commands without media of their own go to the Pause pool, which holds their
				// duration or wait.
				Pause.Take( item, CurrentTime, true );
				LastTake = Pause;
				break;
			}
			case CmdEnum.Pause:
			case CmdEnum.AuxOn:
			case CmdEnum.AuxOff:
			case CmdEnum.TObjLoad:
			case CmdEnum.TObjReset:
			case CmdEnum.TObjOn:
			case CmdEnum.TObjOff:
			case CmdEnum.TObjAbort:
			case CmdEnum.TObjGroupOn:
			case CmdEnum.TObjGroupOff:
			case CmdEnum.TObjGroupAbort:
			case CmdEnum.Shout:
			case CmdEnum.WaitShout:
			case CmdEnum.GpiShout:
			case CmdEnum.GpiWaitShout:
			case CmdEnum.MessageShout:
				Pause.Take( item, CurrentTime, true );
				LastTake = Pause;
				break;
			case CmdEnum.TObjWait:
				// The wait is the title object's remaining time less the decrease, floored at
				// zero.
				item.WaitAllLate = TObjRemains( item.Target ) - item.WaitAllDecrease;
				item.Duration = item.WaitAllLate.Maxv( TimeSpan.Zero );
				Pause.Take( item, CurrentTime, true );
				LastTake = Pause;
				break;
			case CmdEnum.Video:
				if( Settings.Instance.General.StopSoundOnInput.Val ) {
					FinishReport( Sound, TimeSpan.Zero, CurrentTime, false );
					Sound.SetNone();
				}
				// The previous report is closed with the next item's fade and start before Take
				// replaces the pool content; the new report starts after.
				FinishReport( Video, item );
				Video.Take( item, CurrentTime, true );
				LastTake = Video;
				StartReport( Video );
				DogActive = true;
				break;
			case CmdEnum.Film:
			case CmdEnum.RPM:
			case CmdEnum.Def:
			case CmdEnum.Pict:
				if( ( item.Cmd == CmdEnum.Film || item.Cmd == CmdEnum.RPM ) && Settings.Instance.General.StopSoundOnMovie.Val ) {
					FinishReport( Sound, item );
					Sound.SetNone();
				}
				FinishReport( Video, item );
				Video.Take( item, CurrentTime, true );
				LastTake = Video;
				StartReport( Video );
				DogActive = true;
				break;
			case CmdEnum.Sound:
			case CmdEnum.SoundOff:
				FinishReport( Sound, item );
				Sound.Take( item, CurrentTime, true );
				LastTake = Sound;
				StartReport( Sound );
				DogActive = true;
				break;
			case CmdEnum.Title:
			case CmdEnum.TitleFilm:
			case CmdEnum.TitleOff:
			case CmdEnum.TitleScript:
				FinishReport( Title, item );
				Title.Take( item, CurrentTime, true );
				LastTake = Title;
				StartReport( Title );
				break;
			}
			SetFirstFrame( null );
		}

		public bool CanPrepare( AirItem item, bool skiperrors ) {
			// Nothing is prepared while the back worker is busy. Back items also need an enabled
			// back and a back preparation that is not busy.
			if( !BackWorker.Free() ) return false;
			if( item.IsBack() ) {
				if( !EnBack ) return false;
				if( BackPrepareState == PrepState.Busy ) return false;
				if( item.Cmd != CmdEnum.RPM ) return true;
				if( item.Rpm == null ) return false;
				// A remote clip is refreshed first. Invalid or failed clips update CheckState and
				// ChangeCount and are not prepared.
				item.Rpm.Changed();
				if( !item.Rpm.Valid ) { item.CheckState = StateEnum.Invalid; ChangeCount++; return false; }
				if( item.Rpm.State == RpmState.Error ) { item.CheckState = StateEnum.Error; ChangeCount++; return false; }
				if( item.Rpm.State != RpmState.Future ) return true;
				// A clip that is still Future when its start has passed becomes an error and
				// pauses playback unless errors are skipped.
				if( item.StartTime <= CurrentTime ) { item.State = StateEnum.Error; if( !skiperrors ) SetPause( true, true ); } // P30020
				return false;
			} else if( item.IsFore() ) return EnFore && ForePrepareState != PrepState.Busy;
			else if( item.IsSound() ) return SoundPrepareState != PrepState.Busy;
			else if( item.TObj != null ) return item.TObj.PrepState != PrepState.Busy;
			else return false;
		}

		//

		public void Prepare( AirItem item ) {
			// Prepare runs both steps. A batch uses StartPrepare, then AddPrepare for glued items,
			// then one FinishPrepare.
			StartPrepare( item );
			FinishPrepare();
		}

		public void StartPrepare( AirItem item ) {
			// The item is marked Loading even during Restore, where no real preparation is
			// started.
			item.StartPrepareTime = CurrentTime;
			item.PrepareWaitCount = 0;
			item.State = StateEnum.Loading;
			if( Restore ) return;
			BackPrep.StartPrep( item );
		}

		public void AddPrepare( AirItem item ) {
			// Glued items are added to the batch that StartPrepare opened.
			item.State = StateEnum.GlueLoading;
			if( Restore ) return;
			BackPrep.AddPrep( item );
		}

		public void FinishPrepare() {
			if( Restore ) return;
			// FinishPrepare must follow StartPrepare, because only then is the batch handed over.
			LastPrepare = CurrentTime;
			BackPrep.FinishPrep();
		}

		public bool TestPrepare( AirItem item, bool report ) {
			if( !item.Loading() ) return false;
			// During Restore nothing was prepared, so a loading item is simply declared ready.
			if( Restore ) { item.State = StateEnum.Ready; return true; }
			if( !BackPrep.TestPrepare( item ) ) return false;
			if( report && item.State == StateEnum.Error ) {
				NotifyWindow.Error( TSM.New + item.FileStr() + SM.NL + item.ErrorText );
			}
			return true;
		}

		//

		public PrepState GetPrep( PrepEnum prep, TObjFace tobj ) {
			// A title object reports its own preparation state; every other kind asks the base
			// class by preparation kind.
			return tobj != null ? tobj.GetPrepState() : GetPrep( prep );
		}

		public string PrepErrorText( AirItem item ) {
			string err = null;
			if( item.TObj != null ) item.TObj.GetPrepError( out err );
			else GetPrepError( item.GetPrep(), out err );
			return err;
		}

		public void GetClipInfo( AirItem item ) {
			// Only super files that are not title objects carry a sub-clip list. It is rebuilt
			// from the engine's clip info.
			if( item.File == null || !item.File.IsSuper || item.TObj != null ) return;
			SM s = SM.New;
			item.Items.Clear();
			foreach( SuperInfo.Item2 f in GetClipInfo() ) {
				item.Items.Add( new ItemInfo() { File = f.File, In = f.In, Out = f.Out, Offset = f.Offset, Duration = f.Duration, Mask = f.Mask } );
				PathInfo p = f.File;
				s = s.SepLine() + p.FileName + "  " + Timecode.MakeTime( f.Duration, 0 );
			}
		}

		public void GetPrepareStates() {
			if( !Restore ) {
				// Back and sound preparation read as Error while the back is disabled. The
				// foreground state is left to the title server.
				BackPrepareState = !EnBack ? PrepState.Error : GetPrepBack();
				SoundPrepareState = !EnBack ? PrepState.Error : GetPrepWav();
				TitleFace.GetPrepState();
			} else {
				// During Restore everything is reported ready so nothing waits on preparation.
				BackPrepareState = PrepState.Ready;
				ForePrepareState = PrepState.Ready;
				SoundPrepareState = PrepState.Ready;
			}
		}

		public void SetPrepareBusy( PrepEnum prep ) {
			switch( prep ) {
			case PrepEnum.Back: BackPrepareState = PrepState.Busy; break;
			case PrepEnum.Sound: SoundPrepareState = PrepState.Busy; break;
			}
		}

		public void ReleaseBack() {
			// The back reset is passed to BackWorker.Urgent, and Show is cleared there when no
			// video is in the pool.
			BackWorker.Urgent( () => { 
				BackPrep.Reset( PrepEnum.Back );
				ResetPrepBack();
				BackPrepareState = PrepState.None; 
				if( Video.Cmd == CmdEnum.None ) Show = false;
			} );
		}

		public void ReleaseFore() {
			BackWorker.Urgent( () => { ForePrepareState = PrepState.None; } );
		}

		public void ReleaseSound() {
			BackWorker.Urgent( () => { BackPrep.Reset( PrepEnum.Sound ); ResetPrepWav(); SoundPrepareState = PrepState.None; } );
		}

		public void ReleaseTObj( TObjFace obj ) {
			BackWorker.Urgent( () => { obj.ResetPreload(); } );
		}

		public void ReleaseFrom() {
			// Drops the source-item links so RemainsItem no longer matches items that have already
			// been taken.
			Video.TookFrom = null;
			Sound.TookFrom = null;
			Title.TookFrom = null;
			Pause.TookFrom = null;
		}

		//

		public void InitCalcStop() {
			// Stop calculation on the title server starts from the current time; the SetCalcStop
			// calls below feed it.
			TitleFace.InitCalcStop( CurrentTime );
		}

		public void SetCalcStop( string id, DateTimeOffset time, TimeSpan trans ) {
			TitleFace.SetCalcStop( id, time, trans );
		}

		public void SetCalcStopGroup( string id, DateTimeOffset time, TimeSpan trans ) {
			TitleFace.SetCalcStopGroup( id, time, trans );
		}

		public void SetCalcStopAll( DateTimeOffset time, TimeSpan trans ) {
			TitleFace.SetCalcStopAll( time, trans );
		}

		//

		public void RestoreState( bool video ) {
			// Resets the sample count so the jump from frozen restore time to real time is not
			// reported as a time change, then reads the real clock with always = true before
			// leaving Restore.
			FirstTicks = 0;
			GetTime( true );
			Restore = false;
			Tick(); // чтобы нотификации перестроились.
			if( video ) RestoreVideo();
		}

		public void RestoreVideo() {
			if( !EnBack ) return;
			// Clips are resumed 10 s ahead of now, which gives preparation time to finish before
			// that point.
			TimeSpan delta = TimeSpan.FromSeconds( 10 );
			TimeSpan started = TimeSpan.Zero;
			bool video = false, sound = false;
			double outv = 0;
			// Live inputs and default pictures are re-sealed at once. Pictures are prepared again
			// from their file.
			if( Video.Cmd == CmdEnum.Video ) { CalcBack( CurrentTime, TimeSpan.Zero ); PrepareLive( Video.Channel ); SealVideo(); }
			else if( Video.Cmd == CmdEnum.Def ) { CalcBack( CurrentTime, TimeSpan.Zero ); SealDefault( Video.DefaultId - 1 ); }
			else if( Video.Cmd == CmdEnum.Pict ) { CalcBack( CurrentTime, TimeSpan.Zero ); video = true; WaitPrepare( PrepEnum.Back, Video.File.File, 0, 0, WavModeEnum.None, out outv ); }
			else if( Video.Play() && Video.Remains > delta + TimeSpan.FromSeconds( 10 ) ) {
				// A clip is resumed only if more than 20 s remain, which is the 10 s lead plus 10
				// s of play.
				video = true;
				// Example: Out 60 s and 30 s remaining give a resume point of 60 − 30 + 10 = 40 s
				// into the clip.
				started = Video.Out - Video.Remains + delta;
				double outt = started.TotalSeconds;
				double outd = ( Video.Duration - Video.Remains + delta ).TotalSeconds;
				// The back is timed for the resume moment, and the sub-items take its FStart.
				CalcBack( CurrentTime + delta, TimeSpan.Zero );
				Video.Items.FStart = TBack.FStart;
				if( Video.Cmd == CmdEnum.RPM ) {
					RpmManager.Instance.Open( Video.Rpm.Server );
					int ticks = Environment.TickCount;
					// A remote clip server is polled for up to 2000 ms until the clip is valid; if
					// it never becomes valid, the video resume is abandoned.
					while( Environment.TickCount - ticks < 2000 ) { Video.Rpm.Changed(); if( Video.Rpm.Valid ) { break; } }
					if( Video.Rpm.Valid ) { 
						bool? play = Video.Rpm.GetPostPlay2();
						if( play != null ) WaitPrepare( Video.Rpm.IdStr, Video.Rpm.Server, (bool) play, outd, out outv );
						else video = false;
					} else video = false;
				}
				else if( Video.File != null ) WaitPrepare( PrepEnum.Back, Video.File.File, outt, Video.Out.TotalSeconds, Video.File.WavMode, out outv );
			}
			// Sound is resumed the same way, 10 s ahead, when more than 20 s remain.
			if( Sound.Play() && Sound.Remains > delta + TimeSpan.FromSeconds( 10 ) ) {
				sound = true;
				double outt = ( Sound.Out - Sound.Remains + delta ).TotalSeconds;
				CalcWav( CurrentTime + delta, TimeSpan.Zero );
				WaitPrepare( PrepEnum.Sound, Sound.File.File, outt, Sound.Out.TotalSeconds, WavModeEnum.None, out outv );
			}
			if( video | sound ) { 
				int ticks = Environment.TickCount;
				// Checks every 100 ms for up to 10 s. A preparation that is ready is sealed, and
				// an error or unknown state gives up on that track.
				while( Environment.TickCount - ticks < delta.TotalMilliseconds ) { 
					System.Threading.Thread.Sleep( 100 );
					if( video ) {
						switch( GetPrepBack() ) {
						case PrepState.Busy: break;
						case PrepState.Ready:
							GetClipInfo( Video );
							//F17815 При восстановлении видео на бэке был пропущен					
							if( Video.Items.Count > 0 ) {							
								Video.Items.RemoveAt( 0 );
								foreach( ItemInfo p in Video.Items ) p.Offset += started;
							}
							SealPrepBack();
							video = false; 
							break;
						case PrepState.Error:
						default: video = false; break;
						}
					}
					if( sound ) {
						switch( GetPrepWav() ) {
						case PrepState.Busy: break;
						case PrepState.Ready: SealPrepWav(); sound = false; break;
						case PrepState.Error:
						default: sound = false; break;
						}
					}
				}
			}
		}

		//

		public bool NeedBackNotify() {
			// NeedBackNotify and SearchBackNotify only pass on the title server's settings.
			return TitleFace.NeedBackNotify;
		}

		public IEnumerable<NameValue> SearchBackNotify() {
			return TitleFace.SearchBackNotify;
		}

		void StartBackNotify() {
			if( !TitleFace.NeedBackNotify ) return;
			// Uses the frame start and crossfade from the latest back calculation.
			StartBackNotify( TBack.FStart, TBack.FTrans );
		}

		public void StartBackNotify( double start, double trans ) {
			if( !TitleFace.NeedBackNotify ) return;
			// Clears the buffer and starts it with a titletime header giving start and crossfade
			// to three decimals.
			BackNotifyBuf.Length = 0;
			BackNotifyBuf.AppendLine( string.Format( "<titletime start=\"{0}\" crossfade=\"{1}\" />", start.ToFixed(3), trans.ToFixed(3) ) );
			BackNotifySearch.Clear();
		}

		public void BackNotify() {
			if( !TitleFace.NeedBackNotify ) return;

			// Sends the buffer and search entries, then clears both for the next batch.
			TitleFace.BackNotify( BackNotifyBuf.ToString(), BackNotifySearch );
			BackNotifyBuf.Length = 0;
			BackNotifySearch.Clear();
		}
		
		public void ImmBackNotify() {
			if( !TitleFace.NeedBackNotify ) return;
			// Sends the current Video item at once, for switches that are not sealed in advance.
			StartBackNotify();
			Video.AddTo( BackNotifyBuf, null, false, null );
			BackNotify();
		}
		
		public void MarkNotify( string mark, double duration ) {
			// Marks are timed at the title server's last time with no crossfade.
			StartBackNotify( TitleFace.LastTime, 0 );
			XElement el = new XElement( "mark" );
			el.AddAttribute( "name", mark );
			el.AddAttribute( "duration", duration.ToFixed(3) );
			BackNotifyBuf.AppendLine( el.ToString() );
			BackNotify();
		}
		
		public void AddSearchNotify( NameValue search, string value, AirItem item ) {
			XElement xe = new XElement( "search" );
			// Start is the item's offset from the back start plus the back frame start. Example: 2
			// s after TBack.Start with FStart 100 gives 102.000.
			xe.AddAttribute( "start", ( ( item.StartTime - TBack.Start ).TotalSeconds + TBack.FStart ).ToFixed(3) );
			xe.AddAttribute( "name", search.Name );
			xe.AddAttribute( "value", value.NotNull() );
			StringBuilder sb = new StringBuilder();
			sb.AppendLine( xe.ToString() );
			item.AddTo( sb, null, false, "search_" );
			BackNotifySearch.Add( new NameValueParam() { Name = search.Name, Value = search.Value, Param = sb.ToString() } );
		}

		public void SetWatchDogTimeout( int timeout ) {
			// Timeouts here are in milliseconds.
			int ticks = Environment.TickCount;
			if( LastDogTimeout != 0 && LastDogTimeoutTicks != 0 ) {
				int testticks = ticks - LastDogTimeoutTicks;
				// Logs when the previous timeout passed before this call came. Example: a 2000 ms
				// timeout renewed after 2600 ms is logged together with a loop scan dump.
				if( testticks > LastDogTimeout ) {
					Log.MessTimeCurrent( SM.New + "Watchdog timeout " + Timecode.MakeFade( TimeSpan.FromMilliseconds( LastDogTimeout ), 100 ) + " sec.  Actual interval " + Timecode.MakeFade( TimeSpan.FromMilliseconds( testticks ), 100 ) );
					Log.Mess(DrateBex.DumpFile.LoopScan( 50, 500 ));
				}
			}
			LastDogTimeout = timeout;
			LastDogTimeoutTicks = ticks;
			base.SetWatchDogTimeout( timeout );
		}

		public bool ShouldDogActive() {
			// The watchdog should run while video plays, or while a video command whose duration
			// is being edited is still held.
			return Video.Play() || ( Video.Cmd != CmdEnum.None && Video.EditDuration() );
		}

		public void AlarmWatchDog() {
			// Sets a 1 ms timeout once; DogActive is cleared first, so later calls do nothing
			// until something re-arms it.
			if( !DogActive ) return;
			DogActive = false;
			SetWatchDogTimeout( 1 );
			Log.MessTimeCurrent( "WatchDog alarmed");
		}
		
		public void Tick() {
using( Dump.Of( new Action( Tick ) ) ) {
			// Tick samples the clock first, and every step below depends on that CurrentTime.
			GetTime( false );

			// управление таймаутом WatchDog-а
			if( DogActive ) {
				// The timeout is raised to 5 s while the back worker is busy. Example: DogTimeout
				// 2 with a busy worker gives 5000 ms.
				int delay = BackWorker.Free() ? 0 : 5;
				SetWatchDogTimeout( Math.Max( DogTimeout, delay ) * 1000 );
			}

			// btyes holds the SkipDisabledTitles setting, which controls how title waits behave
			// while titling is off.
			bool btyes = Settings.Instance.General.SkipDisabledTitles.Val;

			// отслеживаем запущенность видео
			if( Video.Play() && !Video.PlayError ) Video.PlayError = CheckBackPlayError( out Video.ErrorText );
			// A play error is recorded once per item and not checked again until the flag is
			// cleared.
			if( Sound.Play() && !Sound.PlayError ) Sound.PlayError = CheckWavPlayError( out Sound.ErrorText );

			// проверяем на Play()->Idle
			if( Video.Tick( CurrentTime ) ) { FinishReport( Video ); ChangeCount++; }
			if( Sound.Tick( CurrentTime ) ) { FinishReport( Sound ); ChangeCount++; }
			if( Title.Tick( CurrentTime ) ) { FinishReport( Title ); ChangeCount++; }
			//F18046 Отмена титр-микшера во время обратного отсчёта корёжит Paузу...
			if( !Titling && Pause.IsTObj() && Pause.Duration > TimeSpan.Zero && !btyes && Pause.Duration > TimeSpan.FromMilliseconds(60) ) { 
				Pause.TickShift( CurrentTime ); 
			} else if( Pause.Tick( CurrentTime ) ) ChangeCount++;
			// A pool that has just finished gets its report closed at its natural end. The title
			// server's tick uses the engine time.
			if( TitleFace.Tick( CurrentTime, Target.EngineTime ) ) ChangeCount++;

			// состояние подготовок
			GetPrepareStates();

			// проверяем также состояние движка
			if( CurrentTime > LastEngineCheck + TimeSpan.FromSeconds( 1 ) ) {
				// CheckEngine runs when more than a second of CurrentTime has passed since the
				// last check.
				CheckEngine(); LastEngineCheck = CurrentTime;
			}

			// проверяем запущенность паузы
			if( Pause.Play() ) {
				// An operator wait ends when the shout query answers false.
				if( Pause.Cmd == CmdEnum.WaitShout ) {
					if( !ForeWaitShout( Pause.Text ) ) { Pause.SetNone(); ChangeCount++; }
				} else if( Pause.Cmd == CmdEnum.GpiWaitShout ) {
					string title;
					TimeSpan timeout;
					bool fail = false;
					// The GPI command is re-read each tick. A title change or a timeout change of
					// more than 0.01 s updates the pause.
					if( !CheckGpiCommand( Pause.GpiId, true, Pause.GpiWhat, out title, out timeout ) ) {
						fail = true;
					} else {
						if( Pause.Title != title || Pause.Duration.TotalSeconds.Distance( timeout.TotalSeconds ) > .01 ) {
							Pause.Title = title;
							Pause.SetFileDuration( timeout );
							ChangeCount++;
						}
					}

					// An invalid GPI or a wait that has gone past its timeout ends the wait. The
					// block may be skipped through SkipRequest.
					if( fail || ( Pause.Duration != TimeSpan.Zero && Pause.Progress > Pause.Duration ) ) { 
						ResetWaitGpi();
						Log.MessTimeCurrent( SM.New + ( fail ? "GPI invalid" : "GPI wait timeout" ) - Pause.GpiId );
						if( Pause.SkipBlock ) SkipRequest = Pause.TookFrom;
						Pause.SetNone();
						ChangeCount++;
					} else {
						int ticks;
						// A false result means the wait has ended. ticks gives the moment of the
						// event, which is turned into wall time.
						if( !GpiWaitShout( Pause.GpiId, out ticks, out fail ) ) { 
							ResetWaitGpi();
							DateTimeOffset time1 = GetTime( ticks );
							Log.MessTimeCurrent( SM.New + ( fail ? "GPI invalid" : "GPI wait succeed" ) - Pause.GpiId - time1.ToIString() );
							// If the event time lies between 40 ms and 600 s ahead, the wait
							// becomes a plain Pause until then. Example: 200 ms ahead gives a 200
							// ms pause; anything else is cleared.
							timeout = time1 - CurrentTime;
							if( timeout > TimeSpan.FromSeconds( 0.04 ) && timeout < TimeSpan.FromSeconds( 600 ) ) {
								Pause.Cmd = CmdEnum.Pause;
								Pause.Duration = timeout;
								Pause.SetStartTime( CurrentTime );
							} else Pause.SetNone();
							ChangeCount++;
						}
					}
				} else if( Pause.Cmd == CmdEnum.TObjWait ) {
					// Только с титрами проверяем...
					if( !Titling & btyes ) Pause.Remains = TimeSpan.Zero; else { 
						// A title object that has not started yet keeps at least 0.1 s, so the
						// wait does not end before it runs. Example: 3 s remaining with a 1 s
						// decrease gives 2 s.
						bool play;
						TimeSpan d;
						TimeSpan w = TObjWaitRemains( Pause.Target, out play, out d );
						if( w != TimeSpan.Zero && !play ) Pause.SetRemains( ( w - Pause.WaitAllDecrease ).Maxv( TimeSpan.FromSeconds( .1 ) ) );
						else Pause.SetRemains( ( w - Pause.WaitAllDecrease ).Maxv( TimeSpan.Zero ) );
					}
					// The wait ends when nothing remains.
					if( Pause.Remains == TimeSpan.Zero ) { Pause.SetNone(); ChangeCount++; }
				} else if( Pause.Cmd == CmdEnum.TObjLoad && Pause.Duration > TimeSpan.Zero ) { // Это - для отлич в CUE и AUTO
					// Только с титрами проверяем...
					if( !Titling & btyes ) { 
						if( Pause.Progress > Pause.Duration ) { Pause.SetNone(); ChangeCount++; }
					} else {
						bool bLoop;
						TimeSpan dur;
						TimeSpan w2 = TObjWaitRemains( Pause.Target, out bLoop, out dur );
						// A non-preloaded load takes its duration and remaining time from the
						// title object each tick.
						if( Pause.TObj == null ) { Pause.SetNewDuration( dur ); Pause.SetRemains( w2 ); }
						if( Pause.Remains == TimeSpan.Zero ) { Pause.SetNone(); ChangeCount++; }
						else { 
							// While titling is on, a non-looping object is switched on again each
							// tick as long as the pause lasts.
							if( !bLoop && Titling ) {
								//F18772 F18046 Отмена титр-микшера и подворот во время этой паузы должна кадр с надписью повернуть...
								SetTitleNameOn( Pause.Target, true );
							}
						}
					}
				}
			} else {
				// A Pause pool that has stopped playing still holds a command, so it is cleared.
				if( Pause.Cmd != CmdEnum.None ) { Pause.SetNone(); ChangeCount++; }
			}

			// The titling-on message deferred by Take is sent here.
			if( NeedTitleMessOn ) {
				NeedTitleMessOn = false;
				Messager.Instance.Titling( true );
			}

			// Отслеживаем гашение бэка и громкостей
			int ticks1 = Environment.TickCount;
			// Fade and volume changes are logged once, 500 ms after the last change.
			if( BackFadeTicks != 0 && ticks1 - BackFadeTicks > 500 ) {
				BackFadeTicks = 0;
				Log.Mess( SM.New + "Player.BackFade" - Timecode.MakeFade( BackFadeDuration, 100 ) );
			}

			if( LogoFadeTicks != 0 && ticks1 - LogoFadeTicks > 500 ) {
				LogoFadeTicks = 0;
				Log.Mess( SM.New + "Player.LogoFade" - Timecode.MakeFade( LogoFadeDuration, 100 ) );
			}

			// One slot per source 0..7, matching the range SetVolume accepts.
			for( int i = 0; i < 8; i++ ) {
				if( VolumeTicks[i] != 0 && ticks1 - VolumeTicks[i] > 500 ) {
					VolumeTicks[i] = 0;
					Log.Mess( SM.New + "Player.Volume" - i - Volume(i) );
				}
			}

			TeleTick(); // StatusReporting-а (и FirstFrame)
}
		}

		//

		public void StartReport( AirPlayItem item ) {
			// No report is kept during Restore, and commands without a type below leave Report
			// null, so FinishReport ignores them.
			item.Report = null;
			if( Restore ) return;
			string type = "";
			switch( item.Cmd ) {
			case CmdEnum.Video: type = SM.New + "Video" + item.Channel; break;
			case CmdEnum.Def: type = SM.New + "DefaultPicture" + item.DefaultId; break;
			case CmdEnum.Pict: type = "Picture"; break;
			case CmdEnum.Film: type = "Movie"; break;
			case CmdEnum.RPM: type = "RpmClip"; break;
			case CmdEnum.Sound: type = "Sound"; break;
			case CmdEnum.Title: type = "TitlePicture"; break;
			case CmdEnum.TitleFilm: type = "TitleMovie"; break;
			case CmdEnum.TitleScript: type = "TitleScript"; break;
			default: return;
			}
			// The report opens with type, start, optional mark-in, planned duration, fade-in and
			// file; FinishReport adds the outcome.
			item.Report = new XElement( "item" );
			item.Report.AddAttribute( "type", type );
			item.Report.AddAttribute( "date", item.StartTime.DateString() );
			item.Report.AddAttribute( "time", Timecode.MakeTime( item.StartTime.TimeOfDay, 100 ) );
			if( item.InOutSetted ) item.Report.AddAttribute( "markIn", Timecode.MakeTime( item.In, 100 ) );
			item.Report.AddAttribute( "duration", Timecode.MakeTime( item.Duration, 100 ) );
			item.Report.AddAttribute( "fadeIn", Timecode.MakeFade( item.FadeDuration, 100 ) );
			if( item.File != null ) item.Report.AddAttribute( "file", item.File.File );
		}

		void SendReport( ref XElement el ) {
			if( el == null ) return;
			// The reference is cleared before logging, so a report can only be sent once.
			XElement el1 = el; el = null;
			Log.Report( el1.ToString() );
		}

		public void FinishReport( AirPlayItem item, TimeSpan fade, DateTimeOffset time, bool glued = false ) { 
			// Sub-items of a composite clip that started up to 20 ms before the end time are
			// reported first, in order.
			if( Restore || item.Report == null ) return;
			// Попробуем провалидировать айтемы, кончившиеся между предыдущим запуском?!							
			for( int f = 0; f < item.Items.Count; f++ ) {
				ItemInfo p = item.Items[f];
				if( item.StartTime + p.Offset > time - TimeSpan.FromMilliseconds( 20 ) ) break;				
				ItemReport( item, f, time );
			}
			item.Report.AddAttribute( "fadeOut", Timecode.MakeFade( fade, 100 ) );
			// Back items count their fade-out as played time.
			TimeSpan length = time - item.StartTime;
			if( item.IsBack() ) length += fade;
			SM s = SM.New;
			bool err = false, warn = false;
			if( item.PlayError || item.PreparePartError ) {
				s += item.ErrorText; 
				err = true;
			}
			// Ending more than 200 ms early is an error and more than 40 ms early is a warning.
			// Example: 30 s planned and 29.9 s played is a warning.
			if( item.Duration > length + TimeSpan.FromMilliseconds( 200 ) ) {
				s = s.SepLine() + pErr;
				err = true;
			} else if( item.Duration > length + TimeSpan.FromMilliseconds( 40 ) ) {
				s = s.SepLine() + pWarn;
				warn = true;
			}
			length = length.Maxv( TimeSpan.Zero );
			item.Report.AddAttribute( "realDuration", Timecode.MakeTime( length, 100 ) );
			item.Report.AddAttribute( "error", err ? "1" : "0" );
			if( err | warn ) item.Report.AddAttribute( "errortext", s );
			item.AddTo( item.Report );
			// On error, the glued items waiting in GlueStack are reported with the same error
			// before the item itself.
			if( err ) {
				foreach( AirPlayItem item1 in item.GlueStack ) {
					StartReport( item1 );
					item1.Report.AddAttribute( "error", "1" );
					item1.Report.AddAttribute( "errortext", s );
					item1.AddTo( item1.Report );
					SendReport( ref item1.Report );
				}
				item.GlueStack.Clear();
				SendReport( ref item.Report );
			} else if( !glued ) {
				// For a normal end, the glued items are sent first and then the item.
				foreach( AirPlayItem item1 in item.GlueStack ) SendReport( ref item1.Report );
				item.GlueStack.Clear();
				SendReport( ref item.Report );
			} else {
				// When the next item is glued, a snapshot of this report goes onto GlueStack and
				// is sent with the later final item.
				AirPlayItem item1 = new AirPlayItem();
				item1.Take( item, item.StartTime, false ); // именно так
				StartReport( item1 );
				item1.Report.AddAttribute( "fadeOut", Timecode.MakeFade( fade, 100 ) );
				item1.Report.AddAttribute( "realDuration", Timecode.MakeTime( length, 100 ) );
				item1.Report.AddAttribute( "error", err ? "1" : "0" );
				item1.AddTo( item1.Report );
				item.GlueStack.Add( item1 );
			}
		}

		public void FinishReport( AirPlayItem item, AirItem next ) {
			// Glued successors cut without a fade. The end time is the next item's start.
			FinishReport( item, next.Glued ? TimeSpan.Zero : next.FadeDuration, next.StartTime, next.Glued );
		}

		public void FinishReport( AirPlayItem item ) {
			// Natural end: start plus planned duration, with no fade.
			FinishReport( item, TimeSpan.Zero, item.StartTime + item.Duration, false );
		}

		public void ErrorReport( AirItem item ) {
			// Builds a report for an item that never played, stamped at the current time.
			AirPlayItem item1 = new AirPlayItem();
			item1.Take( item, CurrentTime, false );
			StartReport( item1 );
			if( item1.Report == null ) return;
			item1.Report.AddAttribute( "error", "1" );
			item1.Report.AddAttribute( "errortext", item.ErrorText );
			item1.AddTo( item1.Report );
			SendReport( ref item1.Report );
		}

		public void ItemReport( AirPlayItem item, int index, DateTimeOffset time ) {
			XElement el = new XElement( "item" );
			// The sub-item's played time is capped at its own duration and judged with the same
			// 200 ms and 40 ms limits.
			ItemInfo i = item.Items[index];
			el.AddAttribute( "type", "TaskItem" );
			DateTimeOffset start = item.StartTime + i.Offset;
			el.AddAttribute( "date", start.DateString() );
			el.AddAttribute( "time", Timecode.MakeTime( start.TimeOfDay, 100 ) );
			if( i.In > TimeSpan.Zero ) el.AddAttribute( "markIn", Timecode.MakeTime( i.In, 100 ) );
			el.AddAttribute( "duration", Timecode.MakeTime( i.Duration, 100 ) );
			el.AddAttribute( "file", i.File );
			TimeSpan duration = ( time - start ).Minv( i.Duration );
			SM s = SM.New;
			bool err = false, warn = false;
			if( i.Duration > duration + TimeSpan.FromMilliseconds( 200 ) ) {
				s = s.SepLine() + pErr;
				err = true;
			} else if( i.Duration > duration + TimeSpan.FromMilliseconds( 40 ) ) {
				s = s.SepLine() + pWarn;
				warn = true;
			}
			duration = duration.Maxv( TimeSpan.Zero );
			el.AddAttribute( "realDuration", Timecode.MakeTime( duration, 100 ) );
			el.AddAttribute( "error", err ? "1" : "0" );
			if( err | warn ) el.AddAttribute( "errortext", s );
			item.AddSelfAndItemTo( el, index );
			SendReport( ref el );
		}

		//

		public void CommentReport( AirItem item ) {
			// Comment entries record only their start and the item's own data.
			XElement el = new XElement( "item" );
			el.AddAttribute( "type", "Comment" );
			DateTimeOffset start = item.StartTime;
			el.AddAttribute( "date", start.DateString() );
			el.AddAttribute( "time", Timecode.MakeTime( start.TimeOfDay, 100 ) );
			item.AddTo( el );
			SendReport( ref el );
		}

		//

		public void StartReport( TObjFace tobj ) {
			if( tobj == null ) return;
			// The remaining time at start is stored, so FinishReport can measure how much played.
			tobj.Report = null;
			if( Restore ) return;
			tobj.Report = new XElement( "item" );
			tobj.Report.AddAttribute( "type", "TitleObject" );
			tobj.Report.AddAttribute( "name", tobj.Name );
			tobj.Report.AddAttribute( "date", CurrentTime.DateString() );
			tobj.Report.AddAttribute( "time", Timecode.MakeTime( CurrentTime.TimeOfDay, 100 ) );
			tobj.ReportDuration = tobj.RestTime;
			if( !tobj.Loop ) {
				// A start partway through records a mark-in. Example: duration 10 s and 7 s
				// remaining give a mark-in of 3 s.
				if( tobj.ReportDuration < tobj.Duration ) tobj.Report.AddAttribute( "markIn", Timecode.MakeTime( tobj.Duration - tobj.ReportDuration, 100 ) );
				tobj.Report.AddAttribute( "duration", Timecode.MakeTime( tobj.ReportDuration, 100 ) );
			}
			tobj.Report.AddAttribute( "fadeIn", Timecode.MakeFade( tobj.Transition, 100 ) );
			tobj.Report.AddAttribute( "task", tobj.Task );
		}

		public void FinishReport( TObjFace tobj, TimeSpan delay ) {
			if( tobj == null ) return;
			if( Restore || tobj.Report == null ) return;

			tobj.Report.AddAttribute( "fadeOut", Timecode.MakeFade( tobj.Transition, 100 ) );
			// Played time is the starting rest plus delay minus the current rest, limited to
			// 0..ReportDuration. Example: 7 s at start, 2 s left, no delay gives 5 s.
			TimeSpan length = tobj.ReportDuration + delay - tobj.RestTime;
			if( length < TimeSpan.Zero ) length = TimeSpan.Zero;
			if( length > tobj.ReportDuration ) length = tobj.ReportDuration;
			tobj.Report.AddAttribute( "realDuration", Timecode.MakeTime( length, 100 ) );
			SM s = SM.New;
			bool err = false, warn = false;
			// Looping objects have no planned end, so they are never flagged as short.
			if( !tobj.Loop ) {
				if( tobj.ReportDuration > length + TimeSpan.FromMilliseconds( 200 ) ) {
					s = s.SepLine() + pErr;
					err = true;
				} else if( tobj.ReportDuration > length + TimeSpan.FromMilliseconds( 40 ) ) {
					s = s.SepLine() + pWarn;
					warn = true;
				}
			}
			tobj.Report.AddAttribute( "error", err ? "1" : "0" );
			if( err | warn ) tobj.Report.AddAttribute( "errortext", s );
			SendReport( ref tobj.Report );
		}

		//

		public void ExecuteShoutCommand( AirItem item, bool report ) {
			// Shout commands send text, GPI commands fire a GPI, and message shouts go to a queue;
			// other commands only log.
			Log.MessTimeGet( SM.New + "Execute command: " + item.ItemString( null, false ) );
			switch( item.Cmd ) {
			case CmdEnum.Shout: Messager.Instance.SendString( item.Text ); break;
			case CmdEnum.GpiShout: GpiManager.Instance.ExecuteGpi( item.GpiId, item.GpiWhat, report ); break;
			case CmdEnum.MessageShout: ExecuteMessShout( item.Machine, item.Queue, item.Subject, item.Text, report ); break;
			}
		}

		void ExecuteMessShout( string machine, string queue, string subject, string text, bool report ) {
			// A message with no machine or queue that uses the mirror subject is run as a local
			// command instead of being sent.
			if( machine.IsEmpty() && queue.IsEmpty() && subject == MirrorFace.MirrorSubject ) AirCommands.Instance.Command( "MessageShoutCommand", text, true, true );
			else MirrorFace.Instance.Send( machine, queue, subject, text, report );
		}

		//

		bool ForeWaitShout( string cmd ) {
			return Messager.Instance.AskString( cmd ).ToBool();
		}

		bool GpiWaitShout( string s, out int ticks, out bool fail ) {
			ticks = 0;
			// Passes on CheckGpiWait's result. Tick treats false as the end of the wait and then
			// reads ticks and fail.
			if( GpiManager.Instance.CheckGpiWait( s, ref ticks, out fail ) ) return true;
			return false;
		}

		bool CheckGpiCommand( string s, bool input, GpiEnum gpiWhat, out string title, out TimeSpan timeout ) {
			int t;
			bool b = GpiManager.Instance.CheckGpiCommand( s, input, gpiWhat, out title, out t );
			// The GPI manager uses whole seconds, which are converted to TimeSpan here.
			timeout = TimeSpan.FromSeconds( t );
			return b;
		}

		bool SetWaitGpi( string s, out TimeSpan timeout ) {
			int t;
			// The playlist tick is handed to the GPI manager when the wait is set.
			bool b = GpiManager.Instance.SetWaitGpi( s, out t, AirListManager.Instance.Tick );
			timeout = TimeSpan.FromSeconds( t );
			return b;
		}

		void ResetWaitGpi() {
			GpiManager.Instance.ResetWaitGpi();
		}
		
		//

		public void KickTheDog( int sec ) {
			// Example: sec 0 with a minimum of 3 gives 3; with a minimum of 0 it gives 1.
			DogTimeout = Math.Max( Math.Max( sec, MinimalDogTimeout ), 1 ); // Хорошо, когда не 0...
		}

		public void SetMinimalWatchDogTimeout( int sec ) {
			MinimalDogTimeout = sec;
			// A new minimum takes effect at once while the watchdog is armed.
			if( DogActive ) KickTheDog( DogTimeout );
		}

		/// <summary>
		/// Shared player instance.
		/// </summary>
		static public AirPlayer Instance = new AirPlayer();

		/// <summary>
		/// Escapes text for the HTML-style status label by letting XText serialise it.
		/// </summary>
		string EnX( string value ) { return new XText( value ).ToString(); }

		public void SetAlarm( bool on ) {
			// The alarm is only raised or cleared when its state changes.
			if( Alarm == on ) return;
			Alarm = on;
			if( Alarm ) StatusReporting.SetAlarm( "OnAirError", "Schedule has errors", 0 );
			else StatusReporting.ClearAlarm( "OnAirError" );
		}

		/// <summary>
		/// SetAMark ignores a mark whose start and end both lie within 0.1 s of the previous one.
		/// </summary>
		static long MDelta = TimeSpan.FromSeconds( .1 ).Ticks;
		DateTimeOffset AdStart, AdFinish;

		public void SetFirstFrame( AirItem item ) {
			// A null item blanks the first-frame label.
			if( item == null ) FirstFrameLabel = "";
			else {
				FirstFrameLabel = ( SM.New + "<font size=\"+1\" color=\"#ffff00\">FirstFrame   " + item.Duration.SsString() + "</font>" - EnX( item.Name1() ) );
			}
			TeleChanged = true;
		}

		public void SetNextLabel( AirItem wait, AirItem next ) {
			// The label gives the wait reason (operator, GPI, time or follow), the next item's
			// status and its name.
			TeleChanged = true;
			if( next == null ) { 
				NextLabel = "";
				NextStatus = "";
				return;
			}
			SM s = SM.New;
			if( Paused ) s += "Wait operator";
			else if( Pause.Cmd == CmdEnum.GpiWaitShout ) s = s + "Wait GPI " + Pause.GpiId;
			else if( wait != null && wait.Cmd == CmdEnum.WaitTime ) s = s + "Wait time " + wait.StartTime.TimeOfDay.SecString();
			else s += "Follow";
			s += "    ";
			// Status is checked in order: error, then ready or sealed, then loading.
			if( next.Errors() ) {
				s += "<font color=\"#ff0000\">ERROR</font>";
				NextStatus = "ERROR";
			}
			else if( next.ReadyOrGlue() || next.SealedOrGlue() ) {
				s += "<font color=\"#00dd00\">READY</font>";
				NextStatus = "READY";
			}
			else if( next.LoadingOrGlue() ) {
				s += "<font color=\"#dddd00\">LOAD</font>";
				NextStatus = "LOAD";
			}
			else {
				s += "    ";
				NextStatus = "";
			}

			s = s + "    " + EnX( next.Name1() );
			NextLabel = s;
		}

		void TeleTick() {
			// No status is sent during Restore.
			if( Restore ) return;
			// The label is resent when it has changed, or every 300 ms while video plays so the
			// countdown keeps moving.
			if( !TeleChanged && ( !Video.Play() || CurrentTime - LastTeleSend < TimeSpan.FromMilliseconds( 300 ) ) ) return;
			SM s = SM.New;
			if( Video.Cmd == CmdEnum.None ) {
				s += FirstFrameLabel;
			} else {
				if( Video.Play() ) s = s + "<font size=\"+1\" color=\"#00ff00\">PLAY " + Video.Remains.SsString() + "</font>" - EnX( Video.Name1() );
				else s = s + "<font size=\"+1\" color=\"#00ffff\">STOP          </font>" + EnX( Video.Name1() );
			}
			s = s + SM.NL + NextLabel;

			StatusReporting.SetLabel( s );
			StatusReporting.SetStatus( NextStatus );

			LastTeleSend = CurrentTime;
			TeleChanged = false;

		}

		void TeleClear() {
			// Clears the alarm, status and label on the external status service.
			StatusReporting.ClearAlarm( "OnAirError" );
			StatusReporting.SetStatus( "" );
			StatusReporting.SetLabel( "" );
		}

		double MConvert( DateTimeOffset time ) {
			if( time <= CurrentTime ) return 0; //F25001 Бывало, что тайм-код-сервер просыпался, но метки были ДО включения САМ-а
			return Target.EngineFromTime( time );
		}

		public void SetAMark( DateTimeOffset start, DateTimeOffset finish, int id ) {
			// A repeat within 0.1 s is skipped. Otherwise the back is timed and the engine anchor
			// is set before both times are converted to engine positions.
			if( start.Ticks.Distance( AdStart.Ticks ) < MDelta && finish.Ticks.Distance( AdFinish.Ticks ) < MDelta ) return;
			AdStart = start;
			AdFinish = finish;
			CalcBack( CurrentTime, TimeSpan.Zero );
			SetAMarkAnschor( CurrentTime, Target.EngineFromTime( CurrentTime ) );
			base.SetAMark( MConvert( AdStart ), MConvert( AdFinish ), id );
		}
	}
}
