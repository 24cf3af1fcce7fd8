/*
 * Holds snap candidates in four lists. Anchors are lines that move with the drag offset, and
 * guides are fixed lines they can align to. Callers fill both from bounds or pivot points, then
 * call the Find methods with the current offset. Those methods pair each anchor with each nearby
 * guide within its threshold and add the pair to a caller-owned list keyed by a relative score.
 * Horizontal lists are keyed by the X span of their lines, and vertical lists by the Y span.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace norneVik.Rhino.SnappingGecko
{
    public class SnapList
    {
        /// <summary>
        /// Each list uses the comparer that never reports equality, so lines with the same span,
        /// such as a rectangle's top and bottom edges, can share a key without Add throwing.
        /// </summary>
        public SortedList<FloatRange, SnapGuide> HorizontalAnchors { get; set; }
        public SortedList<FloatRange, SnapGuide> VerticalAnchors { get; set; }
        public SortedList<FloatRange, SnapGuide> HorizontalGuides { get; set; }
        public SortedList<FloatRange, SnapGuide> VerticalGuides { get; set; }

        public SnapList()
        {
            HorizontalAnchors = new SortedList<FloatRange, SnapGuide>(new EqualityComparer<FloatRange>());
            VerticalAnchors = new SortedList<FloatRange, SnapGuide>(new EqualityComparer<FloatRange>());

            HorizontalGuides = new SortedList<FloatRange, SnapGuide>(new EqualityComparer<FloatRange>());
            VerticalGuides = new SortedList<FloatRange, SnapGuide>(new EqualityComparer<FloatRange>());
        }

        public void AddAnchorsFromBounds(RectangleF bounds, int distance = 0, Pen pen = null)
        {
            AddFromBounds(bounds, distance, pen, HorizontalAnchors, VerticalAnchors);
        }

        public void AddGuidesFromBounds(RectangleF bounds, int distance, Pen pen)
        {
            AddFromBounds(bounds, distance, pen, HorizontalGuides, VerticalGuides);
        }

        /// <summary>
        /// Anchors get an empty rectangle, so both lines have a zero span at the origin and zero
        /// length; only the pivot's Y or X matters when matching.
        /// </summary>
        public void AddPivotAnchors(PointF pivot, int distance = 0, Pen pen = null)
        {
            AddPivot(pivot, RectangleF.Empty, distance, pen, HorizontalAnchors, VerticalAnchors);
        }

        public void AddPivotGuides(PointF pivot, RectangleF bounds, int distance, Pen pen)
        {
            AddPivot(pivot, bounds, distance, pen, HorizontalGuides, VerticalGuides);
        }

        /// <summary>
        /// Adds one horizontal line through pivot.Y, keyed by the bounds' X span, and one vertical
        /// line through pivot.X, keyed by the Y span.
        /// </summary>
        private void AddPivot(PointF pivot, RectangleF bounds, int distance, Pen pen, SortedList<FloatRange, SnapGuide> targetHorizontalList, SortedList<FloatRange, SnapGuide> targetVerticalList)
        {
            targetHorizontalList.Add(new FloatRange(bounds.Left, bounds.Right), new SnapGuide()
            {
                Orientation = SnapGuideOrientation.Horizontal,
                Y = pivot.Y,
                X = bounds.Left,
                Length = bounds.Width,
                ThresholdDistance = distance,
                LinePen = pen
            });

            targetVerticalList.Add(new FloatRange(bounds.Top, bounds.Bottom), new SnapGuide()
            {
                Orientation = SnapGuideOrientation.Vertical,
                X = pivot.X,
                Y = bounds.Top,
                Length = bounds.Height,
                ThresholdDistance = distance,
                LinePen = pen
            });
        }

        /// <summary>
        /// Adds the four edges of bounds. For bounds at (10, 20) sized 100 by 50, the horizontal
        /// lines sit at Y 20 and 70, both keyed (10, 110), and the vertical lines at X 10 and 110,
        /// both keyed (20, 70).
        /// </summary>
        private void AddFromBounds(RectangleF bounds, int distance, Pen pen, 
            SortedList<FloatRange, SnapGuide> targetHorizontalList, SortedList<FloatRange, SnapGuide> targetVerticalList)
        {
            targetHorizontalList.Add(new FloatRange(bounds.Left, bounds.Right), new SnapGuide()
            {
                Orientation = SnapGuideOrientation.Horizontal,
                Y = bounds.Top,
                X = bounds.Left,
                Length = bounds.Width,
                ThresholdDistance = distance,
                LinePen = pen
            });

            targetHorizontalList.Add(new FloatRange(bounds.Left, bounds.Right), new SnapGuide()
            {
                Orientation = SnapGuideOrientation.Horizontal,
                Y = bounds.Bottom,
                X = bounds.Left,
                Length = bounds.Width,
                ThresholdDistance = distance,
                LinePen = pen
            });

            targetVerticalList.Add(new FloatRange(bounds.Top, bounds.Bottom), new SnapGuide()
            {
                Orientation = SnapGuideOrientation.Vertical,
                X = bounds.Left,
                Y = bounds.Top,
                Length = bounds.Height,
                ThresholdDistance = distance,
                LinePen = pen
            });

            targetVerticalList.Add(new FloatRange(bounds.Top, bounds.Bottom), new SnapGuide()
            {
                Orientation = SnapGuideOrientation.Vertical,
                X = bounds.Right,
                Y = bounds.Top,
                Length = bounds.Height,
                ThresholdDistance = distance,
                LinePen = pen
            });
        }

        /// <summary>
        /// Only guides whose X span overlaps the search window are tested; the window is
        /// canvasLocation.X plus or minus snapRadius, clipped to the visible canvas. A pair matches
        /// when the anchor, moved by delta.Y, lies within the guide's threshold divided by zoom; at
        /// threshold 10 and zoom 2 that is 5 canvas units.
        /// </summary>
        public void FindHorizontalGuides(PointF canvasLocation, RectangleF visibleCanvas, float zoomFactor, float snapRadius, PointF delta, ref SortedList<float, KeyValuePair<SnapGuide, SnapGuide>> suitableHorizontalGuides, bool copyMode = false)
        {
            float searchAreaMin = Math.Max(canvasLocation.X - snapRadius, visibleCanvas.Left);
            float searchAreaMax = Math.Min(canvasLocation.X + snapRadius, visibleCanvas.Right);

            foreach (var guide in HorizontalGuides)
            {
                // Scanning stops at the first guide whose range ends after searchAreaMin but
                // starts at or past searchAreaMax, and guides after it in list order are not
                // examined.
                if (guide.Key.End > searchAreaMin)
                {
                    if (guide.Key.Start < searchAreaMax)
                    {
                        var guideValue = guide.Value;

                        foreach (var anchor in HorizontalAnchors)
                        {
                            var anchorValue = anchor.Value;

                            float distance = Math.Abs((anchorValue.Y + delta.Y) - guideValue.Y);
                            if (distance <= guideValue.ThresholdDistance / zoomFactor)
                            {
                                // The key is the distance relative to the guide's threshold, so 3
                                // units against a threshold of 10 gives 0.3; a smaller value means
                                // closer relative to that threshold.
                                suitableHorizontalGuides.Add(distance / guideValue.ThresholdDistance, new KeyValuePair<SnapGuide, SnapGuide>(anchorValue, guideValue));
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // In copy mode each anchor is also paired with itself, because its moved position
            // differs from its origin by exactly delta.Y. The pair matches when that vertical
            // offset is within the anchor's own threshold.
            if (copyMode)
            {
                foreach (var hAnchor in HorizontalAnchors)
                {
                    var anchor = hAnchor.Value;

                    float distance = Math.Abs(delta.Y);
                    if (distance <= anchor.ThresholdDistance / zoomFactor)
                    {
                        suitableHorizontalGuides.Add(distance / anchor.ThresholdDistance, new KeyValuePair<SnapGuide, SnapGuide>(anchor, anchor));
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors FindHorizontalGuides with the axes swapped: guides are filtered by their Y span
        /// around canvasLocation.Y and matched on X moved by delta.X.
        /// </summary>
        public void FindVerticalGuides(PointF canvasLocation, RectangleF visibleCanvas, float zoomFactor, float snapRadius, PointF delta, ref SortedList<float, KeyValuePair<SnapGuide, SnapGuide>> suitableVerticalGuides, bool copyMode = false)
        {
            float searchAreaMin = Math.Max(canvasLocation.Y - snapRadius, visibleCanvas.Top);
            float searchAreaMax = Math.Min(canvasLocation.Y + snapRadius, visibleCanvas.Bottom);

            foreach (var guide in VerticalGuides)
            {
                if (guide.Key.End > searchAreaMin)
                {
                    if (guide.Key.Start < searchAreaMax)
                    {
                        var guideValue = guide.Value;

                        foreach (var anchor in VerticalAnchors)
                        {
                            var anchorValue = anchor.Value;

                            float distance = Math.Abs((anchorValue.X + delta.X) - guideValue.X);
                            if (distance <= guideValue.ThresholdDistance / zoomFactor)
                            {
                                suitableVerticalGuides.Add(distance / guideValue.ThresholdDistance, new KeyValuePair<SnapGuide, SnapGuide>(anchorValue, guideValue));
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Copy-mode self pairs here depend on delta.X alone.
            if (copyMode)
            {
                foreach (var vAnchor in VerticalAnchors)
                {
                    var anchor = vAnchor.Value;

                    float distance = Math.Abs(delta.X);
                    if (distance <= anchor.ThresholdDistance / zoomFactor)
                    {
                        suitableVerticalGuides.Add(distance / anchor.ThresholdDistance, new KeyValuePair<SnapGuide, SnapGuide>(anchor, anchor));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the signed offset of anchor from guide along their shared axis; for example,
        /// anchor Y 120 and guide Y 100 give 20. Lines of different orientation give positive
        /// infinity.
        /// </summary>
        public static float AnchorGuideDistance(SnapGuide anchor, SnapGuide guide)
        {
            if (anchor.Orientation == guide.Orientation)
            {
                if (guide.Orientation == SnapGuideOrientation.Horizontal)
                {
                    return anchor.Y - guide.Y;
                }
                else
                {
                    return anchor.X - guide.X;
                }
            }

            return Single.PositiveInfinity;
        }
    }
}
