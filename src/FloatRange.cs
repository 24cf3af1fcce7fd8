/*
 * Holds a float interval from Start to End, derives Length from them, moves both ends together
 * when shifted, and orders intervals by Start alone.
 */
namespace norneVik.Rhino.SnappingGecko
{
    public struct FloatRange : System.IComparable
    {
        public float Start { get; set; }

        public float End { get; set; }

        public float Length
        {
            get { return End - Start; }
            // Start stays fixed and End moves: Start 2 with Length 5 gives End 7.
            set { End = Start + value; }
        }

        public FloatRange(float start, float end)
        {
            this.Start = start;
            this.End = end;
        }

        public void Shift(float shift)
        {
            this.Start += shift;
            this.End += shift;
        }

        public static FloatRange FromLength(float start, float length)
        {
            return new FloatRange(start, start + length);
        }

        public int CompareTo(object obj)
        {
            // Ends are ignored, so ranges with equal starts compare as 0 whatever their ends; an
            // argument that is not a FloatRange makes this cast throw.
            FloatRange compareRange = (FloatRange)obj;
            if (compareRange.Start < this.Start)
                return 1;
            else if (compareRange.Start == this.Start)
                return 0;
            else
                return -1;
        }

        public override string ToString()
        {
            return string.Format("[{0};{1}](L={2})", Start, End, Length);
        }
    }
}
