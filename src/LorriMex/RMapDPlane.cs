/*
 * Models a double-precision linear ramp between two points. R is 0 at Point1 and 1 at Point0, and
 * T is R clamped to the range 0 to 1.
 */
using System.Linq;


namespace LorriMex
{
    public class RMapDPlane
    {
        public RMapDPoint Point0;
        public RMapDPoint Point1;
        private double d2;
        public double minD2 = 1E-06f;
        public bool isComputed;
        public double[] A;
        protected double Theta;
        public double R;
        public double T;
        public double DT;

        public RMapDPlane(RMapDPoint mapPoint0, RMapDSpace mapSpace0, RMapDSpace mapSpace)
        {
            RMapDPoint mapPoint1 = mapSpace.MapDPoint;
            mapPoint0.Space = mapSpace0;
            mapPoint1.Space = mapSpace;
            Point0 = mapPoint0;
            Point1 = mapPoint1;
            double[] x0 = Point0.X;
            double[] x1 = Point1.X;
            d2 = x0.Distance2(x1);
            // Points closer than minD2 get no A or Theta, and IsOk then reports false.
            if (d2 <= minD2)
                return;
            A = A.SetLength(x0.Length);
            // With A = (x0 − x1) / |x0 − x1|² and Theta = −A·x1, take x0 = 3 and x1 = 1. Then d2 =
            // 4, A = 0.5 and Theta = −0.5, so R at 2 is 0.5.
            x0.ForEach((X, i) => A[i] = (X - x1[i]) / d2);
            Theta = -A.Select((a, i) => a * x1[i]).Sum();
        }
        public bool IsOk()
        {
            return d2 > minD2;
        }

        public double GetDerivative(int i)
        {
            // Outside the range 0 to 1 the clamped T is flat, so the slope there is 0.
            return DT = R >= 0 && R <= 1.0 ? A[i] : 0;
        }

        public double GetComputedOutput(double[] x)
        {
            // Reuses T until the owner clears isComputed before a new input.
            if (isComputed)
                return T;

            isComputed = true;
            return GetOutput(x);
        }

        public double GetOutput(double[] x)
        {
            R = Theta + A.Select((a, i) => a * x[i]).Sum();
            return T = R < 0 ? 0 : R > 1.0 ? 1 : R;
        }
    }
}
