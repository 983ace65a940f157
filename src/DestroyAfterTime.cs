using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float timeBeforeDestrucion = 1f;

	// Use this for initialization
	void Start () {
		// The whole GameObject is removed, not just this component.
		Destroy(gameObject,timeBeforeDestrucion);
	}
}
