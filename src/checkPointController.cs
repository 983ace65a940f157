/*
 * Each checkpoint's Awake rebuilds the shared list of Checkpoint-tagged objects, sorted by order,
 * and sets numberOfCheckpoints to the highest order plus one; order 0 becomes the finish line.
 * KartController indexes the array by order, which lines up only when orders run from 0 to n - 1
 * without gaps.
 */
using UnityEngine;

public class checkPointController : MonoBehaviour {
	public static int numberOfCheckpoints;
	public static GameObject[] checkpointObjects;

	public byte order;

	[System.NonSerialized]
	public bool finishLine;

	void Awake() {
		gameObject.layer = 11;
		checkpointObjects = GameObject.FindGameObjectsWithTag ("Checkpoint");
		byte checkpoints = 0;
		foreach (GameObject checkpoint in checkpointObjects) {
			if (checkpoint.GetComponent<checkPointController> ().order > checkpoints) {
				checkpoints = checkpoint.GetComponent<checkPointController> ().order;
			}
		}
		numberOfCheckpoints = checkpoints + 1;

		System.Array.Sort (checkpointObjects, SortByOrder);

		if (order == 0) {
			finishLine = true;
		} else {
			finishLine = false;
		}
	}

	int SortByOrder(GameObject x, GameObject y) {
		return x.GetComponent<checkPointController> ().order.CompareTo (y.GetComponent<checkPointController> ().order);
	}
}
