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
}
