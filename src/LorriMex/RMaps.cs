/*
 * A plain list of RMap surfaces, used by RLayerMap as its layers.
 */
using System.Collections.Generic;
namespace LorriMex
{
    public class RMaps : List<RMap> { }
}
