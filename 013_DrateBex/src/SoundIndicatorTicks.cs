/*
 * Draws a numbered tick scale along a WPF control's width or height, with tick rows on one side,
 * both sides or neither, as TickPlacement says. SetParameters sets how many units the scale spans
 * and where zero lies. MeasureOverride takes the full available length and a thickness sized from
 * sample label text. OnRender places one tick per unit, then thins ticks and labels until the
 * labels fit. Each pass rebuilds the pen and the guideline lists, which the Draw helpers fill with
 * every line position before they become the snapping guidelines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace DrateBex
{
    public class SoundIndicatorTicks : System.Windows.Controls.Control
    {
        public static readonly System.Windows.DependencyProperty OrientationProperty = System.Windows.DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(SoundIndicatorTicks), new
            System.Windows.FrameworkPropertyMetadata(System.Windows.Controls.Orientation.Horizontal,
            System.Windows.FrameworkPropertyMetadataOptions.AffectsMeasure | System.Windows.FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly System.Windows.DependencyProperty TickPlacementProperty = System.Windows.DependencyProperty.Register("TickPlacement", typeof(System.Windows.Controls.Primitives.TickPlacement), typeof(SoundIndicatorTicks), new
            System.Windows.FrameworkPropertyMetadata(System.Windows.Controls.Primitives.TickPlacement.None,
            System.Windows.FrameworkPropertyMetadataOptions.AffectsMeasure | System.Windows.FrameworkPropertyMetadataOptions.AffectsRender));


        [System.ComponentModel.Category("Common")]
        public System.Windows.Controls.Orientation Orientation
        {
            get
            {
                return (System.Windows.Controls.Orientation)this.GetValue(OrientationProperty);
            }
            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        [System.ComponentModel.Category("Common")]
        public System.Windows.Controls.Primitives.TickPlacement TickPlacement
        {
            get
            {
                return (System.Windows.Controls.Primitives.TickPlacement)this.GetValue(TickPlacementProperty);
            }
            set
            {
                this.SetValue(TickPlacementProperty, value);
            }
        }
        
        /// <summary>
        /// LowLevel is the number of units the scale spans, from 24 to 96. ZeroLevel, from 0 to
        /// LowLevel, is how many of those units lie to the right of zero or above it.
        /// </summary>
        private int LowLevel;
        private int ZeroLevel;
        private const int TickLength = 4;
        /// <summary>
        /// These hold the guideline positions collected during one OnRender and are handed to the
        /// snapping guidelines at its end.
        /// </summary>
        private DoubleCollection XLines;
        private DoubleCollection YLines;
        private Pen Pen;

        public SoundIndicatorTicks() : base()
        {
            // The default is a 96-unit scale with zero at the right or top end.
            this.SetParameters(96, 0);
        }

        public void SetParameters(int low, int zero)
        {
            // Clamping low to at least 24 keeps the divisions by LowLevel in OnRender away from
            // zero. ZeroLevel is clamped afterwards, against the already clamped LowLevel; for
            // example, SetParameters(120, 200) gives 96 and 96.
            this.LowLevel = Limit(low, 24, 96);
            this.ZeroLevel = Limit(zero, 0, this.LowLevel);
            // Only rendering reads these values, so invalidating the visual is enough and no new
            // measure is needed.
            this.InvalidateVisual();
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            // Under unbounded length the control asks for nothing rather than an infinite size.
            if ((this.Orientation == Orientation.Horizontal) ? double.IsPositiveInfinity(availableSize.Width) : double.IsPositiveInfinity(availableSize.Height))
            {
                return new System.Windows.Size();
            }

            Typeface tf = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            double extent;

            // marginD counts tick rows: 0 for None, 2 for Both and 1 for either single side. Each
            // row adds TickLength plus one pixel of gap to the thickness.
            int marginD = (this.TickPlacement == TickPlacement.None) ? 0 : (this.TickPlacement == TickPlacement.Both) ? 2 : 1;

            if (this.Orientation == Orientation.Horizontal)
            {
                // The horizontal thickness is the inked height of a sample label, plus 2 pixels,
                // plus the tick rows. A vertical scale uses the width of a two-digit sample
                // instead.
                extent = new FormattedText("-99", CultureInfo.InvariantCulture, this.FlowDirection, tf, this.FontSize, this.Foreground).Extent + 2 + marginD * (TickLength + 1);
                availableSize.Height = extent;
            }
            else
            {
                extent = new FormattedText("99", CultureInfo.InvariantCulture, this.FlowDirection, tf, this.FontSize, this.Foreground).Width + 2 + marginD * (TickLength + 1);
                availableSize.Width = extent;
            }
            return availableSize;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            // When the control is too small to hold a tick, nothing is drawn and the previous
            // guidelines stay in place.
            if (this.RenderSize.Width < TickLength || this.RenderSize.Height < TickLength) { return; }

            this.XLines = new DoubleCollection();
            this.YLines = new DoubleCollection();
            // A new pen on each render follows the current Foreground. Freezing it makes it
            // unmodifiable, which lets WPF render it more cheaply.
            this.Pen = new Pen(this.Foreground, 1);
            this.Pen.Freeze();

            Typeface tf = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

            if (this.Orientation == Orientation.Horizontal)
            {
                FormattedText fText = new FormattedText("+44", CultureInfo.InvariantCulture, this.FlowDirection, tf, this.FontSize, this.Foreground);
                // tickStep starts as pixels per unit, so at first there is one tick per unit and a
                // label every n = 3 ticks, 3 units apart.
                double tickStep = (this.RenderSize.Width - 1) / this.LowLevel;
                int n = 3;
                int step = 3;
                // When a label is wider than two unit steps, ticks drop to one per 3 units and
                // labels to every 2 ticks, 6 units apart.
                if (fText.Width > tickStep * 2) // derzajo sami do sebie
                {
                    tickStep *= 3;
                    n = 2;
                    step = 6;
                }
                // Tick spacing and label step then double together until the label fits in 1.3
                // tick steps or the step reaches 96. For example, a width of 289, LowLevel 96 and
                // a 20-pixel label give 3 pixels, then 9 with step 6, then 18 with step 12, where
                // 20 <= 23.4 stops the loop.
                while (fText.Width > tickStep * 1.3 && step < 96)
                {
                    tickStep *= 2;
                    step *= 2;
                }
                // The one-pixel floor keeps every loop below advancing, even when the step cap
                // stopped the doubling on a very short control.
                tickStep = Math.Max(tickStep, 1);
                // min is the x of zero, (Low - Zero) units from the left edge, so with ZeroLevel 0
                // zero sits on the last pixel column.
                double min = (this.RenderSize.Width - 1) * (this.LowLevel - this.ZeroLevel) / this.LowLevel;

                double textY = 1;
                double textH = this.RenderSize.Height - 1;

                if (this.TickPlacement == TickPlacement.TopLeft || this.TickPlacement == System.Windows.Controls.Primitives.TickPlacement.Both)
                {
                    textY += TickLength + 1;
                    textH -= TickLength + 1;

                    double x = min;
                    double y = 1;
                    // Ticks run outward from zero in both directions, so one always sits exactly
                    // at zero. The -0.1 and Width - 0.9 bounds let a tick that lands on the first
                    // or last column survive rounding.
                    while (x > -0.1)
                    {
                        this.Draw(dc, x, y, 1);
                        x -= tickStep;
                    }
                    x = min + tickStep;
                    while (x < this.RenderSize.Width - 0.9)
                    {
                        this.Draw(dc, x, y, 1);
                        x += tickStep;
                    }
                    this.YLines.Add(y);
                    this.YLines.Add(y + TickLength);
                }
                if (this.TickPlacement == TickPlacement.BottomRight || this.TickPlacement == TickPlacement.Both)
                {
                    textH -= TickLength + 1;

                    double x = min;
                    double y = this.RenderSize.Height - TickLength - 1;
                    while (x > -0.1)
                    {
                        this.Draw(dc, x, y, 1);
                        x -= tickStep;
                    }
                    x = min + tickStep;
                    while (x < this.RenderSize.Width - 0.9)
                    {
                        this.Draw(dc, x, y, 1);
                        x += tickStep;
                    }
                    this.YLines.Add(y);
                    this.YLines.Add(y + TickLength);
                }
                if (textH > 1)
                {
                    Rect rect = new Rect(0, textY, this.RenderSize.Width, textH);

                    double x = min;
                    int a = 0;
                    while (x > -0.1)
                    {
                        // Labels left of zero count down from 0 and carry the minus sign of the
                        // number, while those right of zero get an explicit plus. Passing textY as
                        // the centre makes the clamp in Draw pin each label to the top of the
                        // band.
                        this.Draw(dc, tf, a.ToString(), rect, new Point(x, textY));
                        x -= tickStep * n;
                        a -= step;
                    }
                    x = min + tickStep * n;
                    a = step;
                    while (x < this.RenderSize.Width - 0.9)
                    {
                        this.Draw(dc, tf, "+" + a.ToString(), rect, new Point(x, textY));
                        x += tickStep * n;
                        a += step;
                    }
                }
            }
            else
            {
                FormattedText fText = new FormattedText("99", CultureInfo.InvariantCulture, this.FlowDirection, tf, this.FontSize, this.Foreground);
                double tickStep = (this.RenderSize.Height - 1) / this.LowLevel;
                int n = 3;
                int step = 3;
                if (fText.Extent > tickStep * 2) // textyy sa navzajom derza
                {
                    tickStep *= 3;
                    n = 2;
                    step = 6;
                }
                while (fText.Extent > tickStep * 1.3 && step < 96)
                {
                    tickStep *= 2;
                    step *= 2;
                }
                tickStep = Math.Max(tickStep, 1);
                // Here min is measured from the top, ZeroLevel units down, so ZeroLevel 0 puts
                // zero on the first row.
                double min = (this.RenderSize.Height - 1) * this.ZeroLevel / this.LowLevel;

                double textX = 1;
                double textW = this.RenderSize.Width - 1;

                if (this.TickPlacement == TickPlacement.TopLeft || this.TickPlacement == TickPlacement.Both)
                {
                    textX += TickLength + 1;
                    textW -= TickLength + 1;

                    double x = 1;
                    double y = min;
                    // Ticks from zero downward are plain. Above zero, every n-th tick, where a
                    // label is drawn, uses kind 3, a cross.
                    while (y < this.RenderSize.Height - 0.9)
                    {
                        this.Draw(dc, x, y, 2);
                        y += tickStep;
                    }
                    y = min - tickStep;
                    int i = 1;
                    while (y > -0.1)
                    {
                        this.Draw(dc, x, y, (i % n == 0) ? 3 : 2);
                        y -= tickStep;
                        i++;
                    }
                    this.XLines.Add(x);
                    this.XLines.Add(x + TickLength);
                }
                if (this.TickPlacement == TickPlacement.BottomRight || this.TickPlacement == TickPlacement.Both)
                {
                    textW -= TickLength + 1;

                    double x = this.RenderSize.Width - TickLength - 1;
                    double y = min;
                    while (y < this.RenderSize.Height - 0.9)
                    {
                        this.Draw(dc, x, y, 2);
                        y += tickStep;
                    }
                    y = min - tickStep;
                    int i = 1;
                    while (y > -0.1)
                    {
                        this.Draw(dc, x, y, (i % n == 0) ? 3 : 2);
                        y -= tickStep;
                        i++;
                    }
                    this.XLines.Add(x);
                    this.XLines.Add(x + TickLength);
                }
                if (textW > 1)
                {
                    Rect rect = new Rect(textX, 0, textW, this.RenderSize.Height);

                    // The label x is the band's left edge for TopLeft, its right edge for
                    // BottomRight and its centre otherwise. The clamp in Draw turns those edges
                    // into left or right alignment.
                    double x = (this.TickPlacement == TickPlacement.TopLeft) ? textX : (this.TickPlacement == TickPlacement.BottomRight) ? textX + textW : textX + textW / 2;
                    double y = min;
                    int a = 0;
                    // Labels on both sides of zero are unsigned and count up from it by step.
                    while (y > -0.1)
                    {
                        this.Draw(dc, tf, a.ToString(), rect, new Point(x, y));
                        y -= tickStep * n;
                        a += step;
                    }
                    y = min + tickStep * n;
                    a = step;
                    while (y < this.RenderSize.Height - 0.9)
                    {
                        this.Draw(dc, tf, a.ToString(), rect, new Point(x, y));
                        y += tickStep * n;
                        a += step;
                    }
                }
            }

            this.VisualXSnappingGuidelines = this.XLines;
            this.VisualYSnappingGuidelines = this.YLines;
        }

        /// <summary>
        /// Clamps v into min..max. If min exceeds max, min wins, which the text helper relies on
        /// when a label is wider than its band.
        /// </summary>
        private int Limit(int v, int min, int max) { return Math.Max(min, Math.Min(max, v)); }
        private double Limit(double v, double min, double max) { return Math.Max(min, Math.Min(max, v)); }

        private void Draw(DrawingContext dc, Typeface tf, string text, Rect rect, Point point)
        {
            FormattedText fText = new FormattedText(text, CultureInfo.InvariantCulture, this.FlowDirection, tf, this.FontSize, this.Foreground);
            // The label is centred on point and then kept inside rect.
            point = new Point(
                Limit(point.X - fText.Width / 2, rect.Left, rect.Right - fText.Width),
                Limit(point.Y - fText.Extent / 2, rect.Top, rect.Bottom - fText.Extent));
            // The origin is shifted so that the top of the inked glyphs, not of the layout box,
            // lands at point.Y, matching the Extent-based clamp.
            dc.DrawText(fText, new Point(point.X, point.Y + fText.Extent - fText.OverhangAfter - fText.Height));
        }

        /// <summary>
        /// Kind 1 draws a vertical tick for a horizontal scale, kind 2 a horizontal tick, and any
        /// other kind a horizontal tick crossed by a short vertical bar.
        /// </summary>
        private void Draw(DrawingContext dc, double x, double y, int kind)
        {
            if (kind == 1)
            {
                // The half-pixel offset centres the 1-pixel pen on a pixel column, while the
                // guideline records the unshifted x.
                dc.DrawLine(this.Pen, new Point(x + 0.5, y), new Point(x + 0.5, y + TickLength));
                this.XLines.Add(x);
            }
            else
            {
                dc.DrawLine(this.Pen, new Point(x, y + 0.5), new Point(x + TickLength, y + 0.5));

                if (kind == 2)
                {
                    this.YLines.Add(y);
                }
                else
                {
                    // Shifting by 1.5 centres the TickLength-long bar on the horizontal tick, so
                    // it runs from y - 1.5 to y + 2.5 at x + 2.
                    y -= 1.5;
                    x += 1.5;
                    dc.DrawLine(this.Pen, new Point(x + 0.5, y), new Point(x + 0.5, y + TickLength));
                    this.YLines.Add(y);
                }
            }
        }
    }
}
