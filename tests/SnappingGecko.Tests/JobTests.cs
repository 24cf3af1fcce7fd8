/*
 * Integration tests that start the example editor with the plug-in loaded and drive its canvas by
 * calling the canvas's protected mouse and key handlers through reflection. Settings are reset
 * before each start because the plug-in reads the shared SnapSettings singleton when it loads, as
 * the restart in the load test shows. The assertions check the menu, which interaction a press
 * installs, where moved or resized objects come to rest, and the guides drawn while a snap holds.
 * Parallel runs are disabled because every test shares that singleton and the editor's global
 * instances.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using norneVik.Rhino.SnappingGecko;
using norneVik.Rhino.SnappingGecko.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace norneVik.Rhino.SnappingGecko.Tests
{
    /// <summary>
    /// Each test opens the example's editor, with the plug-in loaded as the host loads it, and
    /// drives the canvas's own mouse events. Zoom is 1, so pixels and canvas units agree.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Reassigned when a test restarts the editor, so the helpers always act on the newest
        /// canvas.
        /// </summary>
        GH_Canvas canvas;

        public JobTests()
        {
            // Runs before Start so that each test's editor loads with the default settings.
            SnapSettings.Instance.ResetSettings();
            canvas = SnappingGeckoExample.Program.Start().Canvas;
        }

        /// <summary>
        /// Single throws if no object has the name or if two do.
        /// </summary>
        IGH_DocumentObject Object(string name) => canvas.Document.Objects.Single(o => o.Name == name);

        /// <summary>
        /// The plug-in's menu is expected as the first entry of the editor's main menu strip.
        /// </summary>
        ToolStripMenuItem Menu => (ToolStripMenuItem)Instances.DocumentEditor.MainMenuStrip.Items[0];

        ToolStripMenuItem Item(string text) => Menu.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == text);

        /// <summary>
        /// The handlers are protected members of Control, so reflection finds them by name;
        /// invoking the virtual method runs the canvas's own override.
        /// </summary>
        void Raise(string handler, object args) =>
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(canvas, new[] { args });

        MouseEventArgs Left(int x, int y) => new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);

        void Mouse(string handler, int x, int y) => Raise(handler, Left(x, y));

        /// <summary>
        /// One move carries the whole offset, so the snap judges only the final position before the
        /// release.
        /// </summary>
        void Drag(int x, int y, int dx, int dy)
        {
            Mouse("OnMouseDown", x, y);
            Mouse("OnMouseMove", x + dx, y + dy);
            Mouse("OnMouseUp", x + dx, y + dy);
        }

        /// <summary>
        /// Renders the whole canvas to a bitmap and returns one pixel as ARGB, for comparison with
        /// a pen colour.
        /// </summary>
        int Pixel(int x, int y)
        {
            using (var bitmap = new Bitmap(canvas.Width, canvas.Height))
            {
                canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, canvas.Size));
                return bitmap.GetPixel(x, y).ToArgb();
            }
        }

        [Fact]
        public void Load_AddsTheMenuAndHooksTheCanvas()
        {
            Assert.Equal("SnappingGecko", Menu.Text);
            Assert.Equal(new[] { "Toggle object snap", "Snap to edges", "Snap to centers", "Snap to wires", "About ..." },
                Menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(new Size(24, 24), new SnappingGeckoInfo().Icon.Size);

            // The point (400, 290) lies on Multiply; with snapping on, the press is wrapped in a
            // SnapWrapper.
            Mouse("OnMouseDown", 400, 290);
            Assert.IsType<SnapWrapper>(canvas.ActiveInteraction);
            // The release ends the interaction before the editor is started again.
            Mouse("OnMouseUp", 400, 290);

            // Loaded with snapping off, the menu's toggle turns it on.
            SnapSettings.Instance.GlobalToggle = false;
            // The restart makes the plug-in load with the toggle off.
            canvas = SnappingGeckoExample.Program.Start().Canvas;
            Item("Toggle object snap").PerformClick();
            Mouse("OnMouseDown", 400, 290);
            Assert.IsType<SnapWrapper>(canvas.ActiveInteraction);
        }

        [Fact]
        public void Move_LandsAnEdgeOnAnotherObjectsEdge()
        {
            // A wrapper pressed where no object lies passes the move on unsnapped.
            var empty = new GH_CanvasMouseEvent(canvas.Viewport, Left(850, 50));
            // Built directly at an empty spot; the move that follows must go through without a
            // snap target.
            var wrapper = new SnapWrapper(canvas, empty, new GH_DragInteraction(canvas, empty));
            wrapper.RespondToMouseMove(canvas, new GH_CanvasMouseEvent(canvas.Viewport, Left(860, 60)));

            // Raises Multiply by 146, and the snap finishes the move with its top at 100.
            Drag(400, 290, 0, -146);
            Assert.Equal(100, Object("Multiply").Attributes.Bounds.Top);
        }

        [Fact]
        public void Move_LinesThePivotUpWithAnotherObjectsPivot()
        {
            Drag(400, 290, 226, 0);
            Assert.Equal(Object("Number").Attributes.Pivot.X, Object("Multiply").Attributes.Pivot.X);
        }

        [Fact]
        public void Move_LevelsAGripWithTheFarEndOfItsWire()
        {
            IGH_Param input = ((IGH_Component)Object("Multiply")).Params[0];
            // An edge lies 7 away and the wire's far end 3: the closer one wins.
            Drag(400, 290, 0, -137);
            Assert.Equal(input.Sources[0].Attributes.OutputGrip.Y, input.Attributes.InputGrip.Y);
        }

        [Fact]
        public void AltDrag_SnapsBackOntoItsOwnStartingLine()
        {
            Mouse("OnMouseDown", 400, 290);
            // Menu combined with Alt is the key-down that the Alt key itself produces.
            Raise("OnKeyDown", new KeyEventArgs(Keys.Menu | Keys.Alt));
            // A held key repeats its key-down.
            Raise("OnKeyDown", new KeyEventArgs(Keys.Menu | Keys.Alt));
            Mouse("OnMouseMove", 360, 295);
            Mouse("OnMouseUp", 360, 295);
            // The move was (-40, +5), but the object rests at (310, 250) because the snap holds it
            // on its starting line.
            Assert.Equal(new PointF(310, 250), Object("Multiply").Attributes.Bounds.Location);
        }

        [Fact]
        public void Resize_SnapsTheDraggedBorder_AndABodyPressMoves()
        {
            // This press is on the panel's right border, so the drag resizes: the size changes
            // while the left edge stays at 100.
            Drag(227, 460, 117, 0);
            Assert.Equal(new RectangleF(100, 420, 250, 80), Object("Panel").Attributes.Bounds);

            // A press inside the body moves the panel by 20 and keeps its 250 by 80 size.
            Drag(150, 460, 20, 0);
            Assert.Equal(new RectangleF(120, 420, 250, 80), Object("Panel").Attributes.Bounds);

            // The grip of a wired panel does not follow its border, so the border skips the wire.
            ((GH_Param)((IGH_Component)Object("Multiply")).Params[1]).AddSource((IGH_Param)Object("Panel"));
            // Pressed just below the top edge at 420, so this drag moves the top border.
            Mouse("OnMouseDown", 200, 422);
            Mouse("OnMouseMove", 175, 275);
            Assert.Equal(273, Object("Panel").Attributes.Bounds.Top);
        }

        [Fact]
        public void Guides_AreDrawnWhileASnapHolds_AndNoneStayAfterTheRelease()
        {
            Mouse("OnMouseDown", 400, 290);
            Mouse("OnMouseMove", 400, 144);
            // The edge guide is drawn at y 100, across the empty area at x 850.
            Assert.Equal(SnapSettings.Instance.SnapToEdges_Pen.Color.ToArgb(), Pixel(850, 100));

            Mouse("OnMouseUp", 400, 144);
            // The pixel at (850, 300) is used as the background colour to compare against.
            Assert.Equal(Pixel(850, 300), Pixel(850, 100));
        }

        [Fact]
        public void Menu_SwitchesTheSettingsAndTheNextMove()
        {
            Item("Snap to edges").PerformClick();
            Assert.False(SnapSettings.Instance.SnapToEdges);
            // Without edges the wire levels it instead, 10 below the edge.
            Drag(400, 290, 0, -146);
            // The same drag as in the edge test now stops 10 lower.
            Assert.Equal(110, Object("Multiply").Attributes.Bounds.Top);

            Item("Toggle object snap").PerformClick();
            // With snapping off, the sub-options are disabled and a press falls back to the plain
            // drag interaction.
            Assert.False(Item("Snap to wires").Enabled);
            Mouse("OnMouseDown", 400, 150);
            Assert.IsType<GH_DragInteraction>(canvas.ActiveInteraction);

            SnapSettings.Instance.SnapToCenters = false;
            // Showing the drop-down updates the check marks from settings that were changed in
            // code.
            Menu.ShowDropDown();
            Assert.False(Item("Snap to centers").Checked);
            Menu.HideDropDown();

            // The first set is the superset, so all four items must be among the editor's shortcut
            // menu items.
            Assert.Subset(GH_DocumentEditor.ShortcutMenuItems().ToHashSet(),
                new[] { "Toggle object snap", "Snap to edges", "Snap to centers", "Snap to wires" }.Select(Item).ToHashSet());
        }

        [Fact]
        public void About_OpensTheAboutBox()
        {
            string shown = null;
            // A Windows Forms timer ticks on the UI thread, so it can read and close the box from
            // the message loop that runs while the box is open.
            var timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Stopped first so the tick runs only once.
                timer.Stop();
                AboutBox box = Application.OpenForms.OfType<AboutBox>().Single();
                shown = string.Join("|", box.Controls[0].Controls.OfType<Label>().Select(l => l.Text));
                ((Button)box.AcceptButton).PerformClick();
            };
            timer.Start();
            Item("About ...").PerformClick();
            Assert.Contains("contact@studio.example", shown);
        }
    }
}
