using LorriMex;
using System;
using UnityEngine;
/// <summary>
/// Element of the ball model; Index is its position in the element index space.
/// </summary>
public class RTetraElement
{
    public int Index;
    public RBallElement Ball;
    public RTab SegmentTab; // the tab whose part of the model the element is (a mat segment)
}
