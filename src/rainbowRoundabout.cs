/*
 * When the static flag is on and the mode is not time trials, Awake turns the track into a rainbow
 * variant. It renames the track by build index, swaps materials on Rainbowify objects, hides the
 * Hide objects, and changes the sun colour, music, skybox and fog. The flag persists across scene
 * loads until Disable clears it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class rainbowRoundabout : MonoBehaviour {
	static bool activated = false;
	public Material rainbowMaterial;
	public PhysicMaterial rainbowMaterialPhysics;
	public Material invisibleMaterial;
	public Color newSunColor;
	public Color newFogColor;
	public Material newSkybox;
	public AudioClip rainbowMusic;
	public GameObject[] Rainbowify;
	public GameObject[] Hide;

	static string[] rainbowTrackNames = new string[]{
		"Edwin's Rainbow",
		"Rainbow Roundabout",
		"Rainbow Park",
		"Miserable Rainbow Stage",
		"Rainbow Circuit",
		"Rainbow Loop",
		"Rainbow Airport",
		"The Rainbow",
		"Parking Rainbow",
		"Rainbow Platform",
		"Rainbow Forest",
		"Waluigi Rainbow Machine",
		"Rainbow Kiddie Pool",
		"Rainbow Zone",
		"Notréinbow",
		"Rainbow Boulevard",
		"Rainbow Valley",
		"Motel Rainbow",
		"Rainbow Destination",
		"Debug Rainbow"
	};

	void Awake () {

		if (!activated)
			return;

		if (GameController.GameMode != GameController.GameModes.TimeTrials) {
			int levelindex = SceneManager.GetActiveScene ().buildIndex;
			if (levelindex > 3) {
				// Build indexes 4 to 23 map onto the 20 names, so index 5 takes the second name.
				GameController.trackName = rainbowTrackNames [levelindex - 4];
				GameController.cupName = "Super Duper Cup";
			}
			//Rainbowify track
			for (int i = 0; i < Rainbowify.Length; i++) {
				if (Rainbowify [i].GetComponent<Collider> () != null) {
					Rainbowify [i].GetComponent<Collider> ().material = rainbowMaterialPhysics;
				}
				if (Rainbowify [i].GetComponent<Renderer> () == null)
					continue;
				Material[] materialsChange = new Material[Rainbowify [i].GetComponent<Renderer> ().materials.Length];
				for (int j = 0; j < Rainbowify [i].GetComponent<Renderer> ().materials.Length; j++) {
					materialsChange [j] = invisibleMaterial;
					// Every slot becomes invisible except slot 0 when there is more than one
					// material, and slot 1 when there are more than three. One material leaves
					// everything invisible, two or three make slot 0 rainbow, and four make slots
					// 0 and 1 rainbow.
					if ((Rainbowify [i].GetComponent<Renderer> ().materials.Length > 1 && j == 0) || (Rainbowify [i].GetComponent<Renderer> ().materials.Length > 3 && j == 1)) {
						materialsChange [j] = rainbowMaterial;
					}
				}
				// Renderer.materials returns copies, so the rebuilt array must be assigned back to
				// take effect.
				Rainbowify [i].GetComponent<Renderer> ().materials = materialsChange;
			}
			//Hide minimap and stuff
			for (int i = 0; i < Hide.Length; i++) {
				Hide [i].SetActive (false);
			}
			//Change time of day ;)
			GameObject.Find ("Sun").GetComponent<Light> ().color = newSunColor;
			GameObject.FindGameObjectWithTag ("TrackCamera").GetComponent<TrackCameraBehavior> ().trackMusic = rainbowMusic;
			RenderSettings.skybox = newSkybox;
			RenderSettings.fogColor = newFogColor;
		}
	}

	public static void Enable()
	{
		activated = true;
	}

	public static void Disable()
	{
		activated = false;
	}
}
