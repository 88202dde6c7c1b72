using System.Globalization;
using System.Resources;

namespace Forward4Skype.Properties
{
    /// <summary>
    /// The built-in title project templates (Properties/Resources.resx).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("Forward4Skype.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        /// <summary>Two participants side by side.</summary>
        internal static byte[] _2x1 => (byte[])ResourceManager.GetObject("_2x1", Culture);

        /// <summary>Up to four participants, two by two.</summary>
        internal static byte[] square => (byte[])ResourceManager.GetObject("square", Culture);

        /// <summary>Up to six participants, two wide and three high.</summary>
        internal static byte[] _2x3 => (byte[])ResourceManager.GetObject("_2x3", Culture);
    }
}
