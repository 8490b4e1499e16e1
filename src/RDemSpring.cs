/*
 * Stores one spring's state; RSpringElement.ConnectTo fills Length, IsBroken, Stiffness, Damping,
 * TensionStrength and LinkIndex.
 */
using RemODE_Demo;
using UnityEngine;
using LorriMex;
using ZaldeZa.Demo;
public class RDemSpring
{
    public bool IsBroken;

    public float Force;
    public float Displacement;
    public float Stiffness;
    public float Damping;
    public float TangentDamping;
    public float TensionStrength;
    public float Length;
    public int LinkIndex;
    public GameObject Arrow;
}
