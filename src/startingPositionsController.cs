/*
 * Spawns one kart per participating racer at start slots ordered by the last race's finish. Each
 * kart gets its racer's IDs and AI flags, plus speed, acceleration, mass and handling from
 * getKartStats scaled by the class. The new object is stored in the racer's car field, and the
 * minimap is refreshed afterwards.
 */
using UnityEngine;

public class startingPositionsController : MonoBehaviour {

    public GameObject kartObj;
    public GameObject[] StartingPositions = new GameObject[8];

    public void InitCars() {

        // Maps starting slot to racer index, where -1 leaves the slot empty; a racer who finished
        // Nth starts in slot N-1.
        int[] row = new int[] {-1, -1, -1, -1, -1, -1, -1, -1};
        for (int i = 0; i < 8; i++) {

            if (GameController.racer[i].participating)
            {

                if (GameController.racer[i].lastRacePosition != 0)
                {

                    row[Mathf.RoundToInt(GameController.racer[i].lastRacePosition - 1)] = i;

                }
                else
                {

                    // Racers without a previous result fill slots from the back, e.g. with
                    // totalPlayers 8, racer 0 takes slot 7 and racer 7 takes slot 0.
                    row[Mathf.RoundToInt((GameController.totalPlayers - 1) - i)] = i;

                }
            }

        }

        for (int i = 0; i < 8; i++)
        {
            if (row[i] != -1)
            {

                GameObject newCar = Instantiate(kartObj, StartingPositions[i].transform.position, this.transform.rotation) as GameObject;
                KartController kc = newCar.GetComponent<KartController>();

                kc.playerID = (byte)row[i];
                kc.kartID = GameController.racer[row[i]].kartID;
                kc.characterID = GameController.racer[row[i]].characterID;

                // A random offset of up to 0.01 either way is added to cpuBias.
                kc.movement.AIHandicap = GameController.racer[row[i]].cpuBias + Random.Range(-0.01f, 0.01f);
                kc.movement.AIControlled = GameController.racer[row[i]].isAI;
                kc.movement.networkRemote = GameController.racer[row[i]].isRemote;

                float classSpeedFactor = GameController.GetClassSpeedFactor();

                kc.characterID = GameController.racer[row[i]].characterID;
                kc.kartID = GameController.racer[row[i]].kartID;
                // getKartStats returns maxSpeed, accel, weight, handling in that order.
                kc.movement.nominalMaxSpeed = GameController.racer[row[i]].getKartStats()[0] * classSpeedFactor;

                // Acceleration is scaled only when the class factor exceeds 2, e.g. a factor of 3
                // multiplies it by 1.5.
                kc.movement.acceleration = GameController.racer[row[i]].getKartStats()[1] * Mathf.Max(1, classSpeedFactor/2);

                // Mass is a quarter of the stat weight, e.g. kart 0 with character 0 gives 345 *
                // 0.25 = 86.25.
                kc.GetComponent<Rigidbody>().mass = GameController.racer[row[i]].getKartStats()[2] * 0.25f;

                // Init is called after speed, acceleration and mass are set, and is then disabled.
                kc.init.Init();
                kc.init.enabled = false;

                // Averaging with 1 halves the stat's effect, so 1.2 becomes 1.1.
                kc.movement.handling = (GameController.racer[row[i]].getKartStats()[3] + 1f) / 2f;

                newCar.name = "Player " + (row[i]+1) + " - " + Racer.getRacerNameUnbiased( GameController.racer[row[i]].characterID) + " (" + Racer.getKartNameUnbiased(GameController.racer[row[i]].kartID) + ") /" +
                    (kc.movement.networkRemote ? " Network" : string.Empty) + (kc.movement.AIControlled ? " AI" : " Human");

                GameController.racer[row[i]].car = newCar;

            }
        }

        MinimapDrawer.UpdateKartControllers();

    }
}
