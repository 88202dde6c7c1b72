using System.Windows;
using System.Windows.Media;

namespace DrateBex
{/// <summary>
/// ErrorImage.Instance is an image of a gray rectangle with silver diagonals, indicating image absence.
/// </summary>
    public static class ErrorImage
    {
        static ImageSource _ErrImage;

        /// <summary>
        /// Instance is an image of a gray rectangle with silver diagonals, indicating image absence.
        /// </summary>
        public static ImageSource Instance
        {
            get
            {
                // The image is built once on first use and frozen, so every caller shares the same
                // read-only 800x600 picture.
                if (_ErrImage == null)
                {
                    const int dx = 800;
                    const int dy = 600;
                    
                    var dg = new DrawingGroup();

                    dg.Children.Add(new GeometryDrawing(Brushes.Gray, null, new RectangleGeometry(new Rect(0, 0, dx, dy))));
                    
                    var pen = new Pen(Brushes.Silver, 10);
                    
                    dg.Children.Add(new GeometryDrawing(null, pen, new LineGeometry(new Point(0, 0),  new Point(dx, dy))));
                    dg.Children.Add(new GeometryDrawing(null, pen, new LineGeometry(new Point(dx,0),  new Point(0, dy))));
                    // Freezing makes the drawing read-only and usable from threads other than the
                    // one that created it.
                    dg.Freeze();
                    _ErrImage = new DrawingImage(dg);
                    _ErrImage.Freeze();
                }
                return _ErrImage;
            }
        }
    }
}
