/*
 * Computes where an input vector falls along the line from Point1 to Point0. The constructor fixes
 * the weights A and the offset Theta once. GetOutput forms R as their weighted sum and clamps it
 * into T. GetDerivative then reads the slope for that last R, and GetComputedOutput keeps
 * returning T until isComputed is cleared.
 */
using System.Linq;


namespace LorriMex
{
    /// <summary>
    /// Soft plane between the points of two spaces: R is 0 at Point1 and 1 at Point0, and T is R
    /// clamped to [0, 1].
    /// </summary>
    public class RMapPlane
    {
        public RMapPoint Point0;
        public RMapPoint Point1;
        /// <summary>
        /// Used as the squared distance between the points; at or below minD2 the constructor stops
        /// early with A null, and IsOk reports false.
        /// </summary>
        private float d2;
        public float minD2 = 1E-06f;
        public bool isComputed;
        public float[] A;
        protected float Theta;
        public float R;
        public float T;
        public float DT;

        public RMapPlane(RMapPoint mapPoint0, RMapSpace mapSpace0, RMapSpace mapSpace1)
        {
            RMapPoint mapPoint1 = mapSpace1.MapPoint;
            mapPoint0.Space = mapSpace0;
            mapPoint1.Space = mapSpace1;
            Point0 = mapPoint0;
            Point1 = mapPoint1;
            float[] x0 = Point0.X;
            float[] x1 = Point1.X;
            d2 = x0.Distance2(x1);
            if (d2 <= minD2)
                return;
            A = A.SetLength(x0.Length);
            // Example: x1 (0,0), x0 (2,0) gives d2 4, A (0.5,0) and Theta 0, so x (1,5) gives R
            // 0.5.
            x0.ForEach((X, i) => A[i] = (X - x1[i]) / d2);
            Theta = -A.Select((a, i) => a * x1[i]).Sum();
        }
        public bool IsOk()
        {
            return d2 > minD2;
        }

        public float GetDerivative(int i)
        {
            return DT = R >= 0 && R <= 1 ? A[i] : 0;
        }

        public float GetComputedOutput(float[] x)
        {
            if (isComputed)
                return T;

            isComputed = true;
            return GetOutput(x);
        }

        public float GetOutput(float[] x)
        {
            R = Theta + A.Select((a, i) => a * x[i]).Sum();
            return T = R < 0 ? 0 : R > 1 ? 1 : R;
        }
    }
}
