/*
 * Hosts the main window. The constructor wires change events from shared singletons, raises thread
 * and process priority and runs startup through ApplySettings. Startup is an iterator, Start,
 * which is split into stages at each yield and driven by AppTimer.DoEach; it ends, directly or
 * through a dispatcher callback, in FinishInit, which enables saving and starts the repeating
 * Tick. Tick polls loaders, lists, devices and servers, and refreshes the panels when the player's
 * change count moves. Closing asks for confirmation unless CloseByCommand was used, shuts the
 * services down in order and exits the process.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using Common;
using EvveVex;
using DrateBex;
using DalriFen.ComWrappers;
using SLMiniDumpLib;

using SLTitleRunTimeInterfaces;

namespace DalriFen
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public static WindowSaveInfo<MainWindow> Info = new WindowSaveInfo<MainWindow>();

		/// <summary>
		/// Player.ChangeCount as last recorded by ShowPlayer; Tick compares against it to decide
		/// whether to redraw and save.
		/// </summary>
		int ChangeCount;
		AirPlayer Player;
		Settings Sets;
		int CheckCount;
		/// <summary>
		/// Time of the last quiet check; it starts at DateTime.MinValue, so the first eligible Tick
		/// runs one at once.
		/// </summary>
		DateTime CheckTime;
		public AppTimer Timer;
		/// <summary>
		/// Set once by Window_Closing; it blocks a second shutdown and stops ShowLogError from
		/// touching the UI afterwards.
		/// </summary>
		bool IsClosing;

		ButtonPict D1, D2;
		ButtonPict V1, V2, V3, V4, V5, V6;

		Com_SlMiniDump MiniDump;
		/// <summary>
		/// Set by CloseByCommand so that Window_Closing skips the confirmation dialog.
		/// </summary>
		bool CloseRequest;

		public MainWindow()
		{
			InitializeComponent();

			// Each ButtonPict records its button's content now, before ApplySettings calls Show,
			// so a later empty or unreadable picture restores the XAML content.
			D1 = new ButtonPict( partBack.buttonDef1 );
			D2 = new ButtonPict( partBack.buttonDef2 );
			V1 = new ButtonPict( partBack.buttonVideo1 );
			V2 = new ButtonPict( partBack.buttonVideo2 );
			V3 = new ButtonPict( partBack.buttonVideo3 );
			V4 = new ButtonPict( partBack.buttonVideo4 );
			V5 = new ButtonPict( partBack.buttonVideo5 );
			V6 = new ButtonPict( partBack.buttonVideo6 );

			Info.TitleVal = AppInfo.DefaultTitle.Untranslatable();
			AppWindows.SetInfo( this, Info );

			Player = AirPlayer.Instance;
			Sets = Settings.Instance;

			AirPlayerSets.Instance.DeviceChange += Instance_DeviceChange;
			AirPlayerSets.Instance.InputsChange += Instance_InputsChange;
			AirPlayerSets.Instance.TitlesChange += Instance_TitlesChange;
			AirPlayerSets.Instance.ButtonsChange += Instance_ButtonsChange;

			SLTMTitleFace.Instance.ObjectChanged += Instance_TObjChange;

			Application.Current.SessionEnding += Current_SessionEnding;

			Translation.Changed.Add( TranslationChanged );

			// Both the UI thread and the process are raised to above normal; SetSettings raises
			// the thread again.
			Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
			Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;

			ShowPlayer();
			ApplySettings( true );

			MiniDump = new Com_SlMiniDump();
			MiniDump.Hook( EShowDialogFlags.eSDShow, EDumpTypeFlags.eDTFull, 1 );
		}

		public void ShowLogError( bool err )
		{
			// Returns once Window_Closing has started, so the logbook button is left alone during
			// shutdown.
			if( IsClosing )
				return;

			partButtons.buttonLogbook.SetIsAltChecked( err );
		}

		public void PauseTimer( bool pause )
		{
			if( Timer != null )
				Timer.IsPaused = pause;
		}

		void TranslationChanged()
		{
			AirListManager.Instance.UpdateAll();
		}

		void Instance_DeviceChange()
		{
			if( SettingWindow.Info.Instance != null )
				SettingWindow.Info.Instance.partTimeOptions.ShowTimeServer();

			AirListManager.Instance.CheckState( false );
		}

		void Instance_InputsChange()
		{
			if( SettingWindow.Info.Instance != null )
			{
				SettingWindow.Info.Instance.partInputs.Show();
				SettingWindow.Info.Instance.partInputs.ShowHandles();
			}

			AirListManager.Instance.CheckState( false );
		}

		void Instance_TitlesChange()
		{
			partTitles.Show();

			if( SettingWindow.Info.Instance != null )
				SettingWindow.Info.Instance.partTitles.Show();

			AirListManager.Instance.CheckTObj( null );
			MainPartFiles.Instance.RefreshTitles();
		}

		void Instance_ButtonsChange()
		{
			partButtons.Show();
		}

		/// <summary>
		/// Does the same as Instance_TitlesChange, but passes the changed object to CheckTObj
		/// instead of null.
		/// </summary>
		void Instance_TObjChange( TObjFace obj )
		{
			partTitles.Show();

			if( SettingWindow.Info.Instance != null )
				SettingWindow.Info.Instance.partTitles.Show();

			AirListManager.Instance.CheckTObj( obj );
			MainPartFiles.Instance.RefreshTitles();
		}

		public void ApplySettings( bool start )
		{
			// Cancels the Tick loop started by an earlier FinishInit, because running Start again
			// ends in FinishInit starting a new one.
			if( Timer != null )
				Timer.IsCancelled = true;

			AppTimer.DoEach( Start( start ) );
		}

		static TransString mStart = "#Program started";
		static TransString mDevice = "#Connecting {0}";
		static TransString mDefault =  "#Connecting default device";
		static TransString mGpi = "#Connecting GPI server";
		static TransString mPages =  "#Configure file pages";
		static TransString mRpm = "#Connecting PostPlay servers";

		/// <summary>
		/// Each yield return null ends a stage, and the next stage runs only when AppTimer.DoEach
		/// advances the enumerator. Each status message is sent just before its yield, so it is
		/// issued before the work it names. Steps under start run only on the call from the
		/// constructor; calls from ApplySettings( false ) only reload the parts that depend on
		/// settings.
		/// </summary>
		IEnumerable<object> Start( bool start )
		{
			CPUAffinity.Stored = Sets.CPU.Affinity.Val;

			AutoRestore.Set( Sets.General.AutoRestore.Val );

			Mouse.OverrideCursor = Cursors.Wait;

			// Only the first command-line argument picks the mode, and it is compared lowercased;
			// for example "/RESTORE" sets restore.
			string arg1 = AppInfo.CmdArg( 1 ).ToLowerInvariant();
			bool arg1slash = arg1.FirstCharIs( '/' );
			bool retitle = arg1 == "/retitle";
			bool restore = arg1 == "/restore";
			bool restart = arg1 == "/restart";

			if( start )
			{
				NotifyWindow.Message( mStart );

				if( CoSecurity.Result != 0 )
					NotifyWindow.Error( TSM.New + "CoInitializeSecurity failed with error code " + CoSecurity.Result.ToHexString() );

				if( !DumpFile.Init() )
					NotifyWindow.Error( TSM.New + "Dump file init failed: " + DumpFile.Error );

				using( Dump.Of( Start ) )
				{
					BackWorker.Init();

					if( Sets.Time.UseTimeServer.Val )
						SLTimeServer.Instance.Init();
				}
			}

			yield return null;

			using( Dump.Of( Start ) )
			{
				Log.Init();

				if( start )
				{
					Log.MessTimeGet( Common.SM.New + Player.CurrentTime.DateString() - "Program started, command line:" - Environment.CommandLine );

					if( retitle )
					{
						// With /retitle, the second argument is taken relative to the current
						// directory as the titles project.
						Sets.Titles.Project.Str = System.IO.Path.Combine( Environment.CurrentDirectory, AppInfo.CmdArg( 2 ) );
					}

					MediaInfoCreator.Instance.Init();

					DirectoryPool.Log += t => Log.Mess( t );
				}

				ConfNameChanged();
				ConfPictureChanged();
				ConfTaskbarIconChanged();
				BackButtonsChanged();
				BackVideoButtonsChanged();
				AirPlayerSets.Instance.ButtonsChanged();
				AirPlayerSets.Instance.TimeOptionsChanged();

				AirListManager.Instance.Init();
			}

			string device = Settings.Instance.Configuration.DeviceName.Str;
			NotifyWindow.Message( device.IsEmpty() ? mDefault : mDevice.Format( device ) );
			yield return null;

			bool others = false;

			using( Dump.Of( Start ) )
			{
				if( start )
				{
					FDExtStatusReporting.Instance.Init();
					// When Messager.Init returns true, titling is not switched on at the end of
					// startup.
					others = Messager.Instance.Init( !restore );
					AirCommands.Instance.Init();
				}
				else
					MirrorFace.Instance.UpdateSendList();

				AirPlayerSets.Instance.DeviceChanged();
				AirPlayerSets.Instance.LoadVolumes();
				AirPlayerSets.Instance.LoadMutes();
			}

			NotifyWindow.Message( mGpi );
			yield return null;

			using( Dump.Of( Start ) )
			{
				GpiManager.Instance.Init();
				AirPlayerSets.Instance.InputHandlesChanged();
			}

			NotifyWindow.Message( mPages );
			yield return null;

			using( Dump.Of( Start ) )
			{
				SylaFen.Instance.Init();

				if( !start )
					MainPartFiles.Instance.SetPages();

				MainPartFiles.Instance.AfterInit();
			}

			// The status message and its stage break happen only when servers are listed and set
			// to open at start; RpmManager.Init runs either way.
			if( Sets.RPM.InitOnStart.Val && Sets.RPM.Servers.Count > 0 )
			{
				NotifyWindow.Message( mRpm );
				yield return null;
			}

			RpmManager.Instance.Init();

			using( Dump.Of( Start ) )
			{
				if( Sets.RPM.InitOnStart.Val )
					RpmManager.Instance.OpenAll();

				if( SettingWindow.Info.Instance != null )
				{
					SettingWindow.Info.Instance.partRpm.ShowList();
				}

				MainPartFiles.Instance.RefreshAll( true, false );
			}

			Mouse.OverrideCursor = null;

			// Picks where startup ends. Restore or restart, a plain file argument and any run
			// after the first each hand off to a dispatcher callback that calls FinishInit, then
			// break here; all other cases fall through to FinishInit. For example, "/retitle x"
			// starts with a slash but is neither restore nor restart, so it skips the input and
			// titling steps and reaches FinishInit directly.
			if( start )
			{
				if( arg1slash )
				{
					if( restore | restart )
					{
						AppDispatcher.BeginInvoke( RestoreInit );
						yield break;
					}
				}
				else
				{
					if( Sets.General.Input1OnStart.Val )
						Player.SetVideoThrough( 1 );

					if( !others )
						Player.SetTitling( true, false );

					if( !arg1.IsEmpty() )
					{
						// arg1 was lowercased above, so LoadInit receives the file name in lower
						// case.
						AppDispatcher.BeginInvoke( () => LoadInit( arg1 ) );
						yield break;
					}
				}
			}
			else
			{
				AppDispatcher.BeginInvoke( SettingsInit );
				yield break;
			}

			FinishInit();
		}

		void LoadInit( string s )
		{
			// Relative names resolve against the current directory; Path.Combine returns s
			// unchanged when it is already rooted.
			s = System.IO.Path.Combine( Environment.CurrentDirectory, s );
			Log.Mess( Common.SM.New + "Command line file" - s );
			AirListManager.Instance.ReadFromFile( s, false );
			Player.SetPause( false, true );

			FinishInit();
		}

		void RestoreInit()
		{
			AirPlayerSets.Instance.Restore( true, true );

			FinishInit();
		}

		void SettingsInit()
		{
			AirPlayerSets.Instance.Restore( true, false );

			FinishInit();
		}

		void FinishInit()
		{
			// Saving is enabled only here, after startup has applied everything, and a save is
			// made at once.
			Sets.CanSave = true;
			AirPlayerSets.Instance.Save();

			if( SettingWindow.Info.Instance != null )
				SettingWindow.Info.Instance.ShowAll();

			AppTimer.DoOnce( () => NotifyWindow.CloseOk(), 2 );
			// The handle is kept so that ApplySettings and PauseTimer can cancel or pause the
			// loop.
			Timer = AppTimer.DoForever( Tick, 0.1 );
		}

		void Tick()
		{
			using( Dump.Of( Tick ) )
			{
				// When the autoloader reports true, the rest of this tick is skipped.
				if( Autoloader.Instance.Tick() )
					return;

				AirListManager.Instance.Tick();

				// ShowPlayer stores the current count, so the redraw, list refresh and save happen
				// once per change.
				if( ChangeCount != Player.ChangeCount )
				{
					ShowPlayer();
					ShowList();
					AirPlayerSets.Instance.Save();
				}

				ShowCounters();

				AirPlayerSets.Instance.CheckAndReconnect();

				if( MirrorFace.Instance.SendListChanged && SettingWindow.Info.Instance != null )
				{
					MirrorFace.Instance.SendListChanged = false;
					SettingWindow.Info.Instance.partMirror.ShowList();
				}

				GpiManager.Instance.Tick();
				AirPlayerSets.Instance.ProcessHandles();

				// When RpmManager.Check reports true, a playing video first takes a changed
				// duration; then the list, the file panel and any open settings list are
				// refreshed.
				if( RpmManager.Instance.Check() )
				{
					if( Player.Video.Play() && Player.Video.Rpm != null )
					{
						if( Player.Video.Rpm.Changed() )
						{
							Player.Video.SetNewDuration( Player.Video.Rpm.Duration );
						}
					}

					AirListManager.Instance.CheckRpm();
					partFiles.CheckRpm();

					if( SettingWindow.Info.Instance != null )
						SettingWindow.Info.Instance.partRpm.ShowList();
				}

				partFiles.Tick();

				AirListManager.Instance.CheckRpmRepeat();
				// Runs after CheckRpmRepeat on every tick, so that each consumer in this tick sees
				// the changes before they are cleared.
				RpmManager.Instance.ClearChanges();

				if( !MediaInfoCreator.Instance.Valid )
					MediaInfoCreator.Instance.Check();

				// Background checks run only while BackWorker is free and the media info is valid;
				// otherwise BackWorker.Check is called instead.
				if( BackWorker.Free() && MediaInfoCreator.Instance.Valid )
				{
					// ListCheck stays true only from one quiet check until the next tick that
					// reaches this branch.
					AirItemList.ListCheck = false;

					if( TDelay.Check() )
					{
						// The || stops at CheckRegular, so partFiles.Check runs only when
						// CheckRegular returned false; pending work from either puts off the next
						// pass through TDelay.
						if( AirListManager.Instance.CheckRegular() || partFiles.Check() )
							TDelay.Delay( 0.2 );
						else
						{
							DateTime r = DateTime.UtcNow;

							// Quiet checks run at most once every two seconds of UTC time.
							if( r - CheckTime > TimeSpan.FromSeconds( 2 ) )
							{
								CheckTime = r;

								// From 0, a check sets ListCheck and reloads 4; the next four
								// checks count 4 to 0 and run CheckPeriodical if it is enabled.
								// Starting at 0, the sequence is: list, schedule, schedule,
								// schedule, schedule, list again.
								if( CheckCount == 0 )
								{
									CheckCount = 4;
									AirItemList.ListCheck = true;
								}
								else
								{
									CheckCount--;

									if( Sets.Prepare.CheckSchedule.Val )
										AirListManager.Instance.CheckPeriodical();
								}
							}
						}
					}
				}
				else
					BackWorker.Check();
			}
		}

		/// <summary>
		/// Repeats, without the staged startup, the priority, affinity, auto-restore and display
		/// steps that Start applies, and also resets the log files.
		/// </summary>
		public void SetSettings()
		{
			Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;

			CPUAffinity.Stored = Sets.CPU.Affinity.Val;

			AutoRestore.Set( Sets.General.AutoRestore.Val );

			ShowPlayer();
			LogWindow.SetFiles();

			ConfNameChanged();
			ConfPictureChanged();
			ConfTaskbarIconChanged();
			BackButtonsChanged();
			BackVideoButtonsChanged();
			AirPlayerSets.Instance.ButtonsChanged();
			AirPlayerSets.Instance.TimeOptionsChanged();
		}

		public void ShowPlayer()
		{
			// The count is recorded first, so Tick does not react to this change again.
			ChangeCount = Player.ChangeCount;

			partBack.Show();

			partMixer.Show();
			partTitles.Show();
			partFiles.SetOnOff();
			partShedules.ShowPlayer();

			// A second mixer refresh is scheduled 0.3 later in AppTimer's time units.
			AppTimer.DoOnce( partMixer.Show, 0.3 );
		}

		public void ShowCounters()
		{
			partBack.ShowCounters();

			partMixer.ShowPeaks();
			partTitles.ShowCounters();
			partCounter.ShowCounters();
		}

		public void ShowList()
		{
			AirListManager.Instance.ShowList();
		}

		public void ConfNameChanged()
		{
			var s = Sets.Configuration;

			AppInfo.SetSubject( s.Name.Str.NullEmpty() );

			this.Trans().Title = AppInfo.DefaultTitle.Untranslatable();
			MainPartFiles.Instance.RefreshScripts();
		}

		public void ConfPictureChanged()
		{
			// A null bitmap from MoviePicture leaves the picture empty.
			partTitles.imageConfig.Content = MoviePicture.GetBitmap( Sets.Configuration.Picture.Str );
		}

		public void BackButtonsChanged()
		{
			D1.Show( Sets.Misc.DefPict1.Str );
			D2.Show( Sets.Misc.DefPict2.Str );
		}

		public void BackVideoButtonsChanged()
		{
			V1.Show( Sets.Inputs.Input1.Logo.Str );
			V2.Show( Sets.Inputs.Input2.Logo.Str );
			V3.Show( Sets.Inputs.Input3.Logo.Str );
			V4.Show( Sets.Inputs.Input4.Logo.Str );
			V5.Show( Sets.Inputs.Input5.Logo.Str );
			V6.Show( Sets.Inputs.Input6.Logo.Str );
		}

		static TransString FailPict = "#Failed to set configuration picture";

		public void ConfTaskbarIconChanged()
		{
			string xml = Sets.Configuration.TaskbarIcon.Str;

			// An empty setting uses the icon packed in the application. Otherwise the text must be
			// an absolute URI; a relative or unreadable one lands in the catch and is reported.
			// Only the icon's first frame is used.
			if( xml.IsEmpty() )
			{
				try
				{
					var dec = new IconBitmapDecoder(
							new Uri( "pack://application:,,,/anten2.ico" ),
							BitmapCreateOptions.PreservePixelFormat,
							BitmapCacheOption.Default );
					this.Icon = dec.Frames[ 0 ];
				}
				catch( Exception x )
				{
					NotifyWindow.Error( x.Message );
				}
			}
			else
			{
				try
				{
					var dec = new IconBitmapDecoder(
							new Uri( xml, UriKind.Absolute ),
							BitmapCreateOptions.PreservePixelFormat,
							BitmapCacheOption.Default );
					this.Icon = dec.Frames[ 0 ];
				}
				catch( Exception x )
				{
					NotifyWindow.Error( x.Message );
				}
			}
		}

		static TransString mClose = "#Are you sure you want to close OnAir?";

		bool ConfirmClose()
		{
			return ConfirmDialog.Confirm( mClose, Sets.General.ConfirmExit );
		}

		/// <summary>
		/// Only logs the time; the session end is not cancelled.
		/// </summary>
		void Current_SessionEnding( object sender, SessionEndingCancelEventArgs e )
		{
			Log.MessTimeGet( Common.SM.New + Player.CurrentTime.DateString() - "Session ended" );
		}

		public void CloseByCommand()
		{
			CloseRequest = true;
			this.Close();
		}

		private void Window_Closing( object sender, CancelEventArgs e )
		{
			// A close from CloseByCommand skips the dialog; a user close goes ahead only if it is
			// confirmed.
			if( !CloseRequest && !ConfirmClose() )
				e.Cancel = true;
			else
			{
				// Closing can be raised again during shutdown; the flag makes the sequence run
				// only once.
				if( IsClosing )
					return;

				IsClosing = true;

				using( new Dump( "MainWindow.Close" ) )
				{
					NotifyWindow.IsDisabled = true;
					AutoRestore.Set( false );
					Mouse.OverrideCursor = Cursors.Wait;
					// State is saved and messaging is closed before the inputs are switched.
					// Services close before the final log line, and the log window shuts down
					// after that line is written; then the player and the remaining creators
					// close.
					AirPlayerSets.Instance.Save();
					Messager.Instance.Exit();
					AirCommands.Instance.Close();

					if( Sets.General.Input1OnExit.Val )
					{
						Player.SetTitling( false, true );
						Player.SetVideoThrough( 1 );
					}

					BackWorker.Close();
					RpmManager.Instance.Close();
					GpiManager.Instance.Close();
					SylaFen.Instance.Close();
					Log.MessTimeGet( Common.SM.New + Player.CurrentTime.DateString() - "Program finished" );
					LogWindow.Shutdown();
					Player.Close();
					SLTimeServer.Instance.Close();
					MovieCreator.Instance.Close();
					MediaInfoCreator.Instance.Close();
					DirectoryPool.Close();

					MiniDump.UnHook();
				}

				// DumpFile is closed after the Dump scope ends, and then the process exits with
				// code 0, so this handler never returns.
				DumpFile.Close();

				GC.Collect();
				Environment.Exit( 0 );
			}
		}
	}
}
