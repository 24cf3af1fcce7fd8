using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using norneVik.Rhino.SnappingGecko.Settings;

namespace norneVik.Rhino.SnappingGecko
{
  /// <summary>
  /// Wraps the interaction that is really moving or resizing a node and feeds it mouse events with
  /// adjusted positions, so the inner interaction lands on snapped coordinates.
  /// </summary>
  public class SnapWrapper : GH_AbstractInteraction
  {
    private bool _AutoPanStarted = false;

    private bool DragCopy = false;

    private bool DragCopyReset = false;

    protected SnapList _EdgesSnapList;

    protected SnapList _CenterSnapList;

    protected WireSnapList _WireSnapList;

    protected List<SnapGuide> _ActiveHorizontalGuides;

    protected List<SnapGuide> _ActiveVerticalGuides;

    private PointF? LastCanvasPoint;

    protected IGH_DocumentObject _TargetObject;

    protected IGH_ResponsiveObject _TargetAttributes;

    public bool Resizing { get; set;}

    public SnapWrapper(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, IGH_ResponsiveObject target) : base(canvas, mouseEvent, true)
    {
      _TargetAttributes = target;
      // The target is the top-level object under the mouse-down point, so a click on a parameter
      // of a component targets the whole component. It stays null when nothing is hit, and then
      // InitInteraction builds no lists.
      this._TargetObject = canvas.Document.FindAttribute(CanvasPointDown, true)?.GetTopLevel?.DocObject;
      canvas.CanvasPostPaintOverlay += this.Canvas_CanvasPostPaintOverlay;
      this.InitInteraction();
    }

    private void InitInteraction()
    {
      if (_TargetObject == null)
        return;

      _EdgesSnapList = new SnapList();
      _CenterSnapList = new SnapList();
      _WireSnapList = new WireSnapList();

      // Always create anchors
      this.CreateAnchors();

      // Create all other guides
      this.CreateGuides();

      // Create wire guides
      if (!Resizing)
        this.CreateWireGuides();

      // Init object lists for active guides
      _ActiveHorizontalGuides = new List<SnapGuide>();
      _ActiveVerticalGuides = new List<SnapGuide>();
    }

    private void CreateGuides()
    {
      foreach (IGH_DocumentObject docObject in Canvas.Document.Objects)
      {
        // Selected objects move together with the target, so they are never used as guides.
        if (!docObject.Attributes.Selected && docObject.InstanceGuid != _TargetObject.InstanceGuid)
        {
          // Prevent parents/children from being added as guides

          // Cast as a group. If it fails, the cast will be null
          var group = docObject as GH_Group;

          // Check if the target is a group
          bool targetIsGroup = _TargetObject is GH_Group;

          // Check if subject is a group
          bool subjectIsGroup = group != null;

          // If the subject is in the target group, skip it
          if ((subjectIsGroup && targetIsGroup && !group.ObjectsRecursive().Contains(_TargetObject)) // Prevents parents/children
            || (!subjectIsGroup && !targetIsGroup))
          {
            if (SnapSettings.Instance.SnapToEdges)
              _EdgesSnapList.AddGuidesFromBounds(docObject.Attributes.Bounds, SnapSettings.Instance.SnapToEdges_Distance, SnapSettings.Instance.SnapToEdges_Pen);

            if ((group == null) && SnapSettings.Instance.SnapToCenters)
              _CenterSnapList.AddPivotGuides(docObject.Attributes.Pivot, docObject.Attributes.Bounds, SnapSettings.Instance.SnapToCenters_Distance, SnapSettings.Instance.SnapToCenters_Pen);
          }
        }
      }
    }

