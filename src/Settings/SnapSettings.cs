using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    /// <summary>
    /// The one set of snap settings that the menu, the snapping and the settings page share. They
    /// live in memory only. Each setter raises PropertyChanged with its own name, so bound controls
    /// follow every change, a reset included.
    /// </summary>
    public class SnapSettings : INotifyPropertyChanged
    {
        public static SnapSettings Instance { get; } = new SnapSettings();

        private SnapSettings()
        {
            ResetSettings();
        }

        bool _GlobalToggle, _SnapToEdges, _SnapToCenters, _SnapToWires;
        int _SnapToEdges_Distance, _SnapToCenters_Distance, _SnapToWires_Distance;
        Pen _SnapToEdges_Pen, _SnapToCenters_Pen, _SnapToWires_Pen;
        double _SnapRadius;

        public bool GlobalToggle { get { return _GlobalToggle; } set { Set(ref _GlobalToggle, value); } }
        public bool SnapToEdges { get { return _SnapToEdges; } set { Set(ref _SnapToEdges, value); } }
        public bool SnapToCenters { get { return _SnapToCenters; } set { Set(ref _SnapToCenters, value); } }
        public bool SnapToWires { get { return _SnapToWires; } set { Set(ref _SnapToWires, value); } }

        /// <summary>Thresholds in screen pixels.</summary>
        public int SnapToEdges_Distance { get { return _SnapToEdges_Distance; } set { Set(ref _SnapToEdges_Distance, value); } }
        public int SnapToCenters_Distance { get { return _SnapToCenters_Distance; } set { Set(ref _SnapToCenters_Distance, value); } }
        public int SnapToWires_Distance { get { return _SnapToWires_Distance; } set { Set(ref _SnapToWires_Distance, value); } }

        /// <summary>Pens the guides are drawn with.</summary>
        public Pen SnapToEdges_Pen { get { return _SnapToEdges_Pen; } set { Set(ref _SnapToEdges_Pen, value); } }
        public Pen SnapToCenters_Pen { get { return _SnapToCenters_Pen; } set { Set(ref _SnapToCenters_Pen, value); } }
        public Pen SnapToWires_Pen { get { return _SnapToWires_Pen; } set { Set(ref _SnapToWires_Pen, value); } }

        /// <summary>
        /// How far from the mouse, in canvas units, guides are looked for; positive infinity means
        /// no limit.
        /// </summary>
        public double SnapRadius { get { return _SnapRadius; } set { Set(ref _SnapRadius, value); } }

        /// <summary>Puts every setting back to its default through its setter.</summary>
        public void ResetSettings()
        {
            GlobalToggle = true;
            SnapToEdges = true;
            SnapToCenters = true;
            SnapToWires = true;
            SnapToEdges_Distance = 10;
            SnapToCenters_Distance = 10;
            SnapToWires_Distance = 10;
            SnapToEdges_Pen = new Pen(Color.DodgerBlue, 1);
            SnapToCenters_Pen = new Pen(Color.OrangeRed, 1);
            SnapToWires_Pen = new Pen(Color.ForestGreen, 1);
            SnapRadius = double.PositiveInfinity;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
