/*
 * Asks the user whether to delete or replace a file that occurs a given number of times, and shows
 * the list's file next to the file selected on the file page. Call fills the dialog, shows it
 * modally above the target element and returns the chosen action. The result stays None when the
 * dialog is cancelled or closed. The shared ReplaceDeleteBoth setting picks which of the two
 * counts is shown, and the check box writes back to it on every click.
 */
using System;
using System.IO;
using System.Windows;
using EvveVex;
using EvveVex.Classes.Essential;

namespace DalriFen {
  /// <summary>
  /// ChangeFile.xaml の相互作用ロジック
  /// </summary>
  public partial class ChangeFile : Window {

    static TransString mNoFile = "#No file selected in file page";
    static TransString mCount = "#{0} inclusions of file";
    static TransString mTarget = "#for title object {0}";
    static TransString mDiff = "#File page refer to different title object";
    /// <summary>
    /// Holds the settings item itself rather than its value, so reading Val always gives the
    /// current shared value. Writing Val changes the setting for later dialogs too.
    /// </summary>
    static Item<bool> SetsBoth = Settings.Instance.Misc.ReplaceDeleteBoth;

    public FrameworkElement Target;

    public enum ResultEnum { None, Delete, Replace }

    int Cnt1;
    int Cnt2;

    ChangeFile.ResultEnum Result;

    public ChangeFile() {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
      new WPFTranslation(this);
      this.SetResourceReference(StyleProperty, typeof(Window));
    }

    private void buttonCancel_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
    }

    private void Window_SourceInitialized(object sender, EventArgs e) {
      var p = Screen.Position(Target);
      Left = p.X;
      Top = p.Y - this.ActualHeight;
      Screen.MoveInScreen(this);
    }

    /// <summary>
    /// Shows cnt2 when the 'both' setting is on and cnt1 otherwise; it runs again after each check
    /// box click.
    /// </summary>
    void ShowCount() {
      labelCount.Content = mCount.Format(
        SetsBoth.Val ? Cnt2 : Cnt1
        );
    }

    public static ChangeFile.ResultEnum Call(FrameworkElement target,
      SelectionInfo list, SelectionInfo filep,
      int cnt1, int cnt2) {
      var d = new ChangeFile { Target = target }; // ダイアログの作成
      d.Cnt1 = cnt1;
      d.Cnt2 = cnt2;
      d.ShowCount();
      d.textScheduleFile.Text = list.File;
      d.labelTarget.Visibility =
        list.NoTarget ? Visibility.Collapsed : Visibility.Visible;
      d.labelTarget.Content = mTarget.Format(list.Target);
      d.checkBoth.IsChecked = SetsBoth.Val;

      bool f = filep == null;
      // Replace is enabled only when a file page selection exists and refers to the same title
      // object as the list. In the other cases the page text explains which condition failed.
      bool dif = filep != null && (list.Target != filep.Target);

      d.buttonReplace.IsEnabled = !f && !dif;
      d.textPageFile.Text = f ? (string)mNoFile
        : dif ? (string)mDiff
        : filep.File;

      d.Owner = MainWindow.Info.Instance; // ダイアログの親
      d.ShowDialog();
      return d.Result;
    }

    private void checkBoth_Click(object sender, RoutedEventArgs e) {
      SetsBoth.Val = checkBoth.IsChecked == true;
      ShowCount();
    }

    private void buttonDelete_Click(object sender, RoutedEventArgs e) {
      Result = ResultEnum.Delete;
      DialogResult = true;
    }

    private void buttonReplace_Click(object sender, RoutedEventArgs e) {
      Result = ResultEnum.Replace;
      DialogResult = true;
    }
  }
}
