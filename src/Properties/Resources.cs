using System.Drawing;

namespace norneVik.Rhino.SnappingGecko.Properties
{
    /// <summary>
    /// The plug-in's resources, read from the files embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The 24x24 icon; the file is a blank placeholder.
        /// </summary>
        internal static Bitmap SG_Icon => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("norneVik.Rhino.SnappingGecko.Properties.SG_Icon.png"));
    }
}
