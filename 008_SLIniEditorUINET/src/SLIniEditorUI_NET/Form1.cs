/*
 * Runs the main window of an editor that lists media files, pairs each with a settings editor for
 * its ".slini" file, and edits the settings of the selected files in a property grid. Paths arrive
 * from the command line during Load, or from the open dialogs. FillFileList turns each path into a
 * MediaFile and a list row. A selection change loads the selected editors into one cached property
 * bag, which the grid shows. Grid edits and the save, discard and reset commands end in
 * CheckChanges, which refreshes the row markers and the draft flags; the Idle handler turns those
 * flags into button states. Bulk list changes are wrapped in UpdateFileListGuard, so selection
 * handling runs once, when the outermost guard ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SLIniEditorUI_NET
{
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// True when any listed file has unsaved edits (IsChanged != 0). CheckChanges recomputes it
        /// and CreateListViewItem ORs into it. It drives the caption asterisk, the save-all and
        /// discard-all buttons, and the prompt shown on close.
        /// </summary>
        public bool IsDraft { get; set; }
        /// <summary>
        /// Same test as IsDraft but only over the selected rows; only FileList_SelectedIndexChanged
        /// sets it.
        /// </summary>
        public bool IsSelectedDraft { get; set; }
        /// <summary>
        /// True when any file's editor reports IsDefault == 0. Unlike the row's second marker
        /// column, it does not count unsaved changes, so a default file with pending edits leaves
        /// it false.
        /// </summary>
        public bool IsNotDefault { get; set; }
        public bool IsSelectedNotDefault { get; set; }

        private SLIniPropertyBag _propertyBag = null;
        public SLIniPropertyBag PropertyBag
        {
            get
            {
                // The bag is cached until FillFileList or FileList_DoubleClick resets the field to null. It stays null
                // while the list is empty, so each read retries until a file is loaded.
                if (_propertyBag == null)
                {
                    try
                    {
                        if (this.fileList.Items.Count == 0)
                            return null;

                        // Only the first row's editor seeds the bag. FileList_SelectedIndexChanged
                        // later replaces the bag's SLIniFileItems with the editors of the selected
                        // rows. If the first Tag is not a MediaFile, the field stays null and null
                        // is returned.
                        if (this.fileList.Items[0].Tag is MediaFile mediaFile)
                        {
                            _propertyBag = new SLIniPropertyBag(mediaFile.IniFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Error reading SLIni properties info exception: " + ex.ToString());
                        // After a failed construction the field is still null, so a later read
                        // retries and can show this box again.
                        System.Windows.Forms.MessageBox.Show(this, "Error reading SLIni properties info exception: " + ex.Message,
                            Properties.Resources.SLIni_Editor,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                return _propertyBag;
            }
        }

        /// <summary>
        /// Either appended to the media path or substituted for its extension, depending on the
        /// media type; see MakeSlIniName.
        /// </summary>
        public const string slIniExt = ".slini";

        /// <summary>
        /// Nesting depth of BeginUpdateFileList/EndUpdateFileList. FileList_SelectedIndexChanged
        /// does nothing while it is above zero.
        /// </summary>
        private int updateState;
        /// <summary>
        /// Set only by RestartApplication. Form1_FormClosing reads it to relaunch the program, and
        /// clears it when the close is cancelled so a later ordinary close does not relaunch.
        /// </summary>
        private bool _applicationRestart;

        /// <summary>
        /// Window geometry of the trim editor. The constructor loads it from settings,
        /// RunTrimEditor passes it in and reads it back after the editor closes, and
        /// Form1_FormClosing writes it back to settings.
        /// </summary>
        private int dlgPosX;
        private int dlgPosY;
        private int dlgSizeX;
        private int dlgSizeY;

        /// <summary>
        /// Paths collected by LoadFromFile during Load and consumed by Form1_Shown. Both open
        /// dialogs clear it before loading their own selection.
        /// </summary>
        public List<string> Files { get; } = new List<string>();

        /// <summary>
        /// Set to the folder of the first row after each FillFileList; both open dialogs start
        /// there.
        /// </summary>
        public string InitialDirectory { get; set; } = string.Empty;

        /// <summary>
        /// Installed as the list's ListViewItemSorter. FileList_ColumnClick edits its SortColumn
        /// and Order and then calls Sort.
        /// </summary>
        private ListViewColumnSorter ColumnSorter { get; } = new ListViewColumnSorter();

        public Form1()
        {
            this.InitializeComponent();

            // ClientSize is restored here, but the check below tests the outer Size.
            this.Location = Properties.Settings.Default.Location;
            this.ClientSize = Properties.Settings.Default.Size;

            // A saved X or Y at or below zero (for example (0, 120)) drops the saved position and
            // lets Windows choose the bounds. Otherwise the Manual start position is needed for
            // the assigned Location to take effect.
            if (this.Location.X <= 0 || this.Location.Y <= 0)
            {
                this.Location = new System.Drawing.Point(10, 10);
                this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            }
            else
            {
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            }

            // For example, a restored 300x600 window fails the width test (300 <= 400) and becomes
            // 900x300.
            if (this.Size.Height <= 40 || this.Size.Width <= 400)
            {
                this.Size = new System.Drawing.Size(900, 300);
            }

            // The Edit menu reuses the list's context menu, so contextMenuStrip1_Opening enables
            // the same items whichever way the menu is opened.
            this.editToolStripMenuItem.DropDown = this.contextMenuStrip1;

            this.fileList.LabelEdit = false;

            // ColumnClick is wired here and not in InitializeComponent, together with the sorter
            // it drives.
            this.fileList.ColumnClick += this.FileList_ColumnClick;
            this.fileList.ListViewItemSorter = this.ColumnSorter;
            this.fileList.ShowItemToolTips = true;

            // Each header keeps its plain caption in a HeaderTag, so a sort arrow can be added to
            // or removed from the caption. A width of -2 makes the column size itself to its
            // header text.
            foreach (System.Windows.Forms.ColumnHeader col in this.fileList.Columns)
            {
                col.Tag = new HeaderTag(col.Text);
                col.Width = -2;
            }

            // init dialog pos and size variables
            this.dlgPosX = Properties.Settings.Default.TrimPosX;
            this.dlgPosY = Properties.Settings.Default.TrimPosY;
            this.dlgSizeX = Properties.Settings.Default.TrimSizeX;
            this.dlgSizeY = Properties.Settings.Default.TrimSizeY;

            // UpdateUI then runs every time the message queue becomes empty. The flags are
            // therefore only read there, and handlers just update the flags.
            System.Windows.Forms.Application.Idle += this.Application_Idle;
        }

        /// <summary>
        /// Holds a column's plain caption and its current sort order. ToString gives the displayed
        /// caption: Ascending with "Name" shows "▲Name", and None shows just "Name".
        /// </summary>
        class HeaderTag
        {
            public System.Windows.Forms.SortOrder SortOrder { get; set; }
            public string Text { get; set; }

            public HeaderTag(string text)
            {
                this.Text = text;
            }

            public string SortSymbol
            {
                get
                {
                    switch (this.SortOrder)
                    {
                        case System.Windows.Forms.SortOrder.Ascending:
                            return "▲";
                        case System.Windows.Forms.SortOrder.Descending:
                            return "▼";
                        default:
                            return string.Empty;
                    }
                }
            }

            public override string ToString()
            {
                return SortSymbol + Text;
            }
        }

        /// <summary>
        /// Scope guard: the constructor calls BeginUpdateFileList and Dispose calls
        /// EndUpdateFileList. disposedValue makes a second Dispose a no-op, so each guard lowers
        /// the counter only once. Use it with "using" so an exception inside the block still ends
        /// the update.
        /// </summary>
        internal class UpdateFileListGuard : IDisposable
        {
            private Form1 _guardObj;
            private bool disposedValue;

            internal UpdateFileListGuard(Form1 guardObj)
            {
                _guardObj = guardObj;
                _guardObj.BeginUpdateFileList();
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        _guardObj.EndUpdateFileList();
                    }
                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Clicking the sorted column again cycles Ascending → Descending → None → Ascending.
        /// Clicking another column clears the old column's arrow and starts the new one at
        /// Ascending. For example, three clicks on column 3 give ▲, then ▼, then no arrow.
        /// </summary>
        private void FileList_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            if (e.Column == this.ColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (this.ColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    this.ColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                }
                else if (ColumnSorter.Order == System.Windows.Forms.SortOrder.Descending)
                {
                    this.ColumnSorter.Order = System.Windows.Forms.SortOrder.None;
                }
                else
                {
                    this.ColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                }
            }
            else
            {
                // The old column must be read from SortColumn before it is replaced below,
                // otherwise its arrow would stay on the header.
                if (this.fileList.Columns[this.ColumnSorter.SortColumn].Tag is HeaderTag oldHdrTag)
                {
                    oldHdrTag.SortOrder = System.Windows.Forms.SortOrder.None;
                    this.fileList.Columns[this.ColumnSorter.SortColumn].Text = oldHdrTag.ToString();
                }

                // Set the column number that is to be sorted; default to ascending.
                this.ColumnSorter.SortColumn = e.Column;
                this.ColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }

            // Copies the sorter's new order into the clicked header so its arrow matches the sort
            // order.
            if (this.fileList.Columns[e.Column].Tag is HeaderTag hdrTag)
            {
                hdrTag.SortOrder = this.ColumnSorter.Order;
                this.fileList.Columns[e.Column].Text = hdrTag.ToString();
            }

            // Perform the sort with these new sort options.
            this.fileList.Sort();
        }

        void Application_Idle(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The reset-selected button shares IsSelectedDraft with save-selected, because both only
        /// make sense for selected rows with unsaved edits.
        /// </summary>
        void UpdateUI()
        {
            this.Text = string.Format(Properties.Resources.SLIniCaption, IsDraft ? " *" : "");
            this.saveAllToolStripButton.Enabled = IsDraft;
            this.saveSelectedToolStripButton.Enabled = IsSelectedDraft;
            this.resetSelectedToolStripButton.Enabled = IsSelectedDraft;
            this.resetAllChangesToolStripButton.Enabled = IsDraft;
            this.allToDefaultToolStripButton.Enabled = IsNotDefault;
            this.selectedToDefaultToolStripButton.Enabled = IsSelectedNotDefault;
        }

        /// <summary>
        /// Both OK and Cancel only close the window; Form1_FormClosing decides whether edits are
        /// saved.
        /// </summary>
        void Ok_Click(object sender, EventArgs e)
        {
            Close();
        }

        void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With unsaved edits, the user picks Yes (save every changed file, then close), No (close
        /// and lose the edits) or Cancel (stay open). When the close goes ahead, the trim-editor
        /// geometry and the window bounds are saved to settings. The program relaunches itself only
        /// when a language change asked for it.
        /// </summary>
        void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            e.Cancel = false;

            if (IsDraft)
            {
                string msg = Properties.Resources.ChangedMessage;
                System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(this, msg,
                    Properties.Resources.SLIni_Editor,
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                switch (res)
                {
                    case System.Windows.Forms.DialogResult.Yes:
                        this.SaveAll();
                        break;
                    case System.Windows.Forms.DialogResult.No:
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        // Cancelling also cancels a pending language restart, so a later ordinary
                        // close does not relaunch the program.
                        e.Cancel = true;
                        this._applicationRestart = false;
                        return;
                }
            }

            Properties.Settings.Default.TrimPosX = this.dlgPosX;
            Properties.Settings.Default.TrimPosY = this.dlgPosY;
            Properties.Settings.Default.TrimSizeX = this.dlgSizeX;
            Properties.Settings.Default.TrimSizeY = this.dlgSizeY;

            // Bounds are stored only in the Normal state; a maximized or minimized window's
            // Location and ClientSize are not the ones to restore.
            if (this.WindowState == System.Windows.Forms.FormWindowState.Normal)
            {
                // save location and size if the state is normal
                Properties.Settings.Default.Location = this.Location;
                Properties.Settings.Default.Size = this.ClientSize;
            }
            Properties.Settings.Default.Save();

            // The current rows are written to a temp file and passed as -file "path".
            // ParseCommandLine reads it in the new process, and LoadFromFile deletes it there
            // because it sits in the temp folder. If writing fails, the program restarts with an
            // empty list.
            if (this._applicationRestart)
            {
                string tmpFileName = SaveListToTmpFile();
                string arguments = string.Empty;
                if (!string.IsNullOrEmpty(tmpFileName))
                {
                    arguments = @"-file """ + tmpFileName + @"""";
                }
                System.Diagnostics.Process.Start(
                    System.Windows.Forms.Application.ExecutablePath,
                    arguments);
            }

            this._applicationRestart = false;
        }

        /// <summary>
        /// Only fills Files from the command line; Form1_Shown builds the rows afterwards.
        /// </summary>
        void Form1_Load(object sender, EventArgs e)
        {
            var oldCursor = this.Cursor;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            ParseCommandLine();
            this.Cursor = oldCursor;
        }

        /// <summary>
        /// arguments[0] is the program path. Two forms are accepted: "-file path" or "/file path"
        /// (the switch in any letter case), or a single bare path such as a list file dropped on
        /// the program. A path that cannot be resolved shows its error; other failures are
        /// swallowed. The result is true in every case.
        /// </summary>
        public bool ParseCommandLine()
        {
            string[] arguments = System.Environment.GetCommandLineArgs();

            if (arguments.Length <= 1) // no params, nothing to do
                return true;

            var param = arguments[1].ToLower();

            if (param == "-file" || param == "/file")
            {
                try
                {
                    // "-file" with no following path falls through without loading anything.
                    if (arguments.Length > 2)
                    {
                        // load file list from specified file and return
                        string path = arguments[2].Trim('"');
                        try
                        {
                            // GetFullPath resolves a relative path against the current directory
                            // and throws on a malformed path, which is shown to the user.
                            path = System.IO.Path.GetFullPath(path);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message, Properties.Resources.Error,
                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return true;
                        }
                        LoadFromFile(path);
                        return true;
                    }
                }
                catch
                {
                    // ignore bad arguments
                }
            }
            else if (param[0] != '-' && param[0] != '/' && arguments.Length == 2)
            {
                // load file list from specified file and return (for drag'n'drop for list file)
                try
                {
                    // Reached when the only argument does not begin with '-' or '/'; it is handled
                    // exactly like the -file form.
                    string path = arguments[1].Trim('"');
                    try
                    {
                        path = System.IO.Path.GetFullPath(path);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, Properties.Resources.Error,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return true;
                    }
                    LoadFromFile(path);
                    return true;
                }
                catch
                {
                    // ignore bad arguments
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one path per line and appends each existing file to Files without clearing it
        /// first. If the list file lies directly in the temp folder, as the files written by
        /// SaveListToTmpFile do, it is deleted afterwards. A read failure shows a message and
        /// returns false.
        /// </summary>
        bool LoadFromFile(string name)
        {
            try
            {
                using (System.IO.StreamReader rd = new System.IO.StreamReader(name))
                {
                    string fileLine;

                    while ((fileLine = rd.ReadLine()) != null)
                    {
                        // Blank lines and paths that do not exist on disk are skipped silently.
                        if (!string.IsNullOrEmpty(fileLine) && System.IO.File.Exists(fileLine))
                        {
                            this.Files.Add(fileLine.Trim());
                        }
                    }
                }

                // Trailing separators are stripped so "C:\Temp\" and "C:\Temp" compare equal. The
                // comparison is ordinal, so the two must also match in letter case.
                var tmpDir = System.IO.Path.GetTempPath().TrimEnd('\\');
                var fileDir = System.IO.Path.GetDirectoryName(name).TrimEnd('\\');

                // Delete temp file
                if (string.Compare(tmpDir, fileDir, StringComparison.Ordinal) == 0)
                {
                    // A failed delete is ignored; the list has already been read.
                    try
                    {
                        System.IO.File.Delete(name);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, Properties.Resources.ErrorReadingFile + ex.Message,
                                            Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// GetTempFileName creates an empty file with a unique name, which is then filled with one
        /// media path per row, in the list's current (possibly sorted) order. Any failure yields an
        /// empty string, which the caller treats as "no list".
        /// </summary>
        string SaveListToTmpFile()
        {
            string name;

            try
            {
                name = System.IO.Path.GetTempFileName();
                using (System.IO.StreamWriter stream = System.IO.File.CreateText(name))
                {
                    foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
                    {
                        if (item.Tag is MediaFile mediaFile)
                        {
                            stream.WriteLine(mediaFile.Info.File);
                        }
                    }
                    stream.Flush();
                }
            }
            catch
            {
                name = string.Empty;
            }

            return name;
        }

        void propertyGrid1_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            CheckChanges();
        }

        /// <summary>
        /// Recomputes IsDraft and IsNotDefault, and both marker columns, for every row. Subitem 1
        /// shows "*" for unsaved edits. Subitem 2 shows "*" when the file is not at defaults or has
        /// edits. For example, IsDefault=1 with IsChanged=1 marks both columns and sets IsDraft but
        /// not IsNotDefault. Ending the guard reruns the selection handler, which refreshes the
        /// selected-row flags and rebinds the grid.
        /// </summary>
        void CheckChanges()
        {
            IsDraft = false;
            IsNotDefault = false;
            using (var guard = new UpdateFileListGuard(this))
            {
                foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
                {
                    if (item.Tag is MediaFile mediaFile)
                    {
                        bool changed = mediaFile.IniFile.IsChanged != 0;
                        item.SubItems[1].Text = changed ? "*" : " ";

                        bool notDefault = mediaFile.IniFile.IsDefault == 0 || changed;
                        item.SubItems[2].Text = notDefault ? "*" : " ";

                        IsDraft |= changed;
                        IsNotDefault |= mediaFile.IniFile.IsDefault == 0;
                    }
                }
            }
            // Marker text may have switched between "*" and " ", so only these two columns are
            // resized.
            this.changedHeader.AutoResize(System.Windows.Forms.ColumnHeaderAutoResizeStyle.ColumnContent);
            this.slIniPresentHeader.AutoResize(System.Windows.Forms.ColumnHeaderAutoResizeStyle.ColumnContent);
            // The grid shows the bag's editors; after a save, discard or reset their values may
            // have changed under it.
            this.propertyGrid1.Refresh();
        }

        /// <summary>
        /// Builds the rows from the paths collected during Load; with none, the list stays empty.
        /// </summary>
        void Form1_Shown(object sender, EventArgs e)
        {
            if (this.Files.Count == 0)
                return;

            FillFileList(this.Files);
        }

        /// <summary>
        /// A frame sequence keeps its full name and gets the extension appended ("a.tga" →
        /// "a.tga.slini"). Other types have their extension replaced ("b.avi" → "b.slini"), so
        /// "b.avi" and "b.mov" in one folder would map to the same settings file.
        /// </summary>
        public static string MakeSlIniName(string baseName, SLMediaInfoServer.SLMediaType mediaType)
        {
            if (mediaType == SLMediaInfoServer.SLMediaType.SLM_TYPE_VIDEO_FRAME_SEQUENCE)
            {
                return baseName + slIniExt;
            }
            else
            {
                return System.IO.Path.ChangeExtension(baseName, slIniExt);
            }
        }

        /// <summary>
        /// Replaces the whole list inside one guard. It drops the cached bag, disposes the old
        /// MediaFiles, then builds one MediaFile and row per path. A path that throws is skipped
        /// without notice. Files of unknown type are still added, but left unselected and reported
        /// in a warning listing at most 10 paths. When the guard ends, the selection handler binds
        /// the preselected rows to the grid.
        /// </summary>
        void FillFileList(IEnumerable<string> files)
        {
            var oldCursor = this.Cursor;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            var problemFiles = new List<string>();
            using (new UpdateFileListGuard(this))
            {
                // The cached bag was built from the old first row's editor, which ClearFileList is
                // about to dispose, so the next read must rebuild it.
                _propertyBag = null;
                ClearFileList();

                try
                {
                    // Reset before the loop because CreateListViewItem only ORs into these flags.
                    this.IsDraft = false;
                    this.IsNotDefault = false;
                    foreach (string file in files)
                    {
                        try
                        {
                            var fullFile = file.Trim();
                            MediaInfoEx mediaInfo = MediaInfoEx.CreateInfo(fullFile);
                            // The settings editor: one instance is created per listed file and is
                            // owned by that file's MediaFile.
                            SLIniEditorLib.SLIniFileEdit slIniFileEdit = new SLIniEditorLib.SLIniFileEdit();
                            slIniFileEdit.Init(MakeSlIniName(fullFile, mediaInfo._type), (uint)Program.currentLanguage);

                            // The MediaFile takes the editor; ClearFileList and
                            // FileList_DoubleClick dispose it through the MediaFile.
                            MediaFile mediaFile = new MediaFile(mediaInfo, slIniFileEdit);

                            System.Windows.Forms.ListViewItem item = CreateListViewItem(mediaFile);
                            this.fileList.Items.Add(item);

                            if (mediaFile.Info._type == SLMediaInfoServer.SLMediaType.SLM_TYPE_UNKNOWN)
                                 problemFiles.Add(fullFile);
                        }
                        catch (Exception)
                        {
                            // Ignore files with errors
                        }
                    }

                    // Resized once after all rows exist, so the widths fit the longest content.
                    foreach (System.Windows.Forms.ColumnHeader column in this.fileList.Columns)
                    {
                        column.AutoResize(System.Windows.Forms.ColumnHeaderAutoResizeStyle.ColumnContent);
                    }
                }
                finally
                {
                    this.Cursor = oldCursor;
                }
            }

            // first selected file contains the initial directory for other dialogs
            if (this.fileList.Items.Count > 0)
            {
                // Every row added above carries a MediaFile Tag, so this cast holds here.
                this.InitialDirectory = System.IO.Path.GetDirectoryName(((MediaFile)this.fileList.Items[0].Tag).Info.File);
            }

            if (problemFiles.Count != 0)
            {
                var strbuilder = new System.Text.StringBuilder();
                strbuilder.AppendLine(Properties.Resources.ProblemFiles);
                strbuilder.AppendLine();
                // For example, 13 problem files list the first 10 paths followed by "...".
                for (var i = 0; i < 10 && i < problemFiles.Count; i++)
                {
                    strbuilder.AppendLine(problemFiles[i]);

                }
                if (problemFiles.Count > 10)
                    strbuilder.AppendLine("...");
                System.Windows.Forms.MessageBox.Show(this, strbuilder.ToString(), Properties.Resources.SLIniCaption,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

            }
        }

        /// <summary>
        /// The 16 strings follow the column order set in InitializeComponent: type, the two
        /// markers, name, folder, then the media details and the message. As a side effect it ORs
        /// this file's state into IsDraft and IsNotDefault, so callers must reset those flags first
        /// or recompute them with CheckChanges. Rows of known type start selected.
        /// </summary>
        System.Windows.Forms.ListViewItem CreateListViewItem(MediaFile mediaFile)
        {
            var changed = mediaFile.IniFile.IsChanged != 0;
            var notDefault = mediaFile.IniFile.IsDefault == 0 || changed;

            IsDraft |= changed;
            IsNotDefault |= mediaFile.IniFile.IsDefault == 0;

            // The frame rate is formatted with the invariant culture, so 29.97 always shows as
            // "29.9700" with a dot, whatever the user's locale.
            string[] strings = new[]
            {
                mediaFile.Info.TypeDescription,
                changed ? "*" : " ",
                notDefault ? "*" : " ",
                System.IO.Path.GetFileName(mediaFile.Info.File),
                System.IO.Path.GetDirectoryName(mediaFile.Info.File),

                mediaFile.Info._srcVideoPresent != 0 ? Properties.Resources.Yes : Properties.Resources.No,
                mediaFile.Info._srcAudioPresent.ToString(),

                MovieInfoUtils.GetVideoSizeStr(mediaFile.Info), MovieInfoUtils.GetCompressionStr(mediaFile.Info),
                MovieInfoUtils.GetScreenAspectStr(mediaFile.Info, true), MovieInfoUtils.GetPixelAspectStr(mediaFile.Info),
                mediaFile.Info._srcFrameRate.ToString("f4", System.Globalization.CultureInfo.InvariantCulture),
                MovieInfoUtils.ToSMPTE(mediaFile.Info._durationSec),
                mediaFile.Info._srcAudioSampleRate.ToString(), mediaFile.Info._srcAudioChannels.ToString()
                , mediaFile.Info.Message
            };

            return new System.Windows.Forms.ListViewItem(strings)
            {
                Tag = mediaFile,
                Selected = mediaFile.Info._type != SLMediaInfoServer.SLMediaType.SLM_TYPE_UNKNOWN
            };
        }

        /// <summary>
        /// Each MediaFile is disposed before the rows go, and a failing Dispose does not stop the
        /// rest. The grid is detached so it keeps no reference to disposed editors.
        /// </summary>
        void ClearFileList()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
            {
                try
                {
                    (item.Tag as MediaFile)?.Dispose();
                }
                catch
                {
                }
            }
            this.fileList.Items.Clear();
            this.propertyGrid1.SelectedObject = null;
            this.propertyGrid1.Site = null;
        }

        void OpenDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenDirectory();
        }

        /// <summary>
        /// Takes a dialog filter of the form "Desc|patterns|Desc|patterns" and keeps only the
        /// pattern parts (odd positions). Each pattern has its '*' removed and is lowercased, and
        /// duplicates are dropped. For example, "Video|*.avi;*.MOV|Audio|*.wav" gives [".avi",
        /// ".mov", ".wav"].
        /// </summary>
        string[] GetExtFromFilter(string filter)
        {
            var extList = new List<string>();

            int index = 0;
            foreach (string ext in filter.Split('|'))
            {
                // Parity is tested on the value before the increment, so parts 1, 3, 5… are taken.
                if ((index++ & 0x1) != 0)
                {
                    // odd try split extensions in even part of filter
                    string extensions = ext.Trim();
                    if (string.IsNullOrEmpty(extensions))
                        continue;
                    foreach (string fext in extensions.Split(';'))
                    {
                        string wext = fext.Trim();
                        if (string.IsNullOrEmpty(wext))
                            continue;
                        wext = wext.Trim('*').ToLower();
                        if (!extList.Contains(wext))
                        {
                            extList.Add(wext);
                        }
                    }
                }
            }

            return extList.ToArray();
        }

        string GetFilter()
        {
            return MediaInfoEx.GetFilter();
        }

        /// <summary>
        /// Uses the file dialog as a folder picker. It preloads a placeholder name and turns off
        /// file-existence and name checks, so the user can confirm inside any folder; only the
        /// directory of the returned path is used. The top level of that folder is then filtered by
        /// extension and replaces the list. Cancelling leaves the list unchanged.
        /// </summary>
        void OpenDirectory()
        {
            this.openFileDialog1.FileName = Properties.Resources.Filename_will_be_ignored;
            this.openFileDialog1.CheckPathExists = true;
            this.openFileDialog1.ShowReadOnly = false;
            this.openFileDialog1.ReadOnlyChecked = true;
            this.openFileDialog1.CheckFileExists = false;
            this.openFileDialog1.ValidateNames = false;
            this.openFileDialog1.InitialDirectory = this.InitialDirectory;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(this.openFileDialog1.FileName);
                System.IO.DirectoryInfo dirInfo = fileInfo.Directory;
                if (dirInfo.Exists)
                {
                    var ext = GetExtFromFilter(GetFilter());
                    // The query is lazy, so the folder is enumerated while FillFileList walks it,
                    // after Files has been cleared.
                    var filesInDir = dirInfo.GetFiles("*", System.IO.SearchOption.TopDirectoryOnly)
                        .Where(file => ext.Contains(System.IO.Path.GetExtension(file.Name).ToLower()))
                        .Select(file => file.FullName);
                    this.Files.Clear();
                    FillFileList(filesInDir);
                }
            }
        }

        void OpenFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFiles();
        }

        /// <summary>
        /// Lets the user pick several files with the media filter plus an "all files" entry
        /// appended from resources. The chosen files replace the list; nothing is checked against
        /// the extension list.
        /// </summary>
        void OpenFiles()
        {
            this.openFileDialog1.FileName = "";
            this.openFileDialog1.CheckPathExists = false;
            this.openFileDialog1.ShowReadOnly = false;
            this.openFileDialog1.ReadOnlyChecked = true;
            this.openFileDialog1.CheckFileExists = false;
            this.openFileDialog1.ValidateNames = true;
            this.openFileDialog1.Multiselect = true;
            this.openFileDialog1.Filter = GetFilter() + Properties.Resources.All_Files;
            this.openFileDialog1.InitialDirectory = this.InitialDirectory;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Files.Clear();
                this.FillFileList(this.openFileDialog1.FileNames);
            }
        }

        void SaveAllChangesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAll();
        }

        /// <summary>
        /// Saves only editors that report unsaved edits, then recomputes the markers and flags
        /// through CheckChanges.
        /// </summary>
        void SaveAll()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    if (mediaFile.IniFile.IsChanged != 0)
                    {
                        mediaFile.IniFile.Save();
                    }
                }
            }
            CheckChanges();
        }

        void SaveSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveSelected();
        }

        /// <summary>
        /// Like SaveAll, but limited to the selected rows.
        /// </summary>
        void SaveSelected()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.SelectedItems)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    if (mediaFile.IniFile.IsChanged != 0)
                    {
                        mediaFile.IniFile.Save();
                    }
                }
            }
            CheckChanges();
        }

        void ResetAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AllDiscardChanges();
        }

        /// <summary>
        /// Asks every editor with unsaved edits to drop them, then lets CheckChanges update the
        /// markers and refresh the grid.
        /// </summary>
        void AllDiscardChanges()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    if (mediaFile.IniFile.IsChanged != 0)
                    {
                        mediaFile.IniFile.DiscardChanges();
                    }
                }
            }
            CheckChanges();
        }

        void ResetSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectedDiscardChanges();
        }

        void SelectedDiscardChanges()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.SelectedItems)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    if (mediaFile.IniFile.IsChanged != 0)
                    {
                        mediaFile.IniFile.DiscardChanges();
                    }
                }
            }
            CheckChanges();
        }

        void AllToDefaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AllToDefault();
        }

        /// <summary>
        /// Unlike the discard commands, this calls ResetToDefault on every editor without checking
        /// it first. CheckChanges then reads back whatever flags the editors now report.
        /// </summary>
        void AllToDefault()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    mediaFile.IniFile.ResetToDefault();
                }
            }
            CheckChanges();
        }

        void SelectedToDefaultToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SelectedToDefault();
        }

        void SelectedToDefault()
        {
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.SelectedItems)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    mediaFile.IniFile.ResetToDefault();
                }
            }
            CheckChanges();
        }

        void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The flags read here were last set by the selection handler and CheckChanges. Selecting,
        /// unselecting and inverting are never disabled. The trim editor needs exactly one selected
        /// row, because FileList_DoubleClick acts on the first selected row.
        /// </summary>
        void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.resetSelectedToolStripMenuItem.Enabled = IsSelectedDraft;
            this.resetAllToolStripMenuItem.Enabled = IsDraft;
            this.allToDefaultToolStripMenuItem.Enabled = IsNotDefault;
            this.selectedToDefaultToolStripMenuItem.Enabled = IsSelectedNotDefault;
            this.runSLTrimEditorToolStripMenuItem.Enabled = this.fileList.SelectedItems.Count == 1;
            e.Cancel = false;
        }

        void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
        }

        void SelectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// The guard suppresses the per-row SelectedIndexChanged events, so the grid is rebuilt
        /// once when the guard ends instead of once per row. The same applies to UnSelectAll and
        /// InvertSelected.
        /// </summary>
        void SelectAll()
        {
            using (new UpdateFileListGuard(this))
            {
                foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
                {
                    item.Selected = true;
                }
            }
        }

        void UnselectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UnSelectAll();
        }

        void UnSelectAll()
        {
            using (new UpdateFileListGuard(this))
            {
                foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
                {
                    item.Selected = false;
                }
            }
        }

        void InvertSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InvertSelected();
        }

        void InvertSelected()
        {
            using (new UpdateFileListGuard(this))
            {
                foreach (System.Windows.Forms.ListViewItem item in this.fileList.Items)
                {
                    item.Selected = !item.Selected;
                }
            }
        }

        /// <summary>
        /// EndUpdate is paired with each BeginUpdate, but the selection refresh runs only at the
        /// outermost end. For example, at depth 2 the first call leaves 1 and does nothing more,
        /// and the second reaches 0, focuses the list and reruns the selection handler. The counter
        /// is clamped so an extra call cannot push it below zero.
        /// </summary>
        internal void EndUpdateFileList()
        {
            this.fileList.EndUpdate();
            if (--this.updateState <= 0)
            {
                this.updateState = 0;
                this.fileList.Focus();
                this.FileList_SelectedIndexChanged(null, EventArgs.Empty);
            }
        }

        internal bool IsUpdateState()
        {
            return this.updateState > 0;
        }

        internal void BeginUpdateFileList()
        {
            this.updateState++;
            this.fileList.BeginUpdate();
        }

        /// <summary>
        /// Skipped while a guard is open. It refills the bag's item list with the editor of every
        /// selected row, recomputes the two selected-row flags, and binds the bag to the grid. With
        /// nothing selected, the grid is emptied instead.
        /// </summary>
        void FileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsUpdateState())
                return;

            var propertyBag = this.PropertyBag;

            if (propertyBag == null)
                return;

            this.IsSelectedDraft = false;
            this.IsSelectedNotDefault = false;
            propertyBag.SLIniFileItems.Clear();
            foreach (System.Windows.Forms.ListViewItem item in this.fileList.SelectedItems)
            {
                if (item.Tag is MediaFile mediaFile)
                {
                    propertyBag.SLIniFileItems.Add(mediaFile.IniFile);
                    IsSelectedDraft |= mediaFile.IniFile.IsChanged != 0;
                    IsSelectedNotDefault |= mediaFile.IniFile.IsDefault == 0;
                }
            }
            if (propertyBag.SLIniFileItems.Count > 0)
            {
                // SelectedObject and Site are always set or cleared together, from the same bag.
                propertyGrid1.SelectedObject = propertyBag;
                propertyGrid1.Site = propertyBag.GetSite();
            }
            else
            {
                propertyGrid1.SelectedObject = null;
                propertyGrid1.Site = null;
            }
        }

        void openDirectoryToolStripButton_Click(object sender, EventArgs e)
        {
            OpenDirectory();
        }

        void openFilesToolStripButton_Click(object sender, EventArgs e)
        {
            OpenFiles();
        }

        void saveAllToolStripButton_Click(object sender, EventArgs e)
        {
            SaveAll();
        }

        void saveSelectedToolStripButton_Click(object sender, EventArgs e)
        {
            SaveSelected();
        }

        void resetAllChangesToolStripButton_Click(object sender, EventArgs e)
        {
            AllDiscardChanges();
        }

        void resetSelectedToolStripButton_Click(object sender, EventArgs e)
        {
            SelectedDiscardChanges();
        }

        void allToDefaultToolStripButton_Click(object sender, EventArgs e)
        {
            AllToDefault();
        }

        void selectedToDefaultToolStripButton_Click(object sender, EventArgs e)
        {
            SelectedToDefault();
        }

        /// <summary>
        /// Creates the trim editor object and uses it through its ISLTrimEditorAdapter8 interface.
        /// Language, last size and last position are each set inside their own try, so one failing
        /// call does not skip the others. The editor is shown modally over this window, and its
        /// final geometry is read back into the dlg fields that closing saves. The finally block
        /// restores the cursor and releases the object if it is a COM object, whether or not the
        /// calls failed.
        /// </summary>
        void RunTrimEditor(string file)
        {
            var oldCursor = this.Cursor;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            object sltrimEditor = new SLTrimEditorLib.SLTrimEditorAdapter();
            try
            {
                var trimAdapter8 = sltrimEditor as SLTrimEditorLib.ISLTrimEditorAdapter8;
                try
                {
                    trimAdapter8.SetLanguage((int)Program.currentLanguage);
                }
                catch
                {
                }
                try
                {
                    trimAdapter8.SetSize(this.dlgSizeX, this.dlgSizeY);
                }
                catch
                {
                }
                try
                {
                    trimAdapter8.SetPosition(this.dlgPosX, this.dlgPosY);
                }
                catch
                {
                }

                bool res = false;

                int flags = 0;
                // don't show play button
                flags |= 8;  // 1000b

                var mode = SLTrimEditorLib.SLTEFileType.SLTEFileType_AVI;

                try
                {
                    double outPointSec = 0;
                    double inPointSec = 10737418.235;
                    double dblValue = 0;
                    // The window handle is passed as a 32-bit value for the editor's owner window.
                    res = trimAdapter8.ShowTrimEditor5(mode, this.Handle.ToInt32(), file,
                        ref outPointSec, ref inPointSec, ref dblValue, string.Empty,flags);
                    // save new size and position
                    trimAdapter8.GetPosition(out this.dlgPosX, out this.dlgPosY);
                    trimAdapter8.GetSize(out this.dlgSizeX, out this.dlgSizeY);
                }
                catch
                {
                }
            }
            catch
            {
            }
            finally
            {
                // Releasing here frees the COM reference at once instead of waiting for garbage
                // collection.
                if (sltrimEditor != null && Marshal.IsComObject(sltrimEditor)) Marshal.ReleaseComObject(sltrimEditor);
                this.Cursor = oldCursor;
            }
        }

        /// <summary>
        /// Acts on the first selected row. If its settings have unsaved edits, OK saves them before
        /// the trim editor opens and Cancel aborts. Afterwards the media info and settings editor
        /// are rebuilt from disk for the same path, and the row is replaced in place. The grid and
        /// all flags are then recomputed.
        /// </summary>
        void FileList_DoubleClick(object sender, EventArgs e)
        {
            if (this.fileList.SelectedItems.Count == 0)
                return;

            MediaFile mediaFile = this.fileList.SelectedItems[0].Tag as MediaFile;

            if (mediaFile == null)
                return;

            if (mediaFile.IniFile.IsChanged != 0)
            {
                string msg = Properties.Resources.FileChangedMessage;
                System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(this, msg,
                    Properties.Resources.SLIni_Editor,
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question);
                if (res != System.Windows.Forms.DialogResult.OK)
                    return;

                mediaFile.IniFile.Save();
            }

            RunTrimEditor(mediaFile.Info.File);

            // update info
            MediaInfoEx mediaInfo = MediaInfoEx.CreateInfo(mediaFile.Info.File);
            SLIniEditorLib.SLIniFileEdit slIniFileEdit = new SLIniEditorLib.SLIniFileEdit();
            slIniFileEdit.Init(MakeSlIniName(mediaInfo.File, mediaInfo._type), (uint)Program.currentLanguage);
            var newMediaFile = new MediaFile(mediaInfo, slIniFileEdit);
            // The old MediaFile is disposed only after its replacement exists. The cached bag is
            // dropped next because it may have been seeded with this disposed editor.
            mediaFile.Dispose();
            _propertyBag = null;
            // The index is taken while SelectedItems[0] is still the old row, because the
            // replacement changes the selection.
            var itemIndex = this.fileList.Items.IndexOf(this.fileList.SelectedItems[0]);
            this.fileList.Items[itemIndex] = this.CreateListViewItem(newMediaFile);

            FileList_SelectedIndexChanged(null, EventArgs.Empty);
            // CreateListViewItem only ORs into the global flags, so CheckChanges recomputes them
            // from every row.
            CheckChanges();
        }

        /// <summary>
        /// Enables the save items from the flags when the File menu opens.
        /// </summary>
        void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            this.saveAllChangesToolStripMenuItem.Enabled = IsDraft;
            this.saveSelectedToolStripMenuItem.Enabled = IsSelectedDraft;
        }

        /// <summary>
        /// The about box shows the file description stored in the program's own version resource.
        /// </summary>
        void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var about = new SLAbout.Dialog())
            {
                about.ProgramDescr = Properties.Resources.AppInfoDescription;
                var fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath);
                about.ProgramName = fileVersion.FileDescription;
                about.Show(this.Handle, false);
            }
        }

        /// <summary>
        /// 0x0409 and 0x0419 are the same LCIDs as the 1033 and 1049 stored by the handlers below.
        /// The language the current thread already uses is greyed out.
        /// </summary>
        void languageToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            var langId = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
            this.englishToolStripMenuItem.Enabled = !(langId == 0x0409);
            this.russianToolStripMenuItem.Enabled = !(langId == 0x0419);
        }

        /// <summary>
        /// The chosen LCID is stored in settings, and the relaunch then applies it.
        /// Form1_FormClosing saves the settings before it starts the new process.
        /// </summary>
        void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Language = 1033;
            RestartApplication();
        }

        void russianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Language = 1049;
            RestartApplication();
        }

        /// <summary>
        /// Only requests the restart; the Cancel choice in Form1_FormClosing can still stop both
        /// the close and the relaunch.
        /// </summary>
        private void RestartApplication()
        {
            this._applicationRestart = true;
            Close();
        }

        /// <summary>
        /// Reuses the double-click path, which acts on the first selected row.
        /// </summary>
        void runSLTrimEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FileList_DoubleClick(sender, EventArgs.Empty);
        }

        /// <summary>
        /// The toolbar help button opens the same about box as the Help menu.
        /// </summary>
        void helpToolStripButton_Click(object sender, EventArgs e)
        {
            this.aboutToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Disposes the designer's component container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        /// <summary>
        /// Its columns are added in InitializeComponent in the order CreateListViewItem fills its
        /// strings. CheckChanges also writes subitems 1 and 2 by index, so reordering the columns
        /// means updating both places.
        /// </summary>
        private System.Windows.Forms.ListView fileList;
        private System.Windows.Forms.ColumnHeader fileNameHeader;
        private System.Windows.Forms.ColumnHeader folderHeader;
        private System.Windows.Forms.ColumnHeader videoPresentHeader;
        private System.Windows.Forms.ColumnHeader audioPresentHeader;
        private System.Windows.Forms.ColumnHeader videoSizeHeader;
        private System.Windows.Forms.ColumnHeader screenAspectHeader;
        private System.Windows.Forms.ColumnHeader pixelAspectHeader;
        private System.Windows.Forms.ColumnHeader frameRateHeader;
        private System.Windows.Forms.ColumnHeader durationHeader;
        private System.Windows.Forms.ColumnHeader sampleRateHeader;
        private System.Windows.Forms.ColumnHeader channelsHeader;
        private System.Windows.Forms.ColumnHeader typeHeader;
        private System.Windows.Forms.ColumnHeader compressionHeader;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.MenuStrip mainMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem saveAllChangesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetChangesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetToDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem allToDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectedToDefaultToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader changedHeader;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStrip mainToolStrip;
        private System.Windows.Forms.ToolStripButton openDirectoryToolStripButton;
        private System.Windows.Forms.ToolStripButton openFilesToolStripButton;
        private System.Windows.Forms.ToolStripButton saveAllToolStripButton;
        private System.Windows.Forms.ToolStripButton saveSelectedToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton resetAllChangesToolStripButton;
        private System.Windows.Forms.ToolStripButton resetSelectedToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton helpToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem indexToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton allToDefaultToolStripButton;
        private System.Windows.Forms.ToolStripButton selectedToDefaultToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ColumnHeader slIniPresentHeader;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem russianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runSLTrimEditorToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader infoHeader;

        /// <summary>
        /// Builds the layout: the property grid in the first split panel and the file list in the
        /// second, with menus, toolbar and status strip in a tool-strip container. Captions and
        /// sizes come from the form's resources through ApplyResources, so localized resources
        /// change them. All event handlers except ColumnClick are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.fileList = new System.Windows.Forms.ListView();
            this.typeHeader = new System.Windows.Forms.ColumnHeader();
            this.changedHeader = new System.Windows.Forms.ColumnHeader();
            this.slIniPresentHeader = new System.Windows.Forms.ColumnHeader();
            this.fileNameHeader = new System.Windows.Forms.ColumnHeader();
            this.folderHeader = new System.Windows.Forms.ColumnHeader();
            this.videoPresentHeader = new System.Windows.Forms.ColumnHeader();
            this.audioPresentHeader = new System.Windows.Forms.ColumnHeader();
            this.videoSizeHeader = new System.Windows.Forms.ColumnHeader();
            this.compressionHeader = new System.Windows.Forms.ColumnHeader();
            this.screenAspectHeader = new System.Windows.Forms.ColumnHeader();
            this.pixelAspectHeader = new System.Windows.Forms.ColumnHeader();
            this.frameRateHeader = new System.Windows.Forms.ColumnHeader();
            this.durationHeader = new System.Windows.Forms.ColumnHeader();
            this.sampleRateHeader = new System.Windows.Forms.ColumnHeader();
            this.channelsHeader = new System.Windows.Forms.ColumnHeader();
            this.infoHeader = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.runSLTrimEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetChangesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetToDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allToDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectedToDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveAllChangesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.indexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.russianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.openDirectoryToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openFilesToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveSelectedToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.resetAllChangesToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.resetSelectedToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.allToDefaultToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.selectedToDefaultToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.mainMenuStrip.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            this.toolStripContainer1.BottomToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panel1);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.mainToolStrip);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.mainMenuStrip);
            this.toolStripContainer1.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Spring = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.splitContainer1);
            this.panel1.Name = "panel1";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.propertyGrid1);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.fileList);
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
            this.propertyGrid1.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid1.ToolbarVisible = false;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // fileList
            // 
            resources.ApplyResources(this.fileList, "fileList");
            this.fileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.typeHeader,
            this.changedHeader,
            this.slIniPresentHeader,
            this.fileNameHeader,
            this.folderHeader,
            this.videoPresentHeader,
            this.audioPresentHeader,
            this.videoSizeHeader,
            this.compressionHeader,
            this.screenAspectHeader,
            this.pixelAspectHeader,
            this.frameRateHeader,
            this.durationHeader,
            this.sampleRateHeader,
            this.channelsHeader,
            this.infoHeader});
            this.fileList.ContextMenuStrip = this.contextMenuStrip1;
            this.fileList.FullRowSelect = true;
            this.fileList.GridLines = true;
            this.fileList.HideSelection = false;
            this.fileList.Name = "fileList";
            this.fileList.ShowGroups = false;
            this.fileList.ShowItemToolTips = true;
            this.fileList.UseCompatibleStateImageBehavior = false;
            this.fileList.View = System.Windows.Forms.View.Details;
            this.fileList.SelectedIndexChanged += new System.EventHandler(this.FileList_SelectedIndexChanged);
            this.fileList.DoubleClick += new System.EventHandler(this.FileList_DoubleClick);
            // 
            // column headers
            // 
            resources.ApplyResources(this.typeHeader, "typeHeader");
            resources.ApplyResources(this.changedHeader, "changedHeader");
            resources.ApplyResources(this.slIniPresentHeader, "slIniPresentHeader");
            resources.ApplyResources(this.fileNameHeader, "fileNameHeader");
            resources.ApplyResources(this.folderHeader, "folderHeader");
            resources.ApplyResources(this.videoPresentHeader, "videoPresentHeader");
            resources.ApplyResources(this.audioPresentHeader, "audioPresentHeader");
            resources.ApplyResources(this.videoSizeHeader, "videoSizeHeader");
            resources.ApplyResources(this.compressionHeader, "compressionHeader");
            resources.ApplyResources(this.screenAspectHeader, "screenAspectHeader");
            resources.ApplyResources(this.pixelAspectHeader, "pixelAspectHeader");
            resources.ApplyResources(this.frameRateHeader, "frameRateHeader");
            resources.ApplyResources(this.durationHeader, "durationHeader");
            resources.ApplyResources(this.sampleRateHeader, "sampleRateHeader");
            resources.ApplyResources(this.channelsHeader, "channelsHeader");
            resources.ApplyResources(this.infoHeader, "infoHeader");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runSLTrimEditorToolStripMenuItem,
            this.resetChangesToolStripMenuItem,
            this.resetToDefaultToolStripMenuItem,
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem,
            this.invertSelectionToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // runSLTrimEditorToolStripMenuItem
            // 
            resources.ApplyResources(this.runSLTrimEditorToolStripMenuItem, "runSLTrimEditorToolStripMenuItem");
            this.runSLTrimEditorToolStripMenuItem.Image = Properties.Resources.SLTrim;
            this.runSLTrimEditorToolStripMenuItem.Name = "runSLTrimEditorToolStripMenuItem";
            this.runSLTrimEditorToolStripMenuItem.Click += new System.EventHandler(this.runSLTrimEditorToolStripMenuItem_Click);
            // 
            // resetChangesToolStripMenuItem
            // 
            resources.ApplyResources(this.resetChangesToolStripMenuItem, "resetChangesToolStripMenuItem");
            this.resetChangesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resetAllToolStripMenuItem,
            this.resetSelectedToolStripMenuItem});
            this.resetChangesToolStripMenuItem.Name = "resetChangesToolStripMenuItem";
            // 
            // resetAllToolStripMenuItem
            // 
            resources.ApplyResources(this.resetAllToolStripMenuItem, "resetAllToolStripMenuItem");
            this.resetAllToolStripMenuItem.Image = Properties.Resources.Undo_16x;
            this.resetAllToolStripMenuItem.Name = "resetAllToolStripMenuItem";
            this.resetAllToolStripMenuItem.Click += new System.EventHandler(this.ResetAllToolStripMenuItem_Click);
            // 
            // resetSelectedToolStripMenuItem
            // 
            resources.ApplyResources(this.resetSelectedToolStripMenuItem, "resetSelectedToolStripMenuItem");
            this.resetSelectedToolStripMenuItem.Image = Properties.Resources.UnDoSelection;
            this.resetSelectedToolStripMenuItem.Name = "resetSelectedToolStripMenuItem";
            this.resetSelectedToolStripMenuItem.Click += new System.EventHandler(this.ResetSelectedToolStripMenuItem_Click);
            // 
            // resetToDefaultToolStripMenuItem
            // 
            resources.ApplyResources(this.resetToDefaultToolStripMenuItem, "resetToDefaultToolStripMenuItem");
            this.resetToDefaultToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allToDefaultToolStripMenuItem,
            this.selectedToDefaultToolStripMenuItem});
            this.resetToDefaultToolStripMenuItem.Name = "resetToDefaultToolStripMenuItem";
            // 
            // allToDefaultToolStripMenuItem
            // 
            resources.ApplyResources(this.allToDefaultToolStripMenuItem, "allToDefaultToolStripMenuItem");
            this.allToDefaultToolStripMenuItem.Image = Properties.Resources.ToDefault;
            this.allToDefaultToolStripMenuItem.Name = "allToDefaultToolStripMenuItem";
            this.allToDefaultToolStripMenuItem.Click += new System.EventHandler(this.AllToDefaultToolStripMenuItem_Click);
            // 
            // selectedToDefaultToolStripMenuItem
            // 
            resources.ApplyResources(this.selectedToDefaultToolStripMenuItem, "selectedToDefaultToolStripMenuItem");
            this.selectedToDefaultToolStripMenuItem.Image = Properties.Resources.SelectionToDefault;
            this.selectedToDefaultToolStripMenuItem.Name = "selectedToDefaultToolStripMenuItem";
            this.selectedToDefaultToolStripMenuItem.Click += new System.EventHandler(this.SelectedToDefaultToolStripMenuItem1_Click);
            // 
            // selectAllToolStripMenuItem
            // 
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Image = Properties.Resources.Select;
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.SelectAllToolStripMenuItem_Click);
            // 
            // unselectAllToolStripMenuItem
            // 
            resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.UnselectAllToolStripMenuItem_Click);
            // 
            // invertSelectionToolStripMenuItem
            // 
            resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
            this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
            this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.InvertSelectedToolStripMenuItem_Click);
            // 
            // mainMenuStrip
            // 
            resources.ApplyResources(this.mainMenuStrip, "mainMenuStrip");
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.helpToolStripMenuItem1});
            this.mainMenuStrip.Name = "mainMenuStrip";
            // 
            // fileToolStripMenuItem
            // 
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openDirectoryToolStripMenuItem,
            this.openFilesToolStripMenuItem,
            this.toolStripSeparator1,
            this.saveAllChangesToolStripMenuItem,
            this.saveSelectedToolStripMenuItem,
            this.toolStripMenuItem2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
            // 
            // openDirectoryToolStripMenuItem
            // 
            resources.ApplyResources(this.openDirectoryToolStripMenuItem, "openDirectoryToolStripMenuItem");
            this.openDirectoryToolStripMenuItem.Image = Properties.Resources.Open_6529;
            this.openDirectoryToolStripMenuItem.Name = "openDirectoryToolStripMenuItem";
            this.openDirectoryToolStripMenuItem.Click += new System.EventHandler(this.OpenDirectoryToolStripMenuItem_Click);
            // 
            // openFilesToolStripMenuItem
            // 
            resources.ApplyResources(this.openFilesToolStripMenuItem, "openFilesToolStripMenuItem");
            this.openFilesToolStripMenuItem.Image = Properties.Resources.OpenFileGroup_10135_16x;
            this.openFilesToolStripMenuItem.Name = "openFilesToolStripMenuItem";
            this.openFilesToolStripMenuItem.Click += new System.EventHandler(this.OpenFilesToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // saveAllChangesToolStripMenuItem
            // 
            resources.ApplyResources(this.saveAllChangesToolStripMenuItem, "saveAllChangesToolStripMenuItem");
            this.saveAllChangesToolStripMenuItem.Image = Properties.Resources.Saveall_6518;
            this.saveAllChangesToolStripMenuItem.Name = "saveAllChangesToolStripMenuItem";
            this.saveAllChangesToolStripMenuItem.Click += new System.EventHandler(this.SaveAllChangesToolStripMenuItem_Click);
            // 
            // saveSelectedToolStripMenuItem
            // 
            resources.ApplyResources(this.saveSelectedToolStripMenuItem, "saveSelectedToolStripMenuItem");
            this.saveSelectedToolStripMenuItem.Image = Properties.Resources.SaveSelection_5630;
            this.saveSelectedToolStripMenuItem.Name = "saveSelectedToolStripMenuItem";
            this.saveSelectedToolStripMenuItem.Click += new System.EventHandler(this.SaveSelectedToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // exitToolStripMenuItem
            // 
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Image = Properties.Resources.Close_16xLG;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
            // 
            // helpToolStripMenuItem1
            // 
            resources.ApplyResources(this.helpToolStripMenuItem1, "helpToolStripMenuItem1");
            this.helpToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.indexToolStripMenuItem,
            this.searchToolStripMenuItem,
            this.toolStripSeparator8,
            this.languageToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            // 
            // contentsToolStripMenuItem
            // 
            resources.ApplyResources(this.contentsToolStripMenuItem, "contentsToolStripMenuItem");
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            // 
            // indexToolStripMenuItem
            // 
            resources.ApplyResources(this.indexToolStripMenuItem, "indexToolStripMenuItem");
            this.indexToolStripMenuItem.Name = "indexToolStripMenuItem";
            // 
            // searchToolStripMenuItem
            // 
            resources.ApplyResources(this.searchToolStripMenuItem, "searchToolStripMenuItem");
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            // 
            // toolStripSeparator8
            // 
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            // 
            // languageToolStripMenuItem
            // 
            resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.englishToolStripMenuItem,
            this.russianToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.DropDownOpening += new System.EventHandler(this.languageToolStripMenuItem_DropDownOpening);
            // 
            // englishToolStripMenuItem
            // 
            resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            this.englishToolStripMenuItem.Click += new System.EventHandler(this.englishToolStripMenuItem_Click);
            // 
            // russianToolStripMenuItem
            // 
            resources.ApplyResources(this.russianToolStripMenuItem, "russianToolStripMenuItem");
            this.russianToolStripMenuItem.Name = "russianToolStripMenuItem";
            this.russianToolStripMenuItem.Click += new System.EventHandler(this.russianToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // mainToolStrip
            // 
            resources.ApplyResources(this.mainToolStrip, "mainToolStrip");
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openDirectoryToolStripButton,
            this.openFilesToolStripButton,
            this.saveAllToolStripButton,
            this.saveSelectedToolStripButton,
            this.toolStripSeparator,
            this.resetAllChangesToolStripButton,
            this.resetSelectedToolStripButton,
            this.toolStripSeparator2,
            this.allToDefaultToolStripButton,
            this.selectedToDefaultToolStripButton,
            this.toolStripSeparator3,
            this.helpToolStripButton});
            this.mainToolStrip.Name = "mainToolStrip";
            // 
            // openDirectoryToolStripButton
            // 
            resources.ApplyResources(this.openDirectoryToolStripButton, "openDirectoryToolStripButton");
            this.openDirectoryToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openDirectoryToolStripButton.Image = Properties.Resources.Open_6529;
            this.openDirectoryToolStripButton.Name = "openDirectoryToolStripButton";
            this.openDirectoryToolStripButton.Click += new System.EventHandler(this.openDirectoryToolStripButton_Click);
            // 
            // openFilesToolStripButton
            // 
            resources.ApplyResources(this.openFilesToolStripButton, "openFilesToolStripButton");
            this.openFilesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openFilesToolStripButton.Image = Properties.Resources.OpenFileGroup_10135_16x;
            this.openFilesToolStripButton.Name = "openFilesToolStripButton";
            this.openFilesToolStripButton.Click += new System.EventHandler(this.openFilesToolStripButton_Click);
            // 
            // saveAllToolStripButton
            // 
            resources.ApplyResources(this.saveAllToolStripButton, "saveAllToolStripButton");
            this.saveAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveAllToolStripButton.Image = Properties.Resources.Saveall_6518;
            this.saveAllToolStripButton.Name = "saveAllToolStripButton";
            this.saveAllToolStripButton.Click += new System.EventHandler(this.saveAllToolStripButton_Click);
            // 
            // saveSelectedToolStripButton
            // 
            resources.ApplyResources(this.saveSelectedToolStripButton, "saveSelectedToolStripButton");
            this.saveSelectedToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveSelectedToolStripButton.Image = Properties.Resources.SaveSelection_5630;
            this.saveSelectedToolStripButton.Name = "saveSelectedToolStripButton";
            this.saveSelectedToolStripButton.Click += new System.EventHandler(this.saveSelectedToolStripButton_Click);
            // 
            // toolStripSeparator
            // 
            resources.ApplyResources(this.toolStripSeparator, "toolStripSeparator");
            this.toolStripSeparator.Name = "toolStripSeparator";
            // 
            // resetAllChangesToolStripButton
            // 
            resources.ApplyResources(this.resetAllChangesToolStripButton, "resetAllChangesToolStripButton");
            this.resetAllChangesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.resetAllChangesToolStripButton.Image = Properties.Resources.Undo_16x;
            this.resetAllChangesToolStripButton.Name = "resetAllChangesToolStripButton";
            this.resetAllChangesToolStripButton.Click += new System.EventHandler(this.resetAllChangesToolStripButton_Click);
            // 
            // resetSelectedToolStripButton
            // 
            resources.ApplyResources(this.resetSelectedToolStripButton, "resetSelectedToolStripButton");
            this.resetSelectedToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.resetSelectedToolStripButton.Image = Properties.Resources.UnDoSelection;
            this.resetSelectedToolStripButton.Name = "resetSelectedToolStripButton";
            this.resetSelectedToolStripButton.Click += new System.EventHandler(this.resetSelectedToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // allToDefaultToolStripButton
            // 
            resources.ApplyResources(this.allToDefaultToolStripButton, "allToDefaultToolStripButton");
            this.allToDefaultToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.allToDefaultToolStripButton.Image = Properties.Resources.ToDefault;
            this.allToDefaultToolStripButton.Name = "allToDefaultToolStripButton";
            this.allToDefaultToolStripButton.Click += new System.EventHandler(this.allToDefaultToolStripButton_Click);
            // 
            // selectedToDefaultToolStripButton
            // 
            resources.ApplyResources(this.selectedToDefaultToolStripButton, "selectedToDefaultToolStripButton");
            this.selectedToDefaultToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.selectedToDefaultToolStripButton.Image = Properties.Resources.SelectionToDefault;
            this.selectedToDefaultToolStripButton.Name = "selectedToDefaultToolStripButton";
            this.selectedToDefaultToolStripButton.Click += new System.EventHandler(this.selectedToDefaultToolStripButton_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // helpToolStripButton
            // 
            resources.ApplyResources(this.helpToolStripButton, "helpToolStripButton");
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Click += new System.EventHandler(this.helpToolStripButton_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "Form1";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
