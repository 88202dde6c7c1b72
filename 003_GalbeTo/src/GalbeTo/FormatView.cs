/*
 * One entry in the files list for a single format of a file. The title comes from its input, and
 * the body from the format text, the plugin description and the parameters, plus optional lines.
 * The close button is hidden while a channel uses the format. The other buttons select this format
 * in the settings tree, and double-click or settings also show the properties pane.
 */
using System.Windows;
using System.Windows.Controls;
using EvveVex;
using Common;

namespace GalbeTo
{
  public partial class FormatView : UserControl
  {
    public FileAndFormat FF;
    public FileFormatInfo Info;

    public FormatView(GroupSaveInfo group, FileSaveInfo file, FileFormatInfo info)
    {
      InitializeComponent();
      new WPFTranslation(this);
      Info = info;
      FF = new FileAndFormat(group, file, Info);
      ShowProps();
    }

    public void ShowProps()
    {
      textTitle.Content = Info.Input.Val.ToString();
      SM text = Info.FormatText.Str + "    " + Info.Plugin.Val.Description + "\n" + Info.ParamsText.Str;
      // Extra lines are added only when their text is not null.
      if (Info.FccText.Str != null)
        text.AddLine().Add(Info.FccText.Str);
      if (Info.AudioModeText.Str != null)
        text.AddLine().Add(Info.AudioModeText.Str);
      // The wav line comes from the general file settings, so it is the same for every format.
      string wav = (string)ItemWavMode.ModeName(SettingsSaveInfo.Instance.General.Files.WavMode.Val);
      if (wav != null)
        text.AddLine().Add(wav);
      textContent.Content = text.ToString();
      ShowButtons();
    }

    public void ShowButtons()
    {
      // While ChannelsView.GetFile finds a channel for this format, the close button is hidden, so
      // a format in use cannot be removed from here.
      bool used = ChannelsView.GetFile(Info) != null;
      buttonClose.Visibility = used ? Visibility.Hidden : Visibility.Visible;
    }

    private static TransString Confirm = "#Are you sure to remove format {0} for file {1}?";

    private void buttonClose_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show(Confirm.Format(Info.Input.Val.ToString(), FF.File.Str), AppInfo.DefaultTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
        FilesView.Info.Instance.RemoveFormat(this);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      SettingsTreeView.Info.Instance.SelectFormat(FF);
    }

    private void Button_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      SettingsTreeView.Info.Instance.SelectFormat(FF);
      SettingsPropView.Info.Show();
    }

    private void buttonSettings_Click(object sender, RoutedEventArgs e)
    {
      SettingsTreeView.Info.Instance.SelectFormat(FF);
      SettingsPropView.Info.Show();
    }
  }
}
