/*
 * Places the camera each frame around the kart it is parented to, as either a chase camera or a
 * first-person view, using state read from the sibling KartMovement and KartController. When the
 * race class is mirrored, it flips the projection horizontally and inverts culling only while this
 * camera renders.
 */
using UnityEngine;

public class KartCamera : MonoBehaviour {
	Transform lookAt;
	[System.NonSerialized]
	public KartController kc;
	KartMovement km;

	[System.NonSerialized]
	public bool mirrored;

	Camera thisCamera;

    public float offset;

	void Start () {
		// The parent is captured once, so the camera must already be a child of the kart when
		// Start runs; later frames may detach it, but lookAt keeps pointing at the kart.
		lookAt = transform.parent;
		kc = lookAt.GetComponent<KartController> ();
		km = lookAt.GetComponent<KartMovement> ();
        thisCamera = GetComponent<Camera>();
        if(GameController.GetClassIsMirror()) { mirrored = true; }
	}

    void OnPreCull() {
        if(mirrored) {
            // Resetting both matrices first makes the flip apply to the default projection,
            // instead of stacking onto the previous frame's flip and cancelling it every other
            // frame.
            thisCamera.ResetWorldToCameraMatrix();
            thisCamera.ResetProjectionMatrix();
            thisCamera.projectionMatrix = thisCamera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
        }
    }
    void OnPreRender() {
        // A negative x scale reverses triangle winding, so culling is inverted just for this
        // render and restored afterwards, leaving other cameras unaffected.
        if(mirrored) { GL.invertCulling = true; }
    }
    void OnPostRender() {
        if(mirrored) { GL.invertCulling = false; }
    }

    float desiredZOffset;
    float realZ;

    void Update() {
        if(GameController.firstPersonCamera == false) {
            // The camera follows only when the kart is not disabled and its roll is within 90
            // degrees of level. For example, z = 10 gives |10 - 180| = 170, so it follows, while
            // an upside-down z = 180 gives 0, so it does not.
            if (km.disabledTime == 0 && Mathf.Abs(lookAt.rotation.eulerAngles.z - 180) > 90) {
                transform.parent = lookAt;
                if(kc.finished == false) {
                    // The sideways offset grows with steering; for example, wheelRotation 32 gives
                    // 2 units, and while drifting it shrinks to a fifth and is shifted by
                    // driftInside.
                    desiredZOffset = (km.wheelRotation / 16);
                    if(km.driftInside != 0) {
                        desiredZOffset *= 0.2f;
                        desiredZOffset += km.driftInside;
                    }
                    // Easing at 5 times deltaTime smooths changes in the offset, so the camera
                    // does not snap when the steering flips.
                    realZ = Mathf.Lerp(realZ, desiredZOffset, Time.deltaTime * 5);
                    gameObject.transform.localPosition = new Vector3(9f, 4f, realZ);
                    if(km.lookBehindButton) {
                        // Looking behind moves the camera to the opposite side and mirrors the
                        // sideways offset.
                        gameObject.transform.localPosition = new Vector3(-9f, 4f, -realZ);
                    }
                } else if(Time.frameCount % 250 == 5) {
                    gameObject.transform.localPosition = new Vector3(Random.Range(-10f, 10), Random.Range(1f, 15), Random.Range(-10f, 10));
                }
            } else {
                // Detached, the camera drifts along with the kart's velocity while the kart
                // tumbles or is disabled.
                transform.parent = null;
                transform.position += lookAt.GetComponent<Rigidbody>().velocity * Time.deltaTime;
            }
            // The camera is kept at least 0.2 units above the kart.
            if (transform.position.y <= lookAt.position.y + 0.2f) {
                transform.position = new Vector3(transform.position.x, lookAt.position.y + 0.2f, transform.position.z);
            }
            gameObject.transform.LookAt(lookAt.position + new Vector3(0f, offset, 0f));
            // boostIfPos ends up as 1 while at least 0.1 seconds of boost remain and 0 otherwise,
            // so the field of view eases toward 90 during boost and back to 60 after it.
            float boostIfPos = Mathf.Sign(km.boostSeconds);
            if(km.boostSeconds < 0.1f) {
                boostIfPos = 0f;
            }
            thisCamera.fieldOfView = Mathf.Lerp(thisCamera.fieldOfView, 60 + 30 * boostIfPos, Time.deltaTime);
        } else {
            // In first person the camera rides the kart model at the character's position, and
            // looking behind swaps both the offsets and the angles.
            transform.parent = kc.kartParts.kartModel.transform;
            if(km.lookBehindButton) {
                transform.position = kc.kartParts.character.transform.position + (lookAt).transform.up * 1.6f + (lookAt).transform.right * 0.1f;
                transform.localEulerAngles = new Vector3(87.5f, 0, 0);
            } else {
                transform.position = kc.kartParts.character.transform.position + (lookAt).transform.up * 1.08f - (lookAt).transform.right * 0.3f;
                transform.localEulerAngles = new Vector3(-87.5f, 0, 180);
            }
            thisCamera.fieldOfView = 75;
        }
	}
}
