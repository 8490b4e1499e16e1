using UnityEngine;
using System.Collections;
using LorriMex;

public partial class USnap_Levee_DEM_Mat_Segment : RTab {

    bool LeftMouse { get { return Input.GetMouseButton( 0 ); } }
    bool RightMouse { get { return Input.GetMouseButton( 1 ); } }

    /// <summary>
    /// Drapes a lattice of mat elements over the slope surface across Location (x range by width
    /// range), with the mat properties of the first ArmorMax support's facing, links neighbours
    /// with springs and fixes the elements at installed anchor heads. Waits until UpdateGui has
    /// found the supports and Location spans at least one element spacing each way (the mesh needs two rows);
    /// DrawGui2 retries until IsBuilt is set.
    /// </summary>
    IEnumerator BuildElements_Coroutine() {
        float res = Mathf.Max( (float)Resolution, 0.01f );
        if ( InBuildElements || supports == null || supports.Count == 0 || LSnap == null || LSnap.SliceLines.Count == 0 || Location.Extent.x < res || Location.Extent.y < res ) {
            yield break;
        }
        USnap_Facing_ArmorMax facing = supports[ 0 ].wall == null ? null : supports[ 0 ].wall.facingArmorMax;
        if ( facing == null || facing.mesh == null ) {
            yield break;
        }
        InBuildElements = true;
        IsBuilt = false;

        if ( Elements != null ) {
            foreach ( var e in Elements ) {
                if ( e.Ball.Sphere != null ) Destroy( e.Ball.Sphere );
                foreach ( var m in e.Ball.Spring.Springs ) {
                    if ( m.Dem.Arrow != null ) Destroy( m.Dem.Arrow );
                }
            }
            if ( Elements.tetraMesh != null ) Destroy( Elements.tetraMesh );
        }
        Elements = new RElements();
        Elements.SetMinMaxResolution( new V3( Location.vx.x, 0, Location.vy.x ), new V3( Location.vx.y, 0, Location.vy.y ), res );

        var mesh = facing.mesh;
        for ( int i = 0; i < Elements.ElementN; i++ ) {
            AddNewElement( Elements.IndexToPosition( i ), mesh.MatModulus, mesh.MatTensileStrength, mesh.UnitWeight, mesh.Restitution );
        }
        // Forward links only, so each pair gets one spring; made on the flat lattice, where
        // neighbours touch, before the elements are draped.
        foreach ( var e in Elements ) {
            int[] forward = Elements.GetForwardLinkIndexes( e.Index );
            for ( int i = 0; i < forward.Length; i++ ) {
                if ( forward[ i ] >= 0 ) e.Ball.Spring.ConnectTo( Elements.GetElementAt( forward[ i ] ) );
            }
        }
        // Each element is lifted onto the ground surface at its x; each link's rest length follows.
        foreach ( var e in Elements ) {
            e.Ball.Location = new V3( e.Ball.Location.x, LSnap.SliceLines.GetSurfaceElevation( e.Ball.Location.x ), e.Ball.Location.z );
            e.Ball.Dem.Location0 = e.Ball.Dem.Location1 = e.Ball.Dem.CollisionPosition = e.Ball.Location;
            if ( e.Ball.Sphere != null ) {
                e.Ball.Sphere.transform.localPosition = e.Ball.Location;
            }
        }
        foreach ( var e in Elements ) {
            foreach ( var spring in e.Ball.Spring.Springs ) {
                spring.Dem.Length = e.Ball.Location.Distance( spring.Element.Ball.Location );
                if ( ShowArrows ) {
                    spring.Dem.Arrow = RPackage.DrawArrow( spring.Dem.Arrow, transform, e.Ball.Location, spring.Element.Ball.Location );
                    spring.Dem.Arrow.Active( ShowArrows && IsSelected() );
                }
            }
        }
        yield return null;

        // Elements at installed anchor heads of the supports, repeated across the width every S_H,
        // are held fixed.
        nails = new System.Collections.Generic.List<USnap_Nails_Nail>();
        foreach ( var support in supports ) {
            if ( support.nails == null ) continue;
            float sh = (float)support.nails.S_H;
            for ( int k = 0; k < support.nails.NailList.Length; k++ ) {
                var nail = support.nails.nail( k );
                if ( !nail.isInstalled ) continue;
                nails.Add( nail );
                for ( float z = Location.vy.x; z <= Location.vy.y && sh > 0; z += sh ) {
                    var head = new V3( nail.StartPoint.w.x, nail.StartPoint.w.y, z );
                    var e = Elements[ Elements.GetNearestIndex( new V3( head.x, 0, z ) ) ];
                    if ( e != null && e.Ball.Location.Distance( head ) <= Elements.Resolution ) {
                        e.Ball.Dem.VelocityConstraint = new V3i( 0 );
                        e.Ball.Color = Color.red;
                    }
                }
            }
        }

        // Mesh vertices are kept relative to Elements.Max, as RunDemStep_Coroutine writes them.
        Elements.BuildMesh2D( transform, palette, true );
        var verts = Elements.mesh.vertices;
        for ( int i = 0; i < Elements.ElementN && i < verts.Length; i++ ) {
            verts[ i ] = Elements[ i ].Ball.Location - Elements.Max;
        }
        Elements.mesh.vertices = verts;
        Elements.tetraMesh.Active( ShowMesh && IsSelected() );

        Elements.TimeStep = 1 / ( Elements.GetMaxStiffness() / Elements.GetMinMass() ).Sqrt() / 32;
        Elements.Gravity = 9.81f;
        Elements.UseGravity = true;
        UpdateTime.w = Elements.TimeStep * (int)Iterations * 1000000;
        currentRunTime = totalRunTime = 0;
        CurrentRunTime.w = TotalRunTime.w = 0;

        IsBuilt = true;
        InBuildElements = false;
    }
}
