/*
 * Hosts the snap settings UI, binding it to the shared SnapSettings.Instance, and offers a button
 * that calls ResetSettings on that same object.
 */
using System.Windows;
using System.Windows.Controls;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    public partial class SnapSettingsControl : UserControl
    {
        public SnapSettingsControl()
        {
            InitializeComponent();
            DataContext = SnapSettings.Instance;
        }

        private void resetSettings_Click(object sender, RoutedEventArgs e)
        {
            SnapSettings.Instance.ResetSettings();
        }
    }
}
