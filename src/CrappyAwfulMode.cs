/*
 * Sets a static flag and swaps Racer's unlock, character-name and kart-name arrays for fixed
 * nine-entry arrays with only the first racer unlocked; nothing here clears the flag.
 */
using UnityEngine;

public class CrappyAwfulMode : MonoBehaviour {

	static bool _engaged = false;
	public static bool Engaged {
		get { return _engaged; }
	}

	public static void Engage() {
		_engaged = true;
		Racer.unlocked = new bool[] {true, false, false, false, false, false, false, false, false};
		Racer.charNames = new string[] {"Logan", "Not Logan", "Not Logan", "Not Logan", "Not Logan", "Not Logan", "Not Logan", "Not Logan", "Not Logan"};
		Racer.kartNames = new string[] {"Standard Kart", "Nonstandard Kart", "Nonstandard Kart", "Nonstandard Kart", "Nonstandard Kart", "Nonstandard Kart", "Nonstandard Kart", "Nonstandard Kart", "Maserghini"};
	}
}
