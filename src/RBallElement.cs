using RemODE_Demo;
using LorriMex;
using UnityEngine;
/// <summary>
/// A ball; optional parts Dem, Spring, RSurface and Briririx may be null.
/// </summary>
public class RBallElement
{
    public RTetraElement Parent;

    public V3 Location;

    public RMaterial Material;

    public float Radius;

    public Color Color;
    public float Opacity = 1f;

    public GameObject Sphere;

    public float v;

    public RDemElement Dem;

    public RSpringElement Spring;

    public RSurfaceElement RSurface;

    public RBriririxElement Briririx;
}
