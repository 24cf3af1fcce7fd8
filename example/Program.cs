using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using norneVik.Rhino.SnappingGecko;

namespace SnappingGeckoExample
{
    /// <summary>
    /// Does what Grasshopper does for the plug-in, on the stand-in: loads it, then opens the editor
    /// on a small document.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.Run(Start());
        }

        public static GH_DocumentEditor Start()
        {
            new SnappingGeckoMain().PriorityLoad();
            var editor = new GH_DocumentEditor();
            editor.Canvas.Document = CreateDocument();
            return editor;
        }

        /// <summary>
        /// Two components wired to each other and to a floating param, a panel, and a group of two
        /// params.
        /// </summary>
        static GH_Document CreateDocument()
        {
            var add = new GH_Component("Add", new RectangleF(100, 100, 100, 60), 2, 1);
            var multiply = new GH_Component("Multiply", new RectangleF(350, 250, 100, 80), 2, 1);
            var number = new GH_Param("Number", new RectangleF(600, 120, 60, 24));
            ((GH_Param)multiply.Params[0]).AddSource(add.Params[2]);
            number.AddSource(multiply.Params[2]);
            var x = new GH_Param("x", new RectangleF(700, 420, 50, 24));
            var y = new GH_Param("y", new RectangleF(700, 470, 50, 24));

            var document = new GH_Document();
            document.Objects.AddRange(new IGH_DocumentObject[]
            {
                add, multiply, number, new GH_Panel("Panel", new RectangleF(100, 420, 130, 80)), x, y, new GH_Group("Group", x, y)
            });
            return document;
        }
    }
}