    // The anchors are the attachment points on the subject object that will establish the location of the snap
    private void CreateAnchors(bool refresh = false)
    {
      if (refresh)
      {
        _EdgesSnapList.HorizontalAnchors.Clear();
        _EdgesSnapList.VerticalAnchors.Clear();
        _CenterSnapList.HorizontalAnchors.Clear();
        _CenterSnapList.VerticalAnchors.Clear();
      }

      _EdgesSnapList.AddAnchorsFromBounds(_TargetObject.Attributes.Bounds, SnapSettings.Instance.SnapToEdges_Distance, SnapSettings.Instance.SnapToEdges_Pen);

      // Get subject pivot
      PointF pivot = _TargetObject.Attributes.Pivot;
      RectangleF objectBounds = _TargetObject.Attributes.Bounds;
      // A pivot equal to the top-left corner is treated as unset and is replaced by the center of
      // the bounds. For example, bounds at (0,0) with size 100x40 give (50,20).
      if (pivot == objectBounds.Location)
      {
        // Pivot is default
        pivot = new PointF(objectBounds.Left + (objectBounds.Width / 2), objectBounds.Top + (objectBounds.Height / 2));
      }

      // Groups don't have pivots
      if (!(_TargetObject is GH_Group))
      {
        _CenterSnapList.AddPivotAnchors(pivot, SnapSettings.Instance.SnapToCenters_Distance, SnapSettings.Instance.SnapToCenters_Pen);
      }
    }

    // Need to be added when moving an object, to refresh wire snapping positions as the subject object moves
    private void CreateWireGuides(bool refresh = false, bool copyMode = false)
    {
      if (refresh)
        _WireSnapList.Guides.Clear();

      // Wires should snap to different grips depending on the wire
      CreateObjectWireGuides(_TargetObject, copyMode);
    }

    // Create snapping guides for the wires of a GH_Docobject
    private void CreateObjectWireGuides(IGH_DocumentObject wireObject, bool copyMode = false)
    {
      if (wireObject == null)
        return;

      // Is it a component or a param ?
      var component = wireObject as IGH_Component;
      if (component != null)
      {
        foreach (IGH_Param componentParam in component.Params)
        {
          CreateParamWireGuides(componentParam, copyMode);
        }
        return;
      }

      // Try casting as a param, return if null
      var param = wireObject as IGH_Param;
      if (param == null)
        return;

      CreateParamWireGuides(param, copyMode);
    }


    // Create snapping guides for the wires of a GH_Param
    private void CreateParamWireGuides(IGH_Param param, bool copyMode = false)
    {
      // Input wires are only used when some source is visible. Selected sources move along with
      // the target, so they are left out.
      if (param.Attributes.HasInputGrip && param.SourceCount > 0 && param.WireDisplay != GH_ParamWireDisplay.hidden)
      {
        IEnumerable<PointF> sources = param.Sources
          .Cast<IGH_Param>()
          .Where(source => source.Attributes.HasOutputGrip && !source.Attributes.Selected)
          .Select(source => source.Attributes.OutputGrip);

        _WireSnapList.AddWireSnap(param.Attributes.InputGrip, sources, SnapSettings.Instance.SnapToWires_Distance, SnapSettings.Instance.SnapToWires_Pen);
      }

      // We don't copy outgoing connections
      if (!copyMode && param.Attributes.HasOutputGrip && param.Recipients.Count > 0)
      {
        IEnumerable<PointF> recipients = param.Recipients
          .Cast<IGH_Param>()
          .Where(recip => recip.Attributes.HasInputGrip && !recip.Attributes.Selected && recip.WireDisplay != GH_ParamWireDisplay.hidden)
          .Select(recip => recip.Attributes.InputGrip);

        _WireSnapList.AddWireSnap(param.Attributes.OutputGrip, recipients, SnapSettings.Instance.SnapToWires_Distance, SnapSettings.Instance.SnapToWires_Pen, false);
      }
    }

    private void Canvas_CanvasPostPaintOverlay(GH_Canvas sender)
    {
      // Painting can happen before InitInteraction has built the lists, or after the target was
      // null.
      if (_ActiveHorizontalGuides == null || _ActiveVerticalGuides == null)
        return;

      Graphics graphics = sender.Graphics;
      if (graphics != null)
      {
        foreach (SnapGuide snapGuide in _ActiveHorizontalGuides)
        {
          snapGuide.DrawGuide(graphics);
        }
        foreach (SnapGuide snapGuide in _ActiveVerticalGuides)
        {
          snapGuide.DrawGuide(graphics);
        }
      }
    }

    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      return _TargetAttributes.RespondToMouseDown(sender, e);
    }

