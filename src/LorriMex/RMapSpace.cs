/*
 * Gives one float sample its weight U at an input. U is the product of each plane's value over
 * Planes and of one minus that value over BackPlanes. A plane added here is listed in this space's
 * Planes and in the target space's BackPlanes, so removing it must update both lists. RMap calls
 * these methods to build its links and to weight samples.
 */
using System.Collections.Generic;
using LorriMex;

namespace LorriMex
{
    public class RMapSpace
    {
        public RMap Map;
        public RMapPoint MapPoint;
        public List<RMapPlane> Planes = new List<RMapPlane>();
        public List<RMapPlane> BackPlanes = new List<RMapPlane>();
        public float U;
        public float DU;
        public RMapSpace() { }

        /// <summary>
        /// Returns false with U set to 0 at the first zero factor, leaving later planes
        /// unevaluated. The computed variant reuses cached plane values, while GetOutput recomputes
        /// every one.
        /// </summary>
        public bool GetComputedOutput(float[] x)
        {
            float tPart;
            U = 1;

            foreach (RMapPlane plane in Planes)
            {
                tPart = plane.GetComputedOutput(x);
                if (tPart == 0)
                {
                    U = 0;
                    return false;
                }
                else U *= tPart; 
            }

            foreach (RMapPlane plane in BackPlanes)
            {
                tPart = 1 - plane.GetComputedOutput(x);
                if (tPart == 0)
                {
                    U = 0;
                    return false;
                }
                else U *= tPart; 
            }

            return true;
        }

        public bool GetOutput(float[] x)
        {
            float tPart;
            U = 1;

            foreach (RMapPlane plane in Planes)
            {
                tPart = plane.GetOutput(x);
                if (tPart == 0)
                {
                    U = 0;
                    return false;
                }
                else U *= tPart;
            }

            foreach (RMapPlane plane in BackPlanes)
            {
                tPart = 1 - plane.GetOutput(x);
                if (tPart == 0)
                {
                    U = 0;
                    return false;
                }
                else U *= tPart;
            }
            return true;
        }


        //MapDerivative
        public float GetDerivative(int i)
        {
            // Requires plane T values from a prior output call. DU follows the product rule step
            // by step, with t holding the product of the factors so far.
            float t = 1, dt;
            DU = 0;

            foreach (RMapPlane plane in Planes)
            {
                plane.GetDerivative(i);

                dt = plane.DT;
                DU = dt * t + plane.T * DU;
                t *= plane.T;
            }

            foreach (RMapPlane plane in BackPlanes)
            {
                plane.GetDerivative(i);

                dt = plane.DT;
                // A back plane contributes 1 − T, so its slope enters negated.
                DU = -dt * t + (1 - plane.T) * DU;
                t *= (1 - plane.T);
            }

            return DU;
        }

        public void AddMapPlane(RMapSpace mapSpace)
        {
            RMapPlane mapPlane = new RMapPlane(MapPoint, this, mapSpace);
            if (mapPlane.IsOk())
            {
                Planes.Add(mapPlane);
                mapSpace.BackPlanes.Add(mapPlane);
            }
        }
        /// <summary>
        /// Undoes AddMapPlane. The plane leaves this space's Planes and the BackPlanes of the space
        /// at its Point1.
        /// </summary>
        public void RemoveMapPlane(RMapPlane plane)
        {
            RMapSpace space1 = plane.Point1.Space;

            Planes.Remove(plane);
            space1.BackPlanes.Remove(plane);
        }
    }
}
