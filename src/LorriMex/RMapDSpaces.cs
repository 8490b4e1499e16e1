/*
 * A list of double-precision spaces evaluated together at one sample.
 */
using System.Collections.Generic;


namespace LorriMex
{
    public class RMapDSpaces : List<RMapDSpace>
    {
        public RMapDSpaces() { }

        /// <summary>
        /// Clears every plane's cache, then leaves each space's weight in its U field.
        /// </summary>
        public void GetOutput(RMapDPoint mapPoint)
        {
            ForEach(s => s.Planes.ForEach(p => p.isComputed = false));
            ForEach(s => s.GetComputedOutput(mapPoint.X));
        }
    }
}
