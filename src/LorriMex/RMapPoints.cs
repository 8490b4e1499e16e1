/*
 * Point list whose AverageInput gives, in list order, the mean of each point's X values.
 */
using System.Collections.Generic;
using System.Linq;


namespace LorriMex
{
    public class RMapPoints : List<RMapPoint>
    {
        public RMapPoints() { }
        public float[] AverageInput()
        {
            return this.Select(a => a.X.Average()).ToArray();
        }
    }
}
