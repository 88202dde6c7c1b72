/*
 * Settings page for mirroring: receive and send check boxes, a list of MirrorItem rows built from
 * MirrorFace.Instance.SendList, and an editor for adding a machine. Toggling receive or send also
 * refreshes the main window's button bar. New machines go through MirrorFace.AddMachine and get a
 * row only when it returns one. After each add, and whenever the option is unticked, ShowDiff
 * resets the "different variant" option to unticked with the application's own variant text.
 */
using System.Windows; // for routed eventargs
using System.Windows.Controls;
using Common; // for string extension

namespace DalriFen
{
  public partial class SetsPartMirror
  {
    public SetsPartMirror()
    {
      InitializeComponent();
      Show();
    }

    static SetsMirror Sets = Settings.Instance.Mirror;
    static MirrorFace Mirror = MirrorFace.Instance;

    public void Show()
    {
      checkReceive.IsChecked = Sets.Listen.Val;
      checkSend.IsChecked = Sets.Send.Val;
      ShowDiff();
      // Cleared first so repeated Show calls rebuild the rows instead of appending duplicates.
      listServers.Items.Clear();
      foreach (var item in Mirror.SendList)
      {
        listServers.Items.Add(new MirrorItem(item));
      }
    }

    void ShowDiff()
    {
      // Resets to defaults rather than reading settings; the variant option is not stored by this
      // page.
      checkDifferent.IsChecked = false;
      textDifferent.IsEnabled = false;
      textDifferent.Text = EvveVex.AppInfo.Variant;
    }

    /// <summary>
    /// Refreshes the existing rows in place, without rebuilding the list from SendList.
    /// </summary>
    public void ShowList()
    {
      foreach (MirrorItem item in listServers.Items)
      {
        item.Show();
      }
    }


    private void checkReceive_Click(object sender, RoutedEventArgs e)
    {
      Sets.Listen.Val = checkReceive.IsChecked == true;
      MainWindow.Info.Instance.partButtons.Show();
    }

    private void checkSend_Click(object sender, RoutedEventArgs e)
    {
      Sets.Send.Val = checkSend.IsChecked == true;
      MainWindow.Info.Instance.partButtons.Show();
    }

    private void checkDifferent_Click(object sender, RoutedEventArgs e)
    {
      // Ticking only unlocks the text box; unticking restores the default text and locks it again.
      if (checkDifferent.IsChecked == true) textDifferent.IsEnabled = true;
      else ShowDiff();
    }

    private void buttonBrowse_Click(object sender, RoutedEventArgs e)
    {
      var result = Shell32.BrowseForComputer(SettingWindow.Info.Instance);
      // A null result leaves the add box unchanged.
      if (result == null) return;
      // store
      textAdd.Text = result;
    }

    private void textAdd_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      // Clearing the box after an add passes through here too, which disables the Add button
      // again.
      buttonAdd.IsEnabled = ! textAdd.Text.IsEmpty();
    }

    private void buttonAdd_Click(object sender, RoutedEventArgs e)
    {
      // With "different variant" ticked, the box text is prefixed, so "X" becomes "SolreTiaX".
      // Otherwise null is passed. A row is added only when AddMachine returns an item.
      var item = Mirror.AddMachine(textAdd.Text, checkDifferent.IsChecked == true ? (string)(SM.New + "SolreTia" + textDifferent.Text) : null);
      if (item != null) listServers.Items.Add(new MirrorItem(item));
      // clear editor
      textAdd.Text = null;
      ShowDiff();
    }
  }
}
