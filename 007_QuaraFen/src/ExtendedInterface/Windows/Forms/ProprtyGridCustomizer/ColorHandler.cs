using System;

namespace ExtendedInterface.Windows.Forms.ProprtyGridCustomizer {
	/// <summary>
	/// Holds the two forms of a color that ColorChangedEventArgs carries.
	/// </summary>
	public class ColorHandler {
		/// <summary>
		/// Color as alpha, red, green and blue, each 0..255.
		/// </summary>
		public struct ARGB {
			public int Alpha;
			public int Red;
			public int Green;
			public int Blue;

			public ARGB(int A, int R, int G, int B) {
				Alpha = A;
				Red = R;
				Green = G;
				Blue = B;
			}
		}

		/// <summary>
		/// Color as alpha, hue, saturation and value.
		/// </summary>
		public struct HSV {
			public int Alpha;
			public int Hue;
			public int Saturation;
			public int Value;

			public HSV(int A, int H, int S, int V) {
				Alpha = A;
				Hue = H;
				Saturation = S;
				Value = V;
			}
		}
	}
}
