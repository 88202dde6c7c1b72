/*
 * Modal dialog that edits a TimeSpan through an embedded time editor. Edit creates it at the
 * target element's screen position, shows it, and copies the edited time back only when OK closed
 * it.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Common;
using EvveVex;
namespace DalriFen
{

    /// <summary>
    /// Логика взаимодействия для TimeEdit.xaml
    /// </summary>
    public partial class TimeEdit : Window, IComponentConnector
    {

        public TimeEdit()
        {
            InitializeComponent();
            base.Owner = Application.Current.MainWindow;
            new WPFTranslation(this);
            SetResourceReference(Window.StyleProperty, typeof(Window));
        }

        public TimeSpan Time
        {
            get
            {
                return timeEditor.Time;
            }
            set
            {
                timeEditor.Time = value;
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return this value.
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Once the window handle exists, the window is moved to fit on screen and the
            // total-time text box gets focus.
            Screen.MoveInScreen(this);
            timeEditor.textTotal.Focus();
        }

        public static bool Edit(FrameworkElement target, ref TimeSpan time)
        {
            TimeEdit timeEdit = new TimeEdit();
            Point point = Screen.Position(target);
            // The dialog is placed 5 units left of and 4 units above the target's screen position.
            timeEdit.Left = point.X - 5.0;
            timeEdit.Top = point.Y - 4.0;
            timeEdit.timeEditor.Time = time;
            TimeEdit timeEdit2 = timeEdit;
            // This owner replaces the one set in the constructor.
            timeEdit2.Owner = MainWindow.Info.Instance;
            bool? nullable = timeEdit.ShowDialog();
            // True only when ShowDialog returned true, which OK causes; Cancel or closing leaves
            // time unchanged and returns false.
            if (nullable.GetValueOrDefault() & nullable.HasValue)
            {
                time = timeEdit.timeEditor.Time;
                return true;
            }
            return false;
        }

    }
}
