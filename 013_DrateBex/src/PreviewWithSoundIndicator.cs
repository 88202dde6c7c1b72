/*
 * Builds a preview control as a two-column grid. The left column holds a Viewbox that scales a
 * black image area, with the image and the mismatch rectangle stacked in it, plus the centred
 * overlay label and the bottom text line. The right column is sized to its content and holds the
 * 24-wide sound indicator. ImageRatio sizes the image area to 100 high and 100 times the ratio
 * wide, so the uniform Viewbox keeps that aspect at any size. A small label type shows a TimeSpan
 * through MakeTime each time its value is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;
using EvveVex;

namespace DrateBex
{
    /// <summary>
    /// An input's preview image with the signal label and the format-mismatch frame over it, a text
    /// line over both, and the sound level indicator at its right. ImageRatio is the image's
    /// width to height.
    /// </summary>
    public class PreviewWithSoundIndicator : Grid
    {
        public Image Image = new Image { Stretch = Stretch.Fill };
        public Label Overlay = new Label { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Hidden };
        public LeftTopRectangle NoMatchRectangle = new LeftTopRectangle { Visibility = Visibility.Hidden };
        public Label Text = new Label { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        public SoundIndicatorView Indicator = new SoundIndicatorView { Width = 24 };

        readonly Viewbox ImageBox = new Viewbox { Stretch = Stretch.Uniform };
        readonly Grid ImageArea = new Grid { Background = Brushes.Black };

        public PreviewWithSoundIndicator()
        {
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ImageArea.Children.Add(Image);
            ImageArea.Children.Add(NoMatchRectangle);
            ImageBox.Child = ImageArea;
            Children.Add(ImageBox);
            // Overlay and Text get no column, so they fall in column 0 and lie over the Viewbox
            // cell, not over the indicator.
            Children.Add(Overlay);
            Children.Add(Text);
            SetColumn(Indicator, 1);
            Children.Add(Indicator);
            // Set through the property so the image area gets its size at once: 4/3 gives 133.3 by
            // 100.
            ImageRatio = 4.0 / 3;
        }

        double _ImageRatio;
        public double ImageRatio
        {
            get { return _ImageRatio; }
            set
            {
                // The negated test also rejects NaN, because every comparison with NaN is false.
                // Zero, negative and infinite ratios are ignored, and the last valid one stays.
                if (!(value > 0) || double.IsInfinity(value)) return;
                _ImageRatio = value;
                // Only the proportion matters, since the uniform Viewbox scales the area to fit;
                // for example, 16/9 gives 177.8 by 100. The image fills it with Stretch.Fill, so
                // the picture takes this aspect whatever its own is.
                ImageArea.Width = 100 * value;
                ImageArea.Height = 100;
            }
        }

        /// <summary>Shows the text in the brush over the preview; null text hides it.</summary>
        public void ShowText(TransString text, Brush brush)
        {
            if (text == null)
            {
                Text.Visibility = Visibility.Collapsed;
                return;
            }
            Text.Foreground = brush ?? Brushes.White;
            // A new black brush with alpha 200 of 255 is made on each call, so the text sits on a
            // mostly dark band over the image.
            Text.Background = new SolidColorBrush(Color.FromArgb(200, 0, 0, 0));
            Text.Trans().Text = text;
            Text.Visibility = Visibility.Visible;
        }
    }

    /// <summary>A time shown as a timecode.</summary>
    public class TimeSpanIndicator : Label
    {
        public TimeSpanIndicator()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center;
            FontFamily = new FontFamily("Consolas");
            Value = TimeSpan.Zero;
        }

        TimeSpan _Value;
        public TimeSpan Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                // Content follows every set, including the constructor's zero, so the label shows
                // a zero time from the start.
                Content = value.MakeTime();
            }
        }
    }
}
