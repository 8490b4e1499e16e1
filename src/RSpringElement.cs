/*
 * Keeps the springs that bond one element to nearby elements. ConnectTo puts each new spring in
 * two lists, the creator's Springs and the target's BackSprings. The ConnectToAll variants feed it
 * candidates from RElements cells.
 */
using ZaldeZa.Demo;
using RemODE_Demo;
using LorriMex;
using System;
using System.Linq;
using UnityEngine;
public class RSpringElement
{
    public RTetraElement Parent;

    public RSprings Springs;
    public RSprings BackSprings;

    public int UnbrokenSpringCount;
    /// <summary>
    /// i must be a valid Springs index, and nothing is removed if either list holds a null spring.
    /// </summary>
    public void RemoveSpring(int i)
    {
        var spring = Springs[i];
        if (spring == null)
            return;

        foreach (var X in Springs)
            if (X == null)
                return;

        foreach (var X in spring.Element.Ball.Spring.BackSprings)        
            if (X == null)
                return;

        spring.Element.Ball.Spring.BackSprings.Remove(spring);
        Springs.RemoveAt(i);

        foreach (var X in Springs)
            if (X == null)
                return;

        foreach (var X in spring.Element.Ball.Spring.BackSprings)
            if (X == null)
                return;
    }

    public RSpring ConnectTo(RTetraElement element, float radiusFactor = 1, bool isBroken = false)
    {
        if (element == null)
            return null;

        // A bond in either direction blocks a second one.
        if (Springs.Find(a => a.Element == element) != null)
            return null;

        if (BackSprings.Find(a => a.BackElement == element) != null)
            return null;

        float d = element.Ball.Location.Distance(Parent.Ball.Location);

        // The limit is (sum of radii + 0.001) × radiusFactor, so radii 0.5 and 0.5 with a factor
        // of 1.5 allow d up to 1.5015.
        if (d > (Parent.Ball.Radius + element.Ball.Radius + 0.001) * radiusFactor)
            return null;

        // k is the position of element.Index among the parent's links, or links.Length if it is
        // absent.
        int k = 0;
        for (int[] links = Parent.Ball.Dem.Elements.GetLinkIndexes(Parent.Index);
             k < links.Length; k++)
            if (links[k] == element.Index)
                break;

        // IsBroken ignores radiusFactor, so in that example d = 1.2 exceeds 1.001 and the spring
        // starts broken. The parameters average both balls, and Dem stays null if the target has
        // none.
        var spring = new RSpring
        {
            Element = element,
            BackElement = Parent,
            Dem = element.Ball.Dem == null ? null : new RDemSpring
            {
                Length = d,
                IsBroken = isBroken ||
                           d > Parent.Ball.Radius + element.Ball.Radius + 0.001,
                Stiffness = (Parent.Ball.Dem.Stiffness +
                             element.Ball.Dem.Stiffness) / 2,
                Damping = (Parent.Ball.Dem.Damping +
                           element.Ball.Dem.Damping) / 2,
                TensionStrength = (Parent.Ball.Dem.TensionStrength +
                                   element.Ball.Dem.TensionStrength) / 2,
                LinkIndex = k
            }
        };

        Springs.Add(spring);
        // The target ball's Spring element records the back link.
        element.Ball.Spring.BackSprings.Add(spring);

        return spring;
    }

    public void ConnectToAll(RElements Elements, int index, float radiusFactor = 1, bool isBroken = false)
    {
        var elements = Elements.GetElementsAt(index).Where(a => a != Parent);

        foreach (var e in elements)
            ConnectTo(e, radiusFactor, isBroken);
    }

    /// <summary>
    /// Covers cell index and each cell linked to it.
    /// </summary>
    public void ConnectToAllSurrounding(RElements Elements, int index, float radiusFactor = 1, bool isBroken = false)
    {
        ConnectToAll(Elements, index, radiusFactor, isBroken);

        int[] indexes = Elements.GetLinkIndexes(index);
        for (int i = 0;
            i < indexes.Length; i++)
            if (i >= 0)
                ConnectToAll(Elements, indexes[i], radiusFactor, isBroken);
    }

    public void ConnectToAllExceptMaterial(RElements Elements, int index, RMaterial material)
    {
        var elements = Elements.GetElementsAt(index).Where(a => a != Parent);

        // Uses the default radius factor and unbroken springs.
        foreach (var e in elements)
            if (e.Ball.Material != material)
                ConnectTo(e);
    }

    /// <summary>
    /// Counts unbroken springs in both lists and caches the total in UnbrokenSpringCount; each
    /// spring needs a Dem.
    /// </summary>
    public int GetUnbrokenSpringCount()
    {
        UnbrokenSpringCount = 0;

        foreach (var s in Springs)
            if (!s.Dem.IsBroken)
                UnbrokenSpringCount++;

        foreach (var s in BackSprings)
            if (!s.Dem.IsBroken)
                UnbrokenSpringCount++;

        return UnbrokenSpringCount;
    }

    /// <summary>
    /// Walks both lists the same way but counts broken springs and caches nothing.
    /// </summary>
    public int GetBrokenSpringCount()
    {
        int n = 0;

        foreach (var s in Springs)
            if (s.Dem.IsBroken)
                n++;

        foreach (var s in BackSprings)
            if (s.Dem.IsBroken)
                n++;

        return n;
    }
}
