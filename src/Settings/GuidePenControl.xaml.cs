/*
 * Edits a System.Drawing Pen through three bindable properties: colour, integer thickness and a
 * 0/1 dash flag. Setting the Value dependency property to a pen copies it into the backing fields
 * and raises PropertyChanged for all three, so bound controls refresh. Setting any of the three
 * properties writes straight back onto the same Pen object through UpdatePen. While UpdatePen
 * runs, _InternalChanges is raised so UpdateControls ignores any call made during that write. The
 * control is its own DataContext, so its XAML binds to these properties directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    public partial class GuidePenControl : UserControl, INotifyPropertyChanged
    {
        public GuidePenControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(Pen), typeof(GuidePenControl), new PropertyMetadata(null, new PropertyChangedCallback(DPChangedCallback)));


        private static void DPChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuidePenControl gpc = d as GuidePenControl;
            // Only a non-null new pen is mirrored; setting Value to null leaves the fields holding
            // the previous pen's values.
            if (gpc != null && e.Property == ValueProperty)
            {
                Pen pen = e.NewValue as Pen;
                if (pen != null)
                    gpc.UpdateControls(pen);
            }
        }

        #region Public properties

        /// <summary>
        /// True only while UpdatePen is changing Value, so UpdateControls skips reloading the
        /// fields during that window.
        /// </summary>
        bool _InternalChanges;

        Color _PenColor;

        /// <summary>
        /// Gets or sets the curve color.
        /// </summary>
        public Color PenColor
        {
            get { return _PenColor; }
            set { _PenColor = value; UpdatePen(); }
        }

        int _PenThickness;
        /// <summary>
        /// Gets or sets the curve thickness
        /// </summary>
        public int PenThickness
        {
            get { return _PenThickness; }
            set { _PenThickness = value; UpdatePen(); }
        }

        /// <summary>
        /// 1 means dashed; UpdatePen treats every other number as solid.
        /// </summary>
        int _PenDashed;

        /// <summary>
        /// Gets or sets wether the curve is dashed or not
        /// </summary>
        public int PenDashed
        {
            get { return _PenDashed; }
            set { _PenDashed = value; UpdatePen(); }
        }

        /// <summary> Pen represented by this control </summary>
        public Pen Value { get { return (Pen)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }


        #endregion

        #region Methods

        /// <summary>
        /// Mutates the existing Pen in place rather than assigning a new one, so SetValue is not
        /// called and the Value callback does not fire from here.
        /// </summary>
        void UpdatePen()
        {
            _InternalChanges = true;
            Value.Color = _PenColor;
            Value.Width = _PenThickness;
            // Only 1 maps to Custom; 0 or any other number gives Solid.
            Value.DashStyle = _PenDashed == 1 ? DashStyle.Custom : DashStyle.Solid;
            _InternalChanges = false;
        }

        /// <summary>
        /// Updates controls values with the specified pen
        /// </summary>
        public void UpdateControls(Pen pen)
        {
            if (!_InternalChanges)
            {
                _PenColor = pen.Color;
                // Width is truncated, so a pen of width 2.7 shows as thickness 2, and setting
                // PenThickness later writes 2 back onto the pen.
                _PenThickness = (int)pen.Width;
                // Any non-solid style, such as Dash or Dot, reads as 1, which UpdatePen would
                // later turn into Custom.
                _PenDashed = pen.DashStyle == DashStyle.Solid ? 0 : 1;

                // The fields were set directly, bypassing the setters, so UpdatePen does not run
                // here and these events are the only way bindings learn of the new values.
                OnPropertyChanged("PenColor");
                OnPropertyChanged("PenThickness");
                OnPropertyChanged("PenDashed");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary> INotifyPropertyChanged member </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> Property changed method </summary>
        /// <param name="name">Name of the property that has chanted</param>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
