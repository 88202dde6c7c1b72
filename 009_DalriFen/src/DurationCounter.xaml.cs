using Common;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    /// <summary>
    /// Interaction logic for DurationCounter.xaml
    /// </summary>
    public partial class DurationCounter: UserControl
    {
        /// <summary>
        /// Shows a TimeSpanIndicator above a DurationBar and has no logic of its own.
        /// </summary>
        public DurationCounter()
        {
            InitializeComponent();
        }
    }
}
