using System;
using System.Collections;
using LorriMex;
using UnityEngine;

public partial class Module_DEM_Membrane : RTab {
    /// <summary>
    /// Builds a flat lattice of elements over SurfaceLocation (x range by z range) at
    /// SurfaceElevation, links each element to its forward neighbours with springs, and builds the
    /// surface mesh. Old spheres, arrows and mesh are destroyed first. IsBuilt is set at the end.
    /// </summary>
    IEnumerator BuildElements_Coroutine() {
        if (InBuildElements || Material == null || Resolution < .01f)
            yield break;
        InBuildElements = true;
        IsBuilt = false;

        if (Elements == null)
            Elements = new RElements();
        else {
            foreach (RTetraElement element in Elements) {
                Destroy(element.Ball.Sphere);
                foreach (RSpring spring in element.Ball.Spring.Springs)
                    Destroy(spring.Dem.Arrow);
            }
            Destroy(Elements.tetraMesh);
            Elements.tetraMesh = null;
            Elements.Clear();
        }

        V3 min = new V3(SurfaceLocation.vx.x, SurfaceElevation, SurfaceLocation.vy.x);
        V3 max = new V3(SurfaceLocation.vx.y, SurfaceElevation, SurfaceLocation.vy.y);
        Elements.SetMinMaxResolution(min, max, Resolution);
        for (int index = 0; index < Elements.ElementN; index++)
            AddNewElement(Elements.IndexToPosition(index));
        yield return null;

        // Links need every element to exist, since forward indexes point at later elements.
        foreach (RTetraElement element in Elements) {
            int[] forwardIndexes = Elements.GetForwardLinkIndexes(element.Index);
            for (int i = 0; i < forwardIndexes.Length; i++) {
                if (forwardIndexes[i] < 0)
                    continue;
                RTetraElement other = Elements.GetElementAt(forwardIndexes[i]);
                RSpring spring = element.Ball.Spring.ConnectTo(other);
                if (spring != null && ShowArrows) {
                    spring.Dem.Arrow = RPackage.DrawArrow(spring.Dem.Arrow, transform, element.Ball.Location, other.Ball.Location);
                    spring.Dem.Arrow.Active(ShowArrows);
                }
            }
        }

        Elements.BuildMesh2D(transform, palette, true);
        // The mesh is centred on Elements.Max; RunWavePropagationStep writes world locations, so
        // the mesh object sits at the origin.
        Vector3[] vertices = Elements.mesh.vertices;
        for (int i = 0; i < Elements.ElementN && i < vertices.Length; i++)
            vertices[i] = Elements[i].Ball.Location;
        Elements.mesh.vertices = vertices;
        Elements.tetraMesh.transform.localPosition = Vector3.zero;
        Elements.tetraMesh.Active(ShowMesh && IsSelected());

        // A time step of 1/32 of the shortest natural period keeps the explicit integration stable.
        Elements.TimeStep = 1 / (Elements.GetMaxStiffness() / Elements.GetMinMass()).Sqrt() / 32;
        Elements.Gravity = 32.174f * U.ft;
        Elements.UseGravity = false;
        foreach (RTetraElement element in Elements) {
            element.Ball.Dem.Location0 = element.Ball.Location;
            element.Ball.Dem.CollisionPosition = element.Ball.Location;
            if (element.Ball.Sphere != null)
                element.Ball.Sphere.Active(ShowElements && IsSelected());
        }

        IsBuilt = true;
        InBuildElements = false;
    }
}
