/*
 * Settings dialog that binds its controls to an IEventLogSettings copy and edits it in place,
 * closing with DialogResult true only after the copy validates.
 */
using System.Windows;
using Forms = System.Windows.Forms;

namespace BelleNex
{
	public partial class LogSettingsDialog : Window
	{
		private readonly Forms.SaveFileDialog _saveFileDialog;
		private IEventLogSettings _settings;

		public LogSettingsDialog(IEventLogSettings settings)
		{
			_settings = settings;

			InitializeComponent();
			this.DataContext = _settings;

			_saveFileDialog = new Forms.SaveFileDialog();
			_saveFileDialog.CheckPathExists = true;
			_saveFileDialog.CheckFileExists = false;
			_saveFileDialog.AddExtension = true;
			_saveFileDialog.Filter = (string)this.Resources["text_LogFileFilter"];
		}

		/// <summary>
		/// Starts the save dialog at the current path and changes FilePath only when the user
		/// confirms.
		/// </summary>
		private void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			_saveFileDialog.FileName = _settings.FilePath;

			System.Windows.Forms.DialogResult result =_saveFileDialog.ShowDialog(new BelnoTia.Windows.HwndHelper(null));			

			if(result == Forms.DialogResult.OK)
			{
				_settings.FilePath = _saveFileDialog.FileName;
			}
		}

		private void ShowMessageBox(string messageFormatKey, FSPath folderPath, FSPath conflictPath)
		{
			string format = (string)this.Resources[messageFormatKey];
			string message = string.Format(format, folderPath.Value, conflictPath.Value);
			App.ShowMessageBox(this, message, MessageBoxImage.Warning);
		}

		private void _buttonOk_Click(object sender, RoutedEventArgs e)
		{
			if(!_settings.EnsureIsValid())
				return;

			// CreateFilePath is called only for its checks: if it throws, the exception leaves the
			// handler before DialogResult is set.
			FSPath path = FSPath.CreateFilePath(_settings.FilePath);    /* проверка на ошибки. */
			DialogResult = true;
			Close();
		}

		private void Window_Activated(object sender, System.EventArgs e)
		{
			// Pins the height to the laid-out height and sets the current width as the minimum, so
			// the window can only be widened.
			this.MinHeight = this.MaxHeight = this.ActualHeight;
			this.MinWidth = this.ActualWidth;
		}
	}
}
