/*
 * One entry in the files list, showing a file's name and a close button. After the user confirms,
 * the close button asks the files pane to remove this entry.
 */
using System.Windows.Controls;
using System.Windows;
using EvveVex;

namespace GalbeTo
{
  public partial class FileView : UserControl
  {
    private static TransString Confirm = "#Are you sure to remove file {0}?";

    public FileSaveInfo Info;
    private FileAndFormat FF;

    public FileView(GroupSaveInfo group, FileSaveInfo info)
    {
      InitializeComponent();
      new WPFTranslation(this);
      Info = info;
      FF = new FileAndFormat(group, Info, null);
      ShowProps();
    }

    public void ShowProps()
    {
      textTitle.Content = Info.Str;
    }

    private void buttonClose_Click(object sender, RoutedEventArgs e)
    {
      // Only OK goes on; the pane removes this view, its format views and the file from its group.
      if (MessageBox.Show(Confirm.Format(Info.Str), AppInfo.DefaultTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
        FilesView.Info.Instance.RemoveFile(this);
    }
  }
}
