/*
 * Shows a question in a modal window, with an optional check box that turns the question off
 * through a boolean settings item. Confirm returns true at once, without showing anything, when
 * that item is already false. Otherwise Show returns true only for OK, because cancelling or
 * closing the window leaves DialogResult false or null.
 */
using System.Windows;
using EvveVex;
using EvveVex.Classes.Essential;

namespace DalriFen {
  public partial class ConfirmDialog : Window {

    Item<bool> ShouldConfirm;

    public ConfirmDialog() {
      InitializeComponent();
      new WPFTranslation(this);
      Owner = Application.Current.MainWindow;
      this.SetResourceReference(StyleProperty, typeof(Window));
    }

    /// <summary>
    /// 確認ダイアログの表示
    /// </summary>
    /// <param name="question">問い合わせの内容</param>
    /// <param name="confirm">確認の場合はnull以外<para/>
    /// ユーザが確認を求めない場合はfalseに設定される</param>
    public bool Show(string question, Item<bool> confirm) {
      Background = Application.Current.MainWindow.Background;
      ShouldConfirm = confirm;
      labelQuestion.Content = question;
      checkDont.Visibility = confirm == null ? Visibility.Collapsed : Visibility.Visible;
      return ShowDialog() == true;
    }

    private void checkDont_Click(object sender, RoutedEventArgs e) {
      // Checking the box stores false, so the next Confirm with this item skips the dialog;
      // unchecking it stores true again.
      if (ShouldConfirm != null)
        ShouldConfirm.Val = checkDont.IsChecked == false;
    }

    private void buttonOk_Click(object sender, RoutedEventArgs e) {
      DialogResult = true;
    }

    private void buttonCancel_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
    }

    /// <summary>
    /// 確認ダイアログを呼ぶ
    /// </summary>
    /// <returns>true でOK、キャンセルの場合はfalse</returns>
    public static bool Confirm(string question, Item<bool> confirm = null) {
      if (confirm != null && confirm.Val == false)
        return true;
      return new ConfirmDialog().Show(question, confirm);
    }

  }
}
