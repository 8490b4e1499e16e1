/*
 * Sorts points into layers separated by surfaces. Each RMap in Maps gives a height z over (x, y),
 * and returnObjs holds one object per layer, one more than there are surfaces. Build or LayerBuild
 * fill both lists from a mixed sequence of objects and V3 points, and the lookups then evaluate
 * every surface at the point's x and y.
 */
using System;
using System.Collections.Generic;

namespace LorriMex
{
    public class RLayerMap
    {
        public RMaps Maps = new RMaps();

        List<object> returnObjs = new List<object>();

        public RLayerMap() { }
        public RLayerMap(params object[] items)
        {
            Build(items);
        }


        /// <summary>
        /// Kept between Build calls. It is true once two objects have been read, so the next V3
        /// opens a new surface.
        /// </summary>
        private bool shouldBePoint;

        /// <summary>
        /// Expects two objects, then points, then an object and points again. For example, (A, B,
        /// p1, p2, C, p3) gives Maps[0] from p1 and p2, Maps[1] from p3, and returnObjs A, B, C. A
        /// V3 before the second object throws, and so do two objects in a row after the first two.
        /// </summary>
        public RLayerMap Build(params object[] items)
        {
            foreach (object obj in items)
            {
                if (obj is V3)
                {
                    if (shouldBePoint)
                        Maps.Add(new RMap());

                    if (Maps.Count == 0)
                        throw new ArgumentException("Expected an object instead of the V3 " + obj);

                    Maps[Maps.Count - 1].SetInputWithOutput((V3)obj); 
                    shouldBePoint = false;
                }
                else
                {
                    if (shouldBePoint)
                        throw new ArgumentException("Expected V3 instead of " + obj);

                    returnObjs.Add(obj);
                    if (returnObjs.Count > 1)
                        shouldBePoint = true;
                }
            }

            return this;
        }
        /// <summary>
        /// Each run of consecutive V3s becomes a new RMap. A null is put in front when the sequence
        /// starts with points and appended when it ends with them, so (p1, A, p2) gives returnObjs
        /// null, A, null.
        /// </summary>
        public RLayerMap LayerBuild(params object[] items)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                object obj = items[i];

                if (obj is V3)
                {
                    if (Maps.Count == 0 && returnObjs.Count == 0)
                        returnObjs.Add(null);

                    Maps.Add(new RMap());

                    while (i < items.Length && items[i] is V3)
                    {
                        Maps[Maps.Count - 1].SetInputWithOutput((V3)items[i]);
                        ++i;
                    }
                    if (i == items.Length)
                        returnObjs.Add(null);

                    // Steps back so the for loop's increment lands on the item that ended the run.
                    --i;
                }
                else returnObjs.Add(obj);
            }

            return this;
        }

        /// <summary>
        /// Scans from the last surface down and stops at the first whose height at (x, y) is at
        /// least p.z. It returns the object after that surface, or returnObjs[0] when none reaches
        /// p.z.
        /// </summary>
        public object GetOutputAt(V3 p)
        {
            int i = Maps.Count - 1;
            for (; i >= 0; --i)
            {
                float z0 = Maps[i].SetInput(new float[] { p.x, p.y }).Outputs[0];
                if (z0 >= p.z)
                    break;
            }

            ++i;
            if (i >= returnObjs.Count)
                throw new ArgumentException("RLayerMap not built correctly -- needs an object for the last element");

            return returnObjs[i];
        }

        /// <summary>
        /// With no maps, it returns negative infinity and a null output.
        /// </summary>
        public float GetSurfaceZ(V3 p, out object output)
        {
            output = null;
            float maxZ = float.NegativeInfinity;

            for (int i = Maps.Count - 1; i >= 0; --i)
            {
                if (RMath.SetMax(ref maxZ, Maps[i].SetInput(new float[] { p.x, p.y }).Outputs[0]))
                    output = returnObjs[i + 1];
            }


            return maxZ; 
        }
    }
}
