/*
 * Holds the global effects quality, clamped to 0..3, and enables a camera's effects by that level.
 * ImageEffects turn on above 1, MaxQualityOnly above 2 and PostProcessingBehaviour above 0. The
 * listed effects stay off while the camera is disabled. Changing the level reapplies this to every
 * manager and to both post-processing profiles.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class imageEffectsManager : MonoBehaviour 
{
	public MonoBehaviour[] ImageEffects = new MonoBehaviour[]{};
	public MonoBehaviour[] MaxQualityOnly = new MonoBehaviour[]{};

	public static int fx_quality;
	public static bool fx_motion_blur_enabled;
	
	public void Start() 
	{
		InstanceUpdate();
	}

	public void InstanceUpdate()
	{
		for (int i = 0; i < ImageEffects.Length; i++)
		{
			ImageEffects[i].enabled = GetComponent<Camera>().enabled ? (fx_quality > 1) : false;
		}
		if (MaxQualityOnly != null) for (int i = 0; i < MaxQualityOnly.Length; i++)
		{
			MaxQualityOnly[i].enabled = GetComponent<Camera>().enabled ? (fx_quality > 2) : false;
		}
		if (GetComponent<PostProcessingBehaviour>())
			GetComponent<PostProcessingBehaviour>().enabled = (fx_quality > 0);
	}

	public static void UpdateAll()
	{
		foreach (imageEffectsManager i in FindObjectsOfType<imageEffectsManager>())
		{
			i.InstanceUpdate();
		}
		PostProfileChanger.Switch();
	}

	public static void IncreaseQuality()
	{
		fx_quality += 1;
		if (fx_quality > 3) fx_quality = 3;
		UpdateAll();
	}

	public static void DecreaseQuality()
	{
		fx_quality -= 1;
		if (fx_quality < 0) fx_quality = 0;
		UpdateAll();
	}
}
