/*
 * Unit tests of the snap rules, run without the editor. They cover the pixel threshold and search
 * radius of SnapList, the side a wire snap applies on, the ordering of FloatRange keys, the signed
 * anchor-to-guide distance, and the generic base-type check in Utils.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using norneVik.Rhino.SnappingGecko;
using Xunit;

namespace norneVik.Rhino.SnappingGecko.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// EqualityComparer here is the project's comparer, which resolves ahead of the one in
        /// System.Collections.Generic because the tests sit in a nested namespace.
        /// </summary>
        static SortedList<float, KeyValuePair<SnapGuide, SnapGuide>> Snaps() =>
            new SortedList<float, KeyValuePair<SnapGuide, SnapGuide>>(new EqualityComparer<float>());

        [Fact]
        public void SnapList_ThresholdIsInScreenPixels_AndGuidesOutsideTheRadiusAreSkipped()
        {
            var list = new SnapList();
            list.AddAnchorsFromBounds(new RectangleF(0, 0, 10, 10), 10);
            // The anchor's bottom edge (10) is 6 canvas units above the guide's top edge (16).
            list.AddGuidesFromBounds(new RectangleF(0, 16, 10, 10), 10, null);
            var visible = new RectangleF(-100, -100, 200, 200);

            var atZoom1 = Snaps();
            // At zoom 1 the gap of 6 units is 6 pixels, inside the threshold of 10.
            list.FindHorizontalGuides(PointF.Empty, visible, 1, float.PositiveInfinity, PointF.Empty, ref atZoom1);
            Assert.Equal(new[] { 16f }, atZoom1.Values.Select(s => s.Value.Y));

            var atZoom2 = Snaps();
            // At zoom 2 the same gap is 12 pixels, past 10, so nothing is found.
            list.FindHorizontalGuides(PointF.Empty, visible, 2, float.PositiveInfinity, PointF.Empty, ref atZoom2);
            Assert.Empty(atZoom2);

            var farAway = Snaps();
            // The guide spans x 0 to 10, more than 50 from (80, 0), so the radius excludes it.
            list.FindHorizontalGuides(new PointF(80, 0), visible, 1, 50, PointF.Empty, ref farAway);
            Assert.Empty(farAway);
        }

        [Fact]
        public void WireSnapList_AppliesOnlyOnTheSideTheWireRuns()
        {
            var wires = new WireSnapList();
            // The far end lies 6 below the grip and to its left; the second snap passes false.
            wires.AddWireSnap(new PointF(100, 50), new[] { new PointF(50, 56) }, 10, null);
            wires.AddWireSnap(new PointF(200, 50), new[] { new PointF(150, 56) }, 10, null, false);

            var unmoved = Snaps();
            wires.FindGuides(1, PointF.Empty, ref unmoved);
            // At rest only the first snap applies, with its grip at x 100 to the right of its far
            // end at 50.
            Assert.Equal(new[] { 50f }, unmoved.Values.Select(s => s.Value.X));

            var movedLeft = Snaps();
            wires.FindGuides(1, new PointF(-60, 0), ref movedLeft);
            // After moving left 60, the first grip is at 40, past its far end, so the first snap
            // drops out; the second, at 140, has passed its far end at 150 and now applies.
            Assert.Equal(new[] { 150f }, movedLeft.Values.Select(s => s.Value.X));

            var atZoom2 = Snaps();
            wires.FindGuides(2, PointF.Empty, ref atZoom2);
            Assert.Empty(atZoom2);
        }

        [Fact]
        public void FloatRange_OrdersByStart_AndRepeatedKeysAreKept()
        {
            var list = new SortedList<FloatRange, string>(new EqualityComparer<FloatRange>());
            list.Add(new FloatRange(5, 10), "a");
            list.Add(new FloatRange(1, 50), "b");
            list.Add(new FloatRange(5, 7), "c");
            // Both ranges that start at 5 are kept, and (5, 7) sorts ahead of (5, 10).
            Assert.Equal(new[] { "b", "c", "a" }, list.Values);
        }

        [Fact]
        public void AnchorGuideDistance_IsSignedAlongTheSharedAxis_AndInfiniteAcross()
        {
            var horizontal = new SnapGuide() { Orientation = SnapGuideOrientation.Horizontal, X = 1, Y = 6 };
            var vertical = new SnapGuide() { Orientation = SnapGuideOrientation.Vertical, X = 9, Y = 20 };
            // Signed as anchor minus guide: 6 - 10 = -4 on y; the vertical case gives 9 - 6 = 3 on
            // x.
            Assert.Equal(-4, SnapList.AnchorGuideDistance(horizontal, new SnapGuide() { Orientation = SnapGuideOrientation.Horizontal, X = 50, Y = 10 }));
            Assert.Equal(3, SnapList.AnchorGuideDistance(vertical, new SnapGuide() { Orientation = SnapGuideOrientation.Vertical, X = 6, Y = 50 }));
            Assert.Equal(float.PositiveInfinity, SnapList.AnchorGuideDistance(horizontal, vertical));
        }

        class Names : List<string> { }

        [Fact]
        public void IsSubclassOfRawGeneric_MatchesAnyClosedFormUpTheBaseChain()
        {
            Assert.True(Utils.IsSubclassOfRawGeneric(typeof(List<>), typeof(Names)));
            Assert.False(Utils.IsSubclassOfRawGeneric(typeof(Dictionary<,>), typeof(Names)));
            // A non-generic type does not match itself.
            Assert.False(Utils.IsSubclassOfRawGeneric(typeof(object), typeof(object)));
        }
    }
}
