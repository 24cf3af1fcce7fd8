// Stand-in for Grasshopper, the node editor that loads the plug-in and that no registry serves: the
// plug-in loading types, the document, its objects and their attributes, written from the
// plug-in's calls. See README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Kernel
{
    public enum GH_LoadingInstruction { Proceed }

    /// <summary>The editor calls PriorityLoad on each such class of a plug-in when it loads.</summary>
    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }
        public abstract Bitmap Icon { get; }
        public abstract string Description { get; }
        public abstract Guid Id { get; }
        public abstract string AuthorName { get; }
        public abstract string AuthorContact { get; }
    }

    public interface IGH_DocumentObject
    {
        string Name { get; }
        Guid InstanceGuid { get; }
        IGH_Attributes Attributes { get; }
    }

    public interface IGH_Attributes : IGH_ResponsiveObject
    {
        RectangleF Bounds { get; }
        PointF Pivot { get; }
        bool Selected { get; }
        IGH_Attributes GetTopLevel { get; }
        IGH_DocumentObject DocObject { get; }
        bool HasInputGrip { get; }
        bool HasOutputGrip { get; }
        PointF InputGrip { get; }
        PointF OutputGrip { get; }
    }

    public interface IGH_Component : IGH_DocumentObject
    {
        List<IGH_Param> Params { get; }
    }

    public enum GH_ParamWireDisplay { @default, hidden }

    public interface IGH_Param : IGH_DocumentObject
    {
        int SourceCount { get; }
        List<IGH_Param> Sources { get; }
        List<IGH_Param> Recipients { get; }
        GH_ParamWireDisplay WireDisplay { get; }
    }

    /// <summary>Holds the top-level objects; params of a component live in the component.</summary>
    public class GH_Document
    {
        public List<IGH_DocumentObject> Objects { get; } = new List<IGH_DocumentObject>();

        /// <summary>
        /// The attributes of the topmost object holding the point, groups last. Every object here
        /// is top-level, so the flag changes nothing.
        /// </summary>
        public IGH_Attributes FindAttribute(PointF point, bool topLevelOnly)
        {
            return Objects.AsEnumerable().Reverse().OrderBy(o => o is Special.GH_Group)
                .FirstOrDefault(o => o.Attributes.Bounds.Contains(point))?.Attributes;
        }

        /// <summary>Selects the given attributes alone; null selects none.</summary>
        public void SelectOnly(IGH_Attributes attributes)
        {
            foreach (IGH_DocumentObject obj in Objects)
                ((GH_Attributes)obj.Attributes).Selected = obj.Attributes == attributes;
        }
    }

    public abstract class GH_DocumentObject : IGH_DocumentObject
    {
        public string Name { get; protected set; }

        public Guid InstanceGuid { get; } = Guid.NewGuid();

        public IGH_Attributes Attributes { get; protected set; }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text)
        {
            var item = new ToolStripMenuItem(text);
            menu.Items.Add(item);
            return item;
        }

        public static GH_ColourPicker Menu_AppendColourPicker(ToolStrip menu, Color colour, GH_ColourPicker.ColourChangedEventHandler colourChanged)
        {
            var picker = new GH_ColourPicker { Colour = colour };
            picker.ColourChanged += colourChanged;
            menu.Items.Add(new ToolStripControlHost(picker));
            return picker;
        }
    }

    /// <summary>Holds its inputs in strips down its left side and its outputs down its right.</summary>
    public class GH_Component : GH_DocumentObject, IGH_Component
    {
        public GH_Component(string name, RectangleF bounds, int inputs, int outputs)
        {
            Name = name;
            var attributes = new GH_Attributes(this, bounds);
            Attributes = attributes;
            AddParams(attributes, inputs, true);
            AddParams(attributes, outputs, false);
        }

        public List<IGH_Param> Params { get; } = new List<IGH_Param>();

        void AddParams(GH_Attributes attributes, int count, bool input)
        {
            RectangleF b = attributes.Bounds;
            for (int i = 0; i < count; i++)
            {
                var strip = new RectangleF(input ? b.Left : b.Right - 12, b.Top + i * b.Height / count, 12, b.Height / count);
                Params.Add(new GH_Param(input ? "in" : "out", strip, attributes, input, !input));
            }
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>A param on its own or inside a component; a wire is kept at both its ends.</summary>
    public class GH_Param : GH_DocumentObject, IGH_Param
    {
        public GH_Param(string name, RectangleF bounds, GH_Attributes parent = null, bool input = true, bool output = true)
        {
            Name = name;
            Attributes = new GH_Attributes(this, bounds, parent) { HasInputGrip = input, HasOutputGrip = output };
        }

        public int SourceCount => Sources.Count;
        public List<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public List<IGH_Param> Recipients { get; } = new List<IGH_Param>();
        public GH_ParamWireDisplay WireDisplay { get; set; }

        public void AddSource(IGH_Param source)
        {
            Sources.Add(source);
            source.Recipients.Add(this);
        }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>
    /// Bounds, selection, grips at mid-height of the left and right edges and a pivot at the
    /// centre; children move with it.
    /// </summary>
    public class GH_Attributes : IGH_Attributes
    {
        readonly GH_Attributes _parent;
        readonly List<GH_Attributes> _children = new List<GH_Attributes>();

        public GH_Attributes(IGH_DocumentObject owner, RectangleF bounds, GH_Attributes parent = null)
        {
            DocObject = owner;
            Bounds = bounds;
            _parent = parent;
            parent?._children.Add(this);
        }

        public IGH_DocumentObject DocObject { get; }
        public virtual RectangleF Bounds { get; set; }
        public virtual PointF Pivot => new PointF(Bounds.Left + Bounds.Width / 2, Bounds.Top + Bounds.Height / 2);
        public bool Selected { get; set; }
        public IGH_Attributes GetTopLevel => _parent == null ? this : _parent.GetTopLevel;
        public bool HasInputGrip { get; set; }
        public bool HasOutputGrip { get; set; }
        public PointF InputGrip => new PointF(Bounds.Left, Bounds.Top + Bounds.Height / 2);
        public PointF OutputGrip => new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2);

        public virtual void Move(float dx, float dy)
        {
            Bounds = new RectangleF(Bounds.X + dx, Bounds.Y + dy, Bounds.Width, Bounds.Height);
            foreach (GH_Attributes child in _children)
                child.Move(dx, dy);
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        public GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;

        public GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;
    }

    /// <summary>
    /// Captures a press within its SizingBorders; moves then carry the grabbed edges with the
    /// mouse, and the release lets go.
    /// </summary>
    public abstract class GH_ResizableAttributes<T> : GH_Attributes where T : IGH_DocumentObject
    {
        AnchorStyles _grabbed;
        RectangleF _boundsDown;
        PointF _pointDown;

        protected GH_ResizableAttributes(T owner, RectangleF bounds) : base(owner, bounds) { }

        protected Padding SizingBorders => new Padding(6);

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            _grabbed = AnchorStyles.None;
            foreach (GH_Border border in GH_Border.CreateBorders(Bounds, SizingBorders))
                if (border.Contains(e.CanvasLocation))
                    _grabbed |= border.Side;
            _boundsDown = Bounds;
            _pointDown = e.CanvasLocation;
            return _grabbed == AnchorStyles.None ? GH_ObjectResponse.Ignore : GH_ObjectResponse.Capture;
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Resize(e);
            return GH_ObjectResponse.Ignore;
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Resize(e);
            return GH_ObjectResponse.Release;
        }

        void Resize(GH_CanvasMouseEvent e)
        {
            float dx = e.CanvasLocation.X - _pointDown.X, dy = e.CanvasLocation.Y - _pointDown.Y;
            RectangleF b = _boundsDown;
            Bounds = RectangleF.FromLTRB(
                b.Left + (_grabbed.HasFlag(AnchorStyles.Left) ? dx : 0),
                b.Top + (_grabbed.HasFlag(AnchorStyles.Top) ? dy : 0),
                b.Right + (_grabbed.HasFlag(AnchorStyles.Right) ? dx : 0),
                b.Bottom + (_grabbed.HasFlag(AnchorStyles.Bottom) ? dy : 0));
        }
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>A param shown as a resizable box.</summary>
    public class GH_Panel : GH_Param
    {
        public GH_Panel(string name, RectangleF bounds) : base(name, bounds)
        {
            Attributes = new GH_PanelAttributes(this, bounds) { HasInputGrip = true, HasOutputGrip = true };
        }
    }

    /// <summary>Its pivot is its top-left corner.</summary>
    public class GH_PanelAttributes : GH_ResizableAttributes<GH_Panel>
    {
        public GH_PanelAttributes(GH_Panel owner, RectangleF bounds) : base(owner, bounds) { }

        public override PointF Pivot => Bounds.Location;
    }

    /// <summary>Only its type is checked; the stand-in has no slider object.</summary>
    public class GH_NumberSliderAttributes { }

    /// <summary>Encloses its members with a margin and moves them; it has no pivot of its own.</summary>
    public class GH_Group : GH_DocumentObject
    {
        public GH_Group(string name, params IGH_DocumentObject[] members)
        {
            Name = name;
            Members.AddRange(members);
            Attributes = new GH_GroupAttributes(this);
        }

        public List<IGH_DocumentObject> Members { get; } = new List<IGH_DocumentObject>();

        /// <summary>The members and, for each member that is a group, its own members in turn.</summary>
        public List<IGH_DocumentObject> ObjectsRecursive()
        {
            var all = new List<IGH_DocumentObject>();
            foreach (IGH_DocumentObject member in Members)
            {
                all.Add(member);
                if (member is GH_Group group)
                    all.AddRange(group.ObjectsRecursive());
            }
            return all;
        }

        class GH_GroupAttributes : GH_Attributes
        {
            public GH_GroupAttributes(GH_Group owner) : base(owner, RectangleF.Empty) { }

            public override RectangleF Bounds
            {
                get
                {
                    RectangleF b = ((GH_Group)DocObject).Members.Select(m => m.Attributes.Bounds).Aggregate(RectangleF.Union);
                    b.Inflate(8, 16);
                    return b;
                }
            }

            public override PointF Pivot => PointF.Empty;

            public override void Move(float dx, float dy)
            {
                foreach (IGH_DocumentObject member in ((GH_Group)DocObject).Members)
                    ((GH_Attributes)member.Attributes).Move(dx, dy);
            }
        }
    }
}
