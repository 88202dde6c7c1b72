/*
 * Shows one drive's free space as a bar filled by the used share, with a free-space label above
 * and an hours label below. When the drive's inner info exists but is not valid, the bar is
 * emptied and a refresh button replaces the bottom label. Clicking it rechecks the drive and
 * redraws. Info must be set before Show is called.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvveVex;

namespace GalbeTo
{
  public partial class DriveView : UserControl
  {
    public DrivesView.DriveInfo Info;

    public DriveView()
    {
      InitializeComponent();
      new WPFTranslation(this);
    }

    public void Show()
    {
      labelTop.Trans() .Text = Info.FreeStr();
      labelBottom.Trans().Text = Info.HoursStr();
      if (Info.Info != null && !Info.Info.Valid)
      {
        progressFill.Value = 0;
        labelBottom.Visibility = Visibility.Hidden;
        buttonRefresh.Visibility = Visibility.Visible;
        return;
      }
      double perc = Info.FreePercent();
      // The bar shows the used part: with 3% free it is set to 97 and turns red, since 3 is under
      // 5.
      progressFill.Value = 100 - perc;
      labelBottom.Visibility = Visibility.Visible;
      buttonRefresh.Visibility = Visibility.Hidden;
      progressFill.Foreground = (perc < 5) ? Brushes.Red : Brushes.Navy;
    }

    private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
    {
      Info.Check(true);
      Show();
    }
  }
}
