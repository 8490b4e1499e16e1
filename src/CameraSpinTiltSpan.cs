/*
 * Orbits the camera around a target: a left-button drag changes spin and tilt, and with control
 * held, vertical drag zooms instead. Position and rotation are recomputed only on frames where a
 * value changed.
 */
using UnityEngine;

public class CameraSpinTiltSpan : MonoBehaviour {
    public Transform target;
    /// <summary>
    /// x is used as the Euler Y angle (spin) and y as the Euler X angle (tilt).
    /// </summary>
    public float x;    public float y;
    public float distance = 100f;    public float distanceMin = 10f;    public float distanceMax = 300f;
    public float zoomRate = 0.25f;
    public float xSpeed = 250f;    public float ySpeed = 120f;
    public float yMinLimit = -45;    public float yMaxLimit = 80;
    public bool Active=true;

    void Start ()
    {
	    // Starts from the camera's current orientation so the first drag does not jump.
	    Vector3 angles = transform.eulerAngles;
	    x = angles.y;	    y = angles.x;

	    // Make the rigid body not change rotation
   		if (GetComponent<Rigidbody>()) {
			GetComponent<Rigidbody>().freezeRotation = true;
		}
    }

    void Update () 
    {
		bool changed1 = false;
		bool changed2 = false;
	    // Input is read only while an IMGUI control is not holding the mouse (hotControl is 0) and
	    // Active is set.
	    if (target && Input.GetMouseButton (0) && GUIUtility.hotControl == 0 && Active) {
	    	if (RPackage.This.currentEvent.control) {
	    		// The zoom step scales with the current distance, so at distance 100, a mouse Y of
	    		// 1 and a zoomRate of 0.25 give 75, clamped to the range 10 to 300.
	    		distance = Mathf.Clamp (distance - Input.GetAxis ("Mouse Y") * zoomRate * Mathf.Abs(distance), distanceMin, distanceMax);
	    		changed1 = true;
	    	}else {
	    	 	x += Input.GetAxis ("Mouse X") * xSpeed * Time.deltaTime;
		    	y -= Input.GetAxis ("Mouse Y") * ySpeed * Time.deltaTime;
		    	y = ClampAngle (y, yMinLimit, yMaxLimit);
		    	changed2 = true;
	    	}
	    }

	    if (changed2){
	    	transform.rotation = Quaternion.Euler (y, x, 0);
	    }
	    
	    if (changed1 || changed2) {
    		// The camera sits distance units back along the rotated -Z axis from the target, so it
    		// keeps looking at the target.
    		transform.position = Quaternion.Euler (y,x,0) * new Vector3 (0, 0, -distance) + target.position;
    	}
    }
    
    /// <summary>
    /// The tilt argument is stored in x, the spin angle, and spin is stored in y; target must be
    /// set.
    /// </summary>
    public void SetRotation(float tilt, float spin) {
	 	x = tilt;
    	y = spin;
    	transform.rotation = Quaternion.Euler (y, x, 0);
		transform.position = Quaternion.Euler (y,x,0) * new Vector3 (0, 0, -distance) + target.position;
    }
    
    /// <summary>
    /// Wraps the angle by at most one turn, then clamps it to the limits.
    /// </summary>
    static float ClampAngle (float angle, float min, float max)
    {
	    if (angle < -360) {
		    angle += 360;
		}
	    if (angle > 360) {
		    angle -= 360;
		}
		
	    return Mathf.Clamp (angle, min, max);
    }
}
