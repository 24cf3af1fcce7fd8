// Stand-in for Grasshopper, the node editor that loads the plug-in and that no registry serves: the
// editor window, the menu and settings hooks and the plain controls, written from the plug-in's
// calls. See README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI
{
    /// <summary>
    /// The editor window: a main menu and a panel holding one canvas. Creating it announces the
    /// canvas, as the editor does when it makes one.
    /// </summary>
    public class GH_DocumentEditor : Form
    {
        public GH_DocumentEditor()
        {
            Text = "Grasshopper (stand-in)";
            ClientSize = new Size(900, 624);
            Canvas = new GH_Canvas { Dock = DockStyle.Fill };
            var panel = new Panel { Dock = DockStyle.Fill };
            panel.Controls.Add(Canvas);
            Controls.Add(panel);
            MainMenuStrip = new MenuStrip();
            Controls.Add(MainMenuStrip);
            Instances.DocumentEditor = this;
            Instances.OnCanvasCreated(Canvas);
        }

        public GH_Canvas Canvas { get; }

        public static event EventHandler<GH_MenuShortcutEventArgs> AggregateShortcutMenuItems;

        /// <summary>Collects the menu items that plug-ins offer for keyboard shortcuts.</summary>
        public static List<ToolStripMenuItem> ShortcutMenuItems()
        {
            var e = new GH_MenuShortcutEventArgs();
            AggregateShortcutMenuItems?.Invoke(null, e);
            return e.Items;
        }
    }

    public class GH_MenuShortcutEventArgs : EventArgs
    {
        public List<ToolStripMenuItem> Items { get; } = new List<ToolStripMenuItem>();

        public void AppendItem(ToolStripMenuItem item)
        {
            Items.Add(item);
        }
    }

    /// <summary>A settings page that the preferences window shows.</summary>
    public interface IGH_SettingFrontend
    {
        string Category { get; }
        string Name { get; }
        IEnumerable<string> Keywords { get; }
        Control SettingsUI();
    }

    public class GH_ColourSwatchEventArgs : EventArgs
    {
        public GH_ColourSwatchEventArgs(Color colour)
        {
            Colour = colour;
        }

        public Color Colour { get; }
    }

    /// <summary>Holds a colour and raises ColourChanged when it is set; it shows the colour.</summary>
    public class GH_ColourPicker : Control
    {
        public delegate void ColourChangedEventHandler(GH_ColourPicker sender, GH_ColourPickerEventArgs e);

        public event ColourChangedEventHandler ColourChanged;

        Color _colour;

        public Color Colour
        {
            get { return _colour; }
            set
            {
                _colour = value;
                Invalidate();
                ColourChanged?.Invoke(this, new GH_ColourPickerEventArgs(value));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            GH_GraphicsUtil.RenderColourIcon(e.Graphics, ClientRectangle, Colour);
        }
    }

    public class GH_ColourPickerEventArgs : EventArgs
    {
        public GH_ColourPickerEventArgs(Color colour)
        {
            Colour = colour;
        }

        public Color Colour { get; }
    }

    public static class GH_GraphicsUtil
    {
        public static void RenderColourIcon(Graphics graphics, Rectangle rectangle, Color colour)
        {
            using (var brush = new SolidBrush(colour))
                graphics.FillRectangle(brush, rectangle);
        }
    }

    public class GH_DoubleBufferedPanel : Panel
    {
        public GH_DoubleBufferedPanel()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>Holds a value and raises ValueChanged when it is set; the look properties are only kept.</summary>
    public class GH_Slider : Control
    {
        public delegate void ValueChangedEventHandler(object sender, GH_SliderEventArgs e);

        public event ValueChangedEventHandler ValueChanged;

        decimal _value;

        public decimal Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ValueChanged?.Invoke(this, new GH_SliderEventArgs(value, false));
            }
        }

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public string FormatMask { get; set; }
        public GH_SliderAccuracy Type { get; set; }
        public int DecimalPlaces { get; set; }
        public bool DrawControlBorder { get; set; }
        public bool DrawControlShadows { get; set; }
        public GH_SliderRailDisplay RailDisplay { get; set; }
        public GH_SliderTickDisplay TickDisplay { get; set; }
        public GH_SliderGripDisplay GripDisplay { get; set; }
        public Color ControlEdgeColour { get; set; }
        public Color ControlShadowColour { get; set; }
        public Color GripBottomColour { get; set; }
        public Color GripEdgeColour { get; set; }
        public Color GripTopColour { get; set; }
    }
}

namespace Grasshopper.GUI.Base
{
    public enum GH_SliderAccuracy { Integer }

    public enum GH_SliderRailDisplay { Filled }

    public enum GH_SliderTickDisplay { Simple }

    public enum GH_SliderGripDisplay { ShapeAndText }

    public class GH_SliderEventArgs : EventArgs
    {
        public GH_SliderEventArgs(decimal value, bool intermediate)
        {
            Value = value;
            Intermediate = intermediate;
        }

        public decimal Value { get; }
        public bool Intermediate { get; }
    }
}
