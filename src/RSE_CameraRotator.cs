/*
 * Drives an orbiting camera whose parent carries a RSE_CameraWalker, a CharacterController and an
 * Animation. Each LateUpdate, while the left mouse button is held over no GUI control, mouse
 * motion sets Tilt and Spin and keys change distance, height or player visibility. UpdateCamera
 * then eases the parent's yaw and the camera's pose, poses and animates the player model, and with
 * Alt held it fires bullets. The walker's moveDirection and grounded flag steer both the model and
 * the shots, and the trigger count kept by OnTriggerEnter and OnTriggerExit shrinks the distance
 * on contact.
 */
using UnityEngine;
using LorriMex;

[AddComponentMenu("Camera-Control/Camera Rotator")]

public class RSE_CameraRotator : MonoBehaviour
{

    //Variable Declaration
    public Rigidbody bullet;
    /// <summary>
    /// Base bullet speed, to which the player's current speed is added.
    /// </summary>
    public float power = 1500;
    /// <summary>
    /// Minimum seconds between shots, enforced through nextFireTime.
    /// </summary>
    public float fireRate = .1f;
    private float nextFireTime = 0.0f;

    public float Spin;
    public float Tilt;
    private float xSensitivity = 10f;
    private float ySensitivity = 10f;
    /// <summary>
    /// Used as Time.deltaTime / smoothing, the Lerp factor: about 0.083 at 60 fps, and any frame of
    /// 0.2 s or longer snaps fully.
    /// </summary>
    private float smoothing = 0.2f;
    /// <summary>
    /// Bounds for Tilt; at about ±90 UpdateCamera switches to a plain local pitch.
    /// </summary>
    public float minYView = -90f;
    public float maxYView = 90f;
    public float bulletLifeTime = 20;
    private RSE_CameraWalker cameraWalker;
    public bool AllowFire = true;

    public GameObject player;
    public GameObject _player;
    public GameObject wrench;
    /// <summary>
    /// Stays true until the first collided frame, which saves the distance to return to.
    /// </summary>
    private bool justCollided = true;

    /// <summary>
    /// Distance that cameraDistance grows back toward after contact; until it is set it is 0, so
    /// nothing grows.
    /// </summary>
    private float collidedCameraDistance;

    /// <summary>
    /// Requires a parent transform; without one the GetComponent calls throw.
    /// </summary>
    void Awake()
    {
        var me = transform;
        var them = me.parent;
        cameraWalker = them.GetComponent<RSE_CameraWalker> ();
        _animation = them.GetComponent<Animation> ();
    }

    public bool MoveCameraOnCollisions = true;
    public float cameraHeight = 2.0f;
    public float cameraDistance = 2;
    /// <summary>
    /// Smoothed local Euler angles of the player model; the standing pose is (270, heading, 90).
    /// </summary>
    V3 theta = V3.zero;
    public bool isFlying;
    /// <summary>
    /// Camera local yaw from the previous airborne frame, used to derive a roll from turning.
    /// </summary>
    float rot_y2 = 0;
    /// <summary>
    /// Squared speed, so the thresholds 80 and 1000 mean about 8.9 and 31.6 units per second.
    /// </summary>
    public float speed = 0;
    Animation _animation;

