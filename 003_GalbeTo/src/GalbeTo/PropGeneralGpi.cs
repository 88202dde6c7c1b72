/*
 * A WPF settings page that edits five GPI bindings in the shared general settings: start, finish
 * and split inputs, and start and finish outputs. ShowProps fills each name combo from the lists
 * in SLGPIFace and copies each binding's enable flag, name and active state into the controls.
 * ShowGpiState shows error labels taken from the main window's resolved GPI objects. Each handler
 * writes its change straight back into the settings and calls ApplyGpi on the main window.
 * CanInput stays false while ShowProps fills the controls, so the selection events that filling
 * raises are not written back.
 */
using Common;
using EvveVex;
using DrateBex;

namespace GalbeTo
{
    public partial class PropGeneralGpi : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Static, so it is read once when the type is first used, and every instance of the page
        /// reads and writes this same settings object.
        /// </summary>
        private static GeneralSaveInfo Info = SettingsSaveInfo.Instance.General;
        /// <summary>
        /// Passed to SetTitle each time ShowProps runs.
        /// </summary>
        private static TransString Title = "#GPI control settings";

        public PropGeneralGpi()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Guards the SelectionChanged handlers. It is false from construction until the first
        /// ShowProps completes, and false again during each later ShowProps.
        /// </summary>
        bool CanInput = false;

