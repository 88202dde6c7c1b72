/*
 * Sets up the default-parameter editors: some editors have their duration, flags, cross or title
 * parts hidden, and each one is bound to an icon and a member of Settings.Instance.DefParams.
 * Binding happens once, in the constructor, and Show asks all twelve editors to redisplay.
 */
using EvveVex;
using SLOnAirIcons;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    /// <summary>
    /// Interaction logic for SetsPartDefParams.xaml
    /// </summary>
    public partial class SetsPartDefParams : UserControl
    {
        public SetsPartDefParams()
        {
            InitializeComponent();
            // Wait time alone also drops duration and flags; pause and both aux editors drop the
            // cross; the six video editors keep every part, and the two default-picture editors
            // lose only their title.
            defWaittime.NoDuration();
            defWaittime.NoFlags();
            defPause.NoCross();
            defAuxOn.NoCross();
            defAuxOff.NoCross();
            defWaittime.NoTitle();
            defPause.NoTitle();
            defDefault1.NoTitle();
            defDefault2.NoTitle();
            defAuxOn.NoTitle();
            defAuxOff.NoTitle();

            // Each editor receives its icon together with the matching DefParams member, so the
            // pairing of editor, icon and setting is fixed here.
            SetsDefParams dp = Settings.Instance.DefParams;
            defWaittime.Set(Icons.Time, dp.WaitTime);
            defPause.Set(Icons.SandClock, dp.Pause);
            defVideo1.Set(Icons.Video1, dp.Video1);
            defVideo2.Set(Icons.Video2, dp.Video2);
            defVideo3.Set(Icons.Video3, dp.Video3);
            defVideo4.Set(Icons.Video4, dp.Video4);
            defVideo5.Set(Icons.Video5, dp.Video5);
            defVideo6.Set(Icons.Video6, dp.Video6);
            defDefault1.Set(Icons.Pict1, dp.Default1);
            defDefault2.Set(Icons.Pict2, dp.Default2);
            defAuxOn.Set(Icons.Mic, dp.AuxOn);
            defAuxOff.Set(Icons.NoMic, dp.AuxOff);

        }

        public void Show()
        {
            defWaittime.Show();
            defPause.Show();
            defVideo1.Show();
            defVideo2.Show();
            defVideo3.Show();
            defVideo4.Show();
            defVideo5.Show();
            defVideo6.Show();
            defDefault1.Show();
            defDefault2.Show();
            defAuxOn.Show();
            defAuxOff.Show();
        }
    }
}
