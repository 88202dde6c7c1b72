using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static MivaRia.SLGPILibrary;

namespace FDPlayer4VJ {

	/// класс окна настройки вкладки

	public partial class TabPropertiesWindow : Window {
		#region variables and constants

		public MainWindow.clTab Tab;

		ToolTip tt = new ToolTip { Foreground = Brushes.Purple };

		/// <summary>
		/// нажатия клавиш
		/// </summary>
		MivaRia.clHotKey HotKey = new MivaRia.clHotKey();
		/// <summary>
		/// MIDI управления
		/// </summary>
		MivaRia.clMidiControl MidiControl;

		#endregion

		#region constructor and destructor

		/// <summary>
		/// конструктор окна настройки вкладки
		/// </summary>
		public TabPropertiesWindow() {
			InitializeComponent();
		}

		#endregion

		#region private properties

		/// <summary>
		/// окно настроек кнопки
		/// </summary>
		ButtonSettingsWindow ButWin {
			get {
				if (MainWindow.w_Main != null && MainWindow.w_Main.w_ButtonSettingsWindow != null) {
					return MainWindow.w_Main.w_ButtonSettingsWindow;
				}
				return null;
			}
		}

		#endregion


		/// <summary>
		/// событие от окна настроек кнопки, которое необходимо преобразовать для данного окна
		/// </summary>
		private void tb_HotKey_TextChanged(object sender, TextChangedEventArgs e) {
			if (ButWin != null) ButWin.tb_HotKey_TextChanged(tb_HotKey, e);
		}
		/// <summary>
		/// фокус в текстовоq поле нажатия клавиш,
		/// останавливаем выделение текста
		/// </summary>
		private void tb_HotKey_GotFocus(object sender, RoutedEventArgs e) {
			MivaRia.MyApp.RunInSameThread(() => { tb_HotKey.Select(0, 0); });
		}
		/// <summary>
		/// уход фокуса в текстовоq поле нажатия клавиш
		/// выставляем по умолчанию
		/// </summary>
		private void tb_HotKey_LostFocus(object sender, RoutedEventArgs e) {
			tt.IsOpen = false;
			if (tb_HotKey.Text == "") tb_HotKey.Text = ButtonSettingsWindow.ts_HotkeyisNotDefined;
		}
		/// <summary>
		/// событие от окна настроек кнопки, которое необходимо преобразовать для данного окна
		/// </summary>
		public void tb_Hotkey_PreviewKeyDown(object sender, KeyEventArgs e) {
			// Key capture is handled by the shared button settings window, with its tested click
			// pointed at this tab and its position cleared. The captured keys are then copied into
			// this window's own HotKey, so nothing reaches the tab until OK.
			ButWin.TestedClick.TabName = Tab.Header as String;
			ButWin.TestedClick.Position = null;
			ButWin.tb_Hotkey_PreviewKeyDown(tb_HotKey, e);
			HotKey.CopyFrom(ButWin.HotKey);
		}
		/// <summary>
		/// смена комбобокса
		/// вывод предупреждения, если другой GPI был доступен ранее
		/// </summary>
		private void cb_GPI_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			tt.IsOpen = false;
			var cbi = cb_GPI.SelectedItem as ComboBoxItem;
			if (cbi == null) return;
			// A red item means a new link will cancel an earlier one, so a warning is shown for
			// 2000 ms.
			if (cbi.Foreground == Brushes.Red) {
				tt.Content = ButtonSettingsWindow.ts_NewLinkToGPiWillCancelPreviosone;
				cb_GPI.ToolTip = tt;
				ToolTipService.SetShowDuration(tt, 2000);
				tt.IsOpen = true;
			}
		}
		/// <summary>
		/// завершение настройки
		/// </summary>
		private void b_OK_Click(object sender, RoutedEventArgs e) {
			// Each button keeps its own copy of the tab header, so every button is renamed along
			// with the tab.
			foreach (clSmartButton button in Tab.gr_ButtonsGrid.Children) {
				button.TabHeader = tb_Name.Text;
			}
			Tab.Header = tb_Name.Text;
			var cbi = cb_GPI.SelectedItem as ComboBoxItem;
			// An item without a Tag leaves the tab's GPI link unchanged.
			if (cbi != null && cbi.Tag != null) Tab.GPIObjName = (cbi.Tag as clGPIObject).Name;
			Tab.Hotkey.CopyFrom(HotKey);
			// The tab's MIDI link is replaced only if a control was received while this window was
			// in use.
			if (MidiControl != null) Tab.MidiControl = MidiControl;
			Close();
		}
		/// <summary>
		/// нажатие кнопки ОТМЕНА
		/// </summary>
		private void b_Cancel_Click(object sender, RoutedEventArgs e) {
				Close();
		}
		/// <summary>
		/// событие закрытия окна - скрываем вместо этого
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// When the application is really shutting down, the close goes ahead. Otherwise the
			// window is only hidden, so the same instance and its fields are reused the next time
			// it is shown.
			if (MainWindow.AbsClosing) return;
			Hide();
			e.Cancel = true;
		}
		/// <summary>
		/// событие изменения видимости окна
		/// </summary>
		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			// All related tooltips are closed on every visibility change, including hiding.
			tt.IsOpen = ButtonSettingsWindow.tt_Hotkey.IsOpen = ButtonSettingsWindow.tt_Midi.IsOpen = false;
			if (Visibility != Visibility.Visible) return;
			//fill GPI combobox
			ButtonSettingsWindow.FillGPIComboBox(MainWindow.PseudoClicks.GetPClickByTab(Tab), cb_GPI, null);
			//Name
			tb_Name.Text = Tab.Header as string;
			// HotKey
			HotKey.CopyFrom(Tab.Hotkey);
			MidiControl = null;
			tb_HotKey.Text = Tab.Hotkey.sKeys;
			tb_HotKey.Foreground = tb_Midi.Foreground = Brushes.Black;
			// Midi
			tb_Midi.Text = Tab.MidiControl.ToString(MivaRia.eMidiText.CodeAndChannel);
			if (tb_HotKey.Text == "") tb_HotKey.Text = ButtonSettingsWindow.ts_HotkeyisNotDefined;
		}
		/// <summary>
		/// событие изменения названия -проверяем, не совпадает ли с каким-то
		/// </summary>
		private void tb_Name_TextChanged(object sender, TextChangedEventArgs e) {
			// OK is disabled while the name exactly matches another tab's header, case included.
			// The edited tab itself is skipped, so an unchanged name stays valid.
			b_OK.IsEnabled = true;
			foreach (MainWindow.clTab tab in MainWindow.w_Main.tc_Buttons.Items) {
				if (tab != Tab && tab.Header as String == tb_Name.Text) {
					b_OK.IsEnabled = false;
					break;
				}
			}
		}

		internal void MidiControlReceived(MivaRia.clMidiControl Control) {
			// Same routing as key capture. Only a copy of the received control is kept, and it is
			// applied to the tab on OK.
			ButWin.TestedClick.TabName = Tab.Header as String;
			ButWin.TestedClick.Position = null;
			ButWin.MidiControlReceived(Control, tb_Midi);
			MidiControl = new MivaRia.clMidiControl();
			MidiControl.CopyFrom(Control);
			tb_Midi.Text = MidiControl.ToString(MivaRia.eMidiText.CodeAndChannel);
		}

		private void tb_Midi_TextChanged(object sender, TextChangedEventArgs e) {
			// The placeholder re-raises this event once with non-empty text, so it does not loop.
			if ((sender as TextBox).Text == "") (sender as TextBox).Text = MivaRia.clMidiControl.ts_MidiIsNotDefined;
		}
	}
}
