/*
 * Counts starts in PlayerPrefs; the first start stores a random limit from 0 to 19, and exceeding
 * it unlocks racer slot 8.
 */
using UnityEngine;

public class Char9Unlocker : MonoBehaviour {

	const string KEY = "FLOSHINGDO";
	const string KEY2 = "UNLOCK9";
	
	void Start () {
		PlayerPrefs.SetInt(KEY, PlayerPrefs.GetInt(KEY, 0)+1);
		if(PlayerPrefs.GetInt(KEY, 0) == 1) PlayerPrefs.SetInt(KEY2, Random.Range(0, 20));

		if(PlayerPrefs.GetInt(KEY, 0) > PlayerPrefs.GetInt(KEY2, 8)) {
			Racer.unlocked[8] = true;
		}
	}
}
