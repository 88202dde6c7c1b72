/*
 * Binds the autoloader settings page to the shared Settings.Instance.Autoloader object. Show
 * copies every stored value into the controls, and each click or lost-focus handler writes one
 * control back. Numeric boxes are parsed with ToIInt and then refilled from the setting's Str, so
 * the box shows what the setting kept. CanInput is false while Show fills the controls, so the
 * lost-focus handlers write nothing during that window. ShowSwitch and ShowSuffix run again after
 * each radio click so the dependent text box's enabled state follows the choice.
 */
using System.Windows; // for RoutedEventArgs
using System.Windows.Controls; // for Radio Buttons
using EvveVex; // for transproxy
using Common; // for integer conversion
using DrateBex;

namespace DalriFen
{
  public partial class SetsPartAutoload
  {
    /// <summary>
    /// Checked by every lost-focus handler; cleared for the span of Show so a focus change while
    /// the page reloads writes nothing back to the settings.
    /// </summary>
    bool CanInput;
    
    public SetsPartAutoload()
    {
      InitializeComponent();
      Show();
    }

    /// <summary>
    /// Static, so every instance of this page edits the same settings object, read once when the
    /// type is first used.
    /// </summary>
    static SetsAutoloader Sets = Settings.Instance.Autoloader;

    public void Show()
    {
      CanInput = false;
      checkEnable.IsChecked = Sets.Enable.Val;
      propFolder.Path = Sets.Folder.Str;
      textLoadHours.Text = Sets.PreloadHours.Str;
      textLoadMinutes.Text = Sets.PreloadMinutes.Str;
      ShowSwitch();
      ShowSuffix();
      CanInput = true;
    }

    void ShowSwitch()
    {
      // One flag drives both radios, so exactly one is checked, and the seconds box is editable
      // only when switching is not immediate.
      bool z = Sets.SwitchImmediately.Val;
      radioSwitchImmediately.IsChecked = z;
      radioSwitchAtSeconds.IsChecked = ! z;
      textSwitchSeconds.IsEnabled = ! z;
      textSwitchSeconds.Text = Sets.PreswitchSeconds.Str;
    }

    void ShowSuffix()
    {
      var z = Sets.Suffix.Val;
      radioSuffixNone.IsChecked = z == SetsAutoloader.SuffixEnum.None;
      radioSuffixConf.IsChecked = z == SetsAutoloader.SuffixEnum.Configuration;
      radioSuffixCustom.IsChecked = z == SetsAutoloader.SuffixEnum.Custom;
      // The custom suffix text is always shown but editable only in Custom mode; None and
      // Configuration leave it disabled.
      textSuffix.IsEnabled = z == SetsAutoloader.SuffixEnum.Custom;
      textSuffix.Text = Sets.CustomSuffix.Str;
    }

    public void ShowState(TransString text)
    {
      textState.Trans().Text = text;
    }

    void checkEnable_Click(object sender, RoutedEventArgs e)
    {
      Sets.Enable.Val = checkEnable.IsChecked == true;
    }

    void propFolder_Click()
    {
      Sets.Folder.Str = propFolder.Path;
    }

    void textLoadHours_LostFocus(object sender, RoutedEventArgs e)
    {
      if (! CanInput) return;
      // Writing Str back replaces the typed text with the setting's own rendering of the value it
      // stored, so the box shows what was actually kept.
      Sets.PreloadHours.Val = textLoadHours.Text.ToIInt();
      textLoadHours.Text = Sets.PreloadHours.Str;
    }

    void textLoadMinutes_LostFocus(object sender, RoutedEventArgs e)
    {
      if (! CanInput) return;
      Sets.PreloadMinutes.Val = textLoadMinutes.Text.ToIInt();
      textLoadMinutes.Text = Sets.PreloadMinutes.Str;
    }

    void radioSwitchImmediately_Click(object sender, RoutedEventArgs e)
    {
      Sets.SwitchImmediately.Val = true;
      ShowSwitch();
    }

    void radioSwitchAtSeconds_Click(object sender, RoutedEventArgs e)
    {
      Sets.SwitchImmediately.Val = false;
      ShowSwitch();
    }

    void textSwitchSeconds_LostFocus(object sender, RoutedEventArgs e)
    {
      if (! CanInput) return;
      Sets.PreswitchSeconds.Val = textSwitchSeconds.Text.ToIInt();
      textSwitchSeconds.Text = Sets.PreswitchSeconds.Str;
    }

    void radioSuffixNone_Click(object sender, RoutedEventArgs e)
    {
      Sets.Suffix.Val = SetsAutoloader.SuffixEnum.None;
      ShowSuffix();
    }

    void radioSuffixConf_Click(object sender, RoutedEventArgs e)
    {
      Sets.Suffix.Val = SetsAutoloader.SuffixEnum.Configuration;
      ShowSuffix();
    }

    void radioSuffixCustom_Click(object sender, RoutedEventArgs e)
    {
      Sets.Suffix.Val = SetsAutoloader.SuffixEnum.Custom;
      ShowSuffix();
    }

    void textSuffix_LostFocus(object sender, RoutedEventArgs e)
    {
      if (! CanInput) return;
      // The suffix is stored as typed, with no parsing and no refresh of the box.
      Sets.CustomSuffix.Str = textSuffix.Text;
    }

  }
}
