/*
 * Backs the plugin's configuration dialog. It holds each setting as a bindable property, raises
 * change notifications with cached event args, and records per-property errors through the base
 * class's ClearErrors and AddError. Each file setting comes as a pair. The ...4Dialog property
 * holds a full path for file pickers, and setting it stores a project-relative path in the
 * matching property, whose setter then rebuilds the full path through the plugin. Each file
 * setter, DatabaseAddr, Title and each Use flag that gates a file rerun their check and then
 * Validate, which refreshes Valid from the base's HasErrors. SetFromModel loads a
 * PluginConfigModel through these setters, so validation runs during the load, and SetToModel
 * copies the values back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    public class PluginConfigViewModel : ViewModelBase
    {
        #region PropertyChangedEventArgs
        /// <summary>
        /// Each args object is built once and reused for every notification of its property. Its
        /// PropertyName also serves as the key for ClearErrors and AddError, so notifications and
        /// error keys stay in step through nameof.
        /// </summary>
        public static readonly PropertyChangedEventArgs _pcea_valid = new PropertyChangedEventArgs(nameof(Valid));
        public static readonly PropertyChangedEventArgs _pcea_xamlFile4Dialog = new PropertyChangedEventArgs(nameof(XamlFile4Dialog));
        public static readonly PropertyChangedEventArgs _pcea_xamlFile = new PropertyChangedEventArgs(nameof(XamlFile));

        public static readonly PropertyChangedEventArgs _pcea_xamlCellFile4Dialog = new PropertyChangedEventArgs(nameof(XamlCellFile4Dialog));
        public static readonly PropertyChangedEventArgs _pcea_xamlCellFile = new PropertyChangedEventArgs(nameof(XamlCellFile));

        public static readonly PropertyChangedEventArgs _pcea_databaseAddr = new PropertyChangedEventArgs(nameof(DatabaseAddr));

        public static readonly PropertyChangedEventArgs _pcea_showPreview = new PropertyChangedEventArgs(nameof(ShowPreview));

        public static readonly PropertyChangedEventArgs _pcea_usePlayerSelection = new PropertyChangedEventArgs(nameof(UsePlayerSelection));

        public static readonly PropertyChangedEventArgs _pcea_maxPlayersCount = new PropertyChangedEventArgs(nameof(MaxPlayersCount));

        public static readonly PropertyChangedEventArgs _pcea_title = new PropertyChangedEventArgs(nameof(Title));

        public static readonly PropertyChangedEventArgs _pcea_groupsFile = new PropertyChangedEventArgs(nameof(GroupsFile));
        public static readonly PropertyChangedEventArgs _pcea_groupsFile4Dialog = new PropertyChangedEventArgs(nameof(GroupsFile4Dialog));
        public static readonly PropertyChangedEventArgs _pcea_useGroups = new PropertyChangedEventArgs(nameof(UseGroups));

        public static readonly PropertyChangedEventArgs _pcea_useReplaces = new PropertyChangedEventArgs(nameof(UseReplaces));
        public static readonly PropertyChangedEventArgs _pcea_replacesFile = new PropertyChangedEventArgs(nameof(ReplacesFile));
        public static readonly PropertyChangedEventArgs _pcea_replacesFile4Dialog = new PropertyChangedEventArgs(nameof(ReplacesFile4Dialog));

        public static readonly PropertyChangedEventArgs _pcea_useAppearanceTypeSelection = new PropertyChangedEventArgs(nameof(UseAppearanceTypeSelection));
        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFile = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFile));
        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFile4Dialog = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFile4Dialog));
        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFileCompilationErrors = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFileCompilationErrors));
        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFileHasErrors = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFileHasErrors));

        public static readonly PropertyChangedEventArgs _pcea_useCSV = new PropertyChangedEventArgs(nameof(UseCSV));
        public static readonly PropertyChangedEventArgs _pcea_csvFile = new PropertyChangedEventArgs(nameof(CSVFile));
        public static readonly PropertyChangedEventArgs _pcea_csvFile4Dialog = new PropertyChangedEventArgs(nameof(CSVFile4Dialog));

        public static readonly PropertyChangedEventArgs _pcea_useSQL = new PropertyChangedEventArgs(nameof(UseSQL));
        public static readonly PropertyChangedEventArgs _pcea_sqlConfigFile = new PropertyChangedEventArgs(nameof(SQLConfigFile));
        public static readonly PropertyChangedEventArgs _pcea_sqlConfigFile4Dialog = new PropertyChangedEventArgs(nameof(SQLConfigFile4Dialog));
        #endregion

        /// <summary>
        /// Reflects whether the base class reports any errors. Only Validate writes it here, so it
        /// is refreshed only by setters that call Validate; ShowPreview, UsePlayerSelection,
        /// MaxPlayersCount, Delimiter and Quote leave it untouched.
        /// </summary>
        public bool Valid
        {
            get => _bValid;
            set
            {
                _bValid = value;
                OnPropertyChanged(_pcea_valid);
            }
        }
        private bool _bValid;

        public string XamlFile4Dialog
        {
            get => _xamlFile4Dialog;
            set
            {
                _xamlFile4Dialog = value;
                // The picker's full path is stored in project-relative form through XamlFile. That
                // setter then overwrites _xamlFile4Dialog with the plugin's full path for the
                // relative value, so the field ends as the round-tripped path rather than exactly
                // what was passed in.
                XamlFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _xamlFile4Dialog);
                OnPropertyChanged(_pcea_xamlFile4Dialog);
            }
        }
        private string _xamlFile4Dialog;

        public string XamlFile
        {
            get => _xamlFile;
            set
            {
                _xamlFile = value;

                // Errors are cleared and added under both the relative and the dialog property
                // names, so a control bound to either shows the same message. Clearing first means
                // a newly filled path drops the earlier error.
                ClearErrors(_pcea_xamlFile.PropertyName);
                ClearErrors(_pcea_xamlFile4Dialog.PropertyName);
                // Unlike the optional files, the XAML file is required whatever the Use flags say.
                if (string.IsNullOrEmpty(_xamlFile))
                {
                    var error = "Xaml file is empty";
                    AddError(_pcea_xamlFile.PropertyName, error);
                    AddError(_pcea_xamlFile4Dialog.PropertyName, error);
                }

                // Writes the field rather than the property, so the dialog setter does not run
                // again and convert the path back to relative form.
                _xamlFile4Dialog = _plugin.GetFullPath(_xamlFile);

                // Runs after the error changes, so Valid already matches this value when the
                // notifications below go out.
                Validate();
                OnPropertyChanged(_pcea_xamlFile);
                OnPropertyChanged(_pcea_xamlFile4Dialog);
            }
        }
        private string _xamlFile;

        public string XamlCellFile4Dialog
        {
            get => _xamlCellFile4Dialog;
            set
            {
                _xamlCellFile4Dialog = value;
                XamlCellFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _xamlCellFile4Dialog);
                OnPropertyChanged(_pcea_xamlCellFile4Dialog);
            }
        }
        private string _xamlCellFile4Dialog;

        public string XamlCellFile
        {
            get => _xamlCellFile;
            set
            {
                _xamlCellFile = value;

                ClearErrors(_pcea_xamlCellFile.PropertyName);
                ClearErrors(_pcea_xamlCellFile4Dialog.PropertyName);
                // Same rule as XamlFile: an empty cell template path is an error regardless of any
                // flag.
                if (string.IsNullOrEmpty(_xamlCellFile))
                {
                    var error = "Xaml cell file is empty";
                    AddError(_pcea_xamlCellFile.PropertyName, error);
                    AddError(_pcea_xamlCellFile4Dialog.PropertyName, error);
                }

                _xamlCellFile4Dialog = _plugin.GetFullPath(_xamlCellFile);

                Validate();
                OnPropertyChanged(_pcea_xamlCellFile);
                OnPropertyChanged(_pcea_xamlCellFile4Dialog);
            }
        }
        private string _xamlCellFile;

        public string DatabaseAddr
        {
            get => _databaseAddr;
            set
            {
                _databaseAddr = value;

                ClearErrors(_pcea_databaseAddr.PropertyName);
                // Only null or empty text counts as missing; whitespace-only text passes this
                // check.
                if (string.IsNullOrEmpty(_databaseAddr))
                {
                    AddError(_pcea_databaseAddr.PropertyName, "Database address is empty");
                }

                Validate();
                OnPropertyChanged(_pcea_databaseAddr);
            }
        }
        private string _databaseAddr;

        public bool ShowPreview
        {
            get => _bShowPreview;
            set
            {
                _bShowPreview = value;
                OnPropertyChanged(_pcea_showPreview);
            }
        }
        private bool _bShowPreview;

        public bool UsePlayerSelection
        {
            get => _bUsePlayerSelection;
            set
            {
                _bUsePlayerSelection = value;
                OnPropertyChanged(_pcea_usePlayerSelection);
            }
        }
        private bool _bUsePlayerSelection;

        public bool UseGroups
        {
            get => _bUseGroups;
            set
            {
                _bUseGroups = value;

                // Both the groups file and the title depend on this flag, so both are rechecked.
                // Turning it off clears their errors, and turning it on while either is empty adds
                // them.
                ValidateGroupsFile();
                ValidateTitle();
                Validate();

                OnPropertyChanged(_pcea_useGroups);
            }
        }
        private bool _bUseGroups;

        public string GroupsFile4Dialog
        {
            get => _groupsFile4Dialog;
            set
            {
                _groupsFile4Dialog = value;
                GroupsFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _groupsFile4Dialog);
                OnPropertyChanged(_pcea_groupsFile4Dialog);
            }
        }
        private string _groupsFile4Dialog;

        public string GroupsFile
        {
            get => _groupsFile;
            set
            {
                _groupsFile = value;
                _groupsFile4Dialog = _plugin.GetFullPath(_groupsFile);

                // Runs the same check as the UseGroups setter, so the errors come out the same
                // whichever of the two is set last. SetFromModel sets GroupsFile and Title before
                // UseGroups and depends on this.
                ValidateGroupsFile();
                Validate();

                OnPropertyChanged(_pcea_groupsFile4Dialog);
                OnPropertyChanged(_pcea_groupsFile);
            }
        }
        private string _groupsFile;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                // A title is required only while UseGroups is on. With the flag off, any value
                // passes, including null.
                ValidateTitle();
                Validate();
                OnPropertyChanged(_pcea_title);
            }
        }
        private string _title;

        /// <summary>
        /// Unsigned and not validated, so zero is accepted and negative values cannot occur.
        /// </summary>
        public uint MaxPlayersCount
        {
            get => _maxPlayersCount;
            set
            {
                _maxPlayersCount = value;
                OnPropertyChanged(_pcea_maxPlayersCount);
            }
        }
        private uint _maxPlayersCount;

        public bool UseReplaces
        {
            get => _bUseReplaces;
            set
            {
                _bUseReplaces = value;

                // Rechecks the replaces file against the new flag. ReplacesFile runs the same
                // check, so the order in which the two are set does not change the final errors.
                ValidateReplacesFile();
                Validate();

                OnPropertyChanged(_pcea_useReplaces);
            }
        }
        private bool _bUseReplaces;

        public string ReplacesFile4Dialog
        {
            get => _replacesFile4Dialog;
            set
            {
                _replacesFile4Dialog = value;
                // Same round trip as the other path pairs: relative form into ReplacesFile, whose
                // setter rebuilds _replacesFile4Dialog from it.
                ReplacesFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _replacesFile4Dialog);
                OnPropertyChanged(_pcea_groupsFile4Dialog);
            }
        }
        private string _replacesFile4Dialog;

        public string ReplacesFile
        {
            get => _replacesFile;
            set
            {
                _replacesFile = value;
                _replacesFile4Dialog = _plugin.GetFullPath(_replacesFile);

                ValidateReplacesFile();
                Validate();

                OnPropertyChanged(_pcea_replacesFile4Dialog);
                OnPropertyChanged(_pcea_replacesFile);
            }
        }
        private string _replacesFile;

        public bool UseAppearanceTypeSelection
        {
            get => _useAppearanceTypeSelection;
            set
            {
                _useAppearanceTypeSelection = value;

                ValidateAppearanceTypeSelection();
                Validate();

                OnPropertyChanged(_pcea_useAppearanceTypeSelection);
            }
        }
        private bool _useAppearanceTypeSelection;

        public string AppearanceTypeSelectionFile4Dialog
        {
            get => _appearanceTypeSelectionFile4Dialog;
            set
            {
                _appearanceTypeSelectionFile4Dialog = value;
                AppearanceTypeSelectionFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _appearanceTypeSelectionFile4Dialog);
                OnPropertyChanged(_pcea_appearanceTypeSelectionFile4Dialog);
            }
        }

        public string AppearanceTypeSelectionFile
        {
            get => _appearanceTypeSelectionFile;
            set
            {
                _appearanceTypeSelectionFile = value;
                _appearanceTypeSelectionFile4Dialog = _plugin.GetFullPath(_appearanceTypeSelectionFile);

                ValidateAppearanceTypeSelection();
                Validate();
                // After the empty-path check, the file at the full path is loaded through
                // RoslynHelper.TryLoadFile, and the returned text becomes
                // AppearanceTypeSelectionFileCompilationErrors. This runs whenever the path is
                // set, even while UseAppearanceTypeSelection is off.
                CheckAppearanceTypeSelectionFile();

                OnPropertyChanged(_pcea_appearanceTypeSelectionFile4Dialog);
                OnPropertyChanged(_pcea_appearanceTypeSelectionFile);
            }
        }
        private string _appearanceTypeSelectionFile;
        /// <summary>
        /// Backing field for AppearanceTypeSelectionFile4Dialog. The relative-path setter writes it
        /// directly with the full path.
        /// </summary>
        private string _appearanceTypeSelectionFile4Dialog;

        public string AppearanceTypeSelectionFileCompilationErrors
        {
            get => _appearanceTypeSelectionFileCompilationErrors;
            set
            {
                _appearanceTypeSelectionFileCompilationErrors = value;
                // The flag is derived from the text. Null, empty or whitespace-only text gives
                // false, and any other text, such as one error line, gives true.
                AppearanceTypeSelectionFileHasErrors = !string.IsNullOrWhiteSpace(_appearanceTypeSelectionFileCompilationErrors);
                OnPropertyChanged(_pcea_appearanceTypeSelectionFileCompilationErrors);
            }
        }
        private string _appearanceTypeSelectionFileCompilationErrors;

        /// <summary>
        /// Nothing here passes compilation errors to AddError, so they surface through this flag
        /// and not through Valid.
        /// </summary>
        public bool AppearanceTypeSelectionFileHasErrors
        {
            get => _appearanceTypeSelectionFileHasErrors;
            set
            {
                _appearanceTypeSelectionFileHasErrors = value;
                OnPropertyChanged(_pcea_appearanceTypeSelectionFileHasErrors);
            }
        }
        private bool _appearanceTypeSelectionFileHasErrors;

        public bool UseCSV
        {
            get => _bUseCSV;
            set
            {
                _bUseCSV = value;

                // Only the CSV path is checked; Delimiter and Quote are not validated anywhere in
                // this class.
                ValidateCSVFile();
                Validate();

                OnPropertyChanged(_pcea_useCSV);
            }
        }
        private bool _bUseCSV;

        public string CSVFile4Dialog
        {
            get => _csvFile4Dialog;
            set
            {
                _csvFile4Dialog = value;
                CSVFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _csvFile4Dialog);
                OnPropertyChanged(_pcea_csvFile4Dialog);
            }
        }
        private string _csvFile4Dialog;

        public string CSVFile
        {
            get => _csvFile;
            set
            {
                _csvFile = value;
                _csvFile4Dialog = _plugin.GetFullPath(_csvFile);

                ValidateCSVFile();
                Validate();

                OnPropertyChanged(_pcea_csvFile4Dialog);
                OnPropertyChanged(_pcea_csvFile);
            }
        }
        private string _csvFile;

        /// <summary>
        /// Free text that is not restricted to the entries in Delimiters, so a value loaded from
        /// the model is kept even if it is missing from that list.
        /// </summary>
        public string Delimiter
        {
            get => _delimiter;
            set
            {
                _delimiter = value;
                OnPropertyChanged(nameof(Delimiter));
            }
        }
        private string _delimiter;

        public string Quote
        {
            get => _quote;
            set
            {
                _quote = value;
                OnPropertyChanged(nameof(Quote));
            }
        }
        private string _quote;

        /// <summary>
        /// Fixed choices offered for Delimiter and Quote, exposed only through the read-only views
        /// below.
        /// </summary>
        private List<string> _delimiters = new List<string> { ",", ";" };
        private List<string> _quotes = new List<string> { "\"", "'" };


        public IReadOnlyCollection<string> Delimiters => _delimiters;
        public IReadOnlyCollection<string> Quotes => _quotes;

        public bool UseSQL
        {
            get => _bUseSQL;
            set
            {
                _bUseSQL = value;

                // Rechecks the SQL config path against the new flag, mirroring what SQLConfigFile
                // does.
                ValidateSQLConfigFile();
                Validate();

                OnPropertyChanged(_pcea_useSQL);
            }
        }
        private bool _bUseSQL;

        public string SQLConfigFile4Dialog
        {
            get => _sqlConfigFile4Dialog;
            set
            {
                _sqlConfigFile4Dialog = value;
                SQLConfigFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _sqlConfigFile4Dialog);
                OnPropertyChanged(_pcea_sqlConfigFile4Dialog);
            }
        }
        private string _sqlConfigFile4Dialog;

        public string SQLConfigFile
        {
            get => _sqlConfigFile;
            set
            {
                _sqlConfigFile = value;
                // Rebuilds the full path from the relative one before validating, as the other
                // file setters do.
                _sqlConfigFile4Dialog = _plugin.GetFullPath(_sqlConfigFile);

                ValidateSQLConfigFile();
                Validate();

                OnPropertyChanged(_pcea_sqlConfigFile4Dialog);
                OnPropertyChanged(_pcea_sqlConfigFile);
            }
        }
        private string _sqlConfigFile;

        public TitlePluginBaseExt Plugin => _plugin;
        /// <summary>
        /// Supplies ProjectPath and GetFullPath for every path pair.
        /// </summary>
        private readonly TitlePluginBaseExt _plugin;

        public PluginConfigViewModel(TitlePluginBaseExt plugin)
        {
            // Checked up front because every path setter dereferences _plugin; without this, a
            // null would only fail at the first path assignment.
            if (plugin == null)
            {
                throw new ArgumentNullException("plugin must not be null");
            }
            _plugin = plugin;
        }

        public void CheckAppearanceTypeSelectionFile()
        {
            // With a blank path nothing is loaded, and the previous compilation error text stays
            // as it was.
            if (string.IsNullOrWhiteSpace(AppearanceTypeSelectionFile4Dialog))
            {
                return;
            }
            AppearanceTypeSelectionFileCompilationErrors = RoslynHelper.TryLoadFile(AppearanceTypeSelectionFile4Dialog);
        }


        /// <summary>
        /// Loads through the public setters, so each assignment runs its validation, raises
        /// notifications and, for AppearanceTypeSelectionFile, loads that file. Title and
        /// GroupsFile are set before UseGroups, and UseReplaces before ReplacesFile, but because
        /// flag and file setters share validators, the last of each pair leaves the right errors.
        /// The final Validate call, from SQLConfigFile, leaves Valid matching every error added
        /// during the load.
        /// </summary>
        public void SetFromModel(PluginConfigModel model)
        {
            XamlFile = model.XamlFile;
            XamlCellFile = model.XamlCellFile;

            DatabaseAddr = model.DatabaseAddr;

            ShowPreview = model.ShowPreview;

            MaxPlayersCount = model.MaxPlayersCount;

            GroupsFile = model.GroupsFile;
            Title = model.Title;

            UsePlayerSelection = model.UsePlayerSelection;

            UseGroups = model.UseGroups;
            UseReplaces = model.UseReplaces;
            ReplacesFile = model.ReplacesFile;

            UseCSV = model.UseCSV;
            CSVFile = model.CSVFile;
            Delimiter = model.Delimiter;
            Quote = model.Quote;

            UseAppearanceTypeSelection = model.UseAppearanceTypeSelection;
            AppearanceTypeSelectionFile = model.AppearanceTypeSelectionFile;

            UseSQL = model.UseSQL;
            SQLConfigFile = model.SQLConfigFile;
        }

        /// <summary>
        /// Copies back only the relative paths and plain values. The ...4Dialog full paths, Valid
        /// and the compilation error text are not stored, and Valid is not checked before writing.
        /// </summary>
        public void SetToModel(PluginConfigModel model)
        {
            model.XamlFile = XamlFile;
            model.XamlCellFile = XamlCellFile;

            model.DatabaseAddr = DatabaseAddr;

            model.ShowPreview = ShowPreview;

            model.MaxPlayersCount = MaxPlayersCount;

            model.GroupsFile = GroupsFile;
            model.Title = Title;

            model.UsePlayerSelection = UsePlayerSelection;

            model.UseGroups = UseGroups;
            model.UseReplaces = UseReplaces;
            model.ReplacesFile = ReplacesFile;

            model.UseCSV = UseCSV;
            model.CSVFile = CSVFile;
            model.Delimiter = Delimiter;
            model.Quote = Quote;

            model.UseAppearanceTypeSelection = UseAppearanceTypeSelection;
            model.AppearanceTypeSelectionFile = AppearanceTypeSelectionFile;

            model.UseSQL = UseSQL;
            model.SQLConfigFile = SQLConfigFile;

        }

        /// <summary>
        /// Clears first, so turning the flag off or filling the path removes the old message. The
        /// error is added only when the flag is on and the path is null or empty.
        /// </summary>
        private void ValidateReplacesFile()
        {
            ClearErrors(_pcea_replacesFile.PropertyName);
            ClearErrors(_pcea_replacesFile4Dialog.PropertyName);
            var error = "Replaces file is empty";
            if (UseReplaces && string.IsNullOrEmpty(_replacesFile))
            {
                AddError(_pcea_replacesFile.PropertyName, error);
                AddError(_pcea_replacesFile4Dialog.PropertyName, error);
            }
        }

        /// <summary>
        /// Same pattern for the CSV path, gated by UseCSV.
        /// </summary>
        private void ValidateCSVFile()
        {
            ClearErrors(_pcea_csvFile.PropertyName);
            ClearErrors(_pcea_csvFile4Dialog.PropertyName);
            var error = "CSV file is empty";
            if (UseCSV && string.IsNullOrEmpty(_csvFile))
            {
                AddError(_pcea_csvFile.PropertyName, error);
                AddError(_pcea_csvFile4Dialog.PropertyName, error);
            }
        }

        /// <summary>
        /// Same pattern for the appearance type selection path, gated by
        /// UseAppearanceTypeSelection; it does not consider the compilation errors.
        /// </summary>
        private void ValidateAppearanceTypeSelection()
        {
            ClearErrors(_pcea_appearanceTypeSelectionFile.PropertyName);
            ClearErrors(_pcea_appearanceTypeSelectionFile4Dialog.PropertyName);
            var error = "Appearance type selection file is empty";
            if (UseAppearanceTypeSelection && string.IsNullOrEmpty(_appearanceTypeSelectionFile))
            {
                AddError(_pcea_appearanceTypeSelectionFile.PropertyName, error);
                AddError(_pcea_appearanceTypeSelectionFile4Dialog.PropertyName, error);
            }
        }

        /// <summary>
        /// Same pattern for the groups path, gated by UseGroups.
        /// </summary>
        private void ValidateGroupsFile()
        {
            ClearErrors(_pcea_groupsFile.PropertyName);
            ClearErrors(_pcea_groupsFile4Dialog.PropertyName);
            var error = "Groups file is empty";
            if (UseGroups && string.IsNullOrEmpty(_groupsFile))
            {
                AddError(_pcea_groupsFile.PropertyName, error);
                AddError(_pcea_groupsFile4Dialog.PropertyName, error);
            }
        }

        /// <summary>
        /// Same pattern for the SQL config path, gated by UseSQL.
        /// </summary>
        private void ValidateSQLConfigFile()
        {
            ClearErrors(_pcea_sqlConfigFile.PropertyName);
            ClearErrors(_pcea_sqlConfigFile4Dialog.PropertyName);
            var error = "SQL config file is empty";
            if (UseSQL && string.IsNullOrEmpty(_sqlConfigFile))
            {
                AddError(_pcea_sqlConfigFile.PropertyName, error);
                AddError(_pcea_sqlConfigFile4Dialog.PropertyName, error);
            }
        }

        /// <summary>
        /// Title shares UseGroups as its gate, so this runs both from the Title setter and from the
        /// UseGroups setter.
        /// </summary>
        private void ValidateTitle()
        {
            ClearErrors(_pcea_title.PropertyName);
            if (UseGroups && string.IsNullOrEmpty(_title))
            {
                AddError(_pcea_title.PropertyName, "Title is empty");
            }
        }

        /// <summary>
        /// Must be called after a setter has finished changing errors; calling it earlier would
        /// leave Valid one change behind.
        /// </summary>
        private void Validate()
        {
            Valid = !HasErrors;
        }
    }
}
