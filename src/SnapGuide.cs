/*
 * Describes one horizontal or vertical snap line and draws it across the visible area of a
 * Graphics. WireSnapGuide adds a flag that WireSnapList compares with the side a moved grip lies
 * on.
 */
using System.Drawing;

namespace norneVik.Rhino.SnappingGecko
{
    public enum SnapGuideOrientation
    {
        Horizontal,
        Vertical
    }

    public class SnapGuide
    {
        public SnapGuideOrientation Orientation { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Length { get; set; }

        public Pen LinePen { get; set; }

        /// <summary>
        /// In screen space
        /// </summary>
        public int ThresholdDistance { get; set; }

        /// <summary>
        /// LinePen takes precedence, so overridePen is used only when LinePen is null, and with
        /// neither pen nothing is drawn. X and Y are cast to int, and Length is ignored, so the
        /// line always spans the clip bounds.
        /// </summary>
        public void DrawGuide(Graphics graphics, Pen overridePen = null)
        {
            Pen pen = (LinePen == null) ? overridePen : LinePen;
            if (pen == null)
            {
                return ;
            }

            PointF from, to;
            if (Orientation == SnapGuideOrientation.Horizontal)
            {
                from = new PointF(graphics.VisibleClipBounds.Left, (int)Y);
                to = new PointF(graphics.VisibleClipBounds.Right, (int)Y);
            }
            else
            {
                from = new PointF((int)X, graphics.VisibleClipBounds.Top);
                to = new PointF((int)X, graphics.VisibleClipBounds.Bottom);
            }

            graphics.DrawLine(pen, from, to);
        }
    }

    public class WireSnapGuide : SnapGuide
    {
        public bool InputWire { get; set; }
    }
}
