/*
 * Finds a kart's camera, its four wheel meshes, its four wheel colliders and its body model by
 * child name when the object wakes, so other scripts can read them from these fields.
 */
using UnityEngine;

// Keeps track of kart parts, so you don't have to manually referene all of them when adding a kart.

public class KartParts : MonoBehaviour {

    /// <summary>
    /// Found with GetComponentInChildren, so the first Camera on this object or its children is
    /// taken.
    /// </summary>
    [System.NonSerialized] public Camera myCamera;

    [System.NonSerialized] public GameObject character;
    [System.NonSerialized] public GameObject kartModel;
    /// <summary>
    /// Slots run front-left, front-right, back-left, back-right, and wheelColliders uses the same
    /// order, so index i in both arrays is the same corner.
    /// </summary>
    [System.NonSerialized] public GameObject[] wheels = new GameObject[4];
    [System.NonSerialized] public WheelCollider[] wheelColliders = new WheelCollider[4];
    [System.NonSerialized] public GameObject[] driftSparkObjs = new GameObject[2];
    [System.NonSerialized] public GameObject[] exhaustParticleEffect = new GameObject[2];

    void Awake () {

        myCamera = GetComponentInChildren<Camera>();

        // Find with a plain name searches only direct children, and a missing child makes this
        // line throw during Awake.
        wheels[0] = transform.Find("wheelFL").gameObject;
        wheels[1] = transform.Find("wheelFR").gameObject;
        wheels[2] = transform.Find("wheelBL").gameObject;
        wheels[3] = transform.Find("wheelBR").gameObject;

        wheelColliders[0] = transform.Find("wheelColliderFL").GetComponent<WheelCollider>();
        wheelColliders[1] = transform.Find("wheelColliderFR").GetComponent<WheelCollider>();
        wheelColliders[2] = transform.Find("wheelColliderBL").GetComponent<WheelCollider>();
        wheelColliders[3] = transform.Find("wheelColliderBR").GetComponent<WheelCollider>();

        kartModel = transform.Find("kartModel").gameObject;

    }


}
