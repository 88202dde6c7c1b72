/*
 * Shows and edits one set of default command parameters: duration, cross fade, logo and title
 * modes, and title text. Set must be called before Show or the menu handlers, because they use
 * Sets directly. Show copies the values into the controls with CanInput off, so text events raised
 * by that copying are not written back. The No methods mark controls Hidden rather than Collapsed,
 * so those controls keep their layout space.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;
using EvveVex;
using SLOnAirIcons;

namespace DalriFen {
  /// <summary>
  /// DefParamsSettings.xaml の相互作用ロジック
  /// </summary>
  public partial class DefParamsSettings : UserControl {

    public SetsCmdParams Sets;
    /// <summary>
    /// False while Show fills the controls; the text handlers ignore changes until it is true
    /// again.
    /// </summary>
    public bool CanInput;

    public DefParamsSettings() {
      InitializeComponent();
    }

    // オプション変更

    public void NoCross() {
      labelCross.Visibility = Visibility.Hidden;
      textFade.Visibility = Visibility.Hidden;
    }

    public void NoFlags() {
      this.buttonLogoMode.Visibility = Visibility.Hidden;
      this.buttonTitleMode.Visibility = Visibility.Hidden;
    }

    public void NoDuration() {
      this.textDuration.Visibility = Visibility.Hidden;
    }

    public void NoTitle() {
      this.textTitle.Visibility = Visibility.Hidden;
    }

    public void Set(ImageSource icon, SetsCmdParams sets) {
      imageIcon.Source = icon;
      Sets = sets;
      Show();
    }

    // 表示のみ

    public void Show() {
      CanInput = false;
      textDuration.Text = Timecode.MakeTime(Sets.Duration.Val);
      textFade.Text = Timecode.MakeFade(Sets.Cross.Val);

      SetLogoMode(Sets.Logo.Val);
      SetTitleMode(Sets.Titles.Val);
      textTitle.Text = Sets.Title.Str;
      CanInput = true;
    }

    /// <summary>
    /// Maps the three-state value to an icon and checks exactly one of the three menu items: true
    /// checks on, false checks off, and null checks none and uses the gray icon.
    /// </summary>
    void SetLogoMode(bool? logo) {
      buttonLogoMode.SetImageContent(logo == true ? Icons.Logo :
        logo == false ? Icons.NoLogo : Icons.GrayLogo);
      menuLogoOn.IsChecked = logo == true;
      menuLogoOff.IsChecked = logo == false;
      menuLogoNone.IsChecked = !logo.HasValue;
    }

    void SetTitleMode(bool? title) {
      buttonTitleMode.SetImageContent(title == true ? Icons.TitleOn :
        title == false ? Icons.NoTitle : Icons.GrayTitle);
      menuTitleOn.IsChecked = title == true;
      menuTitleOff.IsChecked = title == false;
      menuTitleNone.IsChecked = !title.HasValue;
    }

    // 設定値の変更

    private void textDuration_LostFocus(object sender, RoutedEventArgs e) {
      if (!CanInput) return;
      // Parses the typed time and stores it, then calls Show so the box displays the value in its
      // normalized form.
      Sets.Duration.Val = Timecode.ScanTime(textDuration.Text);
      Show();
    }

    private void textFade_LostFocus(object sender, RoutedEventArgs e) {
      if (!CanInput) return;
      Sets.Cross.Val = Timecode.ScanFade(textFade.Text);
      Show();
    }

    /// <summary>
    /// The menu handlers do not check CanInput. Each stores the chosen state and refreshes only the
    /// logo or title display.
    /// </summary>
    private void menuLogoNone_Click(object sender, RoutedEventArgs e) {
      Sets.Logo.Val = null;
      SetLogoMode(Sets.Logo.Val);
    }

    private void menuLogoOn_Click(object sender, RoutedEventArgs e) {
      Sets.Logo.Val = true;
      SetLogoMode(Sets.Logo.Val);
    }

    private void menuLogoOff_Click(object sender, RoutedEventArgs e) {
      Sets.Logo.Val = false;
      SetLogoMode(Sets.Logo.Val);
    }

    private void menuTitleNone_Click(object sender, RoutedEventArgs e) {
      Sets.Titles.Val = null;
      SetTitleMode(Sets.Titles.Val);
    }

    private void menuTitleOn_Click(object sender, RoutedEventArgs e) {
      Sets.Titles.Val = true;
      SetTitleMode(Sets.Titles.Val);
    }

    private void menuTitleOff_Click(object sender, RoutedEventArgs e) {
      Sets.Titles.Val = false;
      SetTitleMode(Sets.Titles.Val);
    }

    private void textTitle_TextChanged(object sender, TextChangedEventArgs e) {
      if (!CanInput) return;
      // Stores the text on every change, not only when the box loses focus.
      Sets.Title.Str = textTitle.Text;
    }
  }
}
