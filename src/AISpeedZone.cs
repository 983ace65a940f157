/*
 * Exposes a speed limit, multiplied by the game's class speed factor whenever scale is set.
 */
using UnityEngine;

public class AISpeedZone : MonoBehaviour {
    public bool scale;
    public float limit = 60;

    public float Limit {
        get {
            return limit * (scale ? GameController.GetClassSpeedFactor() : 1);
        }
    }
}
