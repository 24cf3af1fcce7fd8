/*
 * Pairs each anchor grip with the grips it may align to, and finds pairs whose heights match
 * within a threshold after a drag offset. AddWireSnap builds one anchor and its guide list.
 * FindGuides scores every pair into a caller-owned list, like the Find methods of SnapList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace norneVik.Rhino.SnappingGecko
{
    public class WireSnapList
    {
        /// <summary>
        /// Keys compare by reference, so adding the same grip point twice makes two separate
        /// entries.
        /// </summary>
        public Dictionary<WireSnapGuide, List<WireSnapGuide>> Guides { get; set; }

        public WireSnapList()
        {
            Guides = new Dictionary<WireSnapGuide, List<WireSnapGuide>>();
        }

        public void AddWireSnap(PointF anchorGrip, IEnumerable<PointF> guideGrips, int distance, Pen pen, bool inputWire = true)
        {
            // The anchor carries no threshold or pen; both come from each guide.
            var anchor = new WireSnapGuide()
            {
                Orientation = SnapGuideOrientation.Horizontal,
                Y = anchorGrip.Y,
                X = anchorGrip.X,
            };
            var guides = new List<WireSnapGuide>();

            Guides.Add(anchor, guides);

            foreach (var guideGrip in guideGrips)
            {
                var guide = new WireSnapGuide()
                {
                    Orientation = SnapGuideOrientation.Horizontal,
                    Y = guideGrip.Y,
                    X = guideGrip.X,
                    InputWire = inputWire,
                    ThresholdDistance = distance,
                    LinePen = pen
                };
                guides.Add(guide);
            }
        }

        public void FindGuides(float zoomFactor, PointF delta, ref SortedList<float, KeyValuePair<SnapGuide, SnapGuide>> suitableGuides)
        {
            foreach (var guide in Guides)
            {
                var anchor = guide.Key;

                foreach (var targetGuide in guide.Value)
                {
                    float distance = Math.Abs(anchor.Y + delta.Y - targetGuide.Y);
                    // A guide matches only on the side it was registered for. InputWire guides
                    // need the moved anchor to the right of the guide, and other guides need it to
                    // the left or level.
                    bool inputWire = anchor.X + delta.X > targetGuide.X;
                    if (distance <= targetGuide.ThresholdDistance / zoomFactor
                        && targetGuide.InputWire == inputWire)
                    {
                        suitableGuides.Add(distance / targetGuide.ThresholdDistance, new KeyValuePair<SnapGuide, SnapGuide>(anchor, targetGuide));
                    }
                }
            }
        }
    }
}
