/*
 * A plain list of RMapD surfaces, used as RLayerMapD's layers.
 */
using System.Collections.Generic;

namespace LorriMex {
public class RMapDs : List<RMapD> {
  
}
}
