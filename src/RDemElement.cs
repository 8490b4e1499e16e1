/*
 * Holds the discrete-element state of one ball: its motion (velocity, acceleration, force, mass,
 * locations), its contact parameters, and its constraint vectors, temperature and WaterZ.
 * RSpringElement.ConnectTo averages Stiffness, Damping and TensionStrength into new springs and
 * reads Elements for link indexes. The class has no behaviour of its own.
 */
using ZaldeZa.Demo;
using LorriMex;
using UnityEngine;
public class RDemElement
{
    public V3i VelocityConstraint = new V3i(1);
    public V3i AngularVelocityConstraint = new V3i(1);

    public RElements Elements;
    public RRmsBeamTetraElement Beam;
    public RTetraElement Parent;

    public V3 CollisionPosition;
    public V3 Velocity;
    public float Mass;
    public V3 Force;
    public float En;
    public V3 Location0;
    public V3 Location1;

    public float Restitution;
    public float Damping;
    public float Stiffness;
    public float TensionStrength;
    public float TangentDamping;
    public float Friction;
    public float RestitutionTan;
    public float EnTan;
    public V3 Acceleration;
    public V3 Acceleration1;
    public float Compression;
    public bool IsVelocityConstrained;

    public Color Color0;

    public float Temperature;

    public float WaterZ;
}