    public override GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e)
    {
      // While an object is being moved/resized, hold the alt key to drag copy; a repeated
      // key-down while it is held keeps copy mode on
      if (e.Alt && _TargetAttributes is GH_DragInteraction)
        DragCopy = true;

      return _TargetAttributes.RespondToKeyDown(sender, e);
    }

    public override GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e)
    {
      // Releasing the alt key ends copy mode, so the next press resets the collections again
      if (!e.Alt)
      {
        DragCopy = false;
        DragCopyReset = false;
      }

      return _TargetAttributes.RespondToKeyUp(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Releasing the left button mid-move ends the interaction.
      if (!e.Button.HasFlag(MouseButtons.Left))
        return GH_ObjectResponse.Release;

      return _TargetAttributes.RespondToMouseMove(Canvas, SnapMouseEvent(sender, e));
    }

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      var res = _TargetAttributes.RespondToMouseUp(sender, SnapMouseEvent(sender, e));

      // An inner mouse interaction ends itself. Otherwise this wrapper has to be torn down here.
      if (res == GH_ObjectResponse.Release && !(_TargetAttributes is IGH_MouseInteraction))
        Destroy();

      return res;
    }

    /// <summary>
    /// Clears and rebuilds the active guides on each event, because they must match the current
    /// position.
    /// </summary>
    protected GH_CanvasMouseEvent SnapMouseEvent(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
      // Without a target there are no lists, so the event is passed on unsnapped.
      if (_TargetObject == null)
        return e;

      _ActiveHorizontalGuides.Clear();
      _ActiveVerticalGuides.Clear();

      // Start AutoPanning the canvas if it's not already
      if (!_AutoPanStarted)
      {
        canvas.StartAutoPan();
        _AutoPanStarted = true;
      }

      // Calculate the movement delta according to CanvasLocations
      PointF movementDelta;
      if (!DragCopy)
      {
        // In normal mode, update colections and use the autoPan LastCanvasPoint
        CreateAnchors(true);
        if (!Resizing)
          CreateWireGuides(true);

        // The first move measures from the mouse-down point.
        if (LastCanvasPoint == null)
          LastCanvasPoint = CanvasPointDown;
        movementDelta = new PointF(e.CanvasLocation.X - LastCanvasPoint.Value.X, e.CanvasLocation.Y - LastCanvasPoint.Value.Y);
      }
      else
      {
        // On copy mode, collections will only have to be reset if it is the first time DragCopy is only true
        if (!DragCopyReset)
        {
          CreateAnchors(true);
          if (!Resizing)
            CreateWireGuides(true, true);

          DragCopyReset = true;
        }
        // Set the LastCanvasPoint accordingly to the start of the movement
        LastCanvasPoint = CanvasPointDown;
        movementDelta = new PointF(e.CanvasLocation.X - LastCanvasPoint.Value.X, e.CanvasLocation.Y - LastCanvasPoint.Value.Y);
      }

      float xSnapDelta = movementDelta.X;
      float ySnapDelta = movementDelta.Y;

      // Snaps are keyed by distance, so Values[0] is the closest one. EqualityComparer lets equal
      // distances coexist as keys.
      SortedList<float, KeyValuePair<SnapGuide, SnapGuide>> HorizontalSnaps = new SortedList<float, KeyValuePair<SnapGuide, SnapGuide>>(new EqualityComparer<float>());
      SortedList<float, KeyValuePair<SnapGuide, SnapGuide>> VerticalSnaps = new SortedList<float, KeyValuePair<SnapGuide, SnapGuide>>(new EqualityComparer<float>());

      float zoom = canvas.Viewport.Zoom;
      RectangleF visibleRegion = canvas.Viewport.VisibleRegion;

      if (SnapSettings.Instance.SnapToEdges)
      {
        _EdgesSnapList.FindHorizontalGuides(e.CanvasLocation, visibleRegion, zoom, (float)SnapSettings.Instance.SnapRadius, movementDelta, ref HorizontalSnaps, DragCopy);
        _EdgesSnapList.FindVerticalGuides(e.CanvasLocation, visibleRegion, zoom, (float)SnapSettings.Instance.SnapRadius, movementDelta, ref VerticalSnaps, DragCopy);
      }

      if (SnapSettings.Instance.SnapToCenters)
      {
        _CenterSnapList.FindHorizontalGuides(e.CanvasLocation, visibleRegion, zoom, (float)SnapSettings.Instance.SnapRadius, movementDelta, ref HorizontalSnaps, DragCopy);
        _CenterSnapList.FindVerticalGuides(e.CanvasLocation, visibleRegion, zoom, (float)SnapSettings.Instance.SnapRadius, movementDelta, ref VerticalSnaps, DragCopy);
      }

      // Resizing is set only after InitInteraction has built the wire guides, so they are not used
      // while resizing.
      if (SnapSettings.Instance.SnapToWires && !Resizing)
      {
        _WireSnapList.FindGuides(zoom, movementDelta, ref HorizontalSnaps);
      }

      if (HorizontalSnaps.Count > 0)
      {
        // Moves Y exactly onto the closest guide. For example, an anchor at Y 98 and a guide at
        // 100 give a delta of 2.
        ySnapDelta = HorizontalSnaps.Values[0].Value.Y - HorizontalSnaps.Values[0].Key.Y;

        // Find the guides that are at the same distance (within rounding precision errors)
        float closestDistance = SnapList.AnchorGuideDistance(HorizontalSnaps.Values[0].Key, HorizontalSnaps.Values[0].Value);
        for (int i = 0; i < HorizontalSnaps.Count; i++)
        {
          // The exact equality keeps every guide tied with the closest one, so all of them are
          // drawn.
          if (SnapList.AnchorGuideDistance(HorizontalSnaps.Values[i].Key, HorizontalSnaps.Values[i].Value) == closestDistance)
          {
            _ActiveHorizontalGuides.Add(HorizontalSnaps.Values[i].Value);
          }
        }
      }

      if (VerticalSnaps.Count > 0)
      {
        xSnapDelta = VerticalSnaps.Values[0].Value.X - VerticalSnaps.Values[0].Key.X;

        // Find the guides that are at the same distance (within rounding precision errors)
        float closestDistance = SnapList.AnchorGuideDistance(VerticalSnaps.Values[0].Key, VerticalSnaps.Values[0].Value);
        for (int i = 0; i < VerticalSnaps.Count; i++)
        {
          if (SnapList.AnchorGuideDistance(VerticalSnaps.Values[i].Key, VerticalSnaps.Values[i].Value) == closestDistance)
          {
            _ActiveVerticalGuides.Add(VerticalSnaps.Values[i].Value);
          }
        }
      }

      // Add the snap differential and project the canvas coordinates back to control
      PointF canvasSnap = new PointF(LastCanvasPoint.Value.X + xSnapDelta, LastCanvasPoint.Value.Y + ySnapDelta);
      // In normal mode the snapped point becomes the base for the next delta, so the snap
      // accumulates instead of being measured from the raw mouse position.
      if (!DragCopy)
        LastCanvasPoint = canvasSnap;

      PointF controlSnap = Canvas.Viewport.ProjectPoint(canvasSnap);
      // Casting to int truncates the control coordinates, while the canvas point keeps float
      // precision.
      return new GH_CanvasMouseEvent(new Point((int)controlSnap.X, (int)controlSnap.Y), canvasSnap, e.Button, e.Clicks, e.Delta);
    }

    public override void Destroy()
    {
      // An inner mouse interaction is asked to tear itself down. Otherwise the canvas's active
      // object is cleared.
      if (_TargetAttributes is IGH_MouseInteraction)
        ((IGH_MouseInteraction)_TargetAttributes).Destroy();
      else if (Canvas != null)
        Canvas.ActiveObject = null;

      _TargetAttributes = null;
      Instances.CursorServer.ResetCursor(Canvas);

      if (_ActiveHorizontalGuides != null)
        _ActiveHorizontalGuides.Clear();
      if (_ActiveVerticalGuides != null)
        _ActiveVerticalGuides.Clear();

      if (Canvas != null)
      {
        // Unhooks the overlay handler so the destroyed wrapper no longer paints guides.
        Canvas.CanvasPostPaintOverlay -= Canvas_CanvasPostPaintOverlay;
        Canvas.StopAutoPan();
        Canvas.Refresh();
      }

      base.Destroy();
    }
  }
}
