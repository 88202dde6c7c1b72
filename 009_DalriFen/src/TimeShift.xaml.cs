/*
 * Modal dialog for entering a time shift: a time from the embedded editor plus a sign that a
 * button toggles. Edit loads the ref values and shows the dialog above the target element. It
 * writes both values back only when OK is pressed; on cancel it returns false and leaves them
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvveVex;
using EvveVex.Classes.Essential;

namespace DalriFen {
  /// <summary>
  /// TimeShift.xaml の相互作用ロジック
  /// </summary>
  public partial class TimeShift : Window {

    public FrameworkElement Target;

    public TimeShift() {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
      new WPFTranslation(this);
      this.SetResourceReference(StyleProperty, typeof(Window));
    }

    public TimeSpan Time {
      get {
        return timeEditor.Time;
      }
      set {
        timeEditor.Time = value;
      }
    }

    bool _Sign;
    /// <summary>
    /// True means minus. The setter also swaps the button image, so set the property rather than
    /// the field.
    /// </summary>
    public bool Sign {
      get {
        return _Sign;
      }
      set {
        _Sign = value;
        buttonSign.SetImageContent(_Sign ?
          Geometries.Minus : Geometries.Plus);
      }
    }

    private void buttonOk_Click(object sender, RoutedEventArgs e) {
      DialogResult = true;
    }

    private void buttonCancel_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
    }

    private void Window_SourceInitialized(object sender, EventArgs e) {
      var p = Screen.Position(Target);
      Left = p.X;
      // Places the window so its bottom edge sits at the target's position, then MoveInScreen
      // keeps it on screen.
      Top = p.Y - this.ActualHeight;
      Screen.MoveInScreen(this);
    }

    /// <summary>
    /// 時刻修正用のダイアログを開く
    /// </summary>
    static public bool Edit(FrameworkElement target,
      ref TimeSpan time, ref bool sign) {
      var d = new TimeShift {
        Target = target
      }; // ダイアログの作成
      d.timeEditor.Time = time;
      d.Sign = sign;
      d.Owner = MainWindow.Info.Instance; // ダイアログの親
      if (d.ShowDialog() != true)
        return false;
      time = d.timeEditor.Time;
      sign = d.Sign;
      return true;
    }

    private void buttonSign_Click(object sender, RoutedEventArgs e) {
      Sign = !Sign;
    }
  }
}
