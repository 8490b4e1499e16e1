/*
 * Stores surface data for one element, including a static flag, tilt location and normal.
 */
using ZaldeZa.Demo;
using LorriMex;
using UnityEngine;
public class RSurfaceElement
{
    public RTetraElement Parent;
    public bool IsStatic;
    public V3 TiltLocation;

    public Color Color0;

    public V3 SurfaceNormal;

    public float V;

    public int PointN;
}
