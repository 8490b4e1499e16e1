/*
 * Links two elements: Element is the target, and BackElement is the element that created the
 * spring.
 */
using RemODE_Demo;
using UnityEngine;
using LorriMex;
using ZaldeZa.Demo;
public class RSpring
{
    public RDemSpring Dem = new RDemSpring();
    public RTetraElement Element;
    public RTetraElement BackElement;
}
