/*
 * Stores per-element values for wave arrival, density, speeds and reflectivity, plus a queue flag
 * and a parent link.
 */
using ZaldeZa.Demo;
using LorriMex;
using UnityEngine;
public class RBriririxElement
{
    public RTetraElement Parent;

    public float Density;
    public float ArrivalTime;
    public V3 WaveFront;
    public bool IsInQueue;
    public float RayLength;
    public float PWaveSpeed;
    public float PWaveSpeed1;
    public float ArrivalTime1;
    public float Reflectivity;
}
