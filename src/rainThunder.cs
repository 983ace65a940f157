/*
 * Plays thunder with a short tinted light flash, first after 11 seconds and then every 7 to 20
 * seconds, and halves the constant rain emission on mobile.
 */
using UnityEngine;

public class rainThunder : MonoBehaviour
{
	public AudioClip thunderSound;
	private float timeToNextThunder = 11; //THUNDERSTORM!!!
	private int lightFrames = 0;

	// Use this for initialization
	void Start () {
		if (Application.isMobilePlatform)
		{
			ParticleSystem.EmissionModule em = GetComponent<ParticleSystem>().emission;
			em.rateOverTime = new ParticleSystem.MinMaxCurve(em.rateOverTime.constant/2);
		}
	}
	
	// Update is called once per frame
	void Update () {
		timeToNextThunder -= Time.deltaTime;
		lightFrames = Mathf.Max(lightFrames-1,0);
		if (lightFrames > 0) GetComponent<Light>().enabled = true;
		else GetComponent<Light>().enabled = false;
		if (timeToNextThunder <= 0)
		{
			GetComponent<AudioSource>().PlayOneShot(thunderSound);
			timeToNextThunder = Random.Range(7f,20f);
			// The counter drops before the light check, so a strike lights the next 7 frames:
			// about 0.23 s at 30 fps, and half that at 60 fps.
			lightFrames = 8; //30FPS based, so FlickerFrames = (x seconds) * 30
			GetComponent<Light>().color = new Color(Random.Range(0.8f,1f),1f,Random.Range(0.8f,1f));
		}
	}
}
