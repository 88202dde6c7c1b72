/*
 * Edits one smart button in a reusable dialog. When WPF shows the window, the target button b is
 * copied into the preview button sbutton and into working copies of its hotkey and MIDI code. The
 * controls then edit sbutton. OK copies everything back into b, and Cancel only restores b's
 * hotkey before hiding. Window_IsVisibleChanged is the central refresh: it installs sbutton's
 * prepared and error callbacks, resets per-refresh state and fills the controls. After a file
 * change or Clear All it is called again with a null sender, so the dialog's current choices are
 * kept rather than reloaded from b. The static helpers check GPI objects, hotkeys and MIDI codes
 * against MainWindow.PseudoClicks and build colours and messages for bindings already held by
 * other buttons, tabs or the special positions (-1,-1) and (-2,-2). The static InnerChange flag
 * silences change handlers while code updates controls.
 */
namespace FDPlayer4VJ
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Threading;

    using ListBox = System.Windows.Controls.ListBox;
    using MessageBox = System.Windows.MessageBox;
    using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
    using System.Globalization;
    using MivaRia;
    using static MivaRia.SLGPILibrary;

    public partial class ButtonSettingsWindow : Window
    {
        #region TranslateStrings
        /// <summary>
        /// Texts for dialogs, tooltips and the conflict messages built further down; each is
        /// assigned from a string literal and later concatenated or read through Translation.
        /// </summary>
        public static TransString ts_Selectimagefile = "#Select image file...";
        public static TransString ts_GPINotDefined = "#Not defined";
        public static TransString ts_HotkeyisNotDefined = "#Not defined";
        public static TransString ts_ErrorOccured = "#Error occured";
        public static TransString ts_GpiIsAlreadyUsedFor = "#This GPI is already used for ";
        public static TransString ts_button = "#button";
        public static TransString ts_tab = "#tab";
        public static TransString ts_sendingToAir = "#sending to air";
        public static TransString ts_stopPlaying = "#stop playing";
        public static TransString ts_TimeOfShow = "#Time of show:";
        public static TransString ts_Volume = "#Volume, dB:";
        public static TransString ts_PresskeyonMIDI = "#Press key on MIDI device (if possible)";
        public static TransString ts_MIDIdeviceisnotplugged = "#MIDI device is not plugged";

        /// <summary>
        /// These non-public texts are read only by GenerateRepeatsString and the two repeat helpers
        /// that build the "already used for" sentences.
        /// </summary>
        static TransString ts_alreadyusedfor = "#is already used for";
        static TransString ts_button_Genetive = "#button";
        static TransString ts_tab_Genetive = "#tab";
        static TransString ts_hotkey = "#Hotkey";
        static TransString ts_MidiCode = "#MIDI code";
        public static TransString ts_Inactive = "#inactive";
        public static TransString ts_UsingofreservedbuttonF1isnotallowed = "#Using of reserved button F1 is not allowed";
        public static TransString ts_UsingofreservedbuttonEscisnotallowed = "#Using of reserved button Esc is not allowed";
        #endregion
        /// <summary>
        /// A single static tooltip serves hotkey conflicts, reserved-key warnings and the GPI
        /// relink warning. It is reattached to whichever control needs it and closed on visibility
        /// changes, key presses and focus changes.
        /// </summary>
        public static System.Windows.Controls.ToolTip tt_Hotkey = new System.Windows.Controls.ToolTip { Foreground = System.Windows.Media.Brushes.Purple };

        /// <summary>
        /// A separate tooltip for MIDI conflicts; MidiControlReceived detaches it from its previous
        /// owner before attaching it to a new text box.
        /// </summary>
        public static System.Windows.Controls.ToolTip tt_Midi = new System.Windows.Controls.ToolTip { Foreground = System.Windows.Media.Brushes.Purple };

        /// <summary>
        /// Its properties are copied into sbutton when the window is shown with a sender, and
        /// sbutton's properties are copied back into it on OK.
        /// </summary>
        public clSmartButton b;
        List<string> lFilters;
        /// <summary>
        /// Set true in the prepared callback and reset to false at the start of each refresh.
        /// </summary>
        bool FileIsValid;
        /// <summary>
        /// Set by any text change in tb_File and cleared at each refresh; tb_File_LostFocus reloads
        /// the file only while it is true.
        /// </summary>
        bool IsFileNameChanged = false;
        /// <summary>
        /// Hotkey string of b captured when the dialog opens; Cancel writes it back into b.HotKey.
        /// </summary>
        string OldHotKeys = "";
        /// <summary>
        /// Distinct error messages already shown since the last refresh, so each message pops up
        /// only once.
        /// </summary>
        List<string> ErrMessages = new List<string>();
        /// <summary>
        /// Working hotkey edited by tb_Hotkey_PreviewKeyDown; it reaches sbutton only on OK.
        /// </summary>
        public clHotKey HotKey = new clHotKey();
        /// <summary>
        /// Describes the slot being edited (b's position, no tab name), so conflict checks can skip
        /// a pseudo-click that belongs to this same slot.
        /// </summary>
        public MainWindow.clPseudoClick TestedClick = new MainWindow.clPseudoClick();
        /// <summary>
        /// Debounce for the frame slider: the frame box is updated only after 300 ms.
        /// </summary>
        DispatcherTimer dt_SliderWait = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        /// <summary>
        /// Working MIDI binding updated by MidiControlReceived and copied into sbutton only on OK.
        /// </summary>
        clMidiControl MidiControl = new clMidiControl();

        /// <summary>
        /// Static, so it is shared by every instance of the window and by the static
        /// FillGPIComboBox.
        /// </summary>
        public static bool InnerChange = false;

        public static TransString ts_NewLinkToGPiWillCancelPreviosone = "#New link to GPI will cancel previos one";
        static TransString ts_CantRunTrimEditor = "#Cannot run TrimEditor";
        public ButtonSettingsWindow()
        {
            try
            {
                // Any exception from loading the XAML or wiring the handler below is caught and
                // ignored.
                InitializeComponent();
                // Lets an emptied MIDI box fall back to the ts_MidiIsNotDefined placeholder.
                tb_Midi.TextChanged += tb_Midi_TextChanged;
            }
            catch (Exception)
            {
            }
        }

        private void b_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Only the hotkey has to be restored; all other edits live in sbutton and are dropped
            // simply by not copying them into b.
            b.HotKey.sKeys = OldHotKeys;
            Hide();
        }

        private void b_OK_Click(object sender, RoutedEventArgs e)
        {
            // The working hotkey and MIDI copies go into sbutton first, so the following
            // CopyPropsFrom carries them into b together with the other properties.
            sbutton.HotKey.CopyFrom(HotKey);
            sbutton.MidiControl.CopyFrom(MidiControl);

            b.CopyPropsFrom(sbutton, true);
            Hide();
        }

        private void rb_FirstShot_Checked(object sender, RoutedEventArgs e)
        {
            sbutton.ContentType = SmartContentType.Shot;
            // Selects shot 1 as the preview frame.
            sbutton.ShotNum = 1;
        }

        private void rb_MiddleShot_Checked(object sender, RoutedEventArgs e)
        {
            if (sbutton == null) return;
            sbutton.ContentType = SmartContentType.Shot;
            // Integer division picks the middle: DurationShots 101 gives ShotNum 50.
            sbutton.ShotNum = sbutton.DurationShots / 2;
        }

        private void rb_CustomShot_Checked(object sender, RoutedEventArgs e)
        {
            if (sbutton == null) return;
            sbutton.ContentType = SmartContentType.Shot;
            // Custom shot takes the current frame-box value as it stands.
            sbutton.ShotNum = tb_CustomFrame.Value;
        }

        private void tb_CustomFrame_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            if (sbutton == null || InnerChange) return;

            // While Custom is checked the stored shot is one below the box value: entering 10
            // stores ShotNum 9.
            if (rb_CustomShot.IsChecked.Value)
                sbutton.ShotNum = e.NewValue - 1;

            // The flag keeps sld_CustomFrame_ValueChanged from echoing the value back and
            // restarting its timer.
            InnerChange = true;
            sld_CustomFrame.Value = e.NewValue;
            InnerChange = false;
        }

        private void cb_ShowText_Checked(object sender, RoutedEventArgs e)
        {
            if (sbutton == null) return;

            sbutton.ShowText = cb_ShowText.IsChecked.Value;
        }

        private void rb_UseFileName_Checked(object sender, RoutedEventArgs e)
        {
            // Nothing happens during programmatic updates or when no file is set; an invalid path
            // makes FileInfo throw, and that is ignored.
            if (InnerChange || sbutton == null) return;

            if (sbutton == null || sbutton.FileName == "") return;

            try
            {
                // FileInfo.Name drops the folder but keeps the extension, so "C:\clips\intro.mp4"
                // becomes "intro.mp4".
                sbutton.Text = new FileInfo(sbutton.FileName).Name;
                sbutton.ShowCustomText = false;
            }
            catch { }
        }

        private void tb_CustomText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The caption follows typing only while the custom-text option is selected.
            if (rb_CustomText.IsChecked.Value)
                sbutton.Text = tb_CustomText.Text;
        }

        private void gb_Picture_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the text group exactly as wide as the picture group.
            gb_Text.Width = gb_Picture.ActualWidth;
        }

        private void cb_ShowPicture_Click(object sender, RoutedEventArgs e)
        {
            if (sbutton == null) return;

            sbutton.ShowImage = cb_ShowPicture.IsChecked.Value;
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any open conflict tooltip is closed both when the window appears and when it hides.
            tt_Midi.IsOpen = tt_Hotkey.IsOpen = false;

            // On hiding, only the preview's DialogOpened flag is cleared; a full refresh happens
            // only when the window is visible, which includes the internal null-sender calls.
            if (Visibility != System.Windows.Visibility.Visible)
            {
                sbutton.DialogOpened = false;
                return;
            }

            // Run by sbutton once its media is prepared. The captured sender tells an opening
            // refresh (non-null: captions are loaded from the button) from a refresh after a file
            // change or Clear All (null: the dialog's current choices are pushed into the button).
            Action<clSmartButton> onMoviePrepared = delegate (clSmartButton but)
            {
                FileIsValid = true;

                rb_UseFileName.IsEnabled = true;

                tbl_VolOrTime.Visibility = System.Windows.Visibility.Visible;
                utb_Vol.Value = (int)sbutton.VolumeDb;

                string name;
                if (sbutton.FileName != "")
                {
                    name = new FileInfo(sbutton.FileName).Name;
                    // If the caption equals the file name, Use file name is selected. Otherwise,
                    // after a file change, the custom text box supplies the caption, so a custom
                    // caption survives switching files.
                    if (name == sbutton.Text)
                    {
                        rb_UseFileName.IsChecked = true;
                        tb_CustomText.Text = "";
                    }
                    else
                    {
                        rb_CustomText.IsChecked = true;
                        if (sender != null)
                            tb_CustomText.Text = sbutton.Text;
                        else
                            sbutton.Text = tb_CustomText.Text;
                    }
                }

                // Filled from the preview's pseudo-click binding rather than from the working
                // MidiControl.
                tb_Midi.Text = sbutton.PseudoClick.MidiControl.ToString(eMidiText.CodeAndChannel);

                // After a file change the checkbox states are pushed into the new content, and
                // cb_ShowPicture_Click then sets ShowImage again from the checkbox.
                if (sender == null)
                {
                    if (cb_ShowPicture.IsChecked.Value)
                        sbutton.ShowImage = true;
                    if (cb_ShowText.IsChecked.Value)
                        sbutton.ShowText = true;

                    cb_ShowPicture_Click(null, null);
                }

                // Image preview can be chosen only while an image file is assigned.
                rb_ImagePreview.IsEnabled = sbutton.ImageFile != "";

                switch (sbutton.FileType)
                {
                    // Pictures have no shots and no trimming; a show-duration editor replaces
                    // volume. The file name is shown only if the image exists, and the tooltip
                    // always holds the full path.
                    case eFileType.Picture:
                        rb_ImagePreview.IsChecked = true;
                        rb_FirstShot.IsEnabled = rb_MiddleShot.IsEnabled = rb_CustomShot.IsEnabled = b_TrimEditor.IsEnabled = false;

                        tbl_Timespan.Visibility = System.Windows.Visibility.Hidden;
                        utb_Vol.Visibility = System.Windows.Visibility.Collapsed;
                        ttb_Time.Visibility = tbl_VolOrTime.Visibility = System.Windows.Visibility.Visible;
                        ttb_Time.Time = CommonMethods.DurationToDateTime(sbutton.ImageShowDuration);
                        tbl_VolOrTime.Text = ts_TimeOfShow;

                        if (File.Exists(sbutton.ImageFile))
                            b_PictureName.Content = new FileInfo(sbutton.ImageFile).Name;
                        else
                            b_PictureName.Content = "";

                        b_PictureName.ToolTip = sbutton.ImageFile;
                        break;
                    case eFileType.Video:
                        rb_FirstShot.IsEnabled = rb_MiddleShot.IsEnabled = rb_CustomShot.IsEnabled = b_TrimEditor.IsEnabled = true;

                        tbl_Timespan.Visibility = tbl_VolOrTime.Visibility = System.Windows.Visibility.Visible;


                        // The default end is DurationShots / FrameRate (250 shots at 25 gives 10);
                        // an Out mark above 0.001 replaces it, and In is always shown as the
                        // start.
                        string timespan = CommonMethods.DurationToString(sbutton.DurationShots / sbutton.FrameRate, sbutton.FrameRate);
                        if (sbutton.Marks.Out > 0.001)
                            timespan = CommonMethods.DurationToString(sbutton.Marks.Out, sbutton.FrameRate);

                        tbl_Timespan.Text = string.Format("{0}...{1}", CommonMethods.DurationToString(sbutton.Marks.In, sbutton.FrameRate), timespan);
                        utb_Vol.Value = (int)sbutton.VolumeDb;
                        // Both frame controls are bounded by DurationShots + 1, the same count
                        // shown in tbl_ShotsNum.
                        tb_CustomFrame.Maximum = sbutton.DurationShots + 1;
                        sld_CustomFrame.Maximum = tb_CustomFrame.Maximum;
                        sld_CustomFrame.Value = tb_CustomFrame.Value = sbutton.ShotNum;
                        tbl_ShotsNum.Text = (sbutton.DurationShots + 1).ToString();
                        tbl_VolOrTime.Text = ts_Volume;

                        utb_Vol.Visibility = System.Windows.Visibility.Visible;

                        ttb_Time.Visibility = System.Windows.Visibility.Collapsed;

                        // A chosen image overrides the shot choice. Otherwise the stored ShotNum
                        // picks the radio: 1 picks first, DurationShots/2 picks middle, anything
                        // else picks custom. With 2 or 3 shots the middle is also 1, so First
                        // wins.
                        if (sbutton.ContentType == SmartContentType.Image)
                        {
                            b_PictureName.Content = b_PictureName.ToolTip = sbutton.ImageFile;
                            rb_ImagePreview.IsChecked = true;
                        }
                        else
                        {

                            b_PictureName.Content = b_PictureName.ToolTip = ts_Selectimagefile;

                             if (sbutton.ShotNum == 1)
                                rb_FirstShot.IsChecked = true;
                            else
                                if (sbutton.ShotNum == sbutton.DurationShots / 2)
                                rb_MiddleShot.IsChecked = true;
                            else
                                rb_CustomShot.IsChecked = true;
                        }
                        break;

                    case eFileType.NotDefined:
                        break;
                }
                // Switched back off once the prepared callback has run; each refresh switches it
                // on again before properties are loaded.
                sbutton.WorkInSameThread = false;
            };

            // Each distinct exception message is logged and shown once per refresh; repeats of the
            // same text are dropped.
            Action<clSmartButton> onErrorOccured = delegate (clSmartButton but)
            {
                string ErrMessage = but.LastExeption.Message;

                if (!ErrMessages.Contains(ErrMessage))
                {
                    ErrMessages.Add(ErrMessage);

                    MyApp.ShowDebug(MyApp.DbgType.Exception, "File: {0}, error: {1}", 1, but.FileName, ErrMessage);

                    MessageBox.Show(ErrMessage, ts_ErrorOccured);
                }
            };
            // Both callbacks are installed before any properties are copied into the preview
            // below.
            sbutton.OnMoviePrepared = onMoviePrepared;
            sbutton.OnErrorOccured = onErrorOccured;

            // Per-refresh reset; the volume and time editors stay collapsed until the prepared
            // callback reveals the one that matches the file type.
            ErrMessages.Clear();
            FileIsValid = false;
            IsFileNameChanged = false;
            utb_Vol.Visibility = ttb_Time.Visibility = tbl_VolOrTime.Visibility = System.Windows.Visibility.Collapsed;

            sbutton.WorkInSameThread = true;

            // A non-null sender means the window has just become visible, so the working copies
            // and the preview are loaded from b. A null sender is an internal refresh that keeps
            // the dialog's state and only pushes the ShowText choice into the preview.
            if (sender != null)
            {
                HotKey.sKeys = OldHotKeys = b.HotKey.sKeys;
                MidiControl.CopyFrom(b.MidiControl);
                sbutton.DialogOpened = true;
                sbutton.CopyPropsFrom(b, true);
                cb_Inactive.IsChecked = (sbutton.State == ButtonState.Inactive);

                b_OK.IsEnabled = true;
                cb_ShowText.IsChecked = sbutton.ShowText;
                if (sbutton.ShowCustomText)
                {
                    tb_CustomText.Text = sbutton.Text;
                    rb_CustomText.IsChecked = true;
                }
            }
            else
            {
                sbutton.ShowText = cb_ShowText.IsChecked.Value;
            }

            // Without a MIDI device the box turns grey and its tooltip says so.
            if (clMidi.IsMidiPresent)
            {
                tb_Midi.Foreground = System.Windows.Media.Brushes.Black;
                tb_Midi.ToolTip = ts_PresskeyonMIDI;
            }
            else
            {
                tb_Midi.Foreground = System.Windows.Media.Brushes.Gray;
                tb_Midi.ToolTip = ts_MIDIdeviceisnotplugged;
            }
            

            // With no file type, every media-specific control is disabled or hidden and the
            // picture button is cleared.
            if (sbutton.FileType == eFileType.NotDefined)
            {
                utb_Vol.Visibility = ttb_Time.Visibility = System.Windows.Visibility.Collapsed;
                rb_FirstShot.IsEnabled = rb_MiddleShot.IsEnabled = rb_CustomShot.IsEnabled = b_TrimEditor.IsEnabled = false;
                tbl_Timespan.Visibility = tbl_VolOrTime.Visibility = System.Windows.Visibility.Hidden;
                rb_ImagePreview.IsChecked = false;
                b_PictureName.Content = "";
                b_PictureName.ToolTip = null;
             }


            // With no file the caption must be custom. OK stays disabled unless the button is
            // marked inactive, the same rule cb_Inactive_Checked enforces.
            if (sbutton.FileName == "")
            {
                rb_UseFileName.IsEnabled = false;
                rb_CustomText.IsChecked = true;
                tb_CustomText.Text = sbutton.Text;

                b_PictureName.Content =  b_PictureName.ToolTip = ts_Selectimagefile;

                if (!cb_Inactive.IsChecked.Value)
                    b_OK.IsEnabled = false;
            }


            // Grid position is shown 1-based: a Position of (0,2) reads "(1, 3)".
            tb_Position.Text = string.Format("({0}, {1})", b.Position.X + 1, b.Position.Y + 1);

            tb_File.Text = sbutton.FileName;
            tb_HotKey.Text = sbutton.HotKey.sKeys;
            cb_ShowHotKey.IsChecked = sbutton.ShowHotKey;
            // An empty hotkey shows the placeholder, which tb_HotKey_TextChanged then greys out.
            if (tb_HotKey.Text == "")
                tb_HotKey.Text = ts_HotkeyisNotDefined;
          
            // b's own pseudo-click is passed in, so its GPI is preselected and not marked as a
            // conflict.
            FillGPIComboBox(MainWindow.PseudoClicks.GetPClickByButton(b), cb_GPI);

        }

        /// <summary>
        /// Rebuilds cb with a "not defined" entry followed by one item per GPI object, selecting
        /// the one named by PCtoExclude. Objects bound by other pseudo-clicks are coloured and
        /// given a tooltip naming the holder: a button position, a tab, or the special positions
        /// (-1,-1) sending to air and (-2,-2) stop playing.
        /// </summary>
        static public void FillGPIComboBox(MainWindow.clPseudoClick PCtoExclude, System.Windows.Controls.ComboBox cb, List<clSmartButton> Buttons = null)
        {
            // Suppresses cb_GPI_SelectionChanged while items are added and the selection is set.
            InnerChange = true;
            cb.Items.Clear();

            cb.Items.Add(new ComboBoxItem { Content = ts_GPINotDefined });

            if (Buttons == null)
                Buttons = MainWindow.ButtonsCollection.Buttons;

            ComboBoxItem NewCbi;
            foreach (clGPIObject GPIOb in MainWindow.w_Main.GPILibrary.GPIObjects)
            {
                NewCbi = new ComboBoxItem { Tag = GPIOb, Content = GPIOb.Name };
                cb.Items.Add(NewCbi);
                if (PCtoExclude != null && GPIOb.Name == PCtoExclude.GPIName)
                    cb.SelectedItem = NewCbi;

                foreach (MainWindow.clPseudoClick pc in MainWindow.PseudoClicks.Items)
                {
                    if (GPIOb.Name == pc.GPIName)
                        if (PCtoExclude == null || !pc.IsSamePos(PCtoExclude.Position) && !pc.IsSameTab( PCtoExclude))
                        {
                            if (pc.Position.HasValue)
                            {
                                // Red when an active button sits at that position, Peru otherwise;
                                // cb_GPI_SelectionChanged warns only for red items.
                                NewCbi.Foreground = MainWindow.ButtonsCollection.GetActiveButtonPresent(pc.Position.Value) ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Peru;

                                if (pc.IsSamePos(new System.Windows.Point(-1, -1)))
                                    NewCbi.ToolTip = ts_GpiIsAlreadyUsedFor + ts_sendingToAir;
                                else
                                    if (pc.IsSamePos(new System.Windows.Point(-2, -2)))
                                    NewCbi.ToolTip = ts_GpiIsAlreadyUsedFor + ts_stopPlaying;
                                else
                                    NewCbi.ToolTip = ts_GpiIsAlreadyUsedFor + ts_button + ": " + string.Format("({0},{1})", pc.Position.Value.X + 1, pc.Position.Value.Y + 1);
                            }
                            else if (pc.TabName != "")
                            {
                                // Tab bindings are always shown in red.
                                NewCbi.Foreground = System.Windows.Media.Brushes.Red;
                                NewCbi.ToolTip = ts_GpiIsAlreadyUsedFor + ts_tab + " " + pc.TabName;
                            }
                        }
                }
            }

            // Falls back to the "not defined" entry when no GPI name matched.
            if (cb.SelectedItem == null)
                cb.SelectedIndex = 0;
            InnerChange = false;
        }

        /// <summary>
        /// Returns the message for the first non-empty pseudo-click with the same key string and
        /// hands that pseudo-click out; with no match it returns "" and null. The pseudo-click of
        /// the slot being edited is included, so callers filter with IsSamePos and IsSameTab.
        /// </summary>
        static public string GetHotkeyRepeatsString(clHotKey HotKey, out MainWindow.clPseudoClick PseudoClick)
        {
            foreach (MainWindow.clPseudoClick pc in MainWindow.PseudoClicks.Items)
                if (!pc.IsEmpty)
                    if (pc.Hotkey.sKeys == HotKey.sKeys)
                    {
                        PseudoClick = pc;
                        return GenerateRepeatsString(pc, ts_hotkey, HotKey.sKeys);
                    }

            PseudoClick = null;
            return "";
        }

        /// <summary>
        /// Same search as the hotkey version, but compares bindings with IsEqualTo; PseudoClick
        /// stays null when nothing matches.
        /// </summary>
        static public string GetMidiRepeatsString(clMidiControl Midi, out MainWindow.clPseudoClick PseudoClick)
        {
            PseudoClick = null;
            foreach (MainWindow.clPseudoClick pc in MainWindow.PseudoClicks.Items)
                if (!pc.IsEmpty)
                    if (pc.MidiControl.IsEqualTo(Midi))
                    {
                        PseudoClick = pc;
                        return GenerateRepeatsString(pc, ts_MidiCode, Midi.ToString(eMidiText.CodeAndChannel));
                    }

            return "";
        }

        /// <summary>
        /// A tab name gives the tab message. Otherwise Position must have a value: X of 0 or more
        /// names a button, X -1 means sending to air and X -2 means stop playing. Any other
        /// negative X yields "".
        /// </summary>
        static string GenerateRepeatsString(MainWindow.clPseudoClick pc, string ElemType, string ElemValue)
        {
            if (pc.TabName == "")
            {

                if (pc.Position.Value.X >= 0)
                {
                    string Inact = "";
                    if (!MainWindow.ButtonsCollection.GetActiveButtonPresent(pc.Position.Value))
                        Inact = ts_Inactive.Translation + " ";

                    // {6} puts the inactive marker before the button word, giving "ElemType
                    // ElemValue alreadyusedfor inactive button (X+1,Y+1)", with 1-based
                    // coordinates.
                    return string.Format("{0} {1} {2} {6}{3} ({4},{5})", ElemType, ElemValue, ts_alreadyusedfor.Translation, ts_button_Genetive, pc.Position.Value.X + 1, pc.Position.Value.Y + 1, Inact);
                }
                else
                {
                    if (pc.Position.Value.X == -1)
                        return string.Format("{0} {1} {2} {3}", ElemType, ElemValue, ts_alreadyusedfor, ts_sendingToAir);
                    else if (pc.Position.Value.X == -2)
                        return string.Format("{0} {1} {2} {3}", ElemType, ElemValue, ts_alreadyusedfor, ts_stopPlaying);

                }
            }
            else
                return string.Format("{0} {1} {2} {3} {4}", ElemType, ElemValue, ts_alreadyusedfor.Translation, ts_tab_Genetive, pc.TabName);

            return "";
        }

        /// <summary>
        /// Captures the pressed combination into HotKey and marks every key as handled, so nothing
        /// is typed into the box. For a box other than tb_HotKey, TestedClick keeps whatever values
        /// it already holds.
        /// </summary>
        public void tb_Hotkey_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            MainWindow.clPseudoClick repeats;
            TextBox tb = sender as TextBox;

            if (tb == tb_HotKey)
            {
                TestedClick.Position = b.Position;
                TestedClick.TabName = "";
            }

            HotKey.InquireKeyboard(e);
          
            TransString RepeatsString = GetHotkeyRepeatsString(HotKey, out repeats ); 

            // Rejected when the key is reserved (F1, Escape) or held by another slot. If F1 is
            // also bound elsewhere, RepeatsString is not empty, so the conflict message is shown
            // instead of the reserved one.
            if (HotKey.sKeys == "F1" || HotKey.sKeys == "Escape" || RepeatsString != "" && !repeats.IsSamePos(TestedClick.Position) && !repeats.IsSameTab(TestedClick) )
            {
                // A conflicting key is kept in HotKey and in the box and only flagged; a reserved
                // key is cleared from both.
                if (RepeatsString != "")
                {
                    tt_Hotkey.Content = RepeatsString;

                 // Uses the same colours as the GPI list: red for an active button, a tab or a
                 // special slot, Peru for an inactive button.
                 if (repeats.Position.HasValue)
                       tb.Foreground = MainWindow.ButtonsCollection.GetActiveButtonPresent(repeats.Position.Value) ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Peru;
                 else
                    tb.Foreground = System.Windows.Media.Brushes.Red;
                    
                    tb.Text = HotKey.sKeys;
                }
                else
                {
                    tt_Hotkey.Content = (HotKey.sKeys == "F1" ? ts_UsingofreservedbuttonF1isnotallowed : ts_UsingofreservedbuttonEscisnotallowed);
                    HotKey.sKeys = "";
                    tb.Text = "";
                }

                e.Handled = true;

                tb.ToolTip = tt_Hotkey;
                tt_Hotkey.PlacementTarget = tb;
                tt_Hotkey.Placement = PlacementMode.Bottom;
                tt_Hotkey.IsOpen = true;
            }
            else
            {
                // Accepted: the tooltip closes and the key string is shown in black.
                tt_Hotkey.IsOpen = false;
                tb.Foreground = System.Windows.Media.Brushes.Black;
                tb.Text = HotKey.sKeys;
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing only hides the window so the same instance can be shown again; it really
            // closes only once MainWindow.AbsClosing is set.
            if (!MainWindow.AbsClosing)
            {
                Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The slider snaps to whole frames under InnerChange. After 300 ms the timer copies the
        /// value into the frame box and checks Custom shot, and the frame-box and custom-shot
        /// handlers then update ShotNum.
        /// </summary>
        private void sld_CustomFrame_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (InnerChange || sbutton == null) return;
            InnerChange = true;

            sld_CustomFrame.Value = Math.Round(e.NewValue);

            InnerChange = false;

            dt_SliderWait.Start();
            dt_SliderWait.Tick += delegate (object s, EventArgs e1)
            {
                dt_SliderWait.Stop();
                tb_CustomFrame.Value = (int)sld_CustomFrame.Value;

                if (!rb_CustomShot.IsChecked.Value)
                    rb_CustomShot.IsChecked = true;
            };
        }

        /// <summary>
        /// An item with a null Tag is the "not defined" entry, which clears the binding name.
        /// Picking a red item warns that the new link replaces the old one and requests a 2000 ms
        /// show duration.
        /// </summary>
        public void cb_GPI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (InnerChange || sbutton == null) return;

            ComboBox cb = sender as ComboBox;
            ComboBoxItem cbi = cb.SelectedItem as ComboBoxItem;
            if (cbi == null) return;

            if (cbi.Tag == null)
                sbutton.GPIObjName = "";
            else
                sbutton.GPIObjName = (cbi.Tag as clGPIObject).Name;

            if (cbi.Foreground == System.Windows.Media.Brushes.Red)
            {
                tt_Hotkey.Content = ts_NewLinkToGPiWillCancelPreviosone;
                cb.ToolTip = tt_Hotkey;
                tt_Hotkey.IsOpen = true;
                ToolTipService.SetShowDuration(tt_Hotkey, 2000);
            }

        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape cancels the dialog unless the hotkey box has focus; there the key handler
            // receives Escape and rejects it as reserved.
            if (e.Key == Key.Escape && !tb_HotKey.IsFocused)
                b_Cancel_Click(null, null);

            tt_Hotkey.IsOpen = false;
        }

        /// <summary>
        /// Placeholder or empty text greys the box, and for the main hotkey box the show-hotkey
        /// option and label follow it. Only LightGray is reset to black, so the red or Peru set by
        /// the key handler stays.
        /// </summary>
        public void tb_HotKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            tt_Hotkey.IsOpen = false;

            TextBox tb = sender as TextBox;

            if (tb.Text == ts_HotkeyisNotDefined || tb.Text == "")
            {
                tb.Foreground = System.Windows.Media.Brushes.LightGray;
                if (tb == tb_HotKey)
                {
                    cb_ShowHotKey.IsEnabled = false;
                    tbl_HotKey.Text = "";
                }
            }
            else
            {
                if (tb.Foreground == System.Windows.Media.Brushes.LightGray)
                    tb.Foreground = System.Windows.Media.Brushes.Black;

                if (tb == tb_HotKey)
                {
                    cb_ShowHotKey.IsEnabled = true;
                    tbl_HotKey.Text = tb.Text;
                }
            }
        }

        public void tb_HotKey_GotFocus(object sender, RoutedEventArgs e)
        {
            tt_Hotkey.IsOpen = false;
            // Clears any selection so the caret sits at the start of the box.
            MyApp.RunInSameThread(delegate
            {
                (sender as TextBox).Select(0, 0);
            });
        }

        public void tb_HotKey_LostFocus(object sender, RoutedEventArgs e)
        {
            tt_Hotkey.IsOpen = false;
            // Puts the placeholder back when the box is left empty.
            if ((sender as TextBox).Text == "")
                (sender as TextBox).Text = ts_HotkeyisNotDefined;
        }

        private void b_File_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog SelFile = new OpenFileDialog();
            lFilters = CommonMethods.GetAllMediaFilters();
            string str = "";
            // Filters are joined with "|" and the trailing bar is removed to form the dialog's
            // filter string.
            foreach (string filter in lFilters) str += filter + "|";
            SelFile.Filter = str.Remove(str.Length - 1);

            if (!SelFile.ShowDialog().Value) return;
            if (SelFile.FileName == "") return;

            tb_File.Text = SelFile.FileName;
            // Reuses the lost-focus path; it reloads only if the path actually changed, since only
            // a text change sets IsFileNameChanged.
            tb_File_LostFocus(tb_File, e);
        }

        private void cb_ShowHotKey_Checked(object sender, RoutedEventArgs e)
        {
            if (InnerChange || sbutton == null) return;
            // Ignored during programmatic updates.
            sbutton.ShowHotKey = cb_ShowHotKey.IsChecked.Value;
        }

        private void rb_CustomText_Checked(object sender, RoutedEventArgs e)
        {
            // Choosing custom text also forces ShowText on, so the caption becomes visible.
            if (InnerChange || sbutton == null) return;
            sbutton.Text = tb_CustomText.Text;
            sbutton.ShowCustomText = true;
            sbutton.ShowText = true;
        }

        private void utb_Vol_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Volume edits go straight into the preview.
            if (sbutton != null)
                sbutton.VolumeDb = utb_Vol.Value;
        }

        private void rb_ImagePreview_Checked(object sender, RoutedEventArgs e)
        {
            // Acts only when the option is checked and an image is assigned; the content switches
            // to the image and its name is shown.
            if (!rb_ImagePreview.IsChecked.Value || sbutton.ImageFile == "") return;
            sbutton.ContentType = SmartContentType.Image;
            b_PictureName.Content = new FileInfo(sbutton.ImageFile).Name;
            b_PictureName.ToolTip = sbutton.ImageFile;
        }

        private void b_PictureName_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            // Uses the Windows Forms dialog and falls back to an all-files filter when no image
            // filters are returned.
            lFilters = CommonMethods.GetMediaFilters(true) ?? new List<string> { "*.*|*.*" };
            string str = "";
            foreach (string filter in lFilters) str += filter + "|";
            ofd.Filter = str.Remove(str.Length - 1);

            try
            {
                ofd.ShowDialog();
            }
            catch { }

            // Exceptions from the dialog are ignored, and a cancelled dialog leaves FileName
            // empty, which ends the method here.
            if (ofd.FileName == "") return;

            sbutton.ImageFile = ofd.FileName;
            rb_ImagePreview.IsEnabled = true;

            cb_ShowPicture.IsChecked = rb_ImagePreview.IsChecked = true;
            // Called directly because Checked is not raised when the radio was already checked.
            rb_ImagePreview_Checked(null, null);
        }

        private void ttb_Time_OnTimeChanged(object sender, RoutedEventArgs e)
        {
            // e.Source carries the new time as a DateTime.
            sbutton.ImageShowDuration = CommonMethods.DateTimeToDuration((DateTime)e.Source);
        }

        public static void tb_Midi_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An emptied MIDI box shows the "not defined" placeholder.
            if ((sender as TextBox).Text == "")
                (sender as TextBox).Text = clMidiControl.ts_MidiIsNotDefined;
        }

        internal void MidiControlReceived(clMidiControl Control, TextBox tb = null)
        {
            // A message with Data 0 is ignored.
            if (Control.Data == 0) return;

            // With no box given, the main MIDI box and b's slot are used as the target.
            if (tb == null)
            {
                tb = tb_Midi;
                TestedClick.Position = b.Position;
                TestedClick.TabName = "";
            }

            MainWindow.clPseudoClick repeats;
            TransString RepeatsString = GetMidiRepeatsString(Control, out repeats);
            // Same conflict rule as hotkeys: the binding counts as held elsewhere only if it
            // belongs to a different position and a different tab.
            if (RepeatsString.Translation != "" && !repeats.IsSamePos(TestedClick.Position) && !repeats.IsSameTab(TestedClick))
            {
                tt_Midi.Content = RepeatsString;

                if (repeats.Position.HasValue)
                    tb.Foreground = MainWindow.ButtonsCollection.GetActiveButtonPresent(repeats.Position.Value) ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Peru;
                else
                    tb.Foreground = System.Windows.Media.Brushes.Red;

                // The shared tooltip is detached from its previous owner before it is attached to
                // tb.
                if (tt_Midi.Parent != null)
                    (tt_Midi.Parent as System.Windows.FrameworkElement).ToolTip = null;

                tb.ToolTip = tt_Midi;
                tt_Midi.PlacementTarget = tb;
                tt_Midi.Placement = PlacementMode.Bottom;
                tt_Midi.IsOpen = true;
            }
            else
            {
                tb.Foreground = System.Windows.Media.Brushes.Black;
                tt_Midi.IsOpen = false;
            }
            // The received code is stored even when it conflicts; the colour and tooltip only
            // warn.
            MidiControl.CopyFrom(Control);

            tb.Text = MidiControl.ToString(eMidiText.CodeAndChannel);
        }

        private void b_TrimEditor_Click(object sender, RoutedEventArgs e)
        {
            // IsRun separates failures before the editor call, which get a message box, from
            // failures during it, which are only logged.
            bool IsRun = false;
            try
            {
                SLTrimEditorLib.SLTrimEditorAdapterClass adapter = new SLTrimEditorLib.SLTrimEditorAdapterClass();

                if (CultureInfo.CurrentCulture.LCID != 127)
                    adapter.SetLanguage(CultureInfo.CurrentCulture.LCID);

                IsRun = true;
                // SLTEFileMXF: the interop copy of SLTEFileType (008) lacks that member.
                adapter.ShowTrimEditor((SLTrimEditorLib.SLTEFileType)4, MainWindow.w_Main.windowHwnd.Handle.ToInt32(), sbutton.FileName, ref sbutton.Marks.In, ref sbutton.Marks.Out);
                tbl_Timespan.Text = string.Format("{0}...{1}", CommonMethods.DurationToString(sbutton.Marks.In, sbutton.FrameRate), CommonMethods.DurationToString(sbutton.Marks.Out, sbutton.FrameRate));
            }
            catch (Exception ex)
            {
                if (!IsRun)
                   MessageBox.Show(ts_CantRunTrimEditor + " (" + ex.Message + ")");
                MyApp.ShowDebug(MyApp.DbgType.Exception, "b_TrimEditor_Click {0}", 1, ex.Message);
            }
        }

        /// <summary>
        /// Resets the preview and the working hotkey and MIDI copies, marks the button inactive and
        /// sets the show duration back to 10.
        /// </summary>
        private void b_ClearAll_Click(object sender, RoutedEventArgs e)
        {
            sbutton.Text = "";

            sbutton.ImageFile = "";
            sbutton.HotKey.sKeys = "";
            sbutton.PseudoClick.GPIName = "";
            sbutton.PseudoClick.MidiControl.IsEmpty = true;
            HotKey.sKeys = "";
            MidiControl.IsEmpty = true;
            sbutton.Marks.IsEmpty = true;
            sbutton.State = ButtonState.Inactive;
            sbutton.FileType = eFileType.NotDefined;
            sbutton.ImageShowDuration = 10;


            cb_Inactive.IsChecked = true;
            // Clearing FileName and the null-sender refresh are deferred through RunInSameThread;
            // the refresh then shows the empty, no-file state.
            MyApp.RunInSameThread(delegate
            {
                sbutton.FileName = "";
                Window_IsVisibleChanged(null, new DependencyPropertyChangedEventArgs());
            });
        }

        /// <summary>
        /// An inactive button may be saved without a file; an active one enables OK only when
        /// tb_File has text.
        /// </summary>
        private void cb_Inactive_Checked(object sender, RoutedEventArgs e)
        {
            if (cb_Inactive.IsChecked.Value)
            {
                sbutton.State = ButtonState.Inactive;
                b_OK.IsEnabled = true;
            }
            else
            {
                sbutton.State = ButtonState.Active;
                if (tb_File.Text == "")
                    b_OK.IsEnabled = false;
            }
        }

        private void tb_File_LostFocus(object sender, RoutedEventArgs e)
        {
            // For a new path, the image is dropped, the content goes back to shots, the button
            // becomes active and the trim marks are cleared. A null-sender refresh then reloads
            // the controls without reading b.
            if (IsFileNameChanged)
            {
                sbutton.ImageFile = "";
                sbutton.ContentType = SmartContentType.Shot;
                sbutton.FileName = tb_File.Text;
                sbutton.State = ButtonState.Active;
                sbutton.Marks.IsEmpty = true;

                Window_IsVisibleChanged(null, new DependencyPropertyChangedEventArgs());
            }
        }

        private void tb_File_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit, typed or set by code, marks the path as changed.
            IsFileNameChanged = true;
        }

        private void b_DelHotkey_Click(object sender, RoutedEventArgs e)
        {
            HotKey.sKeys = "";
            // Clearing the box also resets its look through tb_HotKey_TextChanged.
            tb_HotKey.Text = "";
        }

        private void b_DelGPI_Click(object sender, RoutedEventArgs e)
        {
            // Selecting the "not defined" entry makes cb_GPI_SelectionChanged clear the GPI name.
            cb_GPI.SelectedIndex = 0;
        }

        private void b_DelMidi_Click(object sender, RoutedEventArgs e)
        {
            MidiControl.IsEmpty = true;
            // The box shows the text of the emptied binding.
            tb_Midi.Text = MidiControl.ToString(eMidiText.CodeAndChannel);
        }
    }
}
