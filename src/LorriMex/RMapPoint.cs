namespace LorriMex
{
    /// <summary>
    /// Single-precision sample point; Space is the space that owns it.
    /// </summary>
    public class RMapPoint
    {
        public RMapSpace Space;
        public float[] X;
        public float[] Y;
        public float Score;

        public RMapPoint() { }
        public RMapPoint(RMapPoint p)
        {
            X = p.X.Copy();
            Y = p.Y.Copy();
        }
    }
}
