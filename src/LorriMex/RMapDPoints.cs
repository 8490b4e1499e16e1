/*
 * A list of double-precision samples.
 */
using System.Collections.Generic;
using System.Linq;


namespace LorriMex
{
    public class RMapDPoints : List<RMapDPoint>
    {
        public RMapDPoints() { }
        /// <summary>
        /// Gives one value per point, the mean of that point's own input coordinates.
        /// </summary>
        public double[] AverageInput()
        {
            return this.Select(a => a.X.Average()).ToArray(); 
        }
    }
}
