/*
 * Files pane: groups appear as tabs, and the selected group is shown as one flat list in which
 * each file view is followed by its format views. The static lists Files, Formats and Update
 * mirror that list and are shared with static helpers, so ShowGroup clears and rebuilds them
 * whenever a group is shown. Adding or removing files, formats and groups changes the settings
 * model first, then updates the channels view, tree view, property view and capture button.
 * CanInput stops the tab handler from reacting while tabs are changed from code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;

namespace GalbeTo
{
  public partial class FilesView : UserControl
  {
    /// <summary>
    /// Set to false while tabs are changed from code, so the SelectionChanged this causes does not
    /// re-enter ShowGroup; ShowGroup sets it back to true at its end.
    /// </summary>
    private bool CanInput;
    private GroupSaveInfo Group;
    private bool GroupUsed = false;
    public static TransString TypeTitle = @"#Files pane";
    public static ViewSaveInfo<FilesView> Info = new ViewSaveInfo<FilesView>(null, MainWindow.Info) { PositionPane = "Bottom" };
    public static List<FileView> Files = new List<FileView>();
    public static List<FormatView> Formats = new List<FormatView>();
    /// <summary>
    /// Files whose format views must be rebuilt; UpdateFilesInner uses the entries and then clears
    /// the list, and ShowGroup also clears it.
    /// </summary>
    public static List<FileSaveInfo> Update = new List<FileSaveInfo>();

    public FilesView()
    {
      InitializeComponent();
    }

    public void ShowProps()
    {
      tabGroups.Items.Clear();
      foreach (GroupSaveInfo group in SettingsSaveInfo.Instance.Groups)
        tabGroups.Items.Add(new TabItem() { Header = group.Str, Tag = group });
      // The first group is always shown here, so Groups must not be empty.
      ShowGroup(SettingsSaveInfo.Instance.Groups[0]);
      SettingsTreeView.Info.Instance.RefreshFiles();
    }

    public void ShowGroup(GroupSaveInfo group)
    {
      CanInput = false;
      Group = group;
      // FirstOrDefault yields null when no tab carries this group, which clears the tab selection.
      tabGroups.SelectedItem = tabGroups.Items.Cast<TabItem>().FirstOrDefault(t => t.Tag == (object)group);
      textGroup.Text = Group.Str;
      Files.Clear();
      Formats.Clear();
      Update.Clear();
      listPanel.Items.Clear();
      foreach (FileSaveInfo file in Group)
      {
        AddFileView(file);
      }
      ShowGroupUsage();
      CanInput = true;
    }

    public void ShowGroupUsage()
    {
      GroupUsed = SettingsSaveInfo.Instance.IsGroupUsed(Group);
      // Количество вкладок записи не ограничено, но необходимо иметь одну непустую для работы
      buttonRemoveGroup.IsEnabled = (!GroupUsed) && (SettingsSaveInfo.Instance.Groups.Count > 1);
      ShowAddFile();
    }

    private void ShowAddFile()
    {
      // At most four files per group: with 4 files the button is disabled, and also whenever the
      // group is not used.
      buttonAddFile.IsEnabled = (Files.Count < 4) && GroupUsed;
    }

    public void AddFileView(FileSaveInfo info)
    {
      FileView view = new FileView(Group, info);
      Files.Add(view);
      listPanel.Items.Add(view);
      view.ShowProps();
      // Format views are added straight after their file view, so the list reads file, its
      // formats, then the next file.
      foreach (FileFormatInfo ffi in info)
      {
        FormatView fv = new FormatView(Group, info, ffi);
        Formats.Add(fv);
        listPanel.Items.Add(fv);
      }
    }

    public void AddFile()
    {
      FileSaveInfo info = new FileSaveInfo();
      info.SetName(Group, null);
      Group.Add(info);
      ChannelsView.AddFile(new FileAndFormat(Group, info, null));
      AddFileView(info);
      MainWindow.Info.Instance.CheckCaptureButton();
      ShowAddFile();
      SettingsTreeView.Info.Instance.RefreshFiles();
      // A file with no formats is selected with a null format.
      FileFormatInfo frmt = (info.Count > 0) ? info[0] : null;
      SettingsTreeView.Info.Instance.SelectFormat(new FileAndFormat(Group, info, frmt));
      SettingsPropView.Info.Show();
    }

    public void RemoveFile(FileView view)
    {
      ChannelsView.RemoveFile(new FileAndFormat(Group, view.Info, null));
      listPanel.Items.Remove(view);
      Files.Remove(view);
      // Iterates over a copy so that removing from Formats does not break the enumeration.
      foreach (FormatView fv in Formats.ToArray())
      {
        if (fv.FF.File == view.Info)
        {
          listPanel.Items.Remove(fv);
          Formats.Remove(fv);
        }
      }
      Group.Remove(view.Info);
      SettingsTreeView.Info.Instance.RefreshFiles();
      ShowAddFile();
      MainWindow.Info.Instance.CheckCaptureButton();
    }

    public void RemoveFormat(FormatView view)
    {
      listPanel.Items.Remove(view);
      Formats.Remove(view);
      view.FF.File.Remove(view.Info);
      SettingsTreeView.Info.Instance.RefreshFiles();
    }

    private void AddGroup()
    {
      CanInput = false;
      GroupSaveInfo group = new GroupSaveInfo();
      group.SetFrom(Group);
      group.SetName(group.Str);
      SettingsSaveInfo.Instance.Groups.Add(group);
      tabGroups.Items.Add(new TabItem() { Header = group.Str, Tag = group });
      // ShowGroup sets Group to the new group, so the later calls that use Group refer to the
      // group just created.
      ShowGroup(group);
      SettingsTreeView.Info.Instance.RefreshFiles();
      SettingsPropView.Info.Instance.RefreshChannel();
      if (group.Count == 0)
        return; // Этого не должно быть, но должно быть в безопасности.
      FileSaveInfo file = group[0];
      FileFormatInfo frmt = (file.Count > 0) ? file[0] : null;
      SettingsTreeView.Info.Instance.SelectFormat(new FileAndFormat(Group, file, frmt));
      SettingsPropView.Info.Show();
    }

    private void RemoveGroup()
    {
      CanInput = false;
      // The tab index is read before removal and then limited to the shortened list: removing the
      // third of three groups leaves index 2, which becomes 1.
      int index = tabGroups.SelectedIndex;
      tabGroups.Items.RemoveAt(index);
      ItemList<GroupSaveInfo> list = SettingsSaveInfo.Instance.Groups;
      list.Remove(Group);
      index = Common.NumericExtensions.Limit(index, 0, list.Count - 1);
      ShowGroup(list[index]);
      SettingsTreeView.Info.Instance.RefreshFiles();
      SettingsPropView.Info.Instance.RefreshChannel();
    }
    #region События

    private void buttonAddFile_Click(object sender, RoutedEventArgs e)
    {
      AddFile();
    }

    private void buttonAddGroup_Click(object sender, RoutedEventArgs e)
    {
      AddGroup();
    }

    private void buttonRemoveGroup_Click(object sender, RoutedEventArgs e)
    {
      RemoveGroup();
    }

    #endregion
    #region Обновление

    public static void UpdateFiles()
    {
      // Static entry point that forwards to the pane instance.
      Info.Instance.UpdateFilesInner();
    }

    private void UpdateFilesInner()
    {
      foreach (FileView view in Files)
        view.ShowProps();
      foreach (FormatView view in Formats)
        view.ShowProps();
      // For each file, its old format views are dropped and new ones are built from the file's
      // current formats.
      foreach (FileSaveInfo info in Update)
      {
        // Удалить формат из списка
        foreach (FormatView view in Formats.ToArray())
        {
          if (view.FF.File == info)
          {
            listPanel.Items.Remove(view);
            Formats.Remove(view);
          }
        }
        // Вставить формат в правильные позиции (без дублирования поиска).
        foreach (FileView fv in Files)
        {
          if (fv.Info == info)
          {
            int index = listPanel.Items.IndexOf(fv);
            // If the file view is not in the list, the old format views stay removed and no new
            // ones are added.
            if (index < 0)
              break;
            foreach (FileFormatInfo frmt in info)
            {
              FormatView view = new FormatView(Group, info, frmt);
              Formats.Add(view);
              // Incrementing before each insert keeps the formats in order right after the file
              // view: indexes 5, 6, 7 for a file at 4.
              index++;
              listPanel.Items.Insert(index, view);
            }
            break;
          }
        }
      }
      Update.Clear();
    }

    #endregion
    #region Запись

    public static void UpdateCapture()
    {
      // While NoSettings is true, adding files and closing file entries are both disabled.
      bool capture = MainWindow.NoSettings;
      Info.Instance.ShowGroupUsage();
      Info.Instance.buttonAddFile.IsEnabled = (!capture) && (Files.Count < 4) && Info.Instance.GroupUsed;
      foreach (FileView view in Files)
        view.buttonClose.IsEnabled = (!capture);
    }

    #endregion

    public static void SelectGroup(GroupSaveInfo group)
    {
      // The list is not rebuilt when the group is already shown.
      if (Info.Instance.Group == group)
        return;
      Info.Instance.ShowGroup(group);
    }

    private void tabGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!CanInput)
        return;
      ShowGroup((GroupSaveInfo)((TabItem)tabGroups.SelectedItem).Tag);
    }

    private void textGroup_LostFocus(object sender, RoutedEventArgs e)
    {
      Group.SetName(textGroup.Text.Trim());
      // The box is reloaded from Group.Str, so it shows whatever name SetName stored.
      textGroup.Text = Group.Str;
      ((TabItem)tabGroups.SelectedItem).Header = Group.Str;
      SettingsTreeView.Info.Instance.RefreshFiles();
      SettingsPropView.Info.Instance.RefreshChannel();
      ChannelsView.UpdateFileNames();
    }
  }
}
