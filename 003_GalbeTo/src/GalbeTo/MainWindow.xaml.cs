/*
 * Runs the main capture window. Initialization happens in steps: preview, sources, folders, GPI
 * and views. After that, a once-a-second Tick polls GPI inputs, restarts failed channels and ends
 * the capture display once no channel is still capturing. Capture start, stop, hot wait and period
 * splits go to every view in ChannelsView.CaptureViews, and start and stop use a common time taken
 * from the latest channel clock. StopCapture leaves InCapture set; ShowStopCapture or Panic clears
 * it. StartRecord, StopRecord, SplitAtTime, GetState and Exit let an external controller drive the
 * same paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Common;
using DrateBex;
using EvveVex;

namespace GalbeTo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // One second ticker
        TickTimer          Timer;

        // Capture start time
        DateTime           CaptureStart;

        // Capture stop time
        DateTime           CaptureStop;

        // Capture start time in common format
        ulong              TCaptureStart;

        // Capture stop time in common format
        ulong              TCaptureStop;

        // Is in capture
        public static bool InCapture;

        // Is in hot wait
        public static bool InHotWait;

        // Without settings
        public static bool NoSettings { get { return InCapture || InHotWait; } }

        // Last keep alive
        DateTime           LastAwake = new DateTime();

        // Last disk usage and rates information
        DateTime           LastDiskInfo = new DateTime();

        // GPI start implement
        public GPIInputBoolBindName StartGpi = new GPIInputBoolBindName();

        // GPI finish implement
        public GPIInputBoolBindName FinishGpi = new GPIInputBoolBindName();

        // GPI split manager
        public GPIInputBoolBindName SplitGpi = new GPIInputBoolBindName();

        // GPI start implement
        public GPIBoolBindName StartGpiOut = new GPIBoolBindName();

        // GPI finish implement
        public GPIBoolBindName FinishGpiOut = new GPIBoolBindName();

        // Use the same signal for start & finish
        public bool GpiSame;

        // Use the same active for start & finish
        public bool GpiActiveSame;

        // External control items

        // Current capture split period
        public int Period;

        // External settings folder
        public string ExternalControlFolder;

        // External subfolder
        public string ExternalSubfolder;

        // Is external control
        public bool IsExternalControl;

        // Is in hot wait
        public bool HotWait;

        // Window save context
        public static WindowSaveInfo<MainWindow> Info = new WindowSaveInfo<MainWindow>();

        // Messages
        static TransString Started               = "#Program started";
        static TransString Connecting            = "#Connecting FDExt";
        static TransString Check                 = "#Check sources";
        static TransString Restore               = "#Restore channels";
        static TransString Available             = "#LicAvailable#Licenses available : {0} 4K, {1} HD, {2} SD";
        static TransString NoLicenses            = "#No licenses available";
        static TransString NoInputs              = "#No FDExt sources found";
        static TransString MConfirm              = "#Confirm";
        static TransString MClose                = "#AskClose#Capture in progress\nAre you sure you want to close GalbeTo?";
        static TransString MNoEdlFolder          = "#NoEdlFolder#EDL folder not found {0}";
        static TransString MRestart              = "#Channel {0} restart capture at {1}";
        static TransString WaitingStarted        = "#Waiting started";
        static TransString WaitingStopped        = "#Waiting stopped";
        static TransString WaitingFailed         = "#Start waiting failed";
        static TransString CreateDirectoryFailed = "#Create directory failed";

        // General settings
        static GeneralSaveInfo Gen = SettingsSaveInfo.Instance.General;

        // Constructor
        public MainWindow()
        {
            // The named controls used below, such as textDuration and the buttons, exist only
            // after InitializeComponent has run.
            InitializeComponent();

            // Save window information
            Info.TitleVal = TransString.Untranslatable(AppInfo.DefaultTitle);
            AppWindows.SetInfo(this, Info);

            // Create views
            LogView.Init();
            LogView.Info.Create();
            
            // The log view is initialized and created just above, so it can accept this first
            // message.
            LogView.Log(Started);

            SettingsPropView.Info.Create();
            SettingsTreeView.Info.Create();
            FilesView.Info.Create();
            ChannelsView.Info.Create();
            DrivesView.Info.Create();

            // Create tick timer
            Timer = new TickTimer(Init(), Tick);

            // Show initial duration
            textDuration.Text = TimeSpan.Zero.SsString();

            // Register for translation changes
            Translation.Changed.Add(TranslationChanged);
        }

        // Window initializer
        IEnumerable<Object> Init()
        {
            // Init is an iterator, so none of its body runs until its enumerator is advanced. Each
            // yield return null splits the work into steps, and the message logged before a step
            // comes ahead of that step's work.
            LogView.Log(Connecting);

            yield return null;

            // If preview creation fails, the manager's error report is shown and the window
            // closes. The yield break then ends initialization, so no later step runs.
            if (!FDExtPreview.Instance.Create())
            {
                MessageBox.Show(FDExtFace.Instance.Mgr.ErrorReport(false), AppInfo.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                yield break;
            }

            LogView.Log(Check);

            yield return null;

            // Having no FDExt inputs is fatal in the same way: a message box, Close, and the
            // iterator ends.
            if (FDExtFace.Instance.Inputs.Count== 0)
            {
                MessageBox.Show((string)NoInputs, AppInfo.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                yield break;
            }

            LogView.Log(Restore);

            yield return null;

            // Verify folders, will show error if needed
            SettingsSaveInfo.Instance.VerifyFolders();

            // The GPI interface is initialized here, ahead of ApplyGpi at the end of this method,
            // which binds the GPI names.
            SLGPIFace.Instance.Init();

            // Show view information
            ChannelsView.Info.Instance.ShowProps();
            FilesView.Info.Instance.ShowProps();

            DrivesView.UpdateList();

            int hd;
            int uhd;
            int fhd;

            // The three counts come back through out parameters. The "no licenses" message is
            // logged only when all three are zero.
            ChannelsView.Licenses.CheckAvailable(out hd, out uhd, out fhd);

            if (hd == 0 && uhd == 0 && fhd == 0)
                LogView.Log(NoLicenses);
            else
                LogView.Log(Available.Format(hd, uhd, fhd));

            // Adding channels becomes possible only after sources and folders have been checked.
            // The capture and hot wait buttons are set separately by CheckCaptureButton.
            buttonAddChannel.IsEnabled = true;

            CheckCaptureButton();

            ApplyGpi();

            // Commands are initialized as the last step, after channels, GPI and buttons are
            // ready.
            Commands.Instance.Init();
        }

        // Apply general GPI settings
        public void ApplyGpi()
        {
            // Reads the three GPI inputs and two outputs from the general settings. Any entry with
            // an empty name has its Enable value set to false in the settings object itself, so
            // later calls to TickGpi and the Shout methods also see it as disabled.
            InputGpiInfo StartInput = Gen.StartGpi;
            InputGpiInfo FinishInput = Gen.FinishGpi;
            InputGpiInfo SplitInput = Gen.SplitGpi;

            InputGpiInfo GpiStartOut = Gen.StartGpiOut;
            InputGpiInfo GpiFinishOut = Gen.FinishGpiOut;

            if (StartInput.Name.Str.IsEmpty())
                StartInput.Enable.Val = false;

            if (FinishInput.Name.Str.IsEmpty())
                FinishInput.Enable.Val = false;

            if (SplitInput.Name.Str.IsEmpty())
                SplitInput.Enable.Val = false;

            if (GpiStartOut.Name.Str.IsEmpty())
                GpiStartOut.Enable.Val = false;

            if (GpiFinishOut.Name.Str.IsEmpty())
                GpiFinishOut.Enable.Val = false;

            // GpiSame is true only when start and finish are both enabled and use the same name.
            // For example, start and finish both named "A" and enabled make GpiSame true.
            // GpiActiveSame then also needs equal active states.
            GpiSame = StartInput.Enable.Val && FinishInput.Enable.Val && StartInput.Name.Str == FinishInput.Name.Str;
            GpiActiveSame = GpiSame && (StartInput.ActiveState.Val == FinishInput.ActiveState.Val);

            // Re-initialize GPI monitoring
            FinishGpi.SetName(null);
            // FinishGpi is cleared first. While GpiSame is true it stays unnamed, so the shared
            // signal is watched only through StartGpi.
            StartGpi.SetName(StartInput.Enable.Val ? StartInput.Name.Str : null);
            FinishGpi.SetName(!GpiSame && FinishInput.Enable.Val ? FinishInput.Name.Str : null);

            StartGpiOut.SetName(GpiStartOut.Enable.Val ? GpiStartOut.Name.Str : null);
            FinishGpiOut.SetName(GpiFinishOut.Enable.Val ? GpiFinishOut.Name.Str : null);

            SplitGpi.SetName(SplitInput.Enable.Val ? SplitInput.Name.Str : null);

            // After rebinding, both outputs are driven to their inactive level. Disabled outputs
            // are skipped inside the Shout methods.
            ShoutStartGpiOut(false);
            ShoutFinishGpiOut(false);
        }

        // Start out engaged
        void ShoutStartGpiOut(bool on)
        {
            InputGpiInfo out1 = Gen.StartGpiOut;

            if (!out1.Enable.Val)
                return;

            // The level sent is ActiveState XOR not on. With ActiveState true, on=true sends true
            // and on=false sends false. With ActiveState false the levels invert: on=true sends
            // false.
            StartGpiOut.SetState(out1.ActiveState.Val ^ !on);
        }

        // Finish out engaged
        void ShoutFinishGpiOut(bool on)
        {
            InputGpiInfo out1 = Gen.FinishGpiOut;

            if (!out1.Enable.Val)
                return;

            FinishGpiOut.SetState(out1.ActiveState.Val ^ !on);
        }

        // Engage GPI
        void ShoutStartGpi()
        {
            // Marks the start of a capture on the outputs: start goes active and finish goes
            // inactive. ShoutFinishGpi does the reverse.
            ShoutStartGpiOut(true);
            ShoutFinishGpiOut(false);

        }

        // Disengage GPI
        void ShoutFinishGpi()
        {
            ShoutStartGpiOut(false);
            ShoutFinishGpiOut(true);
        }

        // Tick GPI inputs
        bool TickGpi()
        {
            // Returns true when a start or stop was triggered, which makes Tick skip the rest of
            // that second's work. A split trigger alone does not return true.
            GeneralSaveInfo Gen = SettingsSaveInfo.Instance.General;
            InputGpiInfo StartInput = Gen.StartGpi;
            InputGpiInfo FinishInput = Gen.FinishGpi;
            InputGpiInfo SplitInput = Gen.SplitGpi;

            int count = 0;

            // The split input is checked first on every tick, and it does not end the method. A
            // split and a start or stop can both act in the same tick.
            if (SplitGpi.CheckChange(SplitInput.ActiveState.Val, ref count))
            {
                buttonSplitCapture_Click(null, null);
            }

            if (GpiSame)
            {
                if (GpiActiveSame)
                {
                    // One signal with one active state works as a toggle: each reported change
                    // stops a running capture or starts a new one.
                    if (StartGpi.CheckChange(StartInput.ActiveState.Val, ref count))
                    {
                        if (InCapture)
                            StopCapture();
                        else
                            StartCapture(null);

                        return true;
                    }
                }
                else
                {
                    bool wasOn = false;
                    bool wasOff = false;

                    // One signal with different active states reports its change through wasOn and
                    // wasOff. wasOn starts and wasOff stops, and if both are set, start runs
                    // before stop.
                    if (StartGpi.CheckChange(StartInput.ActiveState.Val, ref wasOn, ref wasOff))
                    {
                        if (wasOn)
                            StartCapture(null);

                        if (wasOff)
                            StopCapture();

                        return true;
                    }
                }
            }
            else
            {
                // With separate signals, start is checked first. A start change returns before the
                // finish input is polled in the same tick.
                if (StartGpi.CheckChange(StartInput.ActiveState.Val, ref count))
                {
                    StartCapture(null);
                    return true;
                }

                if (FinishGpi.CheckChange(FinishInput.ActiveState.Val, ref count))
                {
                    StopCapture();
                    return true;
                }
            }

            return false;
        }

        // Second time tick
        void Tick()
        {
            // Check GPI start stop
            if (TickGpi())
                return;

            // Most of this runs once per second. The keep-alive and disk refresh use their own
            // timestamps so they run less often or at most once a second.
            DateTime now = DateTime.Now;

            // Infrequent keep alive
            if ((now - LastAwake) > TimeSpan.FromSeconds(30))
            {
                // LastAwake starts at DateTime's default value, so the first tick always calls
                // KeepAlive. After that it runs about every 30 seconds.
                NoSleep.KeepAlive();
                LastAwake = now;
            }

            // Update the display timer
            if (InCapture)
                ShowDuration();

            bool success = false;

            // Clear capture rates
            DrivesView.ClearRate();

            // Channels are numbered from 1 in CaptureViews order. This is the same numbering
            // StartCapture passes to PrepareExt, so an external restart keeps the channel's index.
            int indx = 1;

            // Cycle through all channels
            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                // Tick the capture for rate calculation etc
                view.Tick(now);

                // Check current state
                success|= view.RunInfo.InCapture;

                // Restarts happen only while capturing, when the channel reports it can restart
                // and the RestartChannelOnError setting is on. The restart is set for one second
                // ahead.
                if (InCapture && view.RunInfo.CanRestart() && SettingsSaveInfo.Instance.General.RestartChannelOnError.Val)
                {
                    if (IsExternalControl)
                    {
                        // Under external control, the restart keeps the current subfolder and
                        // period so the new file stays in the same set.
                        view.RestartExt(DateTime.Now + TimeSpan.FromSeconds(1), ExternalSubfolder, Period, indx);
                    }
                    else
                    {
                        view.Restart(DateTime.Now + TimeSpan.FromSeconds(1));
                    }

                    LogView.Log(MRestart.Format(view.SaveInfo.Str, view.RunInfo.FileNameTime.SsString()));
                }

                indx++;
            }

            // If InCapture is set but no channel reported being in capture, the capture display is
            // ended here. This is how a StopCapture request ends up clearing InCapture.
            if (InCapture && !success)
                ShowStopCapture();

            // LastDiskInfo starts at DateTime's default, so disk views refresh on the first tick
            // and then at most once a second.
            if ((now - LastDiskInfo) > TimeSpan.FromSeconds(1))
            {
                DrivesView.UpdateViews();
                LastDiskInfo = now;
            }
        }

        // Translation changed
        void TranslationChanged()
        {
        }

        // Set preview rate
        public void SetPreviewRate()
        {
            // The setting goes through Limit(1, 10) and is lowered by one. For example, a preview
            // rate of 3 gives skip 2, which is applied to every preview input.
            int skip = SettingsSaveInfo.Instance.General.PreviewRate.Val.Limit(1, 10) - 1;

            foreach (FDExtPreview.EntryInput pInput in FDExtPreview.Instance.Inputs)
            {
                pInput.Skip = skip;
            }
        }

        // Add Channel
        private void buttonAddChannel_Click(object sender, RoutedEventArgs e)
        {
            ChannelsView.Info.Instance.AddChannel();
        }

        // Hot wait button
        private void buttonHotWait_Click(object sender, RoutedEventArgs e)
        {
            if (InHotWait)
            {
                StopHotWait();
            }
            else if (FlashIfError())
            {
                // When FlashIfError finds a failed channel, both buttons are disabled for 0.5
                // seconds. They are re-enabled and the hot wait starts in the timer callback.
                buttonHotWait.IsEnabled = false;
                buttonCapture.IsEnabled = false;

                AppTimer.DoOnce(() =>
                    {
                        buttonHotWait.IsEnabled = true;
                        buttonCapture.IsEnabled = true;

                        StartHotWait();
                    }
                    , 0.5
                );
            }
            else
            {
                StartHotWait();
            }
        }

        // Capture button
        private void buttonCapture_Click(object sender, RoutedEventArgs e)
        {
            if (InCapture)
            {
                StopCapture();
            }
            else if (FlashIfError())
            {
                buttonHotWait.IsEnabled = false;
                buttonCapture.IsEnabled = false;

                AppTimer.DoOnce(() =>
                    {
                        // After the flash delay, the hot wait button is enabled only if a hot wait
                        // is active. This matches the state StartCapture leaves it in.
                        buttonHotWait.IsEnabled = InHotWait;
                        buttonCapture.IsEnabled = true;

                        StartCapture(null);
                    }
                    , 0.5
                );
            }
            else
            {
                StartCapture(null);
            }
        }

        // Start the hot wait
        void StartHotWait()
        {
            // Save before capture
            AppWork.Save();

            // Check the file directories
            if (!CheckDirectories())
                return;

            // Settings are saved and folders checked before any channel is prepared. If the folder
            // check fails, nothing changes.
            InHotWait = true;
            buttonHotWait.IsChecked = true;
            buttonAddChannel.IsEnabled = false;

            // allGood becomes true as soon as any channel's CaptureOk is false after HotPrepare,
            // and that triggers the rollback below.
            bool allGood = false;

             // Get the current run information for this channel
            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                view.HotPrepare();

                if (!view.RunInfo.CaptureOk)
                    allGood = true;
            }

            if (allGood)
            {
                // Something went wrong so go back to the previous state
                foreach (ChannelView view in ChannelsView.CaptureViews)
                {
                    if (!view.RunInfo.CaptureOk)
                    {
                        // On rollback, failed channels get a new run info and prepared channels
                        // are unprepared. The hot wait flag and buttons are then restored.
                        view.NewRunInfo();
                    }
                    else
                    {
                        view.HotUnprepare();
                    }
                }

                InHotWait = false;
                buttonHotWait.IsChecked = false;
                buttonAddChannel.IsEnabled = true;

                LogView.Log(WaitingFailed);
            }
            else
            {
                LogView.Log(WaitingStarted);
            }

            // The files view and settings are refreshed whether the hot wait started or rolled
            // back.
            FilesView.UpdateCapture();
            SettingsPropView.Info.Instance.Refresh();
        }

        // Stop the hot wait
        void StopHotWait()
        {
            // Unprepare channels
            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                // Every capture view is unprepared before InHotWait is cleared.
                view.HotUnprepare();
            }

            InHotWait = false;
            buttonHotWait.IsChecked = false;
            buttonAddChannel.IsEnabled = true;

            FilesView.UpdateCapture();
            SettingsPropView.Info.Instance.Refresh();

            LogView.Log(WaitingStopped);
        }

        // Get capture time
        ulong GetCaptureTime()
        {
            // The result is the largest current time across all capture channels plus 1,000,000
            // units. With no channels it is just 1,000,000.
            ulong time = 0;

            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                time = time.Maxv(view.RunInfo.FDGetCurrentTime());
            }
            
            // 1,000,000 units is 0.1 seconds when read as TimeSpan ticks, which is how StopCapture
            // converts differences of these values.
            return time + 1000 * 1000;      // Add 0.1 of a second
        }

        // Start the capture
        void StartCapture(string extsubfolder)
        {
            // If we are in capture state return
            if (InCapture)
                return;

            GeneralFilesInfo Files = SettingsSaveInfo.Instance.General.Files;

            // If write EDL selected then check the default EDL folder
            if (Files.WriteEdl.Val)
            {
                // A missing EDL folder only produces a warning; the capture still starts.
                string edlFolder = Files.EdlRoot().Without('\\');

                if (!Directory.Exists(edlFolder))
                    MessageBox.Show((string)MNoEdlFolder.Format(edlFolder), AppInfo.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            AppWork.Save();

            // We are in capture
            InCapture = true;

            // Set the capture button
            buttonCapture.IsChecked = true;
            // InCapture and the buttons change before the folders are checked. If a check fails,
            // CheckDirectory calls ShowStopCapture, which clears InCapture and resets the buttons.
            buttonAddChannel.IsEnabled = false;
            buttonHotWait.IsEnabled = InHotWait;

            // Set capture start time - allow time for frame stores arm task
            CaptureStart = DateTime.Now + TimeSpan.FromSeconds(0.5);
            // CaptureStart is half a second ahead, and ShowDuration clamps negative durations to
            // zero, so the display shows zero at first.
            ShowDuration();

            // External control only runs once on the start when there is an external folder else the timestamp will be used
            if (IsExternalControl)
            {
                if (!extsubfolder.IsEmpty())
                {
                    // A single leading backslash is removed, so "\Show\Take1" becomes "Show\Take1"
                    // and stays relative to the first folder.
                    ExternalSubfolder = extsubfolder[0] == '\\' ? extsubfolder.Substring(1) : extsubfolder;
                }
                else
                {
                    // With no subfolder given, the name is built from CaptureStart in the pattern
                    // yyyy-MM-dd\HH-mm, which creates a date folder with a time folder inside it.
                    ExternalSubfolder = CaptureStart.ToString("yyyy-MM-dd") +  "\\" + CaptureStart.ToString("HH-mm");
                }

                // External captures are written under the first configured folder, not under each
                // channel's own folder.
                ExternalControlFolder = Files.Folders[0].Str.With('\\') + ExternalSubfolder;

                // Check the file directories
                if (!CheckDirectories())
                    return;

                int indx = 1;

                foreach (ChannelView view in ChannelsView.CaptureViews)
                {
                    // Period is used as set by the caller, such as StartRecord; only the manual
                    // path below resets it to zero.
                    view.PrepareExt(CaptureStart, ExternalSubfolder, Period, indx, 1);
                    indx++;
                }
            }
            else
            {
                // Check the file directories
                if (!CheckDirectories())
                    return;

                buttonSplitCapture.IsEnabled = true;
                // Manual captures enable the split button and restart the period count at zero.
                Period = 0;

                foreach (ChannelView view in ChannelsView.CaptureViews)
                {
                    view.Prepare(CaptureStart);
                }
            }

            // The label is updated after the folder checks. On a failed check the method has
            // already returned and the label keeps its old value.
            labelPeriod.Content = Period.ToString();

            FilesView.UpdateCapture();
            SettingsPropView.Info.Instance.Refresh();

            // Start out engaged
            ShoutStartGpi();

            // Get common time for all channels, it will be ahead of CaptureStart time above
            TCaptureStart = GetCaptureTime();

            // Start the capture
            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                // Every channel gets the same TCaptureStart, taken after the outputs are set.
                // Because it is the latest channel clock plus the offset, the start time is still
                // ahead for every channel.
                view.Start(TCaptureStart);
            }
        }

        // Check save path
        bool CheckDirectory(string folder)
        {
            // Creates the folder when it is missing. Any exception is reported to the user and
            // ends the capture display before false is returned.
            try
            {
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                return true;
            }
            catch (Exception exception)
            {
                // The message joins the translated failure text, the folder and the exception
                // message on separate lines.
                MessageBox.Show((string)(TransString)(TSM.New + CreateDirectoryFailed + TSM.NL + folder + TSM.NL + exception.Message), AppInfo.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                ShowStopCapture();
            }

            return false;
        }

        // Check save paths
        bool CheckDirectories()
        {
            // See if we are using external control
            if (IsExternalControl)
                return CheckDirectory(ExternalControlFolder);

            // On the per-channel path, each channel's folder is joined with ExternalSubfolder. The
            // first folder that cannot be created stops the loop.
            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                string folder = SettingsSaveInfo.Instance.General.Files.GetFolder(view.SaveInfo);
                string pfolder = folder.With('\\') + ExternalSubfolder;

                if (!CheckDirectory(pfolder))
                    return false;
            }

            return true;
        }

        // Stop the capture
        void StopCapture()
        {
            // If not in capture state then exit
            if (!InCapture)
                return;

            // The stop time is taken from the same channel clocks as the start, so both use the
            // same units.
            TCaptureStop = GetCaptureTime();
            // The wall-clock stop is CaptureStart plus the clock difference read as ticks. For
            // example, a difference of 600,000,000 adds 60 seconds.
            CaptureStop = CaptureStart + TimeSpan.FromTicks((long)(TCaptureStop - TCaptureStart));

            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                view.Stop(CaptureStop, TCaptureStop);
            }

            // InCapture stays set here. Tick clears it through ShowStopCapture once no channel
            // reports being in capture.
            AppWork.Save();
        }

        // Stop show of capture
        void ShowStopCapture()
        {
            // Was in capture
            if (InCapture)
                ShoutFinishGpi();

            // Not in capture
            InCapture = false;
            // The finish output is driven only when a capture was actually running. The buttons go
            // back to the idle state, with Add Channel left blocked during a hot wait.
            buttonCapture.IsChecked = false;
            buttonAddChannel.IsEnabled = !InHotWait;
            buttonSplitCapture.IsEnabled = false;
            buttonHotWait.IsEnabled = true;

            ShowDuration();
            FilesView.UpdateCapture();

            if (SettingsSaveInfo.Instance.General.Files.WriteEdl.Val)
                try
                {
                    // The EDL covers CaptureStart to CaptureStop. A write error is shown in a
                    // message box and does not stop the refresh below.
                    EdlWriter.WriteEdl(CaptureStart, CaptureStop - CaptureStart);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, AppInfo.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            SettingsPropView.Info.Instance.Refresh();
        }

        // Show capture duration
        void ShowDuration()
        {
            // A CaptureStart in the future gives a negative span, which is shown as zero.
            TimeSpan duration = (DateTime.Now - CaptureStart);

            if (duration < TimeSpan.Zero)
                duration = TimeSpan.Zero;

            textDuration.Text = duration.SsString();
        }

        // Check availability of capture button
        public void CheckCaptureButton()
        {
            ToggleButton hotWaitButton = buttonHotWait;
            ToggleButton captureButton = buttonCapture;

            // Capture is possible only with at least one capture view and every such view having
            // at least one file. For example, file counts of 2 and 0 give a minimum of 0, which
            // disables both buttons.
            bool hasItems = (ChannelsView.CaptureViews.Count > 0) && ChannelsView.CaptureViews.Select(t => t.RunInfo.Files.Count).Min() > 0;

            captureButton.IsEnabled = hotWaitButton.IsEnabled = hasItems;
            AppWork.Save();
        }

        // Do stop
        public void Panic(ChannelView view, DateTime time)
        {
            // Panic clears InCapture directly and disables the capture button, without going
            // through ShowStopCapture.
            if (InCapture)
                ShoutFinishGpi();

            InCapture = false;
            buttonCapture.IsEnabled = false;

            foreach (ChannelView cv in ChannelsView.Views)
            {
                // Every view, not just capture views, is told to panic. true is passed only for
                // the view that raised it.
                cv.DoPanic(cv == view, time);
            }
        }

        // Flash if there is an error
        public bool FlashIfError()
        {
            // One failed capture view is enough: every capture view is shown in its capture state,
            // and the caller then waits half a second before starting.
            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                if (view.WasCaptureFailed)
                {
                    foreach (ChannelView vview in ChannelsView.CaptureViews)
                    {
                        vview.ShowCapture();
                    }

                    return true;
                }
            }

            return false;
        }

        // Tools
        private void Tools_Click(object sender, RoutedEventArgs e)
        {
            ToolBox.ShowBox();
        }

        // About box
        private void About_Click(object sender, RoutedEventArgs e)
        {
            SLAbout.Show();
        }

        // Channel properties and connectivity
        private void Channels_Click(object sender, RoutedEventArgs e)
        {
            ChannelsView.Info.Show();
        }

        // Split capture and start a new period
        private void buttonSplitCapture_Click(object sender, RoutedEventArgs e)
        {
            // The split button advances the period and splits all channels at once. Splits are
            // ignored when not capturing.
            if (!InCapture)
                return;

            Period++;

            // The parameterless overload does not change Period. It uses the value already raised
            // above.
            SplitAtTime();
        }

        // Files properties and connectivity
        private void Files_Click(object sender, RoutedEventArgs e)
        {
            FilesView.Info.Show();
        }

        // Log window
        private void Log_Click(object sender, RoutedEventArgs e)
        {
            LogView.Info.Show();
        }

        // Disks
        private void Drives_Click(object sender, RoutedEventArgs e)
        {
            DrivesView.Info.Show();
        }

        // Settings
        private void buttonSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsTreeView.Info.Show();
        }

        // On close
        private void Window_Closed(object sender, EventArgs e)
        {
            // On close during a capture, the stop is requested and the thread then blocks for 3
            // seconds before collection.
            if (InCapture)
            {
                StopCapture();
                System.Threading.Thread.Sleep(3000);
            }

            GC.Collect();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // If in capture then confirm as it will stop
            if ( InCapture )
                if ( MessageBox.Show((string)MClose, (string)MConfirm, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK ) 
                {
                    // Closing is cancelled unless the user confirms with OK. Without a capture it
                    // goes ahead with no prompt.
                    e.Cancel = true;
                    return;
                }
        }

        // To allow external control
        static TransString mExtControlOn   = "#External control On";
        static TransString mExtControlOff  = "#External control Off";

        public void SetExternalControl(bool on)
        {
            // Repeating the current mode does nothing, so nothing is logged and any running
            // capture is left alone.
            if (IsExternalControl == on)
                return;

            IsExternalControl = on;

            labelExternalControl.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
            LogView.Log(on ? mExtControlOn : mExtControlOff);

            // Stop an existing record if restarting under new conditions
            if (InCapture & on)
            {
                // Turning external control on during a capture stops it and clears InCapture right
                // away through ShowStopCapture. Without that, StartCapture would return at once.
                // It then restarts with a timestamped subfolder.
                StopCapture();
                ShowStopCapture();
                StartCapture(null);
            }
        }

        // To allow external control
        static TransString mSplitAtTime       = "#Start period {0}";
        static TransString mSplitAtTimeFinish = "#Finish period {0}";
        static TransString mResetFolder       = "#Reset period";

        public void SplitAtTime(int period, long time)
        {
            // A repeated period number is ignored, so an external controller can resend the same
            // split without effect.
            if (Period == period)
                return;

            Period = period;

            labelPeriod.Content = Period.ToString();
            // time is a UTC file time. The logged offset is positive when the split lies in the
            // future.
            DateTime start = DateTime.FromFileTimeUtc(time).ToLocalTime();
            double offset = (start - DateTime.Now).TotalSeconds;

            LogView.LogOnly(TSM.New + "SplitAtTime" - Period - time.ToHexString());

            // Negative periods mean finish. For example, period -3 logs "Finish period 3".
            if (Period < 0)
                LogView.Log(TSM.New + mSplitAtTimeFinish.Format(-Period) - start - '(' + offset + ')');
            else
                LogView.Log(TSM.New + mSplitAtTime.Format(Period) - start - '(' + offset + ')');


            // Need external control
            if (!IsExternalControl)
                return;

            // Only if capturing
            if (!InCapture)
                return;

            // Period and its label change even without external control or a capture. Channels are
            // split only when both are active, using the same numbering from 1.
            int indx = 1;

            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                view.SplitAtTime(ExternalSubfolder, period, indx, time);
                indx++;
            }
        }

        // To allow manual splitting
        static TransString mSplitAtTimeManual = "#Split at time {0}";

        public void SplitAtTime()
        {
            // Only if capturing
            if (!InCapture)
                return;

            labelPeriod.Content = Period.ToString();
            // A manual split is set 0.1 seconds ahead, and each channel receives it both as local
            // time and as a UTC file time.
            DateTime start = DateTime.Now + TimeSpan.FromSeconds(0.1);
            long time = start.ToFileTimeUtc();

            LogView.Log(TSM.New + mSplitAtTimeManual.Format(start));

            foreach (ChannelView view in ChannelsView.CaptureViews)
            {
                view.SplitAtTime(start, time);
            }
        }

        // Get folder
        public string GetCurFolder()
        {
            return ExternalControlFolder;
        }

        // Reset period to 0
        public void ResetFolder()
        {
            Period = 0;
            LogView.Log(mResetFolder);
        }

        // Get channel state
        char ChannelState(ChannelView view)
        {
            // Checks run in order: an error or a missing first file gives '2', an unselected
            // channel gives '0', selected while idle or running gives '1', restartable gives '3',
            // and anything else gives '2'.
            ChannelRunInfo info = view.RunInfo;
            TransString error;

            if (info.IsError(out error))
                return '2';

            if (info.Files.Count == 0 || info.Files[0].IsError)
                return '2';          // Not available

            if (!info.SaveInfo.Capture.Val)
                return '0';          // Not selected

            if (!InCapture)
                return '1';          // Selected but no capture

            if (info.IsRunning())
                return '1';          // In capture

            if (info.CanRestart())
                return '3';          // Can restart

            return '2';          // Not available
        }

        // Get the state
        public string GetState()
        {
            // The text starts with Record or Idle and then has one state character per view, in
            // ChannelsView.Views order.
            return (string)(SM.New + (InCapture ? "Record" : "Idle") - ChannelsView.Views.Select(ChannelState));
        }

        // External start capture
        public void StartRecord(string mask, int period, string subfolder)
        {
            // A null mask ignores the request completely.
            if (mask == null)
                return;

            // A blank subfolder becomes null after trimming, and StartCapture then uses a
            // timestamped folder. A subfolder that is not relative rejects the whole request
            // before any channel changes.
            if (subfolder != null)
                subfolder = subfolder.Trim().NullEmpty();

            if (subfolder != null && !IsRelativeSubfolder(subfolder))
                return;

            // Character i of the mask selects view i only when it is '1'. For example, mask "101"
            // with four views selects views 0 and 2; views past the mask's end are deselected.
            for (int i = 0; i < ChannelsView.Views.Count; i++)
                ChannelsView.Views[i].SaveInfo.Capture.Val = (i < mask.Length) && mask[i] == '1';

            ChannelsView.CheckViews();

            // Period is set before StartCapture. If a capture is already running, StartCapture
            // returns, but the new selection and period stay in place.
            Period = period;
            StartCapture(subfolder);
        }

        // Subfolder stays below the capture folder
        static bool IsRelativeSubfolder(string subfolder)
        {
            // Reads the first character, so it needs a non-empty string. One leading backslash is
            // removed before checking.
            string rel = subfolder[0] == '\\' ? subfolder.Substring(1) : subfolder;

            if (rel.IndexOf(':') >= 0 || rel.StartsWith("\\") || rel.StartsWith("/"))
                return false;

            foreach (string part in rel.Split('\\', '/'))
            {
                string t = part.Trim();

                // Rejects any part made of two or more dots and spaces only. For example, "A\..\B"
                // fails on "..", while a single "." passes. A colon or a second leading slash also
                // fails.
                if (t.Length >= 2 && t.Trim('.', ' ').Length == 0)
                    return false;
            }

            return true;
        }

        // External stop
        public void StopRecord()
        {
            // External stop uses the same request as the button, so the capture display ends on a
            // later Tick.
            StopCapture();
        }

        // External exit
        public void Exit()
        {
            Close();
        }
    }
}
