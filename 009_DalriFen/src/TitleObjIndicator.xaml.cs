/*
 * Shows the title object that AirPlayer returns for Num on a big button with its key, name and
 * task name, plus loop count or loop mark, on state, a remaining-time counter and blinking while
 * it is stopping. Show rebuilds everything and caches the object in Obj; ShowCounter refreshes
 * only the counter and the blink from that cached object, so Show must run first. Clicks and menu
 * items send Player commands through AirCommands, keyed by Num.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Common;
using EvveVex;

namespace DalriFen
{
////// Interaction logic for TitleObjIndicator.xaml
	public partial class TitleObjIndicator : UserControl
	{		
		public int Num;
		string Key;
		AirPlayer Player;
		AirCommands Cmd;
		TObjFace Obj;
		bool Dbl = false;
		bool Blink = false;
		
		public TitleObjIndicator()
		{
			InitializeComponent();
			Player = AirPlayer.Instance;
			Cmd = AirCommands.Instance;
		}
		
		#region Show
		////// Задает надпись и свойство IsChecked, меняет состояние анимации кнопки.
		public void Show()
		{
			if (Key == null)
			{
				var gesture = buttonBig.GetKeyGesture();
				// The key text is built once from the big button's gesture, with ^ prefixed for
				// Control, e.g. Control with F1 gives "^F1".
				Key = (gesture.Modifiers == ModifierKeys.Control ? "^" : "")+gesture.Key;
			}
			Obj = Player.GetTitleObj(Num);
			IsEnabled = Obj != null;
			buttonBig.Content = Obj == null ? Key : SM.New+Key-Obj.Name+SM.NL+Obj.TaskName;

			labelCounter.Content = Obj != null && !Obj.Loop ? Obj.LoopCount.ToString() : "";
			labelLoop.Visibility = Obj != null && Obj.Loop ? Visibility.Visible : Visibility.Collapsed;
					
			buttonSmall.SetIsAltChecked(Obj != null && Obj.On);
				
			Blink = Obj != null && (Obj.Stopping || Obj.InStop);
			BlinkAnimation.Set(buttonBig, Blink, Obj != null && Obj.Run);
						
			if (Obj == null)
			{
				Counter.Counter.Value = TimeSpan.FromSeconds(-1.0);
				Counter.Bar.Value = 1.0;
			}
			else
			{
				buttonSmall.SetIsAltChecked(Obj.On);
				buttonBig.SetIsAltChecked(Obj.Run);
				
				ShowCounter();
			}
		}
		
		////// Отображает остающееся время.
		public void ShowCounter()
		{
			if (Obj == null) return;
			Counter.Counter.Value = Obj.RestTime.Maxv(TimeSpan.Zero);
			// The bar gets elapsed time as Duration minus RestTime, e.g. 45 s elapsed of a 60 s
			// duration with 15 s left fills three quarters.
			Counter.Bar.SetDuration(Obj.Duration-Obj.RestTime, Obj.Duration);
			var newBlink = Obj.Stopping || Obj.InStop;
			if (newBlink != Blink)
			{
				Blink = newBlink;
				BlinkAnimation.Set(buttonBig, Blink, Obj != null && Obj.Run);
			}
		}
		#endregion

		#region EventHandlers
		void buttonBig_Click(object sender, RoutedEventArgs e)
		{
			// A double click raises MouseDoubleClick and then another Click; the flag set by the
			// double-click handler makes that Click send no toggle, leaving only the abort
			// command.
			if (Dbl) {Dbl = false; return;}
			Cmd.ButtonCmd(e,SM.New+"Player.SetTitleButton"-Num-(!Player.GetTitleObjOn(Num)).ToInt());
		}
		void buttonBig_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			Dbl = true;
			Cmd.Command("Button DblClick",SM.New+"Player.AbortTitleButton"-Num);
		}
		void menuAbort_Click(object sender, RoutedEventArgs e)
		{
			Cmd.Command("Button Menu",SM.New+"Player.AbortTitleButton"-Num);
		}
		void menuClear_Click(object sender, RoutedEventArgs e)
		{
			Cmd.Command("Button Menu",SM.New+"Player.ClearTitleButton"-Num);
		}
		void menuReload_Click(object sender, RoutedEventArgs e)
		{
			Cmd.Command("Button Menu",SM.New+"Player.ReloadTitleButton"-Num);
		}
		void menuProperties_Click(object sender, RoutedEventArgs e)
		{			
			Log.MessTimeGet(SM.New+"Button Menu Properties"-Num);
			Player.PropertiesTitleObj(Num, WindowHandle.GetHandle(Application.Current.MainWindow));
		}
		#endregion
	}
}
