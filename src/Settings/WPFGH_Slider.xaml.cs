/*
 * Wraps a Grasshopper GH_Slider hosted in the XAML element wfh so WPF can bind its float Value and
 * decimal Minimum and Maximum. Changes to those dependency properties are pushed into the child
 * slider by DPChangedCallback, while the child's ValueChanged events are copied back into Value
 * once a drag ends. _InternalChanges is raised during that copy so the callback does not write the
 * same value back to the child. With InfinityEnd set, the top position stands for positive
 * infinity: reaching Maximum stores float.PositiveInfinity in Value and labels the grip
 * "Infinity", and an infinite Value puts the grip at Maximum.
 */
using Grasshopper.GUI;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    /// <summary>
    /// same idea here but a wrapper for the WInForms grasshopper slider control.
    /// </summary>
    public partial class WPFGH_Slider : UserControl
    {
        /// <summary>
        /// Adding guard flags to prevent event bouncing.
        /// </summary>
        bool _InternalChanges;

        public WPFGH_Slider()
        {
            InitializeComponent();
            ChildSlider = wfh.Child as GH_Slider;
            if (ChildSlider != null)
            {
                ChildSlider.ValueChanged += new GH_Slider.ValueChangedEventHandler(Slider_ValueChanged);

                // this are defaults here since it seems the child sliders cant be modified using xaml
                ChildSlider.ControlEdgeColour = System.Drawing.SystemColors.ControlText;
                // Alpha 30 on black gives a faint translucent shadow.
                ChildSlider.ControlShadowColour = Color.FromArgb(30, 0, 0, 0);
                // Configures the child for whole-number steps with no decimals shown.
                ChildSlider.Type = Grasshopper.GUI.Base.GH_SliderAccuracy.Integer;
                ChildSlider.DecimalPlaces = 0;
                ChildSlider.DrawControlBorder = true;
                ChildSlider.DrawControlShadows = true;
                ChildSlider.RailDisplay = Grasshopper.GUI.Base.GH_SliderRailDisplay.Filled;
                ChildSlider.TickDisplay = Grasshopper.GUI.Base.GH_SliderTickDisplay.Simple;
                // Plain number on the grip; Slider_ValueChanged swaps this mask for "Infinity" and
                // back when InfinityEnd is on.
                ChildSlider.FormatMask = "{0}";
                ChildSlider.GripBottomColour = System.Drawing.SystemColors.Window;
                ChildSlider.GripDisplay = Grasshopper.GUI.Base.GH_SliderGripDisplay.ShapeAndText;
                ChildSlider.GripEdgeColour = System.Drawing.SystemColors.ControlText;
                ChildSlider.GripTopColour = System.Drawing.SystemColors.Window;
            }
        }

        /// <summary>
        /// Defaults are Value 0, Maximum 1 and Minimum 0; the callback does not run for defaults,
        /// so these reach the child only once a binding or setter changes them.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(float),
                typeof(WPFGH_Slider),
                new PropertyMetadata(0f, new PropertyChangedCallback(DPChangedCallback)));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(decimal),
                typeof(WPFGH_Slider),
                new PropertyMetadata(decimal.One, new PropertyChangedCallback(DPChangedCallback)));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(decimal),
                typeof(WPFGH_Slider),
                new PropertyMetadata(decimal.Zero, new PropertyChangedCallback(DPChangedCallback)));

        /// <summary>
        /// Read only when the child reports a change, in Slider_ValueChanged.
        /// </summary>
        public static readonly DependencyProperty InfinityEndProperty =
            DependencyProperty.Register("InfinityEnd", typeof(bool),
                typeof(WPFGH_Slider),
                new PropertyMetadata(false, new PropertyChangedCallback(DPChangedCallback)));

        // the child slider holding the actual value
        public GH_Slider ChildSlider { get; private set; }

        public float Value
        {
            set { SetValue(ValueProperty, value); }
            get { return (float)GetValue(ValueProperty); }
        }

        public decimal Maximum
        {
            set { SetValue(MaximumProperty, value); }
            get { return (decimal)GetValue(MaximumProperty); }
        }

        public decimal Minimum
        {
            set { SetValue(MinimumProperty, value); }
            get { return (decimal)GetValue(MinimumProperty); }
        }

        public bool InfinityEnd
        {
            set { SetValue(InfinityEndProperty, value); }
            get { return (bool)GetValue(InfinityEndProperty); }
        }

        /// <summary>
        /// Use this method to sync the value representation upon 
        /// loading circuit parameter values.
        /// </summary>
        /// <param name="value"></param>
        public void UpdateSliderValue(float value)
        {
            // Skipped while Slider_ValueChanged is storing the child's own value, which would
            // otherwise be written straight back to it.
            if (!_InternalChanges)
            {
                if (float.IsInfinity(value))  // for the infinity case the value has to be max.
                {
                    // An infinite float cannot be cast to decimal, so it is shown as the maximum
                    // instead.
                    ChildSlider.Value = ChildSlider.Maximum;
                    return;
                }
                // The float to decimal cast keeps about seven significant digits, so 0.1f becomes
                // 0.1m rather than the float's exact binary value.
                ChildSlider.Value = (decimal)value;
            }
        }

        private static void DPChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WPFGH_Slider instance = d as WPFGH_Slider;
            if (instance != null)
            {
                if (e.Property == ValueProperty)
                {
                    // still values have to be cast to the proper type, 
                    // bound objects on the child slider do not use dependency properties, so the automatic cast will no work
                    instance.UpdateSliderValue((float)e.NewValue);
                }
                else if (e.Property == MaximumProperty)
                {
                    // Range changes go straight to the child; the current Value is not re-sent
                    // here.
                    instance.ChildSlider.Maximum = (decimal)e.NewValue;
                }
                else if (e.Property == MinimumProperty)
                {
                    instance.ChildSlider.Minimum = (decimal)e.NewValue;
                }

            }
        }

        private void Slider_ValueChanged(object sender, Grasshopper.GUI.Base.GH_SliderEventArgs e)
        {
            GH_Slider slider = sender as GH_Slider;
            if (slider != null)
            {
                // Intermediate events arrive during a drag; only the final one updates Value, so
                // bindings see one change per drag rather than one per mouse move.
                if (!e.Intermediate)
                {
                    _InternalChanges = true;
                    // The flag makes the resulting DPChangedCallback skip UpdateSliderValue, so
                    // the child is not set again from inside its own event.
                    Value = (float)e.Value;  // see above, we have to cast, the child slider does not use dependency properties.
                    _InternalChanges = false;
                }

                if (InfinityEnd)
                {
                    // Example: with Minimum 0 and Maximum 10, releasing the grip at 10 stores
                    // PositiveInfinity, while releasing at 9 stores 9 and restores the plain mask.
                    if (slider.Value == slider.Maximum)
                    {
                        _InternalChanges = true;
                        if (!e.Intermediate)
                        {
                            // On release Value was just set to the numeric maximum above and is
                            // overwritten here; intermediate events at the end change only the
                            // label.
                            Value = float.PositiveInfinity;
                        }
                        _InternalChanges = false;
                        // Returning skips the mask reset below, so the Infinity label stays while
                        // the grip sits at Maximum.
                        slider.FormatMask = "Infinity";
                        return;
                    }

                    slider.FormatMask = "{0}";
                }
            }
        }
    }
}
