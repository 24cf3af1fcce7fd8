// Stand-in for Grasshopper, the node editor that loads the plug-in and that no registry serves: the
// shared instances, written from the plug-in's calls. See README.
using System;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>Raised when the editor makes a canvas.</summary>
        public static event Action<GH_Canvas> CanvasCreated;

        public static GH_DocumentEditor DocumentEditor { get; internal set; }

        public static GH_CursorServer CursorServer { get; } = new GH_CursorServer();

        internal static void OnCanvasCreated(GH_Canvas canvas)
        {
            CanvasCreated?.Invoke(canvas);
        }
    }

    public class GH_CursorServer
    {
        public void ResetCursor(Control control)
        {
            control.Cursor = Cursors.Default;
        }
    }
}