    void LateUpdate()
    {
        if (Input.GetMouseButton (0) && GUIUtility.hotControl == 0) {

            // This return also skips UpdateCamera and firing for the frame.
            if (Input.GetKey (KeyCode.P) || Input.GetKey (KeyCode.Period))
                return;

            // without this trick holding the mouse key down and using the keyboard to
            // change cameraDistance causes the camera to rotate

            Tilt -= Input.GetAxis ("Mouse Y") * ySensitivity;
            Tilt = Mathf.Clamp (Tilt, minYView, maxYView);

            Spin += Input.GetAxis ("Mouse X") * xSensitivity;

            // Shift makes Home, End, PageUp and PageDown ten times faster.
            var dt = Time.deltaTime * (RBase.Shift ? 10 : 1);

            // Only runs while the mouse is held; distance 2 shrinks to 1.8, then 1.62.
            if (MoveCameraOnCollisions && collided > 0) {
                if (justCollided) {
                    collidedCameraDistance = cameraDistance;
                    justCollided = false;
                }

                cameraDistance *= .9f; // camera pull in exponentially due to collision

            } else {
                // Grows back 10% per frame, capped at the saved distance: 1.62, 1.782, 1.96, then
                // 2.
                if (cameraDistance < collidedCameraDistance)
                    cameraDistance = Mathf.Min (cameraDistance * 1.1f, collidedCameraDistance);
            }

            if (Input.GetKey (KeyCode.Home)) {
                // Setting collidedCameraDistance too makes the new distance the grow-back target;
                // 0 selects the first-person branch of UpdateCamera.
                collidedCameraDistance = cameraDistance = Mathf.Max (cameraDistance - dt * 25, 0);
            } else if (Input.GetKey (KeyCode.End)) {
                collidedCameraDistance = (cameraDistance += dt * 25);
		    } else if (Input.GetKey (KeyCode.PageUp)) {
			    cameraHeight += dt;
		    } else if (Input.GetKey (KeyCode.PageDown)) {
			    // Height cannot go below -0.9.
			    cameraHeight = Mathf.Max (cameraHeight - dt, -.9f);
			    
            } else if (Input.GetKeyDown (KeyCode.V) && cameraDistance > 0) {
                // Fires only on the key-down frame and only in third person, toggling the player
                // and the walker's shadow together.
                var b = !_player.activeSelf;
                _player.Active (b);
                cameraWalker.shadow.Active (b);
            }

        }

        // Runs whether or not the mouse is held.
        UpdateCamera ();

        // Alt fires while held, at most once per fireRate seconds.
        if (AllowFire && bullet && RBase.Alt && Time.time > nextFireTime)
        {
			nextFireTime = Time.time + fireRate;

			var me = transform;
			var them = me.parent;

			// projecticle limited to walking speed and
			// direction only in the horizontal plane.

			var fireDirection = (V3)cameraWalker.moveDirection;
			// Shots stay horizontal; with no movement they follow the camera's forward instead.
			fireDirection.y = 0;
			if (fireDirection.IsNotZero ())
				fireDirection = fireDirection.Normalize;
			else
				fireDirection = (V3)me.TransformDirection (Vector3.forward);

			// Spawns one unit along the fire direction from the parent and half a unit up.
			Rigidbody bulletx = Instantiate (bullet, 
                                                       them.position + fireDirection + V3.YAxis * .5f,
			                                       me.rotation);
			bulletx.name = "bullet";

			// Needs a Collider on the root; it stops the bullet striking its own player.
			Physics.IgnoreCollision (transform.root.GetComponent<Collider> (), bulletx.GetComponent<Collider> (), true);

			V3 forward = ((V3)them.TransformDirection (Vector3.forward)).Normalize;
			// Angle in degrees between the parent's forward and the move direction, used to turn
			// the camera-based aim onto the move direction.
			float deltaRot = RMath.ATanDeg (forward.z, forward.x) -
                             RMath.ATanDeg (fireDirection.z, fireDirection.x);

			V3 external;
			// Grounded shots use a direction tilted 10 degrees about X.
			if (cameraWalker.grounded)
				external = (V3)me.TransformDirection (V3.front.RotateXDeg (-10));
			else
				external = (V3)me.TransformDirection (V3.front);
			V3 internalResult = external.RotateYDeg (-deltaRot);

			if (controller == null)
				controller = them.GetComponent<CharacterController> ();
			// Speed is power plus the player's speed, scaled by the aim vector, so a running shot
			// is faster.
			bulletx.velocity = internalResult * (power + controller.velocity.magnitude);
			// powers scaled by velocity of player when firing

			Destroy (bulletx.gameObject, bulletLifeTime);
        }
    }
        
    
    /// <summary>
    /// Orbits the parent when cameraDistance &gt; 0, otherwise sits at head height in first person.
    /// </summary>
    public void UpdateCamera () {

        var me = transform;
        var them = me.parent;
        float delta;

        float smo = Time.deltaTime / smoothing;
        if (cameraDistance > 0) {
            them.rotation = Quaternion.Lerp (them.rotation, Quaternion.Euler (0, Spin, 0), smo);

            V3 target = (V3) them.position; 
            // Distance 2 with Tilt 0 and Spin 0 gives (0, 0, 2), negated to (0, 0, -2): behind the
            // parent, raised by cameraHeight.
            V3 more = (V3.ZAxis * cameraDistance).RotateXDeg (-Tilt).RotateYDeg (Spin);
            more.z = -(more.z);
            target.y += cameraHeight;
            me.position = Vector3.Lerp (me.position, target + more, smo);

            // At a straight up or down view LookRotation's forward is parallel to its up axis, so
            // the pitch is set directly instead.
            if (Tilt >= 90 - .001 || Tilt <= -90 + .001)
                me.localRotation = Quaternion.Lerp (me.localRotation, Quaternion.Euler (Tilt, 0, 0), smo);
            else
                me.rotation = Quaternion.Lerp (me.rotation, Quaternion.LookRotation (them.position + Vector3.up * cameraHeight - me.position), smo);

            player.Active (true);

            if (controller == null)
                controller = them.GetComponent<CharacterController> ();
            speed = controller.velocity.sqrMagnitude;

            if (_animation == null)
                _animation = them.GetComponent<Animation> ();

            var fireDirection = (V3)cameraWalker.moveDirection;
            fireDirection.y = 0;
            delta = 0;
            if (fireDirection.IsNotZero ()) {
                fireDirection = fireDirection.Normalize;

                // this is the reverse of the normal calculation because we want
                // the amount that the player would turn *from* forward *to* 
			    // their current heading.

                var forward = (V3)them.TransformDirection (Vector3.forward);
                forward = forward.Normalize;
                // The next line wraps delta to within 180 of theta.y so the Lerp turns the short
                // way: theta.y 170, delta -170 gives floor(-160/360) = -1, so delta becomes 190.
                delta = RMath.ATanDeg (forward.z, forward.x) - RMath.ATanDeg (fireDirection.z, fireDirection.x);

                // constrain player forward to within -180 <= forward <= 180

                delta += -360 * ((delta - theta.y + 180) / 360).Floor ();

            }
            if (cameraWalker.grounded) {
                if (isFlying) {
                    isFlying = false;
                    // Unwraps pitch to within 180 of 270 after flight: 630 gives floor(1.5) = 1,
                    // so 270.
                    theta.x += -360 * ((theta.x - 270 + 180) / 360).Floor ();
                }
                theta = theta.Lerp (new V3 (270, delta, 90), new V3 (5, 5, 1) * Time.deltaTime);
                player.transform.localEulerAngles = theta;
                // Squared speed below 0.1 idles, below 80 walks, otherwise runs.
                if (speed < .1f)
                    _animation.CrossFade (idleAnimation.name);
                else if (speed < 80)
                    _animation.CrossFade (walkAnimation.name);
                else
                    _animation.CrossFade (runAnimation.name);
            } else { // in the air
                var localTheta = (V3)me.localEulerAngles;
                // Yaw change times -100, clamped to ±90 and shifted to 0..180: a change of 0.5
                // gives -50, then 40.
                float xtiltn = localTheta.y - rot_y2;
                xtiltn *= -100; // rotate until 90 degrees
                xtiltn = RMath.Clamp (-90, xtiltn, 90);
                xtiltn += 90;
                rot_y2 = localTheta.y;
                delta = theta.y;
                localTheta.z = xtiltn;
                localTheta.y = delta;

                // Above about 31.6 units per second the model follows the camera's angles, each
                // wrapped near theta.
                if (speed > 1000) {
                    isFlying = true;
                    localTheta += -360 * ((localTheta - theta + 180) / 360).Floor ();
                    theta = theta.Lerp (localTheta, new V3 (2, 1, 3) * 5 * Time.deltaTime);
                } else {
                    if (isFlying) {
                        isFlying = false;
                        theta.x += -360 * ((theta.x - 270 + 180) / 360).Floor ();
                    }
                    theta = theta.Lerp(new V3 (270, delta, xtiltn), new V3(10, 5, 10) * Time.deltaTime);
                }
                player.transform.localEulerAngles = theta;
                _animation.CrossFade (idleAnimation.name);
            }
        } else {
            // First person: the camera sits at head height with local pitch and the player model
            // is hidden.
            them.rotation = Quaternion.Lerp (them.rotation, Quaternion.Euler (0, Spin, 0), smo);
            me.position = Vector3.Lerp (me.position, them.position + Vector3.up * cameraHeight, smo);
            me.localRotation = Quaternion.Lerp (me.localRotation, Quaternion.Euler (Tilt, 0, 0), smo);
            player.Active (false);
            theta = theta.Lerp (new V3 (270, 0, 90), new V3 (1, 1, 1) * Time.deltaTime); // rotate to zero
            player.transform.localEulerAngles = theta;
        }
    }

    // Animations

    public AnimationClip idleAnimation;
    public AnimationClip walkAnimation;
    public AnimationClip runAnimation;
    public AnimationClip jumpPoseAnimation;
    
    // Collision Detection for player movement. The movenent must
    // move the camera back because of this collision into a trigger
    // sphere inside the player.

    CharacterController controller;
    /// <summary>
    /// Counts overlapping triggers, so nested triggers keep it above 0 until all are left.
    /// </summary>
    public int collided =0;

    public void OnTriggerEnter (Collider other)
    {
        collided ++;
    }
    public void OnTriggerExit (Collider other)
    {
        collided --;
    }
}
