/*
 * Draws one level bar per channel and pairs the bars with a tick scale. SetLevels turns amplitudes
 * into decibels. OnRender then maps each channel to a bar height through Fill and to a colour
 * through BandBrush, using the thresholds from SetParameters. SoundIndicatorView docks the ticks
 * on the right and lets the bars fill the rest. It passes one verified parameter set to both, so
 * the bars and ticks share the same scale.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DrateBex
{
    /// <summary>
    /// Vertical level bars, one per channel, from -LowBound dB at the bottom to +ZeroTick dB at the
    /// top. Each bar is coloured by the band its level reaches (see SoundIndicator.Parameters).
    /// </summary>
    public class SoundIndicatorBars : FrameworkElement
    {
        /// <summary>
        /// Thresholds are positive dB counts below full scale. The fields start at the same values
        /// as Parameters.Default, with Zero at 0.
        /// </summary>
        int Red = 6, Yellow = 12, Green = 40, Blue = 60, Low = 60, Zero;
        double[] Decibels;

        public static Brush RedBrush = Brushes.Red;
        public static Brush YellowBrush = Brushes.Yellow;
        public static Brush GreenBrush = Brushes.Lime;
        public static Brush BlueBrush = Brushes.DodgerBlue;
        public static Brush LowBrush = Brushes.DarkBlue;
        public static Brush EmptyBrush = Brushes.Black;

        public void SetParameters(int red, int yellow, int green, int blue, int low, int zero = 0)
        {
            Red = red;
            Yellow = yellow;
            Green = green;
            Blue = blue;
            // Low of at least 1 keeps Fill's divisor, Low + Zero, positive as long as zero is not
            // negative.
            Low = Math.Max(low, 1);
            Zero = zero;
            InvalidateVisual();
        }

        public void SetParameters(SoundIndicator.Parameters p)
        {
            // p is a struct passed by value, so Verify clamps only this copy and not the caller's
            // value.
            p.Verify();
            SetParameters(p.Red, p.Yellow, p.Green, p.Blue, p.LowBound, p.ZeroTick);
        }

        /// <summary>Levels as amplitudes (1 is full scale); null shows no bars.</summary>
        public void SetLevels(double[] levels)
        {
            SetDecibels(levels == null ? null : Array.ConvertAll(levels, ToDecibels));
        }

        public static double ToDecibels(double level)
        {
            // A zero or negative amplitude gives negative infinity, which Fill turns into 0 and
            // BandBrush into LowBrush. For example, 0.5 gives about -6.02 dB.
            return level > 0 ? 20 * Math.Log10(level) : double.NegativeInfinity;
        }

        public void SetDecibels(double[] decibels)
        {
            Decibels = decibels;
            InvalidateVisual();
        }

        /// <summary>The brush of a level in dB.</summary>
        public Brush BandBrush(double db)
        {
            // Checked from the loudest band down. With the defaults, -3 dB is red, -20 green, -50
            // blue and -70 low.
            if (db > -Red) return RedBrush;
            if (db > -Yellow) return YellowBrush;
            if (db > -Green) return GreenBrush;
            if (db > -Blue) return BlueBrush;
            return LowBrush;
        }

        /// <summary>The part of the height a level in dB fills, 0..1.</summary>
        public double Fill(double db)
        {
            if (double.IsNaN(db)) return 0;
            // Linear from -Low to +Zero. With Low 60 and Zero 0, -15 dB fills (-15 + 60) / 60 =
            // 0.75; values outside the range clamp to 0 or 1, and negative infinity to 0.
            return Math.Max(0, Math.Min(1, (db + Low) / (Low + Zero)));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = RenderSize.Width, h = RenderSize.Height;
            dc.DrawRectangle(EmptyBrush, null, new Rect(0, 0, w, h));
            if (Decibels == null || Decibels.Length == 0) return;
            // Channels share the width equally. Each bar leaves 1 px on each side and is at least
            // 1 px wide.
            double bw = w / Decibels.Length;
            for (int i = 0; i < Decibels.Length; i++)
            {
                double fill = Fill(Decibels[i]) * h;
                // Bars grow up from the bottom edge, so the top of a bar is at h - fill. Channels
                // with an empty fill draw only the black background.
                if (fill > 0)
                    dc.DrawRectangle(BandBrush(Decibels[i]), null, new Rect(i * bw + 1, h - fill, Math.Max(bw - 2, 1), fill));
            }
        }
    }

    /// <summary>Level bars with their decibel ticks beside them.</summary>
    public class SoundIndicatorView : System.Windows.Controls.DockPanel
    {
        public SoundIndicatorBars Bars = new SoundIndicatorBars();
        public SoundIndicatorTicks Ticks = new SoundIndicatorTicks { Orientation = System.Windows.Controls.Orientation.Vertical };

        public SoundIndicatorView()
        {
            SetDock(Ticks, System.Windows.Controls.Dock.Right);
            Children.Add(Ticks);
            Children.Add(Bars);
            // Set in the constructor so the bars and ticks start on the same default scale.
            SetParameters(SoundIndicator.Parameters.Default);
        }

        public void SetParameters(SoundIndicator.Parameters p)
        {
            p.Verify();
            Bars.SetParameters(p);
            Ticks.SetParameters(p.LowBound, p.ZeroTick);
        }
    }
}
