/*
 * Holds one racer slot's settings and results, and turns its kart and character IDs into display
 * names and driving stats. The static name arrays and unlocked flags are shared by every racer and
 * indexed by those same IDs. getKartStats adds a per-character bonus to per-kart base values.
 */
using UnityEngine;

[System.Serializable]
public class Racer {

    public bool participating = true;
	public byte kartID;
	public byte characterID
    {
        get
        {
            return _characterID;
        }

        set
        {
            // unlocked is indexed first, so a value of 9 or more throws even for AI slots; a
            // locked pick on a human, participating slot is ignored and the old ID stays.
            if (unlocked[value] || isAI || !participating)
                _characterID = value;
        }
    }
    public bool isAI;
    public bool isRemote; // For online play
	public short points;
    public byte lastRacePosition;
	public byte controlScheme;
	public byte cpuDifficulty;
	public float cpuBias = 1.00f;
	public GameObject car;

	public byte place;

    public byte localPlayerID;
    private byte _characterID;

	public static string[] charNames = {

    "Logan",
    "Nagol",
    "Walogan",
    "Wogan",
    "Jimmy",
    "Bike Obber",
    "Robert",
    "Speedee",
	"Floshingdo"

    };

	public static string[] kartNames = {
		
		"Standard Kart",
		"Excavator",
        "Scogan Bus",
		"Cement Mixer",
        "Steamroller",
        "Shopping Cart",
        "Tractor",
        "Bulldozer",
        "Maserghini"

    };

    /// <summary>
    /// One flag per character index, matching charNames.
    /// </summary>
    public static bool[] unlocked = {
        
        true,
        true,
        true,
        true,
        true,
        true,
        true,
        true,
        false

    };

    /// <summary>
    /// characterID goes through the setter, and character 0 is unlocked, so the assignment takes
    /// effect.
    /// </summary>
    public Racer() {

        characterID = 0;
        kartID = 0;
        isAI = false;
        isRemote = false;
        participating = true;
        points = 0;
        lastRacePosition = 0;
        controlScheme = 0;
        cpuDifficulty = 0;
        cpuBias = 1;
        place = 0;
        localPlayerID = 0;
        

    }

    public string getRacerName(Racer[] RacerList, int myPositionInList) {

        string name = "Player " + (myPositionInList + 1);

        // Clamping and comparing acts as a range check: the character name replaces "Player N"
        // only for IDs 0 to 8.
        if ( Mathf.Clamp(characterID, 0, charNames.Length - 1) == characterID)
            name = charNames[characterID];

        for (int i = 0; i < RacerList.Length; i++) {

            // A matching character on another human slot adds this slot's number, e.g. index 1
            // sharing character 0 with index 0 becomes "Logan (P2)".
            if (RacerList[i].characterID == this.characterID && i != myPositionInList && !RacerList[i].isAI) {

                name += " (P" + (myPositionInList + 1) + ")";
                break;
            }

        }
        
        return name;

    }

	public string getKartName() {

        // Kept when kartID is outside the range of kartNames.
        string name = "Invisible Car";

        if (Mathf.Clamp(kartID, 0, kartNames.Length - 1) == kartID)
            name = kartNames[kartID];

		return name;

	}

    /// <summary>
    /// Kart tables are indexed by kartID and bonus tables by characterID; each holds nine entries
    /// matching kartNames and charNames. Returns {maxSpeed, accel, weight, handling}, e.g. kart 0
    /// with character 0 gives {31, 2.1, 345, 1}.
    /// </summary>
    public float[] getKartStats() {

        //                               0   1   2     3    4   5    6     7     8   
        float[] xWeightBonus = new float[]  {70, 75, 100, 150, 55, 80, 120, 35, 10};
        // These defaults apply only to out-of-range IDs; an unknown character still adds 70 weight
        // and 1 handling.
        float weightBonus = 70;

        //                               0    1     2     3     4     5      6    7     8
        float[] xHandlingBonus = new[] { 0, 0, -0.05f, 0.05f, 0.10f, -0.05f, 0.15f, -0.1f, 0.05f };
        float handlingBonus = 1;

        //                             0  1   2     3    4    5   6    7  8
        float[] xAccelBonus = new[] { 0, -0.1f, -0.2f, -0.1f, 0.5f, 0.10f, -0.2f, 0, 0.3f };
        float accelBonus = 0;

        //                               0  1   2  3 4 5 6  7 8
        float[] xMaxSpeedBonus = new float[]  { 0, 1, 2, 1, -3, -1, 2 ,3, -2 };
        float maxSpeedBonus = 0;

        //                           0    1    2     3    4    5   6    7  8
        float[] xWeight = new float[] { 275, 425, 325, 550, 475, 150, 375, 500, 450 };
        float weight = 200;

        //                           0  1     2     3    4     5     6    7     8                
        float[] xHandling = new[] { 1, 0.95f, 1.20f, 0.95f, 0.9f, 1.0f, 1.05f, 0.95f, 1.15f };
        float handling = 1;

        //                            0   1    2   3   4   5  6  7  8       
        float[] xAccel = new[] { 2.1f, 1.9f, 2.5f, 1.5f, 1.7f, 3.4f, 1.6f, 2.7f, 1.3f };
        float accel = 2;

        //                            0   1   2  3   4  5 6  7 8
        float[] xMaxSpeed = new float[] { 31, 33, 30, 38, 36, 28, 37, 29, 41 };
        float maxSpeed = 30;

        if (Mathf.Clamp(kartID, 0, xWeight.Length - 1) == kartID) {
            maxSpeed = xMaxSpeed[kartID];
            accel = xAccel[kartID];
            weight = xWeight[kartID];
            handling = xHandling[kartID];
        }

        if (Mathf.Clamp(characterID, 0, xWeightBonus.Length - 1) == characterID) {
            weightBonus = xWeightBonus[characterID];
            handlingBonus = xHandlingBonus[characterID];
            accelBonus = xAccelBonus[characterID];
            maxSpeedBonus = xMaxSpeedBonus[characterID];
        }


        // Example: kart 3 with character 4 gives weight 550+55=605, handling 0.95+0.10=1.05, accel
        // 1.5+0.5=2.0 and maxSpeed 38-3=35.
        weight = weight + weightBonus;

        handling = handling + handlingBonus;

        accel = accel + accelBonus;

        maxSpeed = maxSpeed + maxSpeedBonus;

        return new float[] { maxSpeed, accel, weight, handling };

    }

    public static string getRacerNameUnbiased(int charID) {
        // Unlike getRacerName, an out-of-range ID is clamped to the nearest entry, so 12 returns
        // the last name instead of a fallback.
        charID = Mathf.Clamp(charID, 0, charNames.Length - 1);
        return charNames[charID];
    }

    public static string getKartNameUnbiased(int carID) {
        carID = Mathf.Clamp(carID, 0, kartNames.Length - 1);
        return kartNames[carID];
    }


}
