/*
 * Interpolates output vectors from stored sample points. Each sample becomes an RMapSpace, and
 * planes link neighbouring spaces so that a space's weight U falls away toward its neighbours. The
 * output at a query input is the U-weighted mean of the samples' outputs. Callers set the query or
 * sample input with SetInput. WithOutput then stores it as a sample, while Outputs, Derivatives or
 * OutputIndex evaluate the map there. SetInput must come first, because after WithOutput the
 * MapPoint field is the very point held by the new space.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace LorriMex
{
    public class RMap
    {
        public RMapPoints MapPoints = new RMapPoints();
        public RMapPoint MapPoint = new RMapPoint();
        public RMapSpaces MapSpaces = new RMapSpaces();


        public RMap() { } 


        //Map
        public bool AddMapSpaceWithUpdate(RMapPoint example)
        {
            RMapSpace mapSpace = new RMapSpace { MapPoint = example };
            float[] vector = example.X;
            RMapSpace[] sortedMapSpaces;
            int kPlaneDist;
            List<RMapSpace> mapPlaneSpaces;
            List<RMapPlane> planeComputedColls;
            bool isOk;

            // Inputs within squared distance 0.000001 count as the same sample. The stored output
            // becomes the mean of old and new, so Y 2 then 4 gives 3, and nothing is added.
            foreach (RMapSpace space in MapSpaces)
            {
                if (space.MapPoint.X.Distance2(vector) < 0.000001f)
                {
                    for (int index = 0; index < space.MapPoint.Y.Length; ++index)
                        space.MapPoint.Y[index] = (space.MapPoint.Y[index] + example.Y[index]) / 2;

                    RBase.W("Collision ", space.MapPoint.X, ", ", space.MapPoint.Y,
                        "->", example.X, ", ", example.Y);
                    return false;
                }
            }


            // The neighbours are ranked by distance before the new space joins the list, so it
            // never ranks itself.
            sortedMapSpaces = MapSpaces.OrderBy(a => a.MapPoint.X.Distance2(vector)).ToArray();
            MapSpaces.Add(mapSpace);
            mapPlaneSpaces = new List<RMapSpace>();
            planeComputedColls = new List<RMapPlane>();
            kPlaneDist = 0;
            isOk = false;


            // At most the 20 nearest neighbours are tried. kPlaneDist is not reset between passes,
            // so each pass resumes where the last one stopped.
            while (!isOk)
            {
                isOk = true;

                for (int kMax = RMathExtensions.Min(sortedMapSpaces.Length, 20); kPlaneDist < kMax; kPlaneDist++)
                {
                    RMapSpace sortedSpace = sortedMapSpaces[kPlaneDist];
                    mapSpace.GetOutput(sortedSpace.MapPoint.X);

                    // A neighbour whose input still gets weight above 0.001 from the new space
                    // receives a plane. The neighbour's own planes with a last-evaluated T
                    // strictly between 0 and 1 are queued for rebuilding.
                    if (mapSpace.U > 0.001f)
                    {
                        mapSpace.AddMapPlane(sortedSpace);
                        mapPlaneSpaces.Add(sortedSpace);

                        foreach (RMapPlane plane in sortedSpace.Planes)
                            if (plane.T > 0 && plane.T < 1 && !planeComputedColls.Contains(plane))
                                planeComputedColls.Add(plane);

                        foreach (RMapPlane plane in sortedSpace.BackPlanes)
                            if (plane.T > 0 && plane.T < 1 && !planeComputedColls.Contains(plane))
                                planeComputedColls.Add(plane);

                        // The break skips the kPlaneDist increment, so the same neighbour is
                        // tested again once the new plane is in place.
                        isOk = false;
                        break;
                    }
                }
            }


            // Queued planes are detached from both end spaces before any is rebuilt.
            foreach (RMapPlane mapPlane in planeComputedColls)
            {
                mapPlane.Point0.Space.Planes.Remove(mapPlane);
                mapPlane.Point0.Space.BackPlanes.Remove(mapPlane);

                mapPlane.Point1.Space.Planes.Remove(mapPlane);
                mapPlane.Point1.Space.BackPlanes.Remove(mapPlane);
            }


            // Each queued link is rebuilt from whichever end still gives the other end's input a
            // weight above 0.001, trying Point0's space first. If neither end does, the link is
            // dropped.
            foreach (RMapPlane mapPlane in planeComputedColls)
            {
                RMapSpace space1 = mapPlane.Point0.Space;
                space1.GetOutput(mapPlane.Point1.X);

                if (space1.U > 0.001f)
                {
                    space1.AddMapPlane(mapPlane.Point1.Space);
                }
                else
                {
                    space1 = mapPlane.Point1.Space;
                    space1.GetOutput(mapPlane.Point0.X);

                    if (space1.U > 0.001f)
                        space1.AddMapPlane(mapPlane.Point0.Space);
                } 
            }


            return true;
        }
        /// <summary>
        /// Adds a space without building any planes. Planes come later from RFinalize. On a
        /// collision, the new output overwrites the stored one instead of averaging.
        /// </summary>
        public bool AddMapSpace(RMapPoint example)
        {
            RMapSpace space = new RMapSpace { MapPoint = example }; 
            float[] vector = example.X;

            foreach (RMapSpace existing in MapSpaces)
            {
                if (existing.MapPoint.X.Distance2(vector) < 0.000001f)
                {
                    for (int index = 0; index < existing.MapPoint.Y.Length; ++index)
                        existing.MapPoint.Y[index] = example.Y[index];

                    RBase.W("Collision ", existing.MapPoint.X, ", ", existing.MapPoint.Y, "->", example.X, ", ", example.Y);
                    return false;
                }
            }
            MapSpaces.Add(space);
            return true;
        }


        public void Reset()
        {
            foreach (RMapSpace space in MapSpaces)
            {
                space.Planes.Clear();
                space.BackPlanes.Clear();
            }
        }


        /// <summary>
        /// For every space, neighbours are tried nearest first. Index 0 is skipped because it is
        /// the space itself at distance 0. Scanning stops after 20 consecutive neighbours that get
        /// no plane, and the count resets whenever one is added.
        /// </summary>
        public void RFinalize() //add more planes
        { 
            RMapSpace[] sortedMapSpaces;

            foreach (RMapSpace mapSpace in MapSpaces)
            {
                RMapSpace space0 = mapSpace;
                sortedMapSpaces = MapSpaces.OrderBy(a => a.MapPoint.X.Distance2(space0.MapPoint.X)).ToArray();

                for (int k = 1, kEmpty = 0; k < MapSpaces.Count && kEmpty < 20; k++)
                {
                    RMapSpace sortedMapSpace = sortedMapSpaces[k];
                    space0.GetOutput(sortedMapSpace.MapPoint.X);

                    if (space0.U > 0.01)
                    {
                        space0.AddMapPlane(sortedMapSpace);
                        kEmpty = 0;
                    }
                    else kEmpty++;
                }
            }
        }


        private void InitComputedOutput()
        {
            foreach (RMapSpace space in MapSpaces)
                foreach (RMapPlane plane in space.Planes)
                    plane.isComputed = false;
        }


        /// <summary>
        /// Logs each space's output with the outputs its planes point to ("-&gt;") and come from
        /// ("=&gt;"). It then logs every ordered pair in which one space gives the other's input a
        /// weight above 0.01.
        /// </summary>
        public void DisplaySpaces()
        {
            foreach (RMapSpace mapSpace in MapSpaces)
            {
                string s = string.Empty;
                 
                s += "Display space [".Append(mapSpace.MapPoint.Y, "]");
                foreach (RMapPlane mapPlane in mapSpace.Planes)
                    s += "->".Append(mapPlane.Point1.Y);
                foreach (RMapPlane mapPlane in mapSpace.BackPlanes)
                    s += "=>".Append(mapPlane.Point0.Y);

                RBase.W(s);
            }


            for (int outer = 0; outer < MapSpaces.Count; ++outer)
            {
                RMapSpace mapSpace = MapSpaces[outer];

                for (int index = 0; index < MapSpaces.Count; ++index)
                {
                    if (outer != index)
                    {
                        RMapSpace mapSpace1 = MapSpaces[index];
                        mapSpace.GetOutput(mapSpace1.MapPoint.X);

                        if (mapSpace.U > 0.01f)
                            RBase.W("U = ", mapSpace.U, ", ", mapSpace.MapPoint.Y, "->", mapSpace1.MapPoint.Y);
                    }
                }
            }
        }

        #region output
        /// <summary>
        /// Throws if MapPoints is empty, since the output length is taken from the first sample.
        /// </summary>
        public float[] CalcOutput()
        {
            int nY = MapPoints[0].Y.Length;

            MapPoint.Y = MapPoint.Y.Resize(nY);
            W = W.SetLength(nY); 
            W.SetValuesTo(0);

            V = 0; 

            // Clearing the flags lets a plane shared by two spaces be evaluated once for this
            // input and its T reused.
            MapSpaces.ForEach(s => s.Planes.ForEach(p => p.isComputed = false));

            foreach (RMapSpace mapSpace in MapSpaces)
            {
                if (mapSpace.GetComputedOutput(MapPoint.X))
                {
                    V += mapSpace.U;
                    mapSpace.MapPoint.Y.ForEach((y, i) => W[i] += y * mapSpace.U);
                }
            }

            // For example, weights 0.25 and 0.75 on outputs 2 and 6 give (0.5 + 4.5) / 1 = 5. When
            // every weight is 0, the division is skipped.
            if (V != 0)
                W.ForEach((w, i) => MapPoint.Y[i] = w / V);

            return MapPoint.Y;
        }
        /// <summary>
        /// Scratch sums kept between calls. CalcDerivative reuses W and V as left by the CalcOutput
        /// call it starts with.
        /// </summary>
        private float[] SumBdU;
        private float SumdU;
        private float[] W;
        private float V;


        /// <summary>
        /// The quotient rule on Y = W / V gives dY[j]/dx[i] = (Σ dU·y[j] − W[j]·Σ dU / V) / V. The
        /// plane T values set by CalcOutput feed each space's GetDerivative.
        /// </summary>
        protected float[,] CalcDerivative()
        {
            CalcOutput();

            int nX = MapPoint.X.Length;
            int nY = MapPoint.Y.Length;
            SumBdU = SumBdU.SetLength(nY); 
            DY = DY.SetSize(nY, nX);

            for (int i = 0; i < nX; i++)
            {
                SumBdU.SetValuesTo(0); 
                SumdU = 0; 

                foreach (RMapSpace mapSpace in MapSpaces)
                {
                    float dU; SumdU += dU = mapSpace.GetDerivative(i);
                    mapSpace.MapPoint.Y.ForEach((y, j) => SumBdU[j] += dU * y);
                }

                float invV = V != 0 ? 1 / V : 0;
                float V_SumdU = invV * SumdU;
                SumBdU.ForEach((float x, int j) => DY[j, i] = invV * (x - W[j] * V_SumdU));
            }

            return DY;
        }
        #endregion output


        /// <summary>
        /// Recomputed on every read at MapPoint.X.
        /// </summary>
        public float[] Outputs
        {
            get { return CalcOutput(); }
        }
        public int OutputIndex()
        {
            return CalcOutput().IndexOfMax();
        }
        public float[,] Derivatives
        {
            get { return CalcDerivative(); }
        }
        public float GetOutputZ(V3 p)
        {
            return SetInput(new float[] { p.x, p.y }).Outputs[0];
        }

        public bool IsBuilt
        {
            get { return MapPoints.Count > 0; }
        }
        public RMap SetInputWithOutput(V3 p)
        {
            return SetInput(p.x, p.y).WithOutput(p.z);
        }
        public RMap SetInput(params float[] inputs)
        {
            // The input is copied, and a new RMapPoint replaces the current one, so stored samples
            // are left untouched.
            MapPoint = new RMapPoint { X = inputs.Copy() }; 
            return this;
        }
        public RMap WithOutput(params float[] outputs)
        {
            MapPoint.Y = outputs.Copy();
            // The point is recorded in MapPoints only when it did not collide with an existing
            // sample.
            if (AddMapSpaceWithUpdate(MapPoint))
                MapPoints.Add(MapPoint);
            return this;
        }
        public RMap WithOutputUpdate(params float[] outputs)
        {
            MapPoint.Y = outputs.Copy();
            if (AddMapSpaceWithUpdate(MapPoint))
                MapPoints.Add(MapPoint);
            return this;
        }
        /// <summary>
        /// Builds a one-hot output: WithIndexOutput(2, 4) stores [0, 0, 1, 0], which OutputIndex
        /// later recovers as the index of the largest output.
        /// </summary>
        public RMap WithIndexOutput(int i, int n)
        {
            float[] outputs = new float[n];
            outputs[i] = 1;
            return WithOutput(outputs);
        }


        /// <summary>
        /// Each V2 becomes a one-dimensional sample with input x and output y.
        /// </summary>
        public void SetMapPoint(params V2[] ps)
        {
            foreach (V2 p in ps)
                SetInput(p.x).WithOutput(p.y); 
        }

        private float[,] DY;
    }
}
