/*
 * Runs the panel of general buttons: tools, about, settings, logbook, restore dialogs, mirror
 * on/off toggles and the "show first" trigger. Show copies the current Settings into the buttons'
 * enabled and alt-checked states. Most handlers only open a window or dialog. The "show first"
 * action is sent as an AirCommands command, from a single click, a keyboard gesture or a
 * double-click depending on two settings. The mirror toggles write the setting directly and then
 * update their button, with no command in between.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvveVex;
using DrateBex;
using Common;

namespace DalriFen
{
  /// <summary>
  /// Interaction logic for MainPartButtons.xaml
  /// </summary>
  public partial class MainPartButtons : UserControl
  {
    Settings Sets;
    AirCommands Cmd;

    public MainPartButtons()
    {
      InitializeComponent();

      Sets = Settings.Instance;
      Cmd = AirCommands.Instance;
    }

    public void Show()
    {
      buttonShow1st.SetIsAltChecked(Sets.General.ShowFirst);

      // The restore and send-disable buttons are usable only while mirror sending is on, and the
      // receive toggle only while listening is on.
      buttonRestoreFromSlave.IsEnabled = Sets.Mirror.Send;
      buttonDisableMirrorSend.IsEnabled = Sets.Mirror.Send;
      buttonDisableMirrorSend.SetIsAltChecked(Sets.Mirror.SendDisable);
      buttonDisableMirrorReceive.IsEnabled = Sets.Mirror.Listen;
      buttonDisableMirrorReceive.SetIsAltChecked(Sets.Mirror.ListenDisable);
    }

    
    static TransString mButton = "#Command line options";
    static TransString mCaption = "#SolreTia command line options";
    /// <summary>
    /// Help text for the About box's extra button; the "#" prefixes are kept as given in the
    /// TransString literals.
    /// </summary>
    static TransString mInfo = "#CommandLineInfo" +
      "#Launch of SolreTia from command line(shortcut):" +
      "\n" +
      "\nSolreTia.exe #N" +
      "\nlaunch particular occurrence of application" +
      "\nif no number specified the next free will be used" +
      "\n" +
      "\nSolreTia.exe #N /restore" +
      "\nlaunch application and restore its previous state" +
      "\n" +
      "\nSolreTia.exe #N \"schedule.air\"" +
      "\nlaunch application and start to execute specified schedule file" +
      "\nor command existing application start to execute specified schedule file" +
      "\n" +
      "\nSolreTia.exe #N /retitle \"project.SLTitleProj\"" +
      "\nlaunch application and load specified title project file" +
      "\nor command existing application load specified title project file" +
      "\n" +
      "\nSolreTia.exe #N /close" +
      "\nclose existing application" +
      "\n" +
      "\nSolreTia.exe #N /restart" +
      "\nlaunch or restart application";


    void Tools_Click(object sender, RoutedEventArgs e)
    {
      ToolBox.ShowBox();
    }

    void About_Click(object sender, RoutedEventArgs e)
    {
      // The About window gets an extra button whose caption and text are the translated
      // command-line help above.
      DrateBex.SLAbout.Show(-1, new DrateBex.SLAbout.AddInfo()
      {
        Button = mButton, Caption = mCaption, Info = mInfo
      });
    }

    private void buttonSettings_Click(object sender, RoutedEventArgs e)
    {
      SettingWindow.Info.Create(true);
    }

    private void buttonLogbook_Click(object sender, RoutedEventArgs e)
    {
      LogWindow.Info.Create(true);
    }

    private void buttonShow1st_Click(object sender, RoutedEventArgs e)
    {
      // A keyboard gesture is told apart from a mouse click by its OriginalSource; gestures go
      // through only when the numeric-divide hotkey is enabled.
      if (e.OriginalSource == KeyGestureList.Source)
      {
        if (!Sets.General.EnableNumdivHotkey) return;
      }
      else
      {
        // When double-click mode is on, single clicks are dropped so only
        // ButtonShow1st_MouseDoubleClick sends the command.
        if (Sets.General.UseDoubleClickForShowFirst) return;
      }

      Cmd.ButtonCmd(e, SM.New + "Shedule.ShowFirst");
    }

    private void ButtonShow1st_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // The reverse of the single-click rule: double-clicks count only in double-click mode.
      if (!Sets.General.UseDoubleClickForShowFirst) return;

      Cmd.ButtonCmd(e, SM.New + "Shedule.ShowFirst");
    }

    private void buttonRestoreFromSlave_Click(object sender, RoutedEventArgs e)
    {
      SlaveSyncDialog.Call();
    }

    private void buttonRestoreFromTime_Click(object sender, RoutedEventArgs e)
    {
      RestoreFromTimeDialog.Call();
    }

    private void buttonDisableMirrorSend_Click(object sender, RoutedEventArgs e)
    {
      // Flips the stored setting and updates the button at once, since no player command is
      // involved.
      Sets.Mirror.SendDisable.Val = !Sets.Mirror.SendDisable;
      buttonDisableMirrorSend.SetIsAltChecked(Sets.Mirror.SendDisable);
    }

    private void buttonDisableMirrorReceive_Click(object sender, RoutedEventArgs e)
    {
      Sets.Mirror.ListenDisable.Val = !Sets.Mirror.ListenDisable;
      buttonDisableMirrorReceive.SetIsAltChecked(Sets.Mirror.ListenDisable);
    }

    private void buttonLogComment_Click(object sender, RoutedEventArgs e)
    {
      LogCommentWindow.Call();
    }
  }
}
