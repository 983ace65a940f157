/*
 * Marks a waypoint by order and track, and in Awake makes the order-zero waypoint the shared
 * static finishLine.
 */
using UnityEngine;

public class AIwaypointController : MonoBehaviour {
	public static GameObject finishLine;

	public byte order;
	public byte trackID;
    public bool slow;
    public float radius = 4f;

	void Awake() {
		gameObject.layer = 11;
		if (order == 0) { finishLine = gameObject; }
	}
}
