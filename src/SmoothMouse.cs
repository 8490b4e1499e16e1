/*
 * Mouse-look component: while the left button is held over no GUI control, mouse motion pitches
 * this transform, clamped to minYView..maxYView, and yaws its parent, each eased by Time.deltaTime
 * / smoothing, and the local height is reset.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class SmoothMouse : MonoBehaviour
{
    public float XRot;
    public float YRot;
    private float xSensitivity = 10.0f;
    private float ySensitivity = 10.0f;
    private float smoothing = 0.2f;
    public float minYView = -45.0f;
    public float maxYView = 45.0f;
    public float height;

    void LateUpdate () {

        if (Input.GetMouseButton(0) && GUIUtility.hotControl == 0) {
            YRot -= Input.GetAxis("Mouse Y") * ySensitivity;
            YRot = Mathf.Clamp(YRot, minYView, maxYView);
            XRot += Input.GetAxis("Mouse X") * xSensitivity;

            var smo = Time.deltaTime / smoothing;
            transform.localRotation = Quaternion.Lerp( transform.localRotation,   
                Quaternion.Euler(YRot,0,0), smo );

            transform.parent.rotation = Quaternion.Lerp (transform.parent.rotation,
                Quaternion.Euler(0, XRot, 0), smo);

            // Only y changes; height overwrites it each frame the button is held.
            transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
        }
    }
}
