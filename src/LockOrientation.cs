/*
 * Keeps the object at its starting offset from the parent in world axes, and turns it with only
 * the parent's yaw added to its starting local angles, ignoring the parent's pitch and roll.
 */
using UnityEngine;

public class LockOrientation : MonoBehaviour {
 
    Vector3 _init, _init_pos;
 
    void Start() {
        _init = this.transform.localRotation.eulerAngles;
        _init_pos = this.transform.localPosition;
    }
 
    void Update () {
        transform.rotation = Quaternion.Euler (Vector3.Scale(transform.parent.rotation.eulerAngles, Vector3.up) + _init);
        transform.position = transform.parent.position + _init_pos;
 
    }
}
