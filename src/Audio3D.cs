/*
 * Plays a one-shot sound whose volume falls off linearly with distance to the nearest listener,
 * and plays nothing while muted. The kart-camera variant gathers listener positions from tagged
 * cameras and passes them to Play3DSound, which does the volume math.
 */
using UnityEngine;

public static class Audio3D
{
    public static void Play3DSoundKartCameras(AudioClip sound, AudioSource source, Vector3 soundPosition, float radius, float volume, float pitch)
    {
        if (GameController.mute) return;
    	GameObject[] kartCameras = GameObject.FindGameObjectsWithTag("Kart Camera");
    	System.Collections.Generic.List<Vector3> listenerPositions = new System.Collections.Generic.List<Vector3>();
    	for (int i = 0; i < kartCameras.Length; i++)
    	{
    		// Only cameras with an enabled Camera component and a false finished flag count as
    		// listeners.
    		if (kartCameras[i].GetComponent<Camera>() && kartCameras[i].GetComponent<Camera>().enabled && !kartCameras[i].GetComponent<KartCamera>().kc.finished)
    			listenerPositions.Add(kartCameras[i].transform.position);
    	}
    	Play3DSound(sound, source, soundPosition, radius, volume, pitch, listenerPositions.ToArray());
    }

    public static void Play3DSound(AudioClip sound, AudioSource source, Vector3 soundPosition, float radius, float volume, float pitch, Vector3[] listenerPositions)
    {
        if (GameController.mute) return;
    	source.pitch = pitch;
		float strongestVolumeSoFar = 0;
		foreach (Vector3 pos in listenerPositions) {
			// Each listener gives 1 - distance/radius, floored at 0, and the loudest listener
			// wins; for example, radius 120 at distance 30 gives 0.75.
			strongestVolumeSoFar = Mathf.Max(strongestVolumeSoFar, Mathf.Max(0, 1f - (Vector3.Distance(soundPosition,pos)/radius)));
		}
		strongestVolumeSoFar = Mathf.Min(1.1f, strongestVolumeSoFar);
		// Quiet results are dropped: 0.75 times volume 0.7 is 0.525 and plays, while anything
		// under 0.1 is skipped.
		if ((strongestVolumeSoFar*volume) >= 0.1f)
		{
			source.PlayOneShot(sound, strongestVolumeSoFar*volume);
		}
    }
}
