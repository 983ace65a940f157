/*
 * While the global mute flag is set, keeps the listener off, and Start also disables every
 * AudioSource present at that time. With dynamicChange set, unmuting re-enables only the listener.
 */
using UnityEngine;

public class mute : MonoBehaviour
{
	public bool dynamicChange = false;
    // Use this for initialization
    void Start ()
    {
    	if (GameController.mute)
    	{
	        GetComponent<AudioListener>().enabled = false;
	    	foreach (AudioSource source in FindObjectsOfType<AudioSource>()) {
				source.enabled = false;
			}
    	}
	}
	
	// Update is called once per frame
	void Update ()
    {
    	if (GameController.mute && GetComponent<AudioListener>().enabled) GetComponent<AudioListener>().enabled = false;
    	else if (dynamicChange && !GameController.mute && !GetComponent<AudioListener>().enabled) GetComponent<AudioListener>().enabled = true;
    }
}
