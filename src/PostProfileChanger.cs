/*
 * Turns post-processing effects on two profiles on or off by the global quality level, and sets
 * motion blur on the kart profile from its own flag. The static Switch applies this to the first
 * instance found and does nothing if there is none.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PostProfileChanger : MonoBehaviour {
	public PostProcessingProfile kartEffects;
	public PostProcessingProfile mainEffects;

	void Start() {
		PostProfileChanger.Switch();
	}

	public static void Switch()
	{
		if (FindObjectOfType<PostProfileChanger>())
			FindObjectOfType<PostProfileChanger>()._Switch(imageEffectsManager.fx_quality);
	}

	void _Switch(int level)
	{
		// At level 0 everything is off. Level 1 enables antialiasing and colour grading, level 2
		// adds chromatic aberration, vignette and dithering, and level 3 adds ambient occlusion
		// and bloom.
		kartEffects.antialiasing.enabled = (level >= 1);
		kartEffects.ambientOcclusion.enabled = (level >= 3);
		kartEffects.bloom.enabled = (level >= 3);
		kartEffects.colorGrading.enabled = (level >= 1);
		kartEffects.chromaticAberration.enabled = (level >= 2);
		kartEffects.vignette.enabled = (level >= 2);
		kartEffects.dithering.enabled = (level >= 2);
		kartEffects.motionBlur.enabled = imageEffectsManager.fx_motion_blur_enabled;

		mainEffects.antialiasing.enabled = (level >= 1);
		mainEffects.ambientOcclusion.enabled = (level >= 3);
		mainEffects.bloom.enabled = (level >= 3);
		mainEffects.colorGrading.enabled = (level >= 1);
		mainEffects.chromaticAberration.enabled = (level >= 2);
		mainEffects.vignette.enabled = (level >= 2);
		mainEffects.dithering.enabled = (level >= 2);
	}
}
