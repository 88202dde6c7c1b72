/*
 * Event data carrying one color in two forms, ARGB and HSV, both set once by the constructor.
 */
using System;

namespace ExtendedInterface.Windows.Forms.ProprtyGridCustomizer {
	public class ColorChangedEventArgs : EventArgs {
		public ColorChangedEventArgs(ColorHandler.ARGB argb, ColorHandler.HSV HSV) {
			ARGB = argb;
			this.HSV = HSV;
		}

		public ColorHandler.ARGB ARGB { get; private set; }
		public ColorHandler.HSV HSV { get; private set; }
	}
}