        public void ShowProps()
        {
            // Must be cleared before the combos are emptied and refilled. Clearing Items and
            // setting SelectedIndex or Text raise SelectionChanged, and without this guard those
            // intermediate selections would be written into the settings and ApplyGpi would run
            // for each one.
            CanInput = false;
            SettingsPropView.Info.Instance.SetTitle(Title);

            var start = Info.StartGpi;
			var finish = Info.FinishGpi;
            var split = Info.SplitGpi;

			var startOut = Info.StartGpiOut;
			var finishOut = Info.FinishGpiOut;

			// The items are rebuilt from SLGPIFace on every call, so the lists follow the
			// interface's current inputs. Each Tag holds the GPI object, and the name handlers
			// read the name from it rather than from the displayed text.
			comboStartName.Items.Clear();
			comboStopName.Items.Clear();
			comboSplitName.Items.Clear();

			foreach (SLGPIFace.GPIInputBool gpi in SLGPIFace.Instance.InputBool)
			{
				comboStartName.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = gpi.Name, Tag = gpi });
				comboStopName.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = gpi.Name, Tag = gpi });
				comboSplitName.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = gpi.Name, Tag = gpi });
			}

			// The output combos list SLGPIFace outputs, not inputs. The split binding has no
			// output counterpart.
			comboStartNameOut.Items.Clear();
			comboStopNameOut.Items.Clear();

			foreach (SLGPIFace.GPIOutputBool gpi in SLGPIFace.Instance.OutputBool)
			{
				comboStartNameOut.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = gpi.Name, Tag = gpi });
				comboStopNameOut.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = gpi.Name, Tag = gpi });
			}

			bool enable = start.Enable.Val;
			checkEnableStart.IsChecked = enable;
			panelStart.IsEnabled = true;
			panelStart.IsEnabled = enable;
			// An empty stored name selects the first entry. Otherwise the stored name is put into
			// Text so that entry is shown.
			if (start.Name.Str.IsEmpty())
				comboStartName.SelectedIndex = 0;
			else
				comboStartName.Text = start.Name.Str;
			// Index 0 stands for ActiveState true and index 1 for false. The type handlers map
			// back with SelectedIndex == 0.
			comboStartType.SelectedIndex = (start.ActiveState.Val ? 0 : 1);

			enable = finish.Enable.Val;
			checkEnableFinish.IsChecked = enable;
			panelStop.IsEnabled = true;
			panelStop.IsEnabled = enable;
			if (finish.Name.Str.IsEmpty())
				comboStopName.SelectedIndex = 0;
			else
				comboStopName.Text = finish.Name.Str;
			comboStopType.SelectedIndex = (finish.ActiveState.Val ? 0 : 1);

            enable = split.Enable.Val;
            checkEnableSplit.IsChecked = enable;
            panelSplit.IsEnabled = true;
            panelSplit.IsEnabled = enable;
            if (split.Name.Str.IsEmpty())
                comboSplitName.SelectedIndex = 0;
            else
                comboSplitName.Text = split.Name.Str;
            comboSplitType.SelectedIndex = (split.ActiveState.Val ? 0 : 1);
            

            enable = startOut.Enable.Val;
			checkEnableStartOut.IsChecked = enable;
			panelStartOut.IsEnabled = true;
			panelStartOut.IsEnabled = enable;
			if (startOut.Name.Str.IsEmpty())
				comboStartNameOut.SelectedIndex = 0;
			else
				comboStartNameOut.Text = startOut.Name.Str;
			comboStartTypeOut.SelectedIndex = (startOut.ActiveState.Val ? 0 : 1);

			enable = finishOut.Enable.Val;
			checkEnableFinishOut.IsChecked = enable;
			panelStopOut.IsEnabled = true;
			panelStopOut.IsEnabled = enable;
			if (finishOut.Name.Str.IsEmpty())
				comboStopNameOut.SelectedIndex = 0;
			else
				comboStopNameOut.Text = finishOut.Name.Str;
			comboStopTypeOut.SelectedIndex = (finishOut.ActiveState.Val ? 0 : 1);

			// Error labels are refreshed only after every control holds the stored values.
			// CanInput is set true last, so only later user changes reach the handlers.
			ShowGpiState();
			CanInput = true;
		}

		/// <summary>
		/// Reads the GPI objects the main window resolved from the settings, not the settings
		/// themselves. A label is shown only when its object is not Valid and has a non-empty name,
		/// so an unbound entry never shows an error.
		/// </summary>
		void ShowGpiState()
		{
			var mw = MainWindow.Info.Instance;

			var gpi = mw.StartGpi;
			if (gpi.Valid || gpi.Name.IsEmpty())
			{
				labelStartError.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				labelStartError.Visibility = System.Windows.Visibility.Visible;
				labelStartError.Content = gpi.ErrorText;
			}

			// When GpiSame is true, the finish label reports the start object's state, so both
			// labels show the same error text.
			gpi = (mw.GpiSame ? mw.StartGpi : mw.FinishGpi);
			if (gpi.Valid || gpi.Name.IsEmpty())
			{
				labelFinishError.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				labelFinishError.Visibility = System.Windows.Visibility.Visible;
				labelFinishError.Content = gpi.ErrorText;
			}

			gpi = mw.StartGpiOut;
			if (gpi.Valid || gpi.Name.IsEmpty())
			{
				labelStartErrorOut.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				labelStartErrorOut.Visibility = System.Windows.Visibility.Visible;
				labelStartErrorOut.Content = gpi.ErrorText;
			}

			gpi = mw.FinishGpiOut;
			if (gpi.Valid || gpi.Name.IsEmpty())
			{
				labelFinishErrorOut.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				labelFinishErrorOut.Visibility = System.Windows.Visibility.Visible;
				labelFinishErrorOut.Content = gpi.ErrorText;
			}

            gpi = mw.SplitGpi;
            if (gpi.Valid || gpi.Name.IsEmpty())
            {
                labelSplitError.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                labelSplitError.Visibility = System.Windows.Visibility.Visible;
                labelSplitError.Content = gpi.ErrorText;
            }
        }

        /// <summary>
        /// Enabling a split binding with no stored name picks the first input, if the list has at
        /// least one. This matches ShowProps, which selects index 0 for an empty name. ShowProps is
        /// then rerun so the panel's enabled state and the combos reflect the new flag.
        /// </summary>
        private void checkEnableSplit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Info.SplitGpi.Enable.Val = (checkEnableSplit.IsChecked == true);
            if (Info.SplitGpi.Name.Str.IsEmpty() && SLGPIFace.Instance.InputBool.Count > 0)
                Info.SplitGpi.Name.Str = SLGPIFace.Instance.InputBool[0].Name;

            MainWindow.Info.Instance.ApplyGpi();
            ShowProps();
        }

        private void comboSplitName_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CanInput == false)
                return;

            // Stores the name from the selected item's Tag. ApplyGpi runs before ShowGpiState, so
            // the error label reflects the newly applied binding.
            Info.SplitGpi.Name.Str = (((System.Windows.Controls.ComboBoxItem)comboSplitName.SelectedItem).Tag as SLGPIFace.GPIInputBool).Name;

            MainWindow.Info.Instance.ApplyGpi();
            ShowGpiState();
        }

        private void comboSplitType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CanInput == false)
                return;

            // Index 0 is stored as true. Only ApplyGpi follows, because changing the active state
            // does not affect the error labels.
            Info.SplitGpi.ActiveState.Val = (comboSplitType.SelectedIndex == 0);

            MainWindow.Info.Instance.ApplyGpi();
        }

        /// <summary>
        /// Same steps as the split checkbox, applied to the start input binding.
        /// </summary>
        private void checkEnableStart_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Info.StartGpi.Enable.Val = (checkEnableStart.IsChecked == true);
			if (Info.StartGpi.Name.Str.IsEmpty() && SLGPIFace.Instance.InputBool.Count > 0)
				Info.StartGpi.Name.Str = SLGPIFace.Instance.InputBool[0].Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowProps();
		}

        private void comboStartName_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CanInput == false)
                return;

            Info.StartGpi.Name.Str = (((System.Windows.Controls.ComboBoxItem)comboStartName.SelectedItem).Tag as SLGPIFace.GPIInputBool).Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowGpiState();
        }

        private void comboStartType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
			if (CanInput == false)
				return;

            Info.StartGpi.ActiveState.Val = (comboStartType.SelectedIndex == 0);

			MainWindow.Info.Instance.ApplyGpi();
		}

        /// <summary>
        /// Same steps as the split checkbox, applied to the finish input binding.
        /// </summary>
        private void checkEnableFinish_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Info.FinishGpi.Enable.Val = (checkEnableFinish.IsChecked == true);
			if (Info.FinishGpi.Name.Str.IsEmpty() && SLGPIFace.Instance.InputBool.Count > 0)
				Info.FinishGpi.Name.Str = SLGPIFace.Instance.InputBool[0].Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowProps();
		}

		private void comboStopName_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (CanInput == false)
				return;

			// The finish binding's name comes from comboStopName; "stop" in control names and
			// "finish" in settings refer to the same binding.
			Info.FinishGpi.Name.Str = (((System.Windows.Controls.ComboBoxItem)comboStopName.SelectedItem).Tag as SLGPIFace.GPIInputBool).Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowGpiState();
		}

		private void comboStopType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (CanInput == false)
				return;

			Info.FinishGpi.ActiveState.Val = (comboStopType.SelectedIndex == 0);

			MainWindow.Info.Instance.ApplyGpi();
		}

		/// <summary>
		/// Runs each time the list opens, so the availability shown is current. An input is
		/// selectable when GPIBindName.IsUsed reports it unused, or when it is the current start or
		/// finish name. Either of the two names is allowed, so one input can serve both start and
		/// finish.
		/// </summary>
		private void comboStartName_DropDownOpened(object sender, System.EventArgs e)
		{
			foreach (System.Windows.Controls.ComboBoxItem item in comboStartName.Items)
			{
				SLGPIFace.GPIInputBool gpi = (item.Tag as SLGPIFace.GPIInputBool);
				// Skips items whose Tag is not an input GPI object.
				if (gpi == null)
					continue;

				item.IsEnabled = ((GPIBindName.IsUsed(gpi) == false)
					|| (gpi.Name == Info.StartGpi.Name.Str) || (gpi.Name == Info.FinishGpi.Name.Str));
			}
		}

        private void comboStopName_DropDownOpened(object sender, System.EventArgs e)
        {
            foreach (System.Windows.Controls.ComboBoxItem item in comboStopName.Items)
            {
                SLGPIFace.GPIInputBool gpi = (item.Tag as SLGPIFace.GPIInputBool);
                if (gpi == null)
                    continue;

                item.IsEnabled = ((GPIBindName.IsUsed(gpi) == false)
                    || (gpi.Name == Info.StartGpi.Name.Str) || (gpi.Name == Info.FinishGpi.Name.Str));
            }
        }

        /// <summary>
        /// Only the split binding's own current name is exempt from the IsUsed check. This means an
        /// input already taken by start or finish stays disabled here.
        /// </summary>
        private void comboSplitName_DropDownOpened(object sender, System.EventArgs e)
        {
            foreach (System.Windows.Controls.ComboBoxItem item in comboSplitName.Items)
            {
                SLGPIFace.GPIInputBool gpi = (item.Tag as SLGPIFace.GPIInputBool);
                if (gpi == null)
                    continue;

                item.IsEnabled = ((GPIBindName.IsUsed(gpi) == false)
                    || (gpi.Name == Info.SplitGpi.Name.Str));
            }
        }

        /// <summary>
        /// Like the input checkboxes, but an empty name defaults to the first output from
        /// OutputBool.
        /// </summary>
        private void checkEnableStartOut_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Info.StartGpiOut.Enable.Val = (checkEnableStartOut.IsChecked == true);
			if (Info.StartGpiOut.Name.Str.IsEmpty() && SLGPIFace.Instance.OutputBool.Count > 0)
				Info.StartGpiOut.Name.Str = SLGPIFace.Instance.OutputBool[0].Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowProps();
		}

        private void comboStartNameOut_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CanInput == false)
                return;

            // The Tag is cast to the output type, because this combo was filled from OutputBool.
            Info.StartGpiOut.Name.Str = (((System.Windows.Controls.ComboBoxItem)comboStartNameOut.SelectedItem).Tag as SLGPIFace.GPIOutputBool).Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowGpiState();
        }

        /// <summary>
        /// Index 0 is stored as true, the same mapping ShowProps uses for outputs.
        /// </summary>
        private void comboStartTypeOut_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
			if (CanInput == false)
				return;

            Info.StartGpiOut.ActiveState.Val = (comboStartTypeOut.SelectedIndex == 0);

			MainWindow.Info.Instance.ApplyGpi();
		}

        private void checkEnableFinishOut_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Info.FinishGpiOut.Enable.Val = (checkEnableFinishOut.IsChecked == true);
			if (Info.FinishGpiOut.Name.Str.IsEmpty() && SLGPIFace.Instance.OutputBool.Count > 0)
				Info.FinishGpiOut.Name.Str = SLGPIFace.Instance.OutputBool[0].Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowProps();
		}

		private void comboStopNameOut_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (CanInput == false)
				return;

			Info.FinishGpiOut.Name.Str = (((System.Windows.Controls.ComboBoxItem)comboStopNameOut.SelectedItem).Tag as SLGPIFace.GPIOutputBool).Name;

			MainWindow.Info.Instance.ApplyGpi();
			ShowGpiState();
		}

		private void comboStopTypeOut_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (CanInput == false)
				return;

			Info.FinishGpiOut.ActiveState.Val = (comboStopTypeOut.SelectedIndex == 0);

			MainWindow.Info.Instance.ApplyGpi();
		}

		/// <summary>
		/// An output is selectable only if IsUsed reports it unused, or if it is this binding's own
		/// current name. No start/finish sharing is allowed, unlike the input lists.
		/// </summary>
		private void comboStartNameOut_DropDownOpened(object sender, System.EventArgs e)
		{
			foreach (System.Windows.Controls.ComboBoxItem item in comboStartNameOut.Items)
			{
				SLGPIFace.GPIOutputBool gpi = (item.Tag as SLGPIFace.GPIOutputBool);
				if (gpi == null)
					continue;

				item.IsEnabled = ((GPIBindName.IsUsed(gpi) == false) || (gpi.Name == Info.StartGpiOut.Name.Str));
			}
		}

        /// <summary>
        /// Same rule as the start output list, exempting only the finish output's current name.
        /// </summary>
        private void comboStopNameOut_DropDownOpened(object sender, System.EventArgs e)
        {
            foreach (System.Windows.Controls.ComboBoxItem item in comboStopNameOut.Items)
            {
                SLGPIFace.GPIOutputBool gpi = (item.Tag as SLGPIFace.GPIOutputBool);
                if (gpi == null)
                    continue;

                item.IsEnabled = ((GPIBindName.IsUsed(gpi) == false) || (gpi.Name == Info.FinishGpiOut.Name.Str));
            }
        }

        /// <summary>
        /// Runs only when the page becomes visible. It re-syncs the checkboxes and panel enabled
        /// states from the settings, but not the names, types or error labels; ShowProps does that.
        /// Setting IsChecked here does not raise the Click handlers, so nothing is written back and
        /// ApplyGpi is not called.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == false)
                return;

            var start = Info.StartGpi;
            var finish = Info.FinishGpi;
            var split = Info.SplitGpi;

            var startOut = Info.StartGpiOut;
            var finishOut = Info.FinishGpiOut;

            // Each panel follows its binding's enable flag, so a disabled binding's name and type
            // controls cannot be edited.
            bool enable = start.Enable.Val;
            checkEnableStart.IsChecked = enable;
            panelStart.IsEnabled = true;
            panelStart.IsEnabled = enable;

            enable = finish.Enable.Val;
            checkEnableFinish.IsChecked = enable;
            panelStop.IsEnabled = true;
            panelStop.IsEnabled = enable;

            enable = startOut.Enable.Val;
            checkEnableStartOut.IsChecked = enable;
            panelStartOut.IsEnabled = true;
            panelStartOut.IsEnabled = enable;

            enable = finishOut.Enable.Val;
            checkEnableFinishOut.IsChecked = enable;
            panelStopOut.IsEnabled = true;
            panelStopOut.IsEnabled = enable;

            enable = split.Enable.Val;
            checkEnableSplit.IsChecked = enable;
            panelSplit.IsEnabled = true;
            panelSplit.IsEnabled = enable;
        }
    }
}
