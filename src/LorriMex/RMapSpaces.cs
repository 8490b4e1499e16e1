/*
 * A list of float spaces evaluated together at one sample.
 */
using System.Collections.Generic;


namespace LorriMex
{
    public class RMapSpaces : List<RMapSpace>
    {
        public RMapSpaces() { }
        /// <summary>
        /// Clears every plane's cache, then leaves each space's weight in its U field.
        /// </summary>
        public void GetOutput(RMapPoint mapPoint)
        {
            ForEach(s => s.Planes.ForEach(p => p.isComputed = false));
            ForEach(s => s.GetComputedOutput(mapPoint.X));
        } 
    }
}
