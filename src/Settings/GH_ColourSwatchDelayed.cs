/*
 * A Grasshopper panel that shows one colour and lets the user change it through a colour-picker
 * menu opened by a click, or by dragging colour data between controls as XML text. Picker changes
 * go through MenuColourChanged, and drops go through the Colour setter directly. The setter
 * repaints and raises ColourChanged only when the value actually differs. Each click builds a new
 * dropdown, and closing it raises ColourPickerClosed with whatever colour is current then. A
 * left-button drag serializes the colour into a GH_LooseChunk, and drops are accepted only when
 * the chunk holds a "Colour" item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;

namespace norneVik.Rhino.SnappingGecko.Settings
{
    public class GH_ColourSwatchDelayed : GH_DoubleBufferedPanel
    {
        public delegate void ColourChangedEventHandler(object sender, GH_ColourSwatchEventArgs e);

        public delegate void ColourPickerClosedEventHandler(object sender, GH_ColourSwatchEventArgs e);

        /// <summary>
        /// Initialised to HotPink in the constructor.
        /// </summary>
        private Color m_colour;

        /// <summary>
        /// Set only on a left or right press; MouseUp compares it exactly to tell a click from a
        /// drag, and MouseMove measures drag distance from it.
        /// </summary>
        private Point m_mouseDownPoint = default(Point);

        public Color Colour
        {
            get
            {
                return m_colour;
            }
            set
            {
                // Assigning an equal colour returns here, so re-picking or dropping the same
                // colour raises no ColourChanged and causes no repaint.
                if (m_colour == value)
                {
                    return;
                }
                m_colour = value;
                Invalidate();
                ColourChanged?.Invoke(this, new GH_ColourSwatchEventArgs(value));
            }
        }

        public event ColourChangedEventHandler ColourChanged;

        public event ColourPickerClosedEventHandler ColourPickerClosed;

        public GH_ColourSwatchDelayed()
        {
            MouseDown += GH_ColourSwatchDelayed_MouseDown;
            MouseUp += GH_ColourSwatchDelayed_MouseUp;
            DragDrop += GH_ColourSwatchDelayed_DragDrop;
            MouseMove += GH_ColourSwatchDelayed_MouseMove;
            DragEnter += GH_ColourSwatchDelayed_DragEnter;
            // Written to the field rather than the property, so no ColourChanged fires during
            // construction.
            m_colour = Color.HotPink;
            // Without this, WinForms raises neither DragEnter nor DragDrop on the panel.
            AllowDrop = true;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // A zero-sized panel has nothing to render, e.g. Width 0 returns here.
            if (Width < 1)
            {
                return;
            }
            if (Height < 1)
            {
                return;
            }
            try
            {
                // Any exception from rendering is swallowed, so a failure leaves the background
                // unpainted instead of breaking the paint cycle.
                GH_GraphicsUtil.RenderColourIcon(e.Graphics, ClientRectangle, Colour);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Left empty because all drawing happens in OnPaintBackground.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        private void GH_ColourSwatchDelayed_MouseDown(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Right:
                case MouseButtons.Left:
                    m_mouseDownPoint = e.Location;
                    break;
            }
        }

        private void GH_ColourSwatchDelayed_MouseUp(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Right:
                case MouseButtons.Left:
                    // Equality is exact, so any movement between press and release opens no menu:
                    // press at (5,5) and release at (6,5) does nothing.
                    if (m_mouseDownPoint == e.Location)
                    {
                        ToolStripDropDown toolStripDropDown = new ToolStripDropDown();
                        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(toolStripDropDown, "Colour");
                        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendColourPicker(toolStripDropDown, Colour, MenuColourChanged);
                        toolStripDropDown.Closed += Menu_Closed;
                        // Shown at the release point, in this control's coordinates.
                        toolStripDropDown.Show(this, e.Location);
                    }
                    break;
            }
        }

        /// <summary>
        /// ColourPickerClosed fires however the menu closes, carrying whatever colour is current at
        /// that moment. The menu is made anew on each click, so it is disposed once the close is
        /// done.
        /// </summary>
        private void Menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            ColourPickerClosed?.Invoke(this, new GH_ColourSwatchEventArgs(Colour));
            // BeginInvoke defers disposal until after the Closed event has finished, instead of
            // disposing the dropdown inside its own handler.
            BeginInvoke(new Action(((ToolStripDropDown)sender).Dispose));
        }

        private void GH_ColourSwatchDelayed_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int deltaX = Math.Abs(e.X - m_mouseDownPoint.X);
                int deltaY = Math.Abs(e.Y - m_mouseDownPoint.Y);
                // Press at (20,20), then move to (31,20): deltaX is 11, so a drag starts, whereas
                // (30,20) gives 10 and does not.
                if (deltaX > 10 || deltaY > 10)
                {
                    GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("DragDropData");
                    chunk.SetDrawingColor("Colour", Colour);
                    // The XML string is passed as the drag data, which is why the drop handlers
                    // read it back in the Text format.
                    DoDragDrop(chunk.Serialize_Xml(), DragDropEffects.Copy);
                }
            }
        }

        private void GH_ColourSwatchDelayed_DragEnter(object sender, DragEventArgs e)
        {
            // For non-text payloads, Effect keeps its initial value and the drop is refused.
            if (!e.Data.GetDataPresent(DataFormats.Text))
            {
                return;
            }
            try
            {
                string xmlCore = (string)e.Data.GetData(DataFormats.Text);
                GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("DragDropData");
                // Malformed XML throws here; the catch swallows it and leaves Effect as it was.
                chunk.Deserialize_Xml(xmlCore);
                if (chunk.ItemExists("Colour"))
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            catch (Exception)
            {
            }
        }

        private void GH_ColourSwatchDelayed_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.Text))
            {
                return;
            }
            try
            {
                string xmlCore = (string)e.Data.GetData(DataFormats.Text);
                GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("DragDropData");
                chunk.Deserialize_Xml(xmlCore);
                if (chunk.ItemExists("Colour"))
                {
                    // Assigned through the property, so the swatch repaints and ColourChanged
                    // fires only if the dropped colour differs.
                    Colour = chunk.GetDrawingColor("Colour");
                }
            }
            catch (Exception)
            {
            }
        }

        private void MenuColourChanged(GH_ColourPicker sender, GH_ColourPickerEventArgs e)
        {
            // Each picker change is applied immediately, so ColourChanged can fire many times
            // before ColourPickerClosed fires once.
            Colour = e.Colour;
        }
    }
}
