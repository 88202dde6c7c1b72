/*
 * Main window code-behind that connects routed commands to the shared FolderScaner and AppOptions
 * singletons. The folder add, edit and remove dialogs change the scanner's folder list and then
 * save it through App. The start and stop commands are enabled from ScanProcessState, and a
 * PropertyChanged subscription made in Window_Loaded posts a command requery whenever that state
 * changes. While the dispatcher is not shutting down, closing the window only minimizes it to the
 * tray icon; the exit and change-language commands stop processing and then shut the application
 * down. Window state, position and size are written back into AppOptions as they change.
 */
using BelleNex.Audio;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BelleNex
{
	public partial class MainWindow
	{
		#region Feildss

		/// <summary>
		/// Assigned near the end of the constructor. SaveWindowPosition treats null as "constructor
		/// not finished", so geometry events raised before that point do not overwrite the saved
		/// position.
		/// </summary>
		AutoResetEvent _stopEvent;
		/// <summary>
		/// Kept so that Window_Closed removes the same delegate that Window_Loaded added. It is
		/// created only once, even if Loaded is raised again.
		/// </summary>
		private PropertyChangedEventHandler _handlerFolderScanerPropertyChanged;

		/// <summary>
		/// One static delegate is reused for every BeginInvoke made by
		/// handleFolderScanerPropertyChanged.
		/// </summary>
		private static Action _invalidateCommandsAction = new Action(invalidateCommands);

		/// <summary>
		/// Created on first use by ShowLogViewWindow and reused after that.
		/// </summary>
		LogWindow _eventLogWindow;
		/// <summary>
		/// State that ToggleWindowVisible restores from the tray. It starts as the saved AppOptions
		/// state.
		/// </summary>
		WindowState _originalState;

		#endregion

		#region Constructor

		public MainWindow()
		{
			this.InitializeComponent();

			// Pack URI for an icon resource in the application assembly, used for the tray icon.
			Uri iconUri = new Uri("pack://application:,,,/FenteNia.ico", UriKind.Absolute);
			this._notifyIcon.IconSource = BitmapFrame.Create(iconUri);

			this._listViewFolders.ItemsSource = FolderScaner.Instance.FoldersList;

			// The saved position is used only if Desktop.IsLocationValid accepts it. NaN for
			// Left/Top leaves placement to WPF, but Width and Height are always restored.
			Rect rect = AppOptions.Instance.WindowPosition;
			if (Desktop.IsLocationValid(rect))
			{
				this.Left = rect.Left;
				this.Top = rect.Top;
			}
			else
			{
				this.Left = Double.NaN;
				this.Top = Double.NaN;
			}
			this.Width = rect.Width;
			this.Height = rect.Height;

			this.WindowState = AppOptions.Instance.WindowState;
			// Captured before RunInSystemTray forces Minimized, so the first restore from the tray
			// returns to the saved state.
			this._originalState = this.WindowState;
			this._stopEvent = new AutoResetEvent(false);

			if (AppOptions.Instance.RunInSystemTray)
			{
				this.WindowState = WindowState.Minimized;
			}
		}
		#endregion

		#region Folder Selecting Range...

		private void CommandBinding_CanExecute_AddFolder(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
		private void CommandBinding_Executed_AddFolder(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			this.execAddFolder();
		}
		private void execAddFolder()
		{
			try
			{
				// The dialog fills an empty FolderSettings. The folder is added and the list saved
				// only if the dialog returns true; any exception is shown as an error box.
				FolderSettings settings = new FolderSettings();
				FolderSelectDialog dlg = new FolderSelectDialog(settings);
				dlg.Owner = this;
				bool? res = dlg.ShowDialog();
				if (res == true)
				{
					ProcessingFolder newFolder = FolderScaner.Instance.AddNewFolder(settings);
					App.SaveConfigurationWithFolderList();
				}
			}
			catch (Exception f)
			{
				App.ShowMessageBox(f.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void CommandBinding_CanExecute_EditFolder(object sender, CanExecuteRoutedEventArgs e)
		{
			ProcessingFolder fld = this._listViewFolders.SelectedItem as ProcessingFolder;
			// Editing needs a selected folder that exists on disk.
			e.CanExecute = fld != null && fld.Exists;
		}
		private void CommandBinding_Executed_EditFolder(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			try
			{
				ProcessingFolder fld = this._listViewFolders.SelectedItem as ProcessingFolder;

				// The dialog edits a new FolderSettings built from the folder's settings. The
				// folder sees the changes only through ApplySettings after OK.
				FolderSettings settings = new FolderSettings(fld.Settings);
				FolderSelectDialog dlg = new FolderSelectDialog(settings);
				dlg.Owner = this;
				bool? res = dlg.ShowDialog();
				if (res == true)
				{
					fld.ApplySettings(settings);
					App.SaveConfigurationWithFolderList();
				}
			}
			catch (Exception f)
			{
				App.ShowMessageBox(f.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		private void CommandBinding_CanExecute_RemoveFolder(object sender, CanExecuteRoutedEventArgs e)
		{
			// Unlike edit, remove is enabled for any selection, including a folder that no longer
			// exists.
			e.CanExecute = this._listViewFolders.SelectedItem != null;
		}
		private void CommandBinding_Executed_RemoveFolder(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			this.execRemoveFolder();
		}
		private void execRemoveFolder()
		{
			try
			{
				ProcessingFolder fld = this._listViewFolders.SelectedItem as ProcessingFolder;

				string msg = (string)App.Current.Resources["question_ForRemoveForlder"];
				// The resource text is formatted with the folder path. Any answer other than Yes
				// leaves the list unchanged.
				msg = String.Format(msg, fld.Path.Value);
				if (App.ShowMessageBox(msg, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				{
					return;
				}

				FolderScaner.Instance.RemoveFolder(fld);
				App.SaveConfigurationWithFolderList();
			}
			catch (Exception f)
			{
				App.ShowMessageBox(f.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void CommandBinding_CanExecute_ProcessFolderAgain(object sender, CanExecuteRoutedEventArgs e)
		{
			ProcessingFolder fld = this._listViewFolders.SelectedItem as ProcessingFolder;
			// Reprocessing needs a selected, existing folder that is not disabled.
			e.CanExecute = fld != null && fld.Exists && !fld.Disabled;
		}
		private void CommandBinding_Executed_ProcessFolderAgain(object sender, ExecutedRoutedEventArgs e)
		{
			ProcessingFolder pfolder = this._listViewFolders.SelectedItem as ProcessingFolder;
			FolderScaner.Instance.StartProcessing(pfolder, ForceProcessing.eFP_Force);
		}

		private void CommandBinding_CanExecute_ProcessErrorAgain(object sender, CanExecuteRoutedEventArgs e)
		{
			ProcessingFolder fld = this._listViewFolders.SelectedItem as ProcessingFolder;
			// ErrorFileCount is nullable; both null and 0 disable this command.
			e.CanExecute = fld != null && fld.Exists && !fld.Disabled && fld.ErrorFileCount.HasValue && fld.ErrorFileCount.Value > 0;
		}
		private void CommandBinding_Executed_ProcessErrorAgain(object sender, ExecutedRoutedEventArgs e)
		{
			ProcessingFolder pfolder = this._listViewFolders.SelectedItem as ProcessingFolder;
			FolderScaner.Instance.StartProcessing(pfolder, ForceProcessing.eFR_ForceError);
		}

		private void CommandBinding_CanExecute_ViewErrorFiles(object sender, CanExecuteRoutedEventArgs e)
		{
			// Takes the folder from the command parameter, not from the list selection.
			ProcessingFolder fld = e.Parameter as ProcessingFolder;
			e.CanExecute = fld != null && fld.Exists && !fld.Disabled && fld.ErrorFileCount.HasValue && fld.ErrorFileCount.Value > 0;
		}
		private void CommandBinding_Executed_ViewErrorFiles(object sender, ExecutedRoutedEventArgs e)
		{
			ProcessingFolder fld = e.Parameter as ProcessingFolder;
			// A null parameter returns without marking the event handled.
			if (fld == null) return;

			e.Handled = true;
			try
			{
				ErrorListWindow f = new ErrorListWindow(fld.GetErrorFileList());
				f.Owner = this;
				f.ShowDialog();
			}
			catch (Exception f)
			{
				App.ShowMessageBox(f.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion

		#region About Range...

		private void CommandBinding_Executed_AboutApplication(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// The about dialog is parented to this window's native handle.
				HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
				int lcid = Thread.CurrentThread.CurrentUICulture.LCID;

				SLAbout.Dialog dlg = new SLAbout.Dialog();
				dlg.Show(hwndSource.Handle, false);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		#endregion
		#region Application exit

		private void CommandBinding_CanExecute_ExitApplication(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
		private void CommandBinding_Executed_ExitApplication(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// Asks for confirmation only when the scanner is not Inactive.
				if (FolderScaner.Instance.ScanProcessState != ProcessingState.Inactive)
				{
					string msg = (string)App.Current.Resources["question_ExitAppButMonitorIsRunning"];
					MessageBoxResult rslt = App.ShowMessageBox(msg, MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (rslt != MessageBoxResult.Yes)
					{
						return;
					}
				}
				// The wait cursor stays up while StopProcessing runs, before shutting down with
				// exit code 0.
				Mouse.OverrideCursor = Cursors.Wait;
				FolderScaner.Instance.StopProcessing();
				Application.Current.Shutdown(0);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}
		#endregion
		#region Change Language Range...

		private void CommandBinding_Executed_ChangeLanguage(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// The parameter string is parsed as an LCID. Picking the current language returns
				// without restarting.
				int lcid = Int32.Parse((string)e.Parameter);
				if (AppOptions.Instance.LCID == lcid)
				{
					return;
				}

				AppOptions.Instance.LCID = lcid;
				Mouse.OverrideCursor = Cursors.Wait;
				FolderScaner.Instance.StopProcessing();
				// The AppDomain flag and exit code 1000 mark this shutdown as a language change,
				// unlike the 0 used by the exit command.
				AppDomain.CurrentDomain.SetData("restart-for-change-localization", true);
				Application.Current.Shutdown(1000);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}
		#endregion

		#region Start/Stop Range...
		/// <summary>
		/// Entry point for callers outside the window. It does nothing unless the scanner is
		/// Inactive, matching CanExecute_StartProcessing.
		/// </summary>
		internal void StartProcessing()
		{
			if (FolderScaner.Instance.ScanProcessState != ProcessingState.Inactive)
			{
				return;
			}

			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				FolderScaner.Instance.StartProcessing();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}
		internal void StopProcessing()
		{
			// Only an Active scanner is stopped. In any other state, this method and
			// StartProcessing both do nothing.
			if (FolderScaner.Instance.ScanProcessState != ProcessingState.Active)
			{
				return;
			}

			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				FolderScaner.Instance.StopProcessing();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		private void CommandBinding_CanExecute_StartProcessing(object sender, CanExecuteRoutedEventArgs e)
		{
			// Re-evaluated when handleFolderScanerPropertyChanged triggers a requery after a
			// ScanProcessState change.
			e.CanExecute = FolderScaner.Instance.ScanProcessState == ProcessingState.Inactive;
		}
		private void CommandBinding_Executed_StartProcessing(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				FolderScaner.Instance.StartProcessing();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		private void CommandBinding_CanExecute_StopProcessing(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = FolderScaner.Instance.ScanProcessState == ProcessingState.Active;
		}
		private void CommandBinding_Executed_StopProcessing(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				FolderScaner.Instance.StopProcessing();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}
		#endregion

		#region Logging Range...

		private void CommandBinding_CanExecute_FileSelectionMode(object sender, CanExecuteRoutedEventArgs e)
		{
			bool allow = true;
			e.CanExecute = allow;
		}
		private void CommandBinding_Executed_FileSelectionMode(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter must name a FileSelectionMode member. Enum.Parse throws otherwise, and
			// nothing here catches it.
			FileSelectionMode mode = (FileSelectionMode)Enum.Parse(typeof(FileSelectionMode), (string)e.Parameter);
			AppOptions.Instance.FileSelectionMode = mode;
		}
		private void CommandBinding_Executed_ChangeLogSettings(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			try
			{
				// The same settings object from GetSettings is edited by the dialog and handed
				// back to ApplySettings only on OK.
				IEventLogSettings settings = CustomEventLog.Instance.GetSettings();
				LogSettingsDialog dlg = new LogSettingsDialog(settings);
				dlg.Owner = this;
				bool? res = dlg.ShowDialog();
				if (res == true)
				{
					CustomEventLog.Instance.ApplySettings(settings);
				}
			}
			catch (Exception f)
			{
				App.ShowMessageBox(f.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void CommandBinding_Executed_ShowLogViewWindow(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			try
			{
				if (this._eventLogWindow == null)
				{
					_eventLogWindow = new LogWindow();
				}
				// A hidden log window is shown. A visible one is restored if minimized and then
				// brought to the front.
				if (this._eventLogWindow.Visibility != Visibility.Visible)
				{
					this._eventLogWindow.ShowActivated = true;
					this._eventLogWindow.Show();
				}
				else
				{
					if (this._eventLogWindow.WindowState == WindowState.Minimized)
					{
						this._eventLogWindow.WindowState = WindowState.Normal;
					}
					this._eventLogWindow.Activate();
				}
			}
			catch (Exception f)
			{
				App.ShowMessageBox(f.Message, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		#endregion
		#region Validate Commands of application

		private static void invalidateCommands()
		{
			//Workaround for Command....
			CommandManager.InvalidateRequerySuggested();
		}
		#endregion

		#region Processing Event Handlers

		private void handleFolderScanerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other property changes are ignored. BeginInvoke queues the requery on the
			// application dispatcher whichever thread raised the event.
			if (e.PropertyName == "ScanProcessState")
			{
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, _invalidateCommandsAction);
			}
		}
		#endregion

		#region Window Event Handlers

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs the state handler once so ShowInTaskbar and the menu check match the initial
			// state, which may be Minimized from the constructor.
			this.Window_StateChanged(this, EventArgs.Empty);

			if (this._handlerFolderScanerPropertyChanged == null)
			{
				this._handlerFolderScanerPropertyChanged = new PropertyChangedEventHandler(this.handleFolderScanerPropertyChanged);
			}
			// Unsubscribed in Window_Closed.
			FolderScaner.Instance.PropertyChanged += this._handlerFolderScanerPropertyChanged;
		}
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			Dispatcher disp = App.Current.Dispatcher;
			// Until the dispatcher starts shutting down, a close request is cancelled and turned
			// into a minimize. After Shutdown from the exit or language commands, the close goes
			// through.
			if (!disp.HasShutdownStarted && !disp.HasShutdownFinished)
			{
				e.Cancel = true;
				this.WindowState = WindowState.Minimized;
			}
		}
		private void Window_Closed(object sender, EventArgs e)
		{
			// Disposes the tray icon and removes the scanner subscription made in Window_Loaded.
			this._notifyIcon.Dispose();
			FolderScaner.Instance.PropertyChanged -= this._handlerFolderScanerPropertyChanged;
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			// Minimized is never saved, so the stored state is one of the non-minimized states.
			if (this.WindowState != WindowState.Minimized)
			{
				AppOptions.Instance.WindowState = this.WindowState;
			}

			// When minimized, only the tray icon remains. The menu check shows whether the window
			// is visible.
			this.ShowInTaskbar = (this.WindowState != WindowState.Minimized);
			this._menuItemShowWindow.IsChecked = (this.WindowState != WindowState.Minimized);
		}
		private void ToggleWindowVisible()
		{
			// Hiding remembers the current state and restoring returns to it, for example
			// Maximized, then Minimized, then Maximized again.
			if (this.WindowState != WindowState.Minimized)
			{
				this._originalState = this.WindowState;
				this.WindowState = WindowState.Minimized;
			}
			else
			{
				this.WindowState = this._originalState;
				this.Activate();
			}
		}
		private void _menuItemShowWindow_Click(object sender, RoutedEventArgs e)
		{
			this.ToggleWindowVisible();
		}
		private void _notifyIcon_TrayLeftMouseDown(object sender, RoutedEventArgs e)
		{
			this.ToggleWindowVisible();
		}

		#endregion
		#region Save Window Position

		private void SaveWindowPosition()
		{
			if (this._stopEvent == null) return;

			Rect position = new Rect(this.Left, this.Top, this.Width, this.Height);
			AppOptions.Instance.WindowPosition = position;
		}

		private void _self_LocationChanged(object sender, EventArgs e)
		{
			// Only Normal-state geometry is saved, so maximizing keeps the restored bounds.
			if (this.WindowState == WindowState.Normal)
			{
				this.SaveWindowPosition();
			}
		}
		private void _self_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (this.WindowState == WindowState.Normal)
			{
				this.SaveWindowPosition();
			}
		}

		#endregion

		private void _textBoxTimeout_KeyDown(object sender, KeyEventArgs e)
		{
			// Only top-row and keypad digit keys, Backspace, Delete, Tab and the arrows reach the
			// text box; every other key is swallowed here, and text that still arrives is checked
			// by IntRangeRule.
			if ((Key.D0 <= e.Key && e.Key <= Key.D9) || (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9)
				|| e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab
				|| e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
			}
			else
			{
				e.Handled = true;
			}
		}
		private void _listViewFolders_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes the selected folder after confirmation; with no selection the key is
			// left to the list. Insert opens the add-folder dialog.
			if (e.Key == Key.Delete)
			{
				if (this._listViewFolders.SelectedItem != null)
				{
					e.Handled = true;
					this.execRemoveFolder();
				}
			}
			else if (e.Key == Key.Insert)
			{
				e.Handled = true;
				this.execAddFolder();
			}
		}

	}
	/// <summary>
	/// Integer range validation with inclusive Min and Max, both 0 until set.
	/// </summary>
	public class IntRangeRule : ValidationRule
	{
		private int _min;
		private int _max;

		public IntRangeRule()
		{
		}

		public int Min
		{
			get { return this._min; }
			set { this._min = value; }
		}
		public int Max
		{
			get { return this._max; }
			set { this._max = value; }
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// Null or empty text counts as 0. With Min=1 and Max=60, "" becomes 0 and fails the
			// range check, "75" fails, and "abc" or an out-of-range number fails with the
			// Int32.Parse exception message.
			String str = (String)value;
			int intval = 0;

			try
			{
				if (!String.IsNullOrEmpty(str))
				{
					intval = Int32.Parse(str);
				}
			}
			catch (Exception e)
			{
				return new ValidationResult(false, e.Message);
			}

			// Both bounds are inclusive, so with Min=1 and Max=60 both 1 and 60 pass.
			if (this.Min > intval || intval > this.Max)
			{
				return new ValidationResult(false, "Please enter a value in the range: "
					+ this.Min.ToString() + " - "
					+ this.Max.ToString() + ".");
			}

			return new ValidationResult(true, null);
		}
	}
}
