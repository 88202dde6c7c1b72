/*
 * Backs a WPF dialog for adding a processing folder or viewing an existing one's properties, plus
 * three value converters used by its bindings. FolderSelectDialog takes a FolderSettings object as
 * its DataContext; a null Owner on that object selects add mode, and any other Owner selects
 * properties mode. Each time FolderPath changes, the path is rechecked through FolderPathError,
 * whose text becomes the path box's tooltip. The OK button repeats the folder-conflict check
 * against FolderScaner.Instance before it closes the dialog with DialogResult true. Key handlers
 * limit typing in numeric boxes, and a command handler sets the normalization mode from a text
 * parameter.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using BelleNex.Audio;

namespace BelleNex
{
    #region Converters
    /// <summary>
    /// Converter for radio-style bindings: Convert yields true only when the bound mode equals the
    /// configured Value. For example, with Value = Rms, a bound Rms gives true and a bound Max
    /// gives false. The target type must be bool?, and a null value throws instead of yielding
    /// false. ConvertBack throws, so only one-way bindings can use it.
    /// </summary>
    [ValueConversion(typeof(bool?), typeof(SoundNormalizationMode))]
    public sealed class SoundNormalizationModeConverter : IValueConverter
    {
        SoundNormalizationMode _value = SoundNormalizationMode.Max;

        public SoundNormalizationModeConverter() { Value = SoundNormalizationMode.Max; }

        public SoundNormalizationMode Value
        {
            get { return _value; }
            // Accepts only Max, Rms and BS1770_23. Any other value, such as a number cast to the
            // enum, throws ArgumentOutOfRangeException before assignment, so the previous value is
            // kept.
            set
            {
                switch (value)
                {
                    case SoundNormalizationMode.Max: _value = SoundNormalizationMode.Max; break;
                    case SoundNormalizationMode.Rms: _value = SoundNormalizationMode.Rms; break;
                    case SoundNormalizationMode.BS1770_23: _value = SoundNormalizationMode.BS1770_23; break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            if (targetType != typeof(bool?)) { throw new ArgumentException(); }

            return ((SoundNormalizationMode)value) == _value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Same scheme as SoundNormalizationModeConverter, for FileSelectionMode: true only when the
    /// bound value equals Value, and Value accepts only Folders and Files.
    /// </summary>
    [ValueConversion(typeof(bool?), typeof(FileSelectionModeConverter))]
    public sealed class FileSelectionModeConverter : IValueConverter
    {
        FileSelectionMode _value = FileSelectionMode.Folders;

        public FileSelectionModeConverter() { Value = FileSelectionMode.Folders; }

        public FileSelectionMode Value
        {
            get { return _value; }
            set
            {
                switch (value)
                {
                    case FileSelectionMode.Folders: _value = FileSelectionMode.Folders; break;
                    case FileSelectionMode.Files: _value = FileSelectionMode.Files; break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            if (targetType != typeof(bool?)) { throw new ArgumentException(); }

            return ((FileSelectionMode)value) == _value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion


    #region FolderSelectDialog class
    public partial class FolderSelectDialog : Window
    {
        #region Static Members
        /// <summary>
        /// Shared by every dialog instance for the life of the process: the last folder picked
        /// through Browse, used as the starting directory of the next browse. It stays null until a
        /// browse succeeds, and until then the file dialog starts with an empty initial directory.
        /// </summary>
        static string lastSelectedFolder;
        #endregion // Static Members


        #region Fields & Properties

        FolderSettings FolderSettings { get; set; }

        #endregion


        #region Constructor

        /// <summary>
        /// A null Owner means a new folder is being added, so the path can be typed or browsed;
        /// otherwise the dialog shows an existing folder and the path is locked. The tooltip is
        /// computed once here and afterwards refreshed by FolderSettings_PropertyChanged.
        /// </summary>
        public FolderSelectDialog(FolderSettings settings)
        {
            FolderSettings = settings;
            InitializeComponent();

            if (settings.Owner == null)
            {
                Title = (string)App.Current.Resources["windowTitle_AddNewFolder"];
                _buttonBrowse.IsEnabled = true;
                _folderPath.IsReadOnly = false;
            }
            else
            {
                Title = (string)App.Current.Resources["windowTitle_FolderProperties"];
                _buttonBrowse.IsEnabled = false;
                _folderPath.IsReadOnly = true;
            }
            this.DataContext = FolderSettings;
            
            _folderPath.ToolTip = FolderPathError;
            FolderSettings.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(FolderSettings_PropertyChanged);
        }

        #endregion

        private void FolderSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only FolderPath changes refresh the tooltip. A change of ProcessingMode, which
            // FolderPathError also reads, leaves the tooltip as it was.
            if(e.PropertyName == "FolderPath")
            {
                _folderPath.ToolTip = FolderPathError;
            }
        }


        #region Command Handlers

        void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // A file dialog is used to choose a folder. With existence and name checks off, the
            // user can navigate into a folder and accept the placeholder file name, and only the
            // directory part of the returned path is kept.
            var dlg = new OpenFileDialog();
            dlg.Title = (string)Resources["FolderBrowserDialog_Description"];
            dlg.FileName = "Filename will be ignored";
            dlg.ReadOnlyChecked = true;
            dlg.CheckFileExists = false;
            dlg.ValidateNames = false;
            dlg.InitialDirectory = lastSelectedFolder ?? "";

            if (dlg.ShowDialog() == true)
            {
                FileInfo fileInfo = new FileInfo(dlg.FileName);
                DirectoryInfo directoryInfo = fileInfo.Directory;

                // If the directory does not exist, both FolderPath and lastSelectedFolder stay
                // unchanged.
                if (directoryInfo.Exists)
                {
                    // One chained assignment updates both the bound settings and the shared
                    // starting folder for later browses.
                    FolderSettings.FolderPath = lastSelectedFolder = directoryInfo.FullName;
                }
            }
        }

        /// <summary>
        /// Returns null when the path is usable and a message text otherwise. Any exception raised
        /// while checking becomes the returned Message, including path-format errors from
        /// Path.GetFullPath and the DirectoryNotFoundException thrown for a missing folder. An
        /// existing folder is then checked against the folders FolderScaner.Instance already holds,
        /// for the current ProcessingMode.
        /// </summary>
        public string FolderPathError
        {
            //folder path is invalid?
            get
            {
                try
                {
                    string path = FolderSettings.FolderPath;

                    // Runs only for a null or empty path, to raise the argument exception whose
                    // message the catch below returns.
                    if (String.IsNullOrEmpty(path)) { Directory.GetCreationTime(path); }
                    string fullPath = Path.GetFullPath(path);
                    if (!Directory.Exists(fullPath))
                    {
                        //folder path must be invalid!
                        throw new DirectoryNotFoundException();
                    }

                    //also check folder relationship...
                    FSPath p = FSPath.CreateFolderPath(fullPath);
                    FolderProcessingMode fpMode = FolderSettings.ProcessingMode;
                    ProcessingFolder conflictFolder;
                    switch (FolderScaner.Instance.CheckAdd(p, fpMode, out conflictFolder))
                    {
                        case AddFolderResult.ChildExist:
                            return FormatFolderError("MessageFormat_ChildFolderExist", p, conflictFolder.Path);
                        case AddFolderResult.ParentExist:
                            return FormatFolderError("MessageFormat_ParentFolderExist", p, conflictFolder.Path);
                        case AddFolderResult.AlreadyExist:
                            // In the properties dialog, the folder being shown is itself the
                            // existing entry. So AlreadyExist is not an error there: break leaves
                            // the switch and null is returned.
                            if (FolderSettings.Owner != null) { break; } //in case of properties dialog
                            return FormatFolderError("MessageFormat_ThisFolderExist", p, conflictFolder.Path);
                        case AddFolderResult.NewFolder:
                            break;
                    }
                }
                catch (Exception exp)
                {
                    return exp.Message;
                }
                return null; //no error! :-)
               
            }
        }

        /// <summary>
        /// Shows a warning box owned by this window, with the same text FolderPathError would give
        /// for that conflict.
        /// </summary>
        void ShowMessageBox(string messageFormatKey, FSPath folderPath, FSPath conflictPath)
        {
            var messageText = FormatFolderError(messageFormatKey, folderPath, conflictPath);

            App.ShowMessageBox(this, messageText, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Looks the format up in this window's own Resources, not in App.Current.Resources as the
        /// titles do. {0} takes the chosen folder and {1} the conflicting one.
        /// </summary>
        string FormatFolderError(string messageFormatKey, FSPath folderPath, FSPath conflictPath)
        {
            var messageText = String.Format(
                                        (string)Resources[messageFormatKey],
                                        folderPath.Value,
                                        conflictPath.Value);
            return messageText;
        }


        /// <summary>
        /// The tooltip error does not stop OK, so validation runs here in two steps: EnsureIsValid
        /// first, then the same CheckAdd that FolderPathError uses. A conflict shows a warning and
        /// keeps the dialog open. NewFolder, AlreadyExist in properties mode and any other result
        /// close the dialog with DialogResult true.
        /// </summary>
        private void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            //warning applies!
            if (!FolderSettings.EnsureIsValid()) { return; }

            FSPath p = FSPath.CreateFolderPath(FolderSettings.FolderPath);
            FolderProcessingMode fpMode = FolderSettings.ProcessingMode;

            ProcessingFolder conflictFolder;
            switch (FolderScaner.Instance.CheckAdd(p, fpMode, out conflictFolder))
            {
                case AddFolderResult.ChildExist:
                    ShowMessageBox("MessageFormat_ChildFolderExist", p, conflictFolder.Path);
                    break;
                case AddFolderResult.ParentExist:
                    ShowMessageBox("MessageFormat_ParentFolderExist", p, conflictFolder.Path);
                    break;
                case AddFolderResult.AlreadyExist:
                    if (FolderSettings.Owner == null)
                    {
                        ShowMessageBox("MessageFormat_ThisFolderExist", p, conflictFolder.Path);
                        break;
                    }
                    //in case of properties dialog
                    DialogResult = true;
                    Close();
                    break;
                case AddFolderResult.NewFolder: 
                // Any result not listed above is accepted the same way as NewFolder.
                default:
                    DialogResult = true;
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Normalization commands are always enabled, whatever the current mode.
        /// </summary>
        private void CommandBinding_CanExecute_NormalizationMode(object sender, CanExecuteRoutedEventArgs e)
        {
            bool execute = true;
            e.CanExecute = execute;
        }

        private void CommandBinding_Executed_NormalizationMode(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be the exact text of an enum member; in the XAML these
            // are Max, Rms and BS1770_23, and any other text makes Enum.Parse throw.
            SoundNormalizationMode mode =
                (SoundNormalizationMode)Enum.Parse(
                    typeof(SoundNormalizationMode), (string)e.Parameter);

            FolderSettings.SoundNormalizationMode = mode;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Lets through only digits, minus and decimal point keys, plus Backspace, Delete, Tab
            // and the arrows; every other key is swallowed. Text pasted in still reaches the
            // box.
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                        e.Key != Key.Subtract && e.Key != Key.OemMinus
                                        && e.Key != Key.OemPeriod && e.Key != Key.Decimal
                                        && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Tab
                                        && e.Key != Key.Left && e.Key != Key.Right
                                        && e.Key != Key.Up && e.Key != Key.Down)
                e.Handled = true;
        }

        private void TextBox_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Digits only, for whole-number fields such as the delay; no sign or decimal point.
            // Backspace, Delete, Tab and the arrows still pass.
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                                        && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Tab
                                        && e.Key != Key.Left && e.Key != Key.Right
                                        && e.Key != Key.Up && e.Key != Key.Down)
                e.Handled = true;
        }
        #endregion // Command Handlers
        /// <summary>
        /// Runs on every activation. It pins the height to the current rendered height and makes
        /// the current width the minimum, so the window can then only grow wider. For example, an
        /// ActualHeight of 420 sets both MinHeight and MaxHeight to 420.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            MinHeight = MaxHeight = ActualHeight;
            MinWidth = ActualWidth;
        }
    }
    #endregion // FolderSelectDialog class

    #region VisibilityCoverter class
    /// <summary>
    /// Maps a bound value to one of two configurable Visibility values: Visibility1 for true or a
    /// non-zero int, and Visibility0 for false, zero, null or any other type. For example, 3 gives
    /// Visibility1, while 0 and "abc" give Visibility0. Both properties hold Visibility.Visible
    /// until set, since that is the enum's zero value. ConvertBack throws, so bindings must be
    /// one-way.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class VisibilityCoverter : IValueConverter
    {
        Visibility _visibility0;
        Visibility _visibility1;

        #region Properties

        public Visibility Visibility0
        {
            get { return _visibility0; }
            set { _visibility0 = value; }
        }

        public Visibility Visibility1
        {
            get { return _visibility1; }
            set { _visibility1 = value; }
        }

        #endregion // Properties

        #region IValueConverter implementation

        public object Convert(
            object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            { return _visibility0; }

            // A boxed int? arrives as a plain int or as null, so the int test comes first and
            // zero yields Visibility0.
            if (value is int) { return (((int)value) == 0) ? _visibility0 : _visibility1; }
            if (value is int?) { return (((int?)value).HasValue) ? _visibility1 : _visibility0; }
            // Any type other than int or bool, such as a string or a double, falls back to
            // Visibility0.
            if (!(value is bool)) { return _visibility0; }

            bool flag = (bool)value;
            return flag ? _visibility1 : _visibility0;
        }

        public object ConvertBack(
           object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion // IValueConverter implementation
    }
    #endregion // VisibilityCoverter class
}
