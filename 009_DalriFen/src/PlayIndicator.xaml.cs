/*
 * Shows the item being played: its command icon, name, and a remaining-time counter with a bar
 * whose left brush is transparent, so only the remaining part shows, red when WaitDuration is set
 * and yellow otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Common;
using EvveVex;

namespace DalriFen
{
////// Interaction logic for PlayIndicator.xaml
	public partial class PlayIndicator : UserControl
	{
		public PlayIndicator()
		{
			InitializeComponent();
			Counter.Bar.LeftBrush = System.Windows.Media.Brushes.Transparent;
		}
		
		////// Отображает информацию о воспроизводимом объекте.
		public void Show(AirPlayItem item)
		{
			if (item.Cmd == CmdEnum.None)
			{
				labelIcon.SetImageContent(null);
				textName.Text = null;
				// An item with Cmd None clears the display; a counter of -1 s and a full bar mark
				// the empty state.
				Counter.Counter.Value = TimeSpan.FromSeconds(-1.0);
				Counter.Bar.Value = 1.0;
			}
			else
			{
				labelIcon.SetImageContent(AirIcons.CmdIcon(item));
				textName.Text = item.Name1();
				Counter.Bar.RightBrush = item.WaitDuration ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Yellow;
				ShowCounter(item);
			}
		}
		
		////// Отображает счетчик остающегося времени.
		public void ShowCounter(AirPlayItem item)
		{
			if (item.Cmd == CmdEnum.None) return;
			Counter.Counter.Value = item.Remains;
			Counter.Bar.SetDuration(item.Progress, item.Duration);
		}
	}
}
