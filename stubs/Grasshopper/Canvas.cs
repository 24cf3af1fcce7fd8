// Stand-in for Grasshopper, the node editor that loads the plug-in and that no registry serves: the
// canvas, its viewport, mouse events and interactions, written from the plug-in's calls. See README.
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_ObjectResponse { Ignore, Capture, Release }

    public interface IGH_ResponsiveObject
    {
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e);
        GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e);
    }

    /// <summary>
    /// Paints its document and hands the mouse to whoever takes it: on a left press the object
    /// under it may capture it, else a drag starts; the MouseDown event is raised after that choice.
    /// </summary>
    public class GH_Canvas : Control
    {
        GH_Document _document;

        public GH_Canvas()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Viewport = new GH_Viewport(this);
        }

        public GH_Document Document
        {
            get { return _document; }
            set { _document = value; Refresh(); }
        }

        public GH_Viewport Viewport { get; }

        public IGH_MouseInteraction ActiveInteraction { get; set; }

        public IGH_DocumentObject ActiveObject { get; set; }

        /// <summary>The graphics being painted, set while CanvasPostPaintOverlay runs.</summary>
        public Graphics Graphics { get; private set; }

        public event Action<GH_Canvas> CanvasPostPaintOverlay;

        public void StartAutoPan() { }

        public void StopAutoPan() { }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (e.Button == MouseButtons.Left && Document != null)
            {
                var me = new GH_CanvasMouseEvent(Viewport, e);
                IGH_Attributes target = Document.FindAttribute(me.CanvasLocation, true);
                if (target == null)
                    Document.SelectOnly(null);
                else if (target.RespondToMouseDown(this, me) == GH_ObjectResponse.Capture)
                    ActiveObject = target.DocObject;
                else
                    ActiveInteraction = new GH_DragInteraction(this, me);
            }
            base.OnMouseDown(e);
            Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Route(r => r.RespondToMouseMove(this, new GH_CanvasMouseEvent(Viewport, e)));
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Route(r => r.RespondToMouseUp(this, new GH_CanvasMouseEvent(Viewport, e)));
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Route(r => r.RespondToKeyDown(this, e));
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            Route(r => r.RespondToKeyUp(this, e));
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Hands an event to the active interaction, else to the active object's attributes, and
        /// lets go of the one that answers Release.
        /// </summary>
        void Route(Func<IGH_ResponsiveObject, GH_ObjectResponse> respond)
        {
            if (ActiveInteraction != null)
            {
                if (respond(ActiveInteraction) == GH_ObjectResponse.Release)
                {
                    ActiveInteraction.Destroy();
                    ActiveInteraction = null;
                }
            }
            else if (ActiveObject != null && respond(ActiveObject.Attributes) == GH_ObjectResponse.Release)
            {
                ActiveObject = null;
            }
            else
            {
                return;
            }
            Refresh();
        }

        /// <summary>Draws groups, then objects, then wires, then the overlay, all in canvas units.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.WhiteSmoke);
            if (Document == null)
                return;
            g.ScaleTransform(Viewport.Zoom, Viewport.Zoom);
            foreach (IGH_DocumentObject obj in Document.Objects.OrderBy(o => !(o is GH_Group)))
            {
                RectangleF b = obj.Attributes.Bounds;
                bool group = obj is GH_Group;
                g.FillRectangle(obj.Attributes.Selected ? Brushes.PaleGreen : group ? Brushes.Lavender : Brushes.LightGray, b);
                g.DrawRectangle(Pens.DimGray, b.X, b.Y, b.Width, b.Height);
                if (obj is IGH_Component component)
                    foreach (IGH_Param param in component.Params)
                        g.DrawRectangle(Pens.DimGray, param.Attributes.Bounds.X, param.Attributes.Bounds.Y, param.Attributes.Bounds.Width, param.Attributes.Bounds.Height);
                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = group ? StringAlignment.Near : StringAlignment.Center };
                g.DrawString(obj.Name, Font, Brushes.Black, b, format);
            }
            foreach (IGH_Param param in Document.Objects.SelectMany(o => o is IGH_Component c ? c.Params : o is IGH_Param p ? new List<IGH_Param> { p } : new List<IGH_Param>()))
                foreach (IGH_Param source in param.Sources)
                    g.DrawLine(Pens.Black, source.Attributes.OutputGrip, param.Attributes.InputGrip);
            Graphics = g;
            CanvasPostPaintOverlay?.Invoke(this);
            Graphics = null;
        }
    }

    /// <summary>Projects between control pixels and canvas units: a canvas unit is Zoom pixels.</summary>
    public class GH_Viewport
    {
        readonly Control _owner;

        public GH_Viewport(Control owner)
        {
            _owner = owner;
        }

        public float Zoom { get; set; } = 1;

        public RectangleF VisibleRegion => new RectangleF(0, 0, _owner.Width / Zoom, _owner.Height / Zoom);

        public PointF ProjectPoint(PointF canvasPoint) => new PointF(canvasPoint.X * Zoom, canvasPoint.Y * Zoom);

        public PointF UnprojectPoint(PointF controlPoint) => new PointF(controlPoint.X / Zoom, controlPoint.Y / Zoom);
    }

    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(GH_Viewport viewport, MouseEventArgs e)
            : this(e.Location, viewport.UnprojectPoint(e.Location), e.Button, e.Clicks, e.Delta) { }

        public GH_CanvasMouseEvent(Point controlLocation, PointF canvasLocation, MouseButtons button, int clicks, int delta)
        {
            ControlLocation = controlLocation;
            CanvasLocation = canvasLocation;
            Button = button;
            Clicks = clicks;
            Delta = delta;
        }

        public Point ControlLocation { get; }
        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
        public int Clicks { get; }
        public int Delta { get; }
    }

    /// <summary>A strip along one side of a rectangle, inside it.</summary>
    public class GH_Border
    {
        public GH_Border(RectangleF region, AnchorStyles side)
        {
            Region = region;
            Side = side;
        }

        public RectangleF Region { get; }

        public AnchorStyles Side { get; }

        public bool Contains(PointF point) => Region.Contains(point);

        /// <summary>The four strips as wide as the padding gives; a strip of width 0 holds no point.</summary>
        public static List<GH_Border> CreateBorders(RectangleF r, Padding p)
        {
            return new List<GH_Border>
            {
                new GH_Border(new RectangleF(r.Left, r.Top, p.Left, r.Height), AnchorStyles.Left),
                new GH_Border(new RectangleF(r.Left, r.Top, r.Width, p.Top), AnchorStyles.Top),
                new GH_Border(new RectangleF(r.Right - p.Right, r.Top, p.Right, r.Height), AnchorStyles.Right),
                new GH_Border(new RectangleF(r.Left, r.Bottom - p.Bottom, r.Width, p.Bottom), AnchorStyles.Bottom),
            };
        }
    }
}

