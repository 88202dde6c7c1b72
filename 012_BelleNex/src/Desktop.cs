using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

/// <summary> Provides information about th desktop </summary>
public static class Desktop
{
    private static bool isInitialized = false;
    private static Size dpiFactor = new Size(1.0, 1.0);

    /// <summary> Gets the working areas of all screens </summary>
    public static IEnumerable<Rect> WorkingAreas
    {
        get
        {
            // Re-reads the screens on every enumeration and divides each bound by the factor
            // from TryInitialize, 1.0 until then; factor 1.5 turns Left 150 into 100.
            return System.Linq.Enumerable.Select(System.Windows.Forms.Screen.AllScreens,
                screen => new Rect(
                    screen.WorkingArea.Left / dpiFactor.Width,
                    screen.WorkingArea.Top / dpiFactor.Height,
                    screen.WorkingArea.Width / dpiFactor.Width,
                    screen.WorkingArea.Height / dpiFactor.Height));
        }
    }

    /// <summary> Initializes this class helper based on a visual, providing DPI information </summary>
    public static void TryInitialize(Visual visual)
    {
        if (isInitialized)
            return;

        var source = PresentationSource.FromVisual(visual);
        // Returning without setting isInitialized lets a later call retry.
        if (source == null)
            return;

        var target = source.CompositionTarget;
        if (target == null)
            return;

        var transform = target.TransformToDevice;
        dpiFactor = new Size(transform.M11, transform.M22);

        isInitialized = true;
    }

    /// <summary> Determines whether the given window position is visible inside any screen </summary>
    public static bool IsLocationValid(Rect windowRectangle)
    {
        var minVisibleArea = new Size(10, 10) ;
        foreach (Rect workingArea in WorkingAreas)
        {
            // No overlap gives Rect.Empty, whose negative-infinite size fails both checks.
            var intersection = Rect.Intersect(windowRectangle, workingArea);

            // The 10x10 must fall on one screen; overlaps on separate screens are not summed.
            if (intersection.Width >= minVisibleArea.Width &&
                intersection.Height >= minVisibleArea.Height)
                return true;
        }

        return false;
    }
}
