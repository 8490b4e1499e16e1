/*
 * List of V2i values that adds no members of its own.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace LorriMex {
  public class V2is : List <V2i> {
  }
}
