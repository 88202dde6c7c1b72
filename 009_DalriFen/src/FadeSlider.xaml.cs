/*
 * Wraps a slider so that only changes not made by code are raised as this control's ValueChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
	/// <summary>
	/// Interaction logic for FadeSlider.xaml
	/// </summary>
	public partial class FadeSlider : UserControl
	{
		/// <summary>
		/// True while the inner slider is being built or set through Value, so Slider_ValueChanged
		/// drops the change instead of forwarding it.
		/// </summary>
		bool Set;

		public event RoutedPropertyChangedEventHandler<double> ValueChanged;

		public FadeSlider()
		{
			Set = true;
			InitializeComponent();
			Set = false;
		}

		private void Slider_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e )
		{
			if( Set )
				return;

			if( ValueChanged != null )
				ValueChanged( sender, e );
		}

		public double Value
		{
			get
			{
				return this.Slider.Value;
			}

			set
			{
				Set = true;
				this.Slider.Value = value;
				Set = false;
			}
		}
	}
}
