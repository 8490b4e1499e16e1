/*
 * A plain list of springs, used for both forward and back sets.
 */
using System.Collections.Generic;
using RemODE_Demo;
using UnityEngine;
using LorriMex;
using ZaldeZa.Demo;
public class RSprings : List<RSpring> { }
