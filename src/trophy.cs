/*
 * Shows the trophy for the static place: a gold, silver or bronze material for places 1 to 3, and
 * hidden for 0 or any other place, with the sad skybox only for places above 3. Each frame the
 * trophy also eases toward (0, -7, 0).
 */
using UnityEngine;

public class trophy : MonoBehaviour {

    public static byte place;

	public Material happySkybox;
	public Material sadSkybox;
	public Material gold;
	public Material silver;
	public Material bronze;
	
	// Update is called once per frame
	void Update () {

        // Covers a share of the remaining gap each frame, so the motion slows as it nears the
        // target.
        transform.position = Vector3.Lerp(transform.position, new Vector3(0, -7, 0), Time.deltaTime * 2f);

		if ( place == 1 ) {

			RenderSettings.skybox = happySkybox;
			GetComponent<Renderer>().material = gold;
			GetComponent<Renderer>().enabled = true;

		} else if ( place == 2 ) {

			RenderSettings.skybox = happySkybox;
			GetComponent<Renderer>().material = silver;
			GetComponent<Renderer>().enabled = true;

		} else if ( place == 3 ) {
			RenderSettings.skybox = happySkybox;
			GetComponent<Renderer>().material = bronze;
			GetComponent<Renderer>().enabled = true;

		} else if ( place == 0 ) {
			RenderSettings.skybox = happySkybox;
			GetComponent<Renderer>().enabled = false;
		
		} else {

			RenderSettings.skybox = sadSkybox;
			GetComponent<Renderer>().enabled = false;


		}
	
	}
}
