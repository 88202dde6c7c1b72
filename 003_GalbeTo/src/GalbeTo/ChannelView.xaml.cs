/*
 * A WPF control for one capture channel that shows its preview, file slots, tally lamp and capture
 * state, and hands the capture work to a ChannelRunInfo built from SaveInfo. SaveInfo must be
 * assigned before Show, since Show creates RunInfo and the other methods use it. A run goes
 * through Prepare or PrepareExt, then Start or StartNow, then periodic Tick calls, and ends with
 * Stop and ShowStop. A failed RunInfo is closed and rebuilt instead of reused. TallyHistory
 * records tally on/off changes as offsets from the run's FileNameTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using EvveVex;
using DrateBex;

namespace GalbeTo
{
	public partial class ChannelView : UserControl
	{
		public ChannelSaveInfo SaveInfo;
		public ChannelRunInfo RunInfo;
		private PreviewBind Preview;
		public GPIInputBoolBindName Tally;
		/// <summary>
		/// Entries alternate on, off, on and so on, so an odd count means the tally is on and has
		/// not yet gone off. For example, [2s, 5s, 9s] means on at 2s, off at 5s, and on again from
		/// 9s.
		/// </summary>
		public List<TimeSpan> TallyHistory;
		/// <summary>
		/// The part number given to the last PrepareExt call. RestartExt uses CurrentPart + 1.
		/// </summary>
		private int CurrentPart;
		/// <summary>
		/// A copy of RunInfo.CaptureFailed, taken at each ShowCapture.
		/// </summary>
		public bool WasCaptureFailed;

		#region Constructors

		public ChannelView()
		{
			InitializeComponent();
			new WPFTranslation(this);

			Tally = new GPIInputBoolBindName();
			TallyHistory = new List<TimeSpan>();

			Preview = new PreviewBind(previewImage);
			Preview.Video.MatchChanged += Video_MatchChanged;

			// 30000 ms keeps the device-info tooltip open for 30 seconds.
			ToolTipService.SetShowDuration(previewImage.Image, 30000);
		}
		#endregion //Constructors

		private void Video_MatchChanged()
		{
			if (Preview.Video.Entry.NoMatch)
				previewImage.Image.Trans().ToolTip = TSM.New + RunInfo.DeviceInfoString() + TSM.NL + FDExtPreview.mNoMatch;
			else
				previewImage.Image.Trans().ToolTip = RunInfo.DeviceInfoString();
		}

		#region Methods

		public void Show()
		{
			checkBoxTitleText.Text = SaveInfo.Str;
			checkBoxTitle.IsChecked = SaveInfo.Capture.Val;
			// RunInfo is first created here. When UseAudioInput is off, no audio input id is
			// passed to the preview.
			RunInfo = new ChannelRunInfo(SaveInfo);
			Preview.Connect(SaveInfo.Input.Id.Str, SaveInfo.UseAudioInput.Val ? SaveInfo.AudioInput.Id.Str : null);
			if (Preview.Video.Entry != null)
			{
				// Skip is one less than PreviewRate after Limit(1, 10), so a rate of 3 gives a
				// Skip of 2.
				int skip = SettingsSaveInfo.Instance.General.PreviewRate.Val.Limit(1, 10) - 1;
				Preview.Video.Entry.Skip = skip;
			}

			previewImage.Image.Trans().ToolTip = RunInfo.DeviceInfoString();
			ToolTipService.SetShowDuration(previewImage.Image, 30000);

			textInputName.Content = SaveInfo.Input.Name.Str;
			ChangeIndicator();
			ShowFiles();
			ShowCapture();
			UpdateTally();
		}

		public void Close()
		{
			Preview.Close();
			RunInfo.Close();
		}

		/// <summary>
		/// Closes the old RunInfo before replacing it, so each channel keeps only one live RunInfo.
		/// </summary>
		public void NewRunInfo()
		{
			RunInfo.Close();
			RunInfo = new ChannelRunInfo(SaveInfo);
		}

		public void NewRunInfoForCapture()
		{
			// The hot-wait state is read before the replacement, so the new RunInfo can be
			// re-armed to match.
			bool waited = RunInfo.InHotWait;
			NewRunInfo();
			if (waited)
				RunInfo.HotPrepare();
		}

		public void HotPrepare()
		{
			// Closing the channel and toggling capture are locked while it is armed. HotUnprepare
			// unlocks them.
			buttonClose.IsEnabled = false;
			checkBoxTitle.IsEnabled = false;

			if (RunInfo.CaptureFailed)
				NewRunInfo();
			RunInfo.HotPrepare();

			ShowCapture();
		}

		public void HotUnprepare()
		{
			RunInfo.HotUnprepare();

			buttonClose.IsEnabled = true;
			checkBoxTitle.IsEnabled = true;
			ShowCapture();
		}

		public void Prepare(DateTime time)
		{
			buttonClose.IsEnabled = false;
			checkBoxTitle.IsEnabled = false;

			// Each new recording starts with an empty tally history.
			TallyHistory.Clear();

			if (RunInfo.CaptureFailed)
				NewRunInfoForCapture();
			// PrepareCapture runs only if PrepareFiles reports success. If capture is still not
			// OK, one more try is made with a fresh RunInfo.
			if (RunInfo.PrepareFiles(time))
				RunInfo.PrepareCapture(time);
			if (!RunInfo.CaptureOk)
			{
				NewRunInfoForCapture();
				if (RunInfo.PrepareFiles(time))
					RunInfo.PrepareCapture(time);
			}

			// Updates the tally lamp and, if RunInfo is already capturing, logs the current tally
			// state.
			TallyTick(time);
			ShowFiles();
			ShowCapture();
		}

		public void PrepareExt(DateTime time, string subfolder, int period, int index, int part)
		{
			CurrentPart = part;
			string folder = SettingsSaveInfo.Instance.General.Files.GetFolder(SaveInfo);
			// The target path is the channel's folder, passed through With('\\'), followed by
			// subfolder.
			string path = SM.New + folder.With('\\') + subfolder;
			buttonClose.IsEnabled = false;
			checkBoxTitle.IsEnabled = false;

			TallyHistory.Clear();

			if (RunInfo.CaptureFailed)
				NewRunInfoForCapture();
			if (RunInfo.PrepareFilesExt(time, path, period, index, part))
				RunInfo.PrepareCapture(time);
			if (!RunInfo.CaptureOk)
			{
				NewRunInfoForCapture();
				if (RunInfo.PrepareFilesExt(time, path, period, index, part))
					RunInfo.PrepareCapture(time);
			}

			TallyTick(time);
			ShowFiles();
			ShowCapture();
		}

		public void SplitAtTime(string subfolder, int period, int index, long time)
		{
			string folder = SettingsSaveInfo.Instance.General.Files.GetFolder(SaveInfo);
			string path = SM.New + folder.With('\\') + subfolder;
			RunInfo.SplitAtTime(path, period, index, time);
		}

		public void SplitAtTime(DateTime dtime, long ltime)
		{
			RunInfo.SplitAtTime(dtime, ltime);
		}

		public void Restart(DateTime time)
		{
			// Prepare may rebuild RunInfo again. The capture starts only when preparation ends
			// with CaptureOk.
			NewRunInfoForCapture();
			Prepare(time);
			if (!RunInfo.CaptureOk)
				return;
			Start();
		}

		public void RestartExt(DateTime time, string subfolder, int period, int index)
		{
			NewRunInfoForCapture();
			PrepareExt(time, subfolder, period, index, CurrentPart + 1);
			if (!RunInfo.CaptureOk)
				return;
			Start();
		}

		private void Start()
		{
			// Polls up to 10 times, 10 ms apart (about 100 ms in all), until State is 2 or 3. It
			// gives up without starting if CaptureOk drops, and starts anyway after the tenth
			// poll.
			for (int i = 0; i < 10; i++)
			{
				RunInfo.GetCaptureInfo(false);
				if (!RunInfo.CaptureOk)
					return;
				if (RunInfo.State == 2 || RunInfo.State == 3)
					break;
				System.Threading.Thread.Sleep(10);
			}
			RunInfo.StartCapture();
		}

		public void StartNow()
		{
			RunInfo.StartCapture();
		}

		public void Start(ulong t)
		{
			RunInfo.StartCapture(t);
		}

		public void Stop(DateTime time, ulong t)
		{
			RunInfo.StopCapture(time, t);
		}

		public void ShowStop(DateTime time)
		{
			buttonClose.IsEnabled = !RunInfo.NoSettings;
			checkBoxTitle.IsEnabled = !RunInfo.NoSettings;

			// An odd count means the tally is still on. This adds an off entry at the stop time,
			// so every on entry has a matching off.
			if ((TallyHistory.Count & 1) != 0)
				TallyHistory.Add(time - RunInfo.FileNameTime);

			ShowFiles();
			ShowCapture();
			RunInfo.ShowViewInfo(textCaptureState);
		}

		public void DoPanic(bool me, DateTime time)
		{
			// When me is true, this channel is marked dead and shown in red. Otherwise, only a
			// channel that is capturing is aborted and shown in yellow. Either way, both capture
			// flags are cleared.
			if (me)
			{
				RunInfo.MarkDead();
				borderTitle.Background = Brushes.Red;
				checkBoxTitleText.Text = SM.New + SaveInfo.Str - "FAILED";
				borderTitle.Trans().ToolTip = ChannelRunInfo.CapStopOnError;
			}
			else
				if (RunInfo.InCapture)
			{
				RunInfo.AbortCapture(time);

				borderTitle.Background = Brushes.Yellow;
				checkBoxTitleText.Text = SM.New + SaveInfo.Str - "STOPPED";
				borderTitle.Trans().ToolTip = ChannelRunInfo.CapStopped;
			}
			RunInfo.InCapture = RunInfo.InHotWait = false;
		}

		private static TransString Panic = "#Panic#Channel {0}\n{1}\nThe program can not continue and will be shut";
		private static TransString NoTally = "#Tally signal is not set";
		private static TransString IsTally = "#Tally signal {0}";

		public void Tick(DateTime time)
		{
			// The tally is polled on every tick, even when the channel is idle.
			TallyTick(time);

			if (!RunInfo.InCapture && !RunInfo.InHotWait)
				return;

			RunInfo.Tick(time);

			string error;
			// A catastrophic error makes every channel panic through the main window, shows the
			// error, and shuts the application down.
			if (RunInfo.IsCatastrophic(out error))
			{
				MainWindow.Info.Instance.Panic(this, time);
				MessageBox.Show(Panic.Format(SaveInfo.Str, error), AppInfo.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				Application.Current.Shutdown();
			}

			if (!RunInfo.InCapture)
				ShowStop(time);
			else
				ShowCapture();

			// Once idle after a failure, the RunInfo is rebuilt, so the next run starts fresh.
			if (!RunInfo.InCapture && !RunInfo.InHotWait && RunInfo.CaptureFailed)
				NewRunInfo();
		}

		private void TallyTick(DateTime time)
		{
			// While the tally is not valid, each tick calls Check. When Check succeeds, the tally
			// display and the channel property view are refreshed. Until then, no state is read.
			if (!Tally.Valid)
			{
				if (Tally.Check())
				{
					ShowTally();
					SettingsPropView.Info.Instance.propChannel.UpdateTally(this);
				}
				else
					return;
			}

			bool? ok = Tally.GetState();
			ShowTallyState(ok);
			if (!RunInfo.InCapture)
				return;

			// A change is logged only when the state differs from the parity. For example, true
			// with an even count adds an on entry, and false with an odd count adds an off entry.
			// A null state adds nothing.
			bool last = (TallyHistory.Count & 1) != 0;
			if (ok == true && !last || ok == false && last)
				TallyHistory.Add(time - RunInfo.FileNameTime);
		}

		public void ShowCapture()
		{
			RunInfo.ShowViewInfo(textCaptureState);
			RunInfo.ShowState(borderTitle, checkBoxTitleText);
			WasCaptureFailed = RunInfo.CaptureFailed;
			// File slots 0 to 3 map to the four file buttons in order. ShowFiles uses the same
			// mapping.
			RunInfo.ShowFileCapture(0, buttonFile1State);
			RunInfo.ShowFileCapture(1, buttonFile2State);
			RunInfo.ShowFileCapture(2, buttonFile3State);
			RunInfo.ShowFileCapture(3, buttonFile4State);
		}

		public void NameChanged()
		{
			RunInfo.SetLogId(SaveInfo.Str);
			RunInfo.ShowState(borderTitle, checkBoxTitleText);
		}

		public void InputChanged()
		{
			Preview.Close();
			Preview.Connect(SaveInfo.Input.Id.Str, SaveInfo.UseAudioInput.Val ? SaveInfo.AudioInput.Id.Str : null);

			RunInfo.SetInput();

			previewImage.Image.Trans().ToolTip = RunInfo.DeviceInfoString();
			textInputName.Content = SaveInfo.Input.Name.Str;
			ShowCapture();
		}

		public void ChangeIndicator()
		{
			previewImage.Indicator.SetParameters(SettingsSaveInfo.Instance.General.SoundIndicatorParameters.Val);
		}

		public void ShowFiles()
		{
			labelGroup.Content = RunInfo.Group.Str;
			RunInfo.ShowFile(0, buttonFile1State);
			RunInfo.ShowFile(1, buttonFile2State);
			RunInfo.ShowFile(2, buttonFile3State);
			RunInfo.ShowFile(3, buttonFile4State);
		}

		public void ShowTally()
		{
			// An empty tally name shows no colour. A name that fails to resolve shows orange with
			// the error text. The lamp itself is cleared until the next poll.
			if (Tally.Name.IsEmpty())
			{
				borderTally.Background = Brushes.Transparent;
				borderTally.Trans().ToolTip = NoTally;
			}
			else if (!Tally.Valid)
			{
				borderTally.Background = Brushes.Orange;
				borderTally.Trans().ToolTip = Tally.ErrorText;
			}
			else
			{
				borderTally.Background = Brushes.Transparent;
				borderTally.Trans().ToolTip = IsTally.Format(Tally.Name);
			}
			ShowTallyState(null);
		}

		public void ShowTallyState(bool? state)
		{
			// Tally off shows yellow, tally on shows red, and an unknown state shows no fill.
			ellipseTally.Fill = state == false ? Brushes.Yellow : state == true ? Brushes.Red : null;
		}

		public void UpdateTally()
		{
			Tally.SetName(SaveInfo.Tally.Str, true);
			ShowTally();
		}

		public void UpdateFiles()
		{
			RunInfo.UpdateFiles();
			ShowFiles();
		}

		public void UpdateFile(FileFormatInfo info)
		{
			RunInfo.UpdateFile(info);
			ShowFiles();
		}

		public void AddFile(FileAndFormat ff)
		{
			RunInfo.AddFile(ff);
			ShowFiles();
		}

		public void RemoveFile(FileAndFormat ff)
		{
			RunInfo.DeleteFile(ff);
			ShowFiles();
		}

		public void UpdateFileNames()
		{
			RunInfo.FileNamesChanged();
			ShowFiles();
		}

		private static TransString Error = "#ERROR";
		private static TransString NoCapture = "#CAPTURE OFF";
		private static TransString NoInput = "#INPUT BUSY";
		private static TransString NoLicense = "#NO LICENSE";

		/// <summary>
		/// Checks whether this channel may capture. An error, a disabled capture or a refused
		/// license stops the check with an overlay text. A channel that passes is added to list and
		/// its overlay is cleared.
		/// </summary>
		public void CheckCapture(List<ChannelView> list, Licenses licenses, List<string> inputs)
		{
			TransString error;
			if (RunInfo.IsError(out error))
			{
				previewImage.ShowText(Error, Brushes.Orange);
				return;
			}
			if (!SaveInfo.Capture.Val)
			{
				previewImage.ShowText(NoCapture, null);
				return;
			}

			// A license is taken only for the first channel on each input. Later channels on an
			// input already in inputs do not take another.
			if (!inputs.Contains(SaveInfo.Input.Id.Str))
			{
				// Takes the highest tier that the format reports, checked in the order 8K, 4K, HD,
				// SD.
				var lic = RunInfo.Format.Is8K ? LicenseEnum.K8 : (RunInfo.Format.Is4K ? LicenseEnum.K4 : (RunInfo.Format.IsHD ? LicenseEnum.HD : LicenseEnum.SD));
				if (!licenses.Add(lic))
				{
					previewImage.ShowText(NoLicense, Brushes.Yellow);
					return;
				}
				inputs.Add(SaveInfo.Input.Id.Str);
			}

			list.Add(this);
			previewImage.ShowText(null, null);
		}
		#endregion //Methods

		#region EventHandlers

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			SettingsTreeView.Info.Instance.SelectChannel(this);
			FilesView.SelectGroup(RunInfo.Group);
		}

		private static TransString Confirm = "#Are you sure to remove channel {0}?";
		private void buttonClose_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Confirm.Format(SaveInfo.Str), AppInfo.DefaultTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
				ChannelsView.Info.Instance.RemoveChannel(this);
		}

		/// <summary>
		/// Set by the file double-click handlers. The next Button_MouseDoubleClick then clears it
		/// and returns instead of opening the settings.
		/// </summary>
		private bool dbl = false;

		private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (dbl)
			{
				dbl = false;
				return;
			}
			SettingsTreeView.Info.Instance.SelectChannel(this);
			FilesView.SelectGroup(RunInfo.Group);
			SettingsPropView.Info.Show();
		}

		private void buttonSettings_Click(object sender, RoutedEventArgs e)
		{
			SettingsTreeView.Info.Instance.SelectChannel(this);
			FilesView.SelectGroup(RunInfo.Group);
			SettingsPropView.Info.Show();
		}

		private void checkBoxTitle_Click(object sender, RoutedEventArgs e)
		{
			// A null IsChecked counts as unchecked. CheckViews then re-runs the capture checks.
			SaveInfo.Capture.Val = checkBoxTitle.IsChecked == true;
			ChannelsView.CheckViews();
		}

		private void File1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dbl = true;
			RunInfo.OpenFileFolder(0);
		}

		private void File2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dbl = true;
			RunInfo.OpenFileFolder(1);
		}
		private void File3_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dbl = true;
			RunInfo.OpenFileFolder(2);
		}

		private void File4_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dbl = true;
			RunInfo.OpenFileFolder(3);
		}
		#endregion //EventHandlers
	}
}
