/*
 * Wraps a Grasshopper GH_ColourSwatchDelayed, hosted in the XAML element wfh, so a System.Drawing
 * colour can be bound in WPF. The Colour dependency property pushes each new value into the child
 * swatch, and when the child's picker closes its colour is copied back into Colour.
 */
using Grasshopper.GUI;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    /// <summary>
    /// same idea here but a wrapper for the GH_ColourSwatchDelayed custom control.
    /// </summary>
    public partial class WPFGH_ColourSwatch : UserControl
    {
        public WPFGH_ColourSwatch()
        {
            InitializeComponent();
            ChildSwatch = wfh.Child as GH_ColourSwatchDelayed;
            if (ChildSwatch != null)
            {
                ChildSwatch.ColourPickerClosed += new GH_ColourSwatchDelayed.ColourPickerClosedEventHandler(ChildSwatch_ColourPickerClosed);
                // Seeds the child with the property's current value, Green unless already set,
                // because the change callback does not run for a default value.
                ChildSwatch.Colour = Colour;
            }
        }

        public GH_ColourSwatchDelayed ChildSwatch { get; private set; }  // the child swatch holding the actual value

        public static readonly DependencyProperty ColourProperty =
            DependencyProperty.Register("Colour", typeof(Color),
                typeof(WPFGH_ColourSwatch),
                new PropertyMetadata(Color.Green, new PropertyChangedCallback(DPChangedCallback)));


        public Color Colour
        {
            set { SetValue(ColourProperty, value); }
            get { return (Color)GetValue(ColourProperty); }
        }


        private void ChildSwatch_ColourPickerClosed(object sender, GH_ColourSwatchEventArgs e)
        {
            // Only closing the picker updates Colour; this set then runs DPChangedCallback, which
            // writes the same colour back to the child.
            Colour = ChildSwatch.Colour;
        }

        private static void DPChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WPFGH_ColourSwatch instance = d as WPFGH_ColourSwatch;
            if (instance != null)
            {
                if (e.Property == ColourProperty)
                    instance.ChildSwatch.Colour = (Color)e.NewValue;
            }
        }
    }
}
