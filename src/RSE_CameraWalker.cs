using UnityEngine;
using LorriMex;

[RequireComponent (typeof(CharacterController))]
public class RSE_CameraWalker : MonoBehaviour
{

    // CameraWalker.cs, a script for a first person game using the camera in Unity3D.
    // By default the camera will be controlled with the arrow keys.  

    public bool grounded = false;

    public float speed = 6.0F;
    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;

    public Vector3 moveDirection = Vector3.zero;

    CharacterController controller;
    RSE_CameraRotator cameraRotator;
    GameObject mainCamera;

    public GameObject shadow;
    GameObject directionalLight;

    void Awake()
    {

        controller = GetComponent<CharacterController>();
        mainCamera = GameObject.Find ("Main Camera");
        cameraRotator = mainCamera.GetComponent<RSE_CameraRotator>();
        // This replaces any shadow assigned in the inspector.
        shadow = GameObject.Find ("Blob Shadow Projector");
        directionalLight = GameObject.Find ("Directional light");
    }

    // Move.

	void FixedUpdate() {

		// Control the direction of movement

		if (grounded) {
			moveDirection = new Vector3 (Input.GetAxis ("Horizontal"), 0, Input.GetAxis ("Vertical"));

			moveDirection = transform.TransformDirection (moveDirection);
			moveDirection *= speed;

			float fast = 5;
			// The two modifiers multiply. Base speed 6 becomes 30 with either key and 150 with
			// both.
			if (RBase.Ctrl) 
				moveDirection *= fast;
			if (RBase.Shift) 
				moveDirection *= fast;

			if (Input.GetButton ("Jump")) {
				// Jump speeds are 8 plain, 12 with either modifier and 24 with both.
				if (RBase.Shift && RBase.Ctrl) {
					moveDirection.y = jumpSpeed * 3;
				} else if (RBase.Shift || RBase.Ctrl) {
					moveDirection.y = jumpSpeed * 1.5f;
				} else {
					moveDirection.y = jumpSpeed;
				}
			}
		} else {

			// extra forward speed while in the air, funnel player in direction player
			// was moving when jump button was pressed.

			float speedSqr = controller.velocity.sqrMagnitude;
			if (speedSqr > 1000) {
				if (cameraRotator.cameraDistance > 0) {
					moveDirection = cameraRotator.player.transform.forward * 100;
				} else {
					moveDirection = cameraRotator.transform.forward * 100;
				}
			}
		}

		// Apply gravity

		moveDirection.y -= gravity * Time.deltaTime;

		// Move the controller

		CollisionFlags flags = controller.Move (moveDirection * Time.deltaTime);
		// This is only read on the next FixedUpdate, so input always acts on the previous step's
		// contact.
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;

		if (shadow != null) {
			shadow.transform.rotation = directionalLight.transform.rotation;
		}
	}
}
