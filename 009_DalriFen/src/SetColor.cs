/*
 * Picks a background brush and a readable text brush for a color. Transparent gives no background
 * and the normal text brush. Any other color gets a frozen solid brush, and the inverted text
 * brush when the shared ColorSurface's SurfaceFunc is positive for that color. The surface is
 * built lazily, once, from fixed reference points and kept in a static field for all instances.
 */
using System.Windows.Media;
using System.Windows.Controls;
using Common;

namespace DalriFen
{
    public class SetColor
    {
        static ColorSurface Surf;
        /// <summary>
        /// Both text brushes are looked up in the application resources when the type is first
        /// used.
        /// </summary>
        static Brush Normal = (Brush)App.Current.FindResource("Brush_TextNormal");
        static Brush Inverted = (Brush)App.Current.FindResource("Brush_TextInverted");

        public Brush Background;
        public Brush Foreground;

        public SetColor(Color color)
        {
            if (Surf == null)
                MakeSurf();
            if (color == Colors.Transparent)
            {
                Background = null;
                Foreground = Normal;
            }
            else
            {
                // A new brush is built for each instance and frozen through Freezed.
                Background = new SolidColorBrush(color).Freezed();
                Foreground = Surf.SurfaceFunc(color) > 0 ? Inverted : Normal;
            }
        }

        void MakeSurf()
        {
            Surf = new ColorSurface
            {
                R = new ColorPoint(170, 0, 0, 0),
                G = new ColorPoint(0, 150, 0, 1),
                B = new ColorPoint(120, 120, 255, 2),
                RG = new ColorPoint(135, 135, 0, 2),
                GB = new ColorPoint(0, 140, 140, 0),
                RB = new ColorPoint(160, 0, 160, 1),
                RGB = new ColorPoint(130, 130, 130, 0),
            };
            // MakePlanes runs after all seven reference points are set, before any SurfaceFunc
            // call.
            Surf.MakePlanes();
        }

        public void Set(Control control)
        {
            control.Background = Background;
            control.Foreground = Foreground;
        }

        public void Set(TextBlock text)
        {
            text.Background = Background;
            text.Foreground = Foreground;
        }

        public static TextBlock TextBlock(string text,Color color)
        {
            TextBlock t = new TextBlock { Text = text };
            // Creates the block with the text, then applies the background and foreground chosen
            // for the color.
            new SetColor(color).Set(t);
            return t;
        }

    }
}
