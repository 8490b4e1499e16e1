/*
 * Extends a tetra element with a parent link, rotation, angular velocity, and contact point and
 * force lists.
 */
using LorriMex;
using UnityEngine;
public class RRmsBeamTetraElement : RTetraElement
{
    public RTetraElement Parent;

    public V3 Rotation;
    public V3 AngularVelocity;
    public V3s ContactPoints;
    public V3s ContactPoints2;
    public V3s ContactForces;
}
