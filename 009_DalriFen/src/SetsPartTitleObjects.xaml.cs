/*
 * Backs a settings panel for title output. The constructor numbers nine title-object sub-panels 0
 * to 8, labels them with their hotkeys, then shows the stored title settings. Show fills the
 * project path, z-order and auto-assign controls, and shows a warning label when there is no title
 * device or the title interface reports an error. It then asks each sub-panel to refresh itself.
 * The handlers write edited values back into Settings.Instance.Titles.
 */
using System.Windows;
using Common;
using EvveVex;

namespace DalriFen
{
    public partial class SetsPartTitleObjects
    {
        /// <summary>
        /// Assigned in the constructor before the first Show, which reads from it.
        /// </summary>
        SetsTitles Sets;
        
        public SetsPartTitleObjects()
        {
            this.InitializeComponent();
            // The numbers 0 to 8 identify the logotype and the eight title objects. They are set
            // before the sub-panels' Show runs.
            tsetLogotype.Num = 0;
            tsetObject1.Num = 1;
            tsetObject2.Num = 2;
            tsetObject3.Num = 3;
            tsetObject4.Num = 4;
            tsetObject5.Num = 5;
            tsetObject6.Num = 6;
            tsetObject7.Num = 7;
            tsetObject8.Num = 8;
            // Only the logotype sub-panel hides its panelNext area.
            tsetLogotype.panelNext.Visibility = Visibility.Collapsed;
            tsetLogotype.labelTitle.Content = "#Logotype (F8)";
            tsetObject1.labelTitle.Content = "#Title object 1 (F9)";
            tsetObject2.labelTitle.Content = "#Title object 2 (F10)";
            tsetObject3.labelTitle.Content = "#Title object 3 (F11)";
            tsetObject4.labelTitle.Content = "#Title object 4 (F12)";
            tsetObject5.labelTitle.Content = "#Title object 5 (^F9)";
            tsetObject6.labelTitle.Content = "#Title object 6 (^F10)";
            tsetObject7.labelTitle.Content = "#Title object 7 (^F11)";
            tsetObject8.labelTitle.Content = "#Title object 8 (^F12)";
            Sets = Settings.Instance.Titles;
            Show();
        }

        public void Show()
        {
            fileProject.Path = Sets.Project.Str;
            textZOrder.Text = Sets.ZOffset.Val.ToString();
            // The no-device case is checked first, so an interface error is shown only when a
            // device exists. With neither condition, the label is hidden.
            if (AirPlayer.Instance.TitleNoDevice())
            {
                labelNoDevice.Visibility = Visibility.Visible;
                labelNoDevice.Trans().Text = AirPlayer.Instance.TitleNoDeviceText();
            }
            else if (SLTMTitleFace.Instance.Error.WasError)
            {
                labelNoDevice.Visibility = Visibility.Visible;
                // The error report is wrapped as untranslatable, so the label shows it as it is.
                labelNoDevice.Trans().Text = TransString.Untranslatable(SLTMTitleFace.Instance.Error.ErrorReport(false));
            }
            else
                labelNoDevice.Visibility = Visibility.Collapsed;
            checkAutoAssign.IsChecked = Sets.AutoAssign.Val;
            tsetLogotype.Show();
            tsetObject1.Show();
            tsetObject2.Show();
            tsetObject3.Show();
            tsetObject4.Show();
            tsetObject5.Show();
            tsetObject6.Show();
            tsetObject7.Show();
            tsetObject8.Show();
        }

        private void fileProject_Click()
        {
            // Changing the project stores it and also calls TitleConfigChanged(true). The z-order
            // and auto-assign handlers only store their values.
            Sets.SetProject(fileProject.Path);
            AirPlayerSets.Instance.TitleConfigChanged(true);
        }

        private void textZOrder_LostFocus(object sender, RoutedEventArgs e)
        {
            Sets.ZOffset.Val = textZOrder.Text.ToIInt(0);
        }

        private void checkAutoAssign_Click(object sender, RoutedEventArgs e)
        {
            Sets.AutoAssign.Val = (checkAutoAssign.IsChecked == true);
        }
    }
}
