/*
 * Edits the title object chosen for slot Num and the choice of what follows it, stored in a
 * SetsTitleObject from Settings. Show fills the object combo with AirPlayer's list plus a leading
 * "(none)" entry. It enables the next-choice combo only when the chosen object is found and does
 * not loop. The selection handlers write back and notify AirPlayerSets. They record the sending
 * combo in Ctl, so a Show reached during that change leaves that combo's items and selection
 * alone.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Common;
using EvveVex;
namespace DalriFen
{
    /// <summary>
    /// Логика взаимодействия для TitleObjSettings.xaml
    /// </summary>
    public partial class TitleObjSettings : UserControl, IComponentConnector
    {

        public int Num;
        private AirPlayer Player;
        private SetsTitleObject Sets;

        /// <summary>
        /// Holds the combo the user is currently changing, or null when no change is in progress.
        /// </summary>
        private object Ctl;

        private bool CanInput;

        public TitleObjSettings()
        {
            InitializeComponent();
            comboObject.IsReadOnly = true;
            Player = AirPlayer.Instance;
            Ctl = null;
        }

        public void Show()
        {
            CanInput = false;
            // Sets is fetched lazily on the first Show or Loaded, so Num must be set before either
            // runs.
            if (Sets == null)
                Sets = Settings.Instance.Titles.Object(Num);
            if (Ctl != comboObject)
            {
                // Num 0 passes true to GetTObjList, and every other slot passes false.
                List<string> tObjList = Player.GetTObjList(Num == 0);
                tObjList.Insert(0, "(none)");
                comboObject.ItemsSource = tObjList;
                comboObject.Text = Sets.Name.Str;
            }
            TObjFace tObjFace = Player.FindTitleName(Sets.Name.Str);
            bool flag = tObjFace != null;
            bool flag2 = flag && !tObjFace.Loop;
            labelAbsent.Visibility = (flag ? Visibility.Hidden : Visibility.Visible);
            comboNext.IsEnabled = true;
            comboNext.IsEnabled = flag2;
            if (Ctl != comboNext)
                comboNext.SelectedIndex = (flag2 ? Sets.Next.Val : 0);
            CanInput = true;
        }

        private void comboObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanInput)
                return;
            Ctl = sender;
            // The selected name goes through Titles.SetObject rather than into Sets directly, and
            // "(none)" is passed as a name like any other item.
            Settings.Instance.Titles.SetObject(Num, (string)comboObject.SelectedItem);
            AirPlayerSets.Instance.TitleObjectsChanged();
            Ctl = null;
        }

        private void comboNext_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanInput)
                return;
            Ctl = sender;
            Sets.Next.Val = comboNext.SelectedIndex;
            AirPlayerSets.Instance.TitleObjectsChanged();
            Ctl = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the same enabling rule as Show to the next-choice combo when the control
            // loads.
            if (Sets == null)
                Sets = Settings.Instance.Titles.Object(Num);
            TObjFace tObjFace = Player.FindTitleName(Sets.Name.Str);
            bool flag = tObjFace != null && !tObjFace.Loop;
            comboNext.IsEnabled = true;
            comboNext.IsEnabled = flag;
        }
    }
}
