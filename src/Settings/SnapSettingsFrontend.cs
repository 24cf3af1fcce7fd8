using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Grasshopper.GUI;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    /// <summary>
    /// Hands the settings page to Grasshopper, which shows it among its preferences.
    /// </summary>
    public class SnapSettingsFrontend : IGH_SettingFrontend
    {
        public string Category => "SnappingGecko";

        public string Name => "Object snap";

        public IEnumerable<string> Keywords => new[] { "snap", "guide", "align" };

        public Control SettingsUI() => new ElementHost() { Child = new SnapSettingsControl(), AutoSize = true };
    }
}
