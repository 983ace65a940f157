/*
 * Each frame sets the sub-emitter's emission rate to 25 per second while activated, and to zero
 * otherwise.
 */
using UnityEngine;

public class exhaustSmokeEffect : MonoBehaviour
{
	public bool activated = false;
	public ParticleSystem subemitter;
	private ParticleSystem.EmissionModule em;
    // Use this for initialization
    void Start()
    {
    	em = subemitter.emission;
	}

	void Update()
	{
		if (activated) em.rateOverTime = 25f;
		else em.rateOverTime = 0f;
	}
}
