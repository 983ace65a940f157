/*
 * Plays an explosion one unit above its spawn point, tinted by explColor, which the spawner sets
 * right after Instantiate and before Start runs.
 */
using UnityEngine;

public class explosionControl : MonoBehaviour {

	public float timeElapsed;
	public Color explColor;
	public AudioClip sound;
	public GameObject owner;
	// Use this for initialization
	void Start () {
		transform.position += new Vector3 (0, 1, 0);
		ParticleSystem.MainModule psmod = GetComponent<ParticleSystem> ().main;
		psmod.startColor = new ParticleSystem.MinMaxGradient(explColor);
		GetComponent<Light> ().color = explColor;
		GetComponent<ParticleSystem> ().Play ();
		GameController.MasterGC.Play3DSoundKartCameras(sound, transform.position, 120.0f,0.7f, Random.Range (0.8f, 1.2f));
	}
	
	// Update is called once per frame
	void Update () {
		timeElapsed += Time.deltaTime;
		// The intensity parabola starts at 2.84, peaks near 3.96 at 0.4 seconds and reaches zero
		// at about 1.15 seconds; after that, Max holds it at 0.
		GetComponent<Light> ().intensity = Mathf.Max(0, -7f * timeElapsed * timeElapsed +  5.6f * timeElapsed + 2.84f);
	}
}
