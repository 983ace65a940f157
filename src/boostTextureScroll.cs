using UnityEngine;

public class boostTextureScroll : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    	// This removes only this component, and the GameObject stays.
    	Destroy(this);
	}
}
