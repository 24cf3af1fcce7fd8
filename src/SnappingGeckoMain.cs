/*
 * Hooks snapping into the Grasshopper canvas once a canvas exists and adds a settings menu. On
 * load it subscribes to CanvasCreated, and the first event builds the menu and attaches a
 * MouseDown handler to each canvas in the editor. On a left press while snapping is active, the
 * handler puts a SnapWrapper in place as the canvas's active interaction. That happens for an
 * ongoing drag or for a press on a resizable object's sizing border. Menu clicks write to the
 * shared SnapSettings instance, which Activated and the menu check marks read back.
 */
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace norneVik.Rhino.SnappingGecko
{
    public class SnappingGeckoMain : GH_AssemblyPriority
    {
        #region Menu
        /// <summary>
        /// These are kept as fields so that the dropdown refresh, the global toggle and the
        /// shortcut menu can reach the same items.
        /// </summary>
        ToolStripMenuItem sgGlobalToggleMenuItem;
        ToolStripMenuItem sgSnapToEdgesMenuItem;
        ToolStripMenuItem sgSnapToCentersMenuItem;
        ToolStripMenuItem sgSnapToWiresMenuItem;
        ToolStripMenuItem sgAboutMenuItem;
        #endregion

        /// <summary>
        /// True only when the global toggle is on and at least one of the three snap modes is
        /// enabled.
        /// </summary>
        static bool Activated => Settings.SnapSettings.Instance.GlobalToggle && (Settings.SnapSettings.Instance.SnapToCenters || Settings.SnapSettings.Instance.SnapToWires || Settings.SnapSettings.Instance.SnapToEdges);

        /// <summary>
        /// Subscribing here, before any canvas exists, is what lets CanvasCreatedEventHandler run
        /// later; Proceed lets loading continue.
        /// </summary>
        public override GH_LoadingInstruction PriorityLoad()
        {
            Instances.CanvasCreated += CanvasCreatedEventHandler;
            return GH_LoadingInstruction.Proceed;
        }

        #region Activate Canvas
        /// <summary>
        /// Looks only at canvases that are direct children of Panel controls directly inside the
        /// editor. Each call with true adds one more MouseDown subscription and each call with
        /// false removes one, so calls have to stay balanced.
        /// </summary>
        public static void ToggleSnappingGecko(bool activate)
        {
            var controls = Instances.DocumentEditor?.Controls;
            if (controls == null) { return; }
            foreach (var control in controls)
            {
                if (control is Control)
                {
                    if (control is Panel panel)
                    {
                        foreach (var panelControl in panel.Controls)
                        {
                            if (panelControl is Control)
                            {
                                if (panelControl is GH_Canvas canvas)
                                {
                                    if (activate)
                                    {
                                        canvas.MouseDown += Canvas_MouseDown;
                                    }
                                    else
                                    {
                                        canvas.MouseDown -= Canvas_MouseDown;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Snapping
        /// <summary>
        /// Ignores anything but a left press on a GH_Canvas while Activated is true.
        /// </summary>
        private static void Canvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender is GH_Canvas canvas)
            {
                if (Activated && canvas != null)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        // The existing drag interaction is not reused. A fresh GH_DragInteraction
                        // is built from the same press, handed to SnapWrapper, and the wrapper
                        // replaces the active interaction.
                        if (canvas.ActiveInteraction != null && canvas.ActiveInteraction is GH_DragInteraction)
                        {
                            var ghCanvasMouseEvent = new GH_CanvasMouseEvent(canvas.Viewport, e);
                            var dragInteraction = new GH_DragInteraction(canvas, ghCanvasMouseEvent);

                            var snapWrapper = new SnapWrapper(canvas, ghCanvasMouseEvent, dragInteraction);

                            canvas.ActiveInteraction = snapWrapper;
                        }
                        else if (canvas.ActiveObject != null)
                        {
                            // Without an active drag, a snapped resize starts only when the
                            // attributes derive from some GH_ResizableAttributes generic and the
                            // press lands on the object's sizing border.
                            IGH_Attributes attributes = canvas.ActiveObject.Attributes;

                            // The closed generic is turned back into its open definition, so every
                            // type argument matches, not just GH_Panel.
                            if (Utils.IsSubclassOfRawGeneric(typeof(GH_ResizableAttributes<GH_Panel>).GetGenericTypeDefinition(), attributes.GetType()))
                            {
                                var ghCanvasMouseEvent = new GH_CanvasMouseEvent(canvas.Viewport, e);
                                if (IsMouseDownOnBorders(attributes, ghCanvasMouseEvent))
                                {
                                    var snapWrapper = new SnapWrapper(canvas, ghCanvasMouseEvent, canvas.ActiveObject.Attributes)
                                    {
                                        Resizing = true
                                    };
                                    canvas.ActiveInteraction = snapWrapper;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the press lies inside one of the border regions built from the
        /// attributes' bounds and their sizing padding.
        /// </summary>
        private static bool IsMouseDownOnBorders(IGH_Attributes resizableAttributes, GH_CanvasMouseEvent me)
        {
            Padding? sizingBorders = null;

            // SizingBorders is non-public and is read by reflection from the immediate base type.
            // A missing property or failed read throws, the exception is swallowed, and the value
            // stays null.
            try
            {
                sizingBorders = resizableAttributes.GetType().BaseType.GetProperty("SizingBorders",
                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(resizableAttributes) as Padding?;
            }
            catch (Exception)
            {
            }
            finally
            {
                // When reflection yields nothing, sliders get a right border only, of width 6, and
                // everything else gets 6 on all sides.
                if (sizingBorders == null)
                {
                    if (resizableAttributes is GH_NumberSliderAttributes)
                    {
                        sizingBorders = new Padding(0, 0, 6, 0);
                    }
                    else
                    {
                        sizingBorders = new Padding(6);
                    }
                }
            }

            foreach (var border in GH_Border.CreateBorders(resizableAttributes.Bounds, sizingBorders.Value))
            {
                if (border.Contains(me.CanvasLocation))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes itself first so that only the first created canvas triggers setup; later
        /// canvases get neither a menu nor a MouseDown handler from here.
        /// </summary>
        void CanvasCreatedEventHandler(GH_Canvas canvas)
        {
            Instances.CanvasCreated -= CanvasCreatedEventHandler;

            var ghDocEditor = Instances.DocumentEditor;
            if (ghDocEditor != null)
            {
                SetupMenu(ghDocEditor);
            }

            // Runs only at creation, so the handler is always attached: the menu clicks change
            // settings only, and Canvas_MouseDown checks Activated on each press.
            ToggleSnappingGecko(true);
        }
        #endregion

        #region Settings Menu
        /// <summary>
        /// Adds a top-level SnappingGecko menu to the editor's main strip, with four checkable
        /// items seeded from SnapSettings and an About item. Layout is suspended while items are
        /// added and then resumed.
        /// </summary>
        private void SetupMenu(GH_DocumentEditor docEditor)
        {
            ToolStripMenuItem sgToolStripMenuItem = new ToolStripMenuItem();

            docEditor.MainMenuStrip.SuspendLayout();
            docEditor.MainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { sgToolStripMenuItem });
            // sgToolStripMenuItem
            sgToolStripMenuItem.Name = "sgToolStripMenuItem";
            sgToolStripMenuItem.Text = "SnappingGecko";
            // sgGlobalToggleMenuItem
            sgGlobalToggleMenuItem = new ToolStripMenuItem()
            {
                Name = "sgGlobalToggleMenuItem",
                Text = "Toggle object snap",
                CheckOnClick = true,
                Checked = Settings.SnapSettings.Instance.GlobalToggle
            };
            // CheckOnClick flips Checked before Click runs, so each handler reads the new state
            // from the sender.
            sgGlobalToggleMenuItem.Click += SgGlobalToggleMenuItem_Click;
            sgToolStripMenuItem.DropDownItems.Add(sgGlobalToggleMenuItem);

            // Snap to Edges
            // sgSnapToEdgesMenuItem
            sgSnapToEdgesMenuItem = new ToolStripMenuItem()
            {
                Name = "sgSnapToEdgesMenuItem",
                Text = "Snap to edges",
                CheckOnClick = true,
                Checked = Settings.SnapSettings.Instance.SnapToEdges
            };
            sgSnapToEdgesMenuItem.Click += SgSnapToEdgesMenuItem_Click;
            sgToolStripMenuItem.DropDownItems.Add(sgSnapToEdgesMenuItem);

            // Snap to centers
            // sgSnapToCentersMenuItem
            sgSnapToCentersMenuItem = new ToolStripMenuItem()
            {
                Name = "sgSnapToCentersMenuItem",
                Text = "Snap to centers",
                CheckOnClick = true,
                Checked = Settings.SnapSettings.Instance.SnapToCenters
            };
            sgSnapToCentersMenuItem.Click += SgSnapToCentersMenuItem_Click;
            sgToolStripMenuItem.DropDownItems.Add(sgSnapToCentersMenuItem);

            // Snap to wires
            // sgSnapToWiresMenuItem
            sgSnapToWiresMenuItem = new ToolStripMenuItem()
            {
                Name = "sgSnapToWiresMenuItem",
                Text = "Snap to wires",
                CheckOnClick = true,
                Checked = Settings.SnapSettings.Instance.SnapToWires
            };
            sgSnapToWiresMenuItem.Click += SgSnapToWiresMenuItem_Click;
            sgToolStripMenuItem.DropDownItems.Add(sgSnapToWiresMenuItem);

            // About
            // sgAboutMenuItem
            sgAboutMenuItem = new ToolStripMenuItem()
            {
                Name = "sgAboutMenuItem",
                Text = "About ..."
            };
            sgAboutMenuItem.Click += SgAboutMenuItem_Click;
            sgToolStripMenuItem.DropDownItems.Add(sgAboutMenuItem);

            // Check marks are resynced from SnapSettings each time the menu opens.
            sgToolStripMenuItem.DropDownOpened += SgMenu_DropDownOpened;
            docEditor.MainMenuStrip.ResumeLayout(false);
            docEditor.MainMenuStrip.PerformLayout();

            // This is a static event, through which the same four item instances are also offered
            // to the editor's shortcut menu.
            GH_DocumentEditor.AggregateShortcutMenuItems += GH_DocumentEditor_AggregateShortcutMenuItems;
        }

        private void SgMenu_DropDownOpened(object sender, EventArgs e)
        {
            sgGlobalToggleMenuItem.Checked = Settings.SnapSettings.Instance.GlobalToggle;
            sgSnapToEdgesMenuItem.Checked = Settings.SnapSettings.Instance.SnapToEdges;
            sgSnapToCentersMenuItem.Checked = Settings.SnapSettings.Instance.SnapToCenters;
            sgSnapToWiresMenuItem.Checked = Settings.SnapSettings.Instance.SnapToWires;
        }

        private void SgAboutMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is modal and is disposed when closed.
            using (AboutBox aboutBox = new AboutBox())
            {
                aboutBox.ShowDialog();
            }
        }

        private void SgSnapToWiresMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem mi)
            {
                Settings.SnapSettings.Instance.SnapToWires = mi.Checked;
            }
        }

        private void SgSnapToCentersMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem mi)
            {
                Settings.SnapSettings.Instance.SnapToCenters = mi.Checked;
            }
        }

        private void SgSnapToEdgesMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem mi)
            {
                Settings.SnapSettings.Instance.SnapToEdges = mi.Checked;
            }
        }

        /// <summary>
        /// Also enables or disables the three mode items to follow the global toggle; their
        /// settings keep their values while disabled.
        /// </summary>
        private void SgGlobalToggleMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem mi)
            {
                Settings.SnapSettings.Instance.GlobalToggle = mi.Checked;
                sgSnapToCentersMenuItem.Enabled = mi.Checked;
                sgSnapToEdgesMenuItem.Enabled = mi.Checked;
                sgSnapToWiresMenuItem.Enabled = mi.Checked;
            }
        }
        #endregion

        /// <summary>
        /// Appends the field items themselves, not new items.
        /// </summary>
        private void GH_DocumentEditor_AggregateShortcutMenuItems(object sender, GH_MenuShortcutEventArgs e)
        {
            e.AppendItem(sgGlobalToggleMenuItem);
            e.AppendItem(sgSnapToEdgesMenuItem);
            e.AppendItem(sgSnapToCentersMenuItem);
            e.AppendItem(sgSnapToWiresMenuItem);
        }
    }
}