namespace Grasshopper.GUI.Canvas.Interaction
{
    public interface IGH_MouseInteraction : IGH_ResponsiveObject
    {
        void Destroy();
    }

    public abstract class GH_AbstractInteraction : IGH_MouseInteraction
    {
        /// <summary>The stand-in keeps nothing of the flag its callers pass.</summary>
        protected GH_AbstractInteraction(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, bool exclusive = true)
        {
            Canvas = canvas;
            CanvasPointDown = mouseEvent.CanvasLocation;
        }

        public GH_Canvas Canvas { get; }

        public PointF CanvasPointDown { get; }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;

        public virtual void Destroy() { }
    }

    /// <summary>
    /// Moves the selected objects by each event's change in canvas location. A press on an
    /// unselected object selects it alone. Alt does not copy in the stand-in.
    /// </summary>
    public class GH_DragInteraction : GH_AbstractInteraction
    {
        PointF _last;

        public GH_DragInteraction(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent) : base(canvas, mouseEvent)
        {
            _last = mouseEvent.CanvasLocation;
            IGH_Attributes pressed = canvas.Document.FindAttribute(_last, true);
            if (pressed != null && !pressed.Selected)
                canvas.Document.SelectOnly(pressed);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Drag(e);
            return GH_ObjectResponse.Ignore;
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Drag(e);
            return GH_ObjectResponse.Release;
        }

        void Drag(GH_CanvasMouseEvent e)
        {
            float dx = e.CanvasLocation.X - _last.X, dy = e.CanvasLocation.Y - _last.Y;
            _last = e.CanvasLocation;
            foreach (IGH_DocumentObject obj in Canvas.Document.Objects.Where(o => o.Attributes.Selected))
                ((GH_Attributes)obj.Attributes).Move(dx, dy);
        }
    }
}
