/*
 * Marks a zone with a drift direction, Left -1 or Right 1, and a wide or tight severity.
 */
using UnityEngine;

public class driftZone : MonoBehaviour {
	public enum DriftDir {
		Left = -1,
		Right = 1,
	};

	public enum DriftSev {
		Wide = 0,
		Tight = 1,
	};

	public DriftDir direction = DriftDir.Left;
	public DriftSev severity = DriftSev.Tight;
}
