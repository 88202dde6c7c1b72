/*
 * Helpers for the trim editor. Confirm asks whether to open it unless the user has turned that
 * question off. ShowWithPosition restores the saved window position before showing the editor and
 * saves the position back afterwards, whatever the result.
 */
using System.Windows;
using EvveVex;
using EvveVex.Classes.Essential;

namespace DalriFen {
  public static class TrimEditorHelper {

    /// <summary>
    /// 自動的にメインウインドウのトリムエディタを呼ぶ確認ダイアログ
    /// </summary>
    static TransString mCall = "#Call Trim Editor?";

    public static bool Confirm() {
      return ConfirmDialog.Confirm(mCall, Settings.Instance.General.ConfirmTrimEditor);
    }

    public static bool ShowWithPosition(this SLTrimEditor trim, string file) {
      trim.WPosition = Settings.Instance.Misc.TrimEditorPosition.Val;
      bool result = trim.Show(Application.Current.MainWindow, file);
      Settings.Instance.Misc.TrimEditorPosition.Val = trim.WPosition;
      return result;
    }

  }
}
