/*
 * Edits default pictures 1 and 2, held in Settings.Instance.Misc, through two file pickers. A pick
 * is stored immediately, passed to AirPlayer with its slot number, and announced to the main
 * window so dependent buttons refresh.
 */
using Common;
using EvveVex;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace DalriFen
{
    /// <summary>
    /// Interaction logic for SetsPartDefaultPictures.xaml
    /// </summary>
    public partial class SetsPartDefaultPictures : UserControl
    {
        public SetsPartDefaultPictures()
        {
            Set = true;
            InitializeComponent();
            Set = false;
            Misc = Settings.Instance.Misc;
            // Misc is assigned after InitializeComponent, and Show then fills both pickers from
            // it.
            Show();
        }

        public void Show()
        {
            propfilePicture1.FilterList = OnAirFileTypes.Instance.Images;
            propfilePicture1.Path = Misc.DefPict1.Str;
            propfilePicture2.FilterList = OnAirFileTypes.Instance.Images;
            propfilePicture2.Path = Misc.DefPict2.Str;
        }

        /// <summary>
        /// Slot 1 pairs with DefPict1 and slot 2 with DefPict2; the change takes effect at once,
        /// with no apply step.
        /// </summary>
        private void propfilePicture1_Click()
        {
            Misc.DefPict1.Str = propfilePicture1.Path;
            AirPlayer.Instance.SetDefaultPict(1, Misc.DefPict1.Str);
            MainWindow.Info.Instance.BackButtonsChanged();
        }

        private void propfilePicture2_Click()
        {
            Misc.DefPict2.Str = propfilePicture2.Path;
            AirPlayer.Instance.SetDefaultPict(2, Misc.DefPict2.Str);
            MainWindow.Info.Instance.BackButtonsChanged();
        }

        SetsMisc Misc;
        bool Set;

    }
}
