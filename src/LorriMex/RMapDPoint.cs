/*
 * A double-precision sample: input X, output Y, the space that owns it, and a score.
 */
namespace LorriMex
{
    public class RMapDPoint
    {
        public RMapDSpace Space;
        public double[] X;
        public double[] Y;
        public double Score;

        public RMapDPoint() { }
        /// <summary>
        /// Copies only X and Y; Space and Score are left unset.
        /// </summary>
        public RMapDPoint(RMapDPoint p)
        {
            X = p.X.Copy();
            Y = p.Y.Copy();
        }
    }
}
