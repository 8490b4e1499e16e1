/*
 * Gives one double-precision sample its weight U at an input. U is the product of T over Planes
 * and of 1 − T over BackPlanes. A plane added here sits in this space's Planes and in the target's
 * BackPlanes. The same ramp therefore cuts this space's weight toward the target and the target's
 * weight toward this space.
 */
using System.Collections.Generic;


namespace LorriMex
{
    public class RMapDSpace
    {
        public RMapD MapD;
        public RMapDPoint MapDPoint;
        public double U;
        public double DU;

        public List<RMapDPlane> Planes = new List<RMapDPlane>();
        public List<RMapDPlane> BackPlanes = new List<RMapDPlane>();


        public RMapDSpace() { }

        public bool GetComputedOutput(double[] x)
        {
            double temp;
            U = 1;

            foreach (RMapDPlane plane in Planes)
            {
                // Stops at the first zero factor with U set to 0. Later planes are then not
                // evaluated for this input.
                if ((temp = plane.GetComputedOutput(x)) == 0)
                {
                    U = 0;
                    return false;
                }
                U *= temp;
            }

            foreach (RMapDPlane plane in BackPlanes)
            {
                if ((temp = 1 - plane.GetComputedOutput(x)) == 0)
                {
                    U = 0;
                    return false;
                }
                U *= temp;
            }

            return true;
        }
        public bool GetOutput(double[] x)
        {
            double temp;
            U = 1;

            foreach (RMapDPlane plane in Planes)
            {
                if ((temp = plane.GetOutput(x)) == 0)
                {
                    U = 0;
                    return false;
                }
                U *= temp;
            }

            foreach (RMapDPlane plane in BackPlanes)
            {
                if ((temp = 1 - plane.GetOutput(x)) == 0)
                {
                    U = 0;
                    return false;
                }
                U *= temp;
            }
            return true;
        }
        /// <summary>
        /// Uses the T values left by the last output call. Each step applies the product rule. For
        /// factors T 0.5 and 0.4 with slopes 1 and 2, DU goes 1, then 2·0.5 + 0.4·1 = 1.4.
        /// </summary>
        public double GetDerivative(int i)
        {
            double product = 1;
            DU = 0; 

            foreach (RMapDPlane plane in Planes)
            {
                plane.GetDerivative(i);

                DU = plane.DT * product + plane.T * DU;
                product *= plane.T;
            }

            foreach (RMapDPlane plane in BackPlanes)
            {
                plane.GetDerivative(i);
                
                // A back plane contributes 1 − T, so its slope enters negated.
                DU = -plane.DT * product + (1 - plane.T) * DU; 

                product *= (1 - plane.T);
            }

            return DU;
        }

        public void AddMapDPlane(RMapDSpace mapSpace)
        {
            // Planes between points closer than minD2 are discarded.
            RMapDPlane plane = new RMapDPlane(MapDPoint, this, mapSpace);
            if (plane.IsOk())
            {
                Planes.Add(plane);
                mapSpace.BackPlanes.Add(plane);
            }
        }
    }
}
