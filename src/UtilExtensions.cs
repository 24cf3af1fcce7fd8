/*
 * Provides PointF arithmetic helpers and a RectangleF-to-Rectangle conversion as extension
 * methods.
 */
using System.Drawing;

namespace norneVik.Rhino.SnappingGecko
{
    public static class UtilExtensions
    {
        public static PointF Add(this PointF a, PointF b)
        {
            return new PointF(a.X + b.X, a.Y + b.Y);
        }

        public static PointF Sub(this PointF a, PointF b)
        {
            return new PointF(a.X - b.X, a.Y - b.Y);
        }

        public static PointF Mult(this PointF a, float b)
        {
            return new PointF(a.X * b, a.Y * b);
        }

        /// <summary>
        /// Returns the Euclidean length, so (3, 4) gives 5; DistanceTo is the length of a minus b.
        /// </summary>
        public static float VectorLength(this PointF a)
        {
            return (float)System.Math.Sqrt(System.Math.Pow(a.X, 2) + System.Math.Pow(a.Y, 2));
        }

        public static float DistanceTo(this PointF a, PointF b)
        {
            return (float)System.Math.Sqrt(System.Math.Pow(a.X - b.X, 2) + System.Math.Pow(a.Y - b.Y, 2));
        }

        /// <summary>
        /// Each component is cast to int, which truncates toward zero, so 2.7 becomes 2 and -2.7
        /// becomes -2.
        /// </summary>
        public static Rectangle Round(this RectangleF rectF)
        {
            return new Rectangle(new Point((int)rectF.Location.X, (int)rectF.Location.Y), new Size((int)rectF.Width, (int)rectF.Height));
        }
    }
}
