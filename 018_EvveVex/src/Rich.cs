/*
 * Attaches images, a highlight background and key gestures to WPF elements through attached
 * properties. Each extension setter stores its value and rebuilds the look at once. ShowImage
 * wraps a ContentControl's content in an ImageHost beside an image that MakeImage builds, and
 * rewraps whenever the Content changes. KeyGestureList keeps weak references to buttons with
 * gestures, and a class handler on PreviewKeyDown of every Window clicks the first matching button
 * of that window. Geometries, Bullets and ExTooltip build frozen shapes, a padlock image and a
 * tooltip panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EvveVex
{
    /// <summary>
    /// Looks of buttons and labels: an image before their content (an image source, a geometry
    /// drawn in the text colour, or an element) at a set size; an "alt checked" highlight; the
    /// background shown while not highlighted; a key gesture that clicks the button.
    /// </summary>
    public static class Rich
    {
        // The background of an element that is alt checked
        public static Brush AltCheckedBrush = Brushes.LimeGreen;

        public static readonly DependencyProperty ImageContentProperty = DependencyProperty.RegisterAttached("ImageContent", typeof(object), typeof(Rich));
        /// <summary>
        /// NaN is the default width and height, so the Path or Image that MakeImage makes sizes
        /// itself until a size is set.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.RegisterAttached("ImageWidth", typeof(double), typeof(Rich), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.RegisterAttached("ImageHeight", typeof(double), typeof(Rich), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty IsAltCheckedProperty = DependencyProperty.RegisterAttached("IsAltChecked", typeof(bool), typeof(Rich));
        public static readonly DependencyProperty ApplyBrushProperty = DependencyProperty.RegisterAttached("ApplyBrush", typeof(Brush), typeof(Rich));
        public static readonly DependencyProperty KeyGestureProperty = DependencyProperty.RegisterAttached("KeyGesture", typeof(KeyGesture), typeof(Rich));

        public static void SetImageContent(this FrameworkElement element, object image)
        {
            element.SetValue(ImageContentProperty, image);
            ShowImage(element);
        }

        public static object GetImageContent(this FrameworkElement element)
        {
            return element.GetValue(ImageContentProperty);
        }

        public static void SetImageWidth(this FrameworkElement element, double width)
        {
            element.SetValue(ImageWidthProperty, width);
            ShowImage(element);
        }

        public static void SetImageHeight(this FrameworkElement element, double height)
        {
            element.SetValue(ImageHeightProperty, height);
            ShowImage(element);
        }

        // The image stands before the element's content, which the caller still sets as before
        private static void ShowImage(FrameworkElement element)
        {
            var control = element as ContentControl;
            // Setting control.Content below fires the Content change handler, which calls
            // ShowImage again; the static flag turns that nested call away, and the finally block
            // clears it even when MakeImage throws.
            if (control == null || _showing)
                return;
            object image = element.GetValue(ImageContentProperty);
            var host = control.Content as ImageHost;
            _showing = true;
            try
            {
                // With no image the wrapping is undone: the content inside the host goes back to
                // be the control's own content.
                if (image == null)
                {
                    if (host != null)
                        control.Content = host.Take();
                    return;
                }
                if (host == null)
                {
                    // The content of an earlier host leaves it, since it may be set again
                    var last = (ImageHost)control.GetValue(HostProperty);
                    // HostProperty remembers the control's first host, so the Content change
                    // handler is added only once per control; later rewraps, after the caller
                    // replaces the host with new content, only empty the old host.
                    if (last != null)
                        last.Take();
                    else
                        DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl))
                            .AddValueChanged(control, (s, e) => ShowImage(control));
                    object content = control.Content;
                    // The content is read, then replaced by the host, and only then put into the
                    // inner presenter, so it has one parent at a time.
                    control.Content = host = new ImageHost();
                    host.Inner.Content = content;
                    control.SetValue(HostProperty, host);
                }
                // The image element is made again on each call, so changing the width or height
                // alone rebuilds it at the new size.
                host.Image.Content = MakeImage(image, (double)element.GetValue(ImageWidthProperty), (double)element.GetValue(ImageHeightProperty));
            }
            finally
            {
                _showing = false;
            }
        }

        private static bool _showing;
        private static readonly DependencyProperty HostProperty = DependencyProperty.RegisterAttached("Host", typeof(object), typeof(Rich));

        // The image and the content side by side
        private class ImageHost : StackPanel
        {
            public readonly ContentPresenter Image = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
            public readonly ContentPresenter Inner = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };

            public ImageHost()
            {
                Orientation = Orientation.Horizontal;
                Children.Add(Image);
                Children.Add(Inner);
            }

            public object Take()
            {
                object content = Inner.Content;
                Inner.Content = null;
                return content;
            }
        }

        // The element that shows the image
        internal static object MakeImage(object image, double width, double height)
        {
            var geometry = image as Geometry;
            if (geometry != null)
            {
                var path = new Path { Data = geometry, Stretch = Stretch.Uniform, Width = width, Height = height };
                // The fill follows the Foreground of the nearest Control above the path, so a
                // geometry takes the text colour of the button or label it sits in.
                path.SetBinding(Shape.FillProperty, new Binding("Foreground") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Control), 1) });
                return path;
            }
            var drawing = image as Drawing;
            // A Drawing is wrapped as an image source; anything that is neither Geometry, Drawing
            // nor ImageSource, such as an element, is returned as it is and shown directly.
            var source = drawing != null ? new DrawingImage(drawing) : image as ImageSource;
            if (source != null)
                return new Image { Source = source, Stretch = Stretch.Uniform, Width = width, Height = height };
            return image;
        }

        public static void SetIsAltChecked(this FrameworkElement element, bool value)
        {
            element.SetValue(IsAltCheckedProperty, value);
            ShowBackground(element);
        }

        public static bool GetIsAltChecked(this FrameworkElement element)
        {
            return (bool)element.GetValue(IsAltCheckedProperty);
        }

        public static void SetApplyBrush(this FrameworkElement element, Brush brush)
        {
            element.SetValue(ApplyBrushProperty, brush);
            ShowBackground(element);
        }

        private static void ShowBackground(FrameworkElement element)
        {
            // An alt checked element shows AltCheckedBrush whatever ApplyBrush holds; clearing the
            // check puts back the ApplyBrush value, which is null where none was set. The
            // background is set on the element that Trans returns.
            element.Trans().Background = element.GetIsAltChecked() ? AltCheckedBrush : (Brush)element.GetValue(ApplyBrushProperty);
        }

        // The key gesture clicks the button while its window is active
        public static void SetKeyGesture(this ButtonBase button, KeyGesture gesture)
        {
            button.SetValue(KeyGestureProperty, gesture);
            // The first Add runs KeyGestureList's static constructor, which registers the window
            // key handler.
            KeyGestureList.Add(button);
        }

        public static KeyGesture GetKeyGesture(this ButtonBase button)
        {
            return (KeyGesture)button.GetValue(KeyGestureProperty);
        }
    }

    /// <summary>
    /// The buttons that have key gestures. A gesture pressed in a window clicks its visible,
    /// enabled button there, with Source as the click's original source.
    /// </summary>
    public static class KeyGestureList
    {
        // The original source of the clicks that key gestures make
        public static readonly object Source = new object();
        private static readonly List<WeakReference<ButtonBase>> Buttons = new List<WeakReference<ButtonBase>>();

        static KeyGestureList()
        {
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(KeyDown));
        }

        internal static void Add(ButtonBase button)
        {
            // Dead references and any earlier entry for this button are dropped, so setting a
            // gesture twice keeps one entry, moved to the end.
            Buttons.RemoveAll(w => { ButtonBase b; return !w.TryGetTarget(out b) || b == button; });
            Buttons.Add(new WeakReference<ButtonBase>(button));
        }

        private static void KeyDown(object sender, KeyEventArgs e)
        {
            // A copy is walked, since a Click handler may set a gesture and so change the list
            // during the loop.
            foreach (WeakReference<ButtonBase> reference in Buttons.ToArray())
            {
                ButtonBase button;
                // sender is the window whose key event runs the handler, so a gesture clicks only
                // buttons in that window; hidden or disabled buttons are passed over.
                if (!reference.TryGetTarget(out button) || !button.IsVisible || !button.IsEnabled || Window.GetWindow(button) != sender)
                    continue;
                KeyGesture gesture = button.GetKeyGesture();
                // The first match in list order wins and marks the key handled, so two buttons
                // with the same gesture in one window click only the earlier one.
                if (gesture != null && gesture.Matches(null, e))
                {
                    e.Handled = true;
                    // Source as original source lets a Click handler tell a gesture's click from a
                    // mouse click.
                    button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, Source));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Shapes used as images; the caller's brush or the text colour fills them.
    /// </summary>
    public static class Geometries
    {
        /// <summary>
        /// A plus in a 10 by 10 box, its arms 2 wide running from 4 to 6.
        /// </summary>
        public static readonly Geometry Plus = MakeFilled(new Point(4, 0), new Point(6, 0), new Point(6, 4), new Point(10, 4), new Point(10, 6),
            new Point(6, 6), new Point(6, 10), new Point(4, 10), new Point(4, 6), new Point(0, 6), new Point(0, 4), new Point(4, 4));

        public static readonly Geometry Minus = MakeFilled(new Point(0, 4), new Point(10, 4), new Point(10, 6), new Point(0, 6));

        // A closed, filled polygon through the points
        public static Geometry MakeFilled(params Point[] points)
        {
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // The figure is filled and closed, so the last point joins back to the first; an
                // empty array throws, as points[0] does not exist.
                context.BeginFigure(points[0], true, true);
                context.PolyLineTo(points.Skip(1).ToList(), true, false);
            }
            // Frozen, so the one static geometry can be shared by many paths and threads and
            // cannot be changed.
            geometry.Freeze();
            return geometry;
        }
    }

    /// <summary>
    /// Small marks shown as images in lists.
    /// </summary>
    public static class Bullets
    {
        // A padlock
        public static readonly ImageSource Lock = MakeLock();

        private static ImageSource MakeLock()
        {
            var group = new GeometryGroup();
            // The body spans x 1 to 11 and y 7 to 15; the shackle polygon above it is an arch 1.5
            // thick, outside 3 to 9, inside 4.5 to 7.5, standing from y 2 down to the body's top.
            group.Children.Add(new RectangleGeometry(new Rect(1, 7, 10, 8)));
            group.Children.Add(Geometries.MakeFilled(new Point(3, 7), new Point(3, 2), new Point(9, 2), new Point(9, 7), new Point(7.5, 7),
                new Point(7.5, 3.5), new Point(4.5, 3.5), new Point(4.5, 7)));
            // The pen is null, so the padlock is filled only, with no outline.
            var image = new DrawingImage(new GeometryDrawing(Brushes.DarkGoldenrod, null, group));
            image.Freeze();
            return image;
        }
    }

    /// <summary>
    /// A tool tip of several texts, empty ones left out, with lines between them.
    /// </summary>
    public static class ExTooltip
    {
        public static object Make(IEnumerable<string> texts)
        {
            var panel = new StackPanel();
            foreach (string text in texts.Where(t => !string.IsNullOrWhiteSpace(t)))
            {
                if (panel.Children.Count > 0)
                    panel.Children.Add(new Separator());
                panel.Children.Add(new TextBlock { Text = text });
            }
            // Null where every text is blank, so no tooltip is shown; texts "A", "" and "B" give
            // A, a separator and B.
            return panel.Children.Count == 0 ? null : panel;
        }
    }
}
