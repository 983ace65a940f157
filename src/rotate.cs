using UnityEngine;

public class rotate : MonoBehaviour
{
    public Vector3 rotateRate;

    // Update is called once per frame
    void Update()
    {
        // rotateRate is in degrees per second per axis, so the speed does not depend on frame
        // rate.
        transform.Rotate(rotateRate * Time.deltaTime);
    }
}
