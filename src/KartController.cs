/*
 * Runs per-frame race bookkeeping for one kart. It fires KartInit once, accumulates race and lap
 * time, and places the wheel meshes from their colliders while probing the ground for boost pads,
 * out-of-bounds areas and grip. It also computes rawPosition for ranking and handles stuck
 * recovery and the wrong-way warning. Checkpoint triggers move checkpointsPassed and the lap count
 * forward or back, and finishing hands the kart to AI control. Start depends on the static
 * checkpoint counts that checkPointController fills in during its Awake, and the kart shares race
 * state with GameController.
 */
using UnityEngine;

public class KartController : MonoBehaviour {
    public KartMovement movement;
    public KartInit     init;
    public KartItems    items;
    public KartParts    kartParts;
    public KartEffects  effects;

    public byte playerID;
    public byte characterID;
    public byte kartID;

	public bool     activated;
	public bool     racing;
	public bool     finished;
					byte currentLap;
	public byte     highestLap;
	public byte     place;
	public float    rawPosition;

	public float time;
	/// <summary>
	/// Sized numberOfLaps + 1 and indexed by highestLap, so slot 0 collects the time before the
	/// first finish-line crossing.
	/// </summary>
	public float[] lapTime;

	/// <summary>
	/// Index of the checkpoint expected next, always one past the highest checkpoint reached this
	/// lap, wrapping to 0.
	/// </summary>
	public sbyte	checkpointNext;
					/// <summary>
					/// Order of the most recently touched checkpoint, with -1 meaning none has been
					/// touched yet.
					/// </summary>
					sbyte checkpointPassedLast = -1;
					sbyte checkpointPassedHighest = -1;
	/// <summary>
	/// Net count of checkpoints crossed; it starts at -1 so the first finish-line crossing brings
	/// it to 0, and reversing decrements it.
	/// </summary>
	public int      checkpointsPassed = -1;
    /// <summary>
    /// -1 means idle, a positive value counts down the warning, and 0 means the warning has expired
    /// while the kart still faces backwards.
    /// </summary>
    float           _wrongTimer = -1;
    public bool     WrongWay { get; private set; }
				   	bool _backwards;

            /// <summary>
            /// Seconds spent near upside down.
            /// </summary>
            float stuckTime;
    public float StationaryTime
    {
        get { return stationaryTime; }
    }
            /// <summary>
            /// Seconds an AI kart has spent almost motionless while racing and not disabled.
            /// </summary>
            float stationaryTime;

    void Awake()
    {
        movement  = GetComponent<KartMovement>();
        init      = GetComponent<KartInit>();
                    items = GetComponent<KartItems>();
        kartParts = GetComponent<KartParts>();
        effects   = GetComponent<KartEffects>();
    }

    void Start()
    {
        checkpointPassedLast = (sbyte)(GameController.numberOfCheckpoints - checkPointController.numberOfCheckpoints);
        lapTime = new float[GameController.numberOfLaps + 1];
    }

	void Update() {


        // The enabled flag works as a one-shot switch, so Init runs on the first Update only.
        if(init.enabled)
        {
            init.Init();
            init.enabled = false;
        }



		// && binds tighter than ||, so the clock runs while racing unfinished, or at any time
		// under manual override.
		if (racing && !finished || movement.manualOverride) {
			time += Time.deltaTime;
			lapTime [highestLap] += Time.deltaTime;
		}
        place = GameController.racer[playerID].place;
        // onGround is cleared each frame and set again only when a grounded wheel's ray hits a
        // surface with dynamic friction above 0.01.
        movement.onGround = false;
        for(int i = 0; i < 4; i++) {
            if (kartParts.wheelColliders [i].isGrounded) {
                Quaternion quat;
                Vector3 pos;
                kartParts.wheelColliders [i].GetWorldPose (out pos, out quat);
                // Maps the collider's local axes onto the wheel mesh as (-z, -x, y) and raises it
                // by the contact pose's height in collider space, so the mesh sits where the tire
                // touches.
                kartParts.wheels [i].transform.localPosition = new Vector3 (-kartParts.wheelColliders [i].transform.localPosition.z, -kartParts.wheelColliders [i].transform.localPosition.x,
                kartParts.wheelColliders [i].transform.localPosition.y + kartParts.wheelColliders [i].transform.InverseTransformPoint (pos).y);
                if (kartParts.wheelColliders [i].isGrounded) {
                    Ray ray = new Ray (pos, -kartParts.wheelColliders [i].transform.up);
                    RaycastHit hit = new RaycastHit ();
                    // A 1-unit ray is cast from the wheel pose down the collider's up axis.
                    if (Physics.Raycast (ray, out hit, 1)) {
                        if(hit.collider != null) {
                            // Unity names an instantiated material with an " (Instance)" suffix,
                            // so both names are checked.
                            if (hit.collider.material.name == "boostPad" || hit.collider.material.name == "boostPad (Instance)") {
                                movement.boostSeconds = 1;
                            }
                            if (hit.collider.tag == "Out of Bounds" && !GameController.Anarchy) {
                                movement.OutOfBounds ();
                            }
                        }
                        if(hit.collider.sharedMaterial.dynamicFriction > 0.01f) {
                            movement.onGround = true;
                        }
                    }
                }
            } else {
                // An airborne wheel hangs at full suspension travel, scaled by the collider
                // object's y scale.
                kartParts.wheels [i].transform.localPosition = new Vector3 (-kartParts.wheelColliders [i].transform.localPosition.z, -kartParts.wheelColliders [i].transform.localPosition.x,
                kartParts.wheelColliders [i].transform.localPosition.y - kartParts.wheelColliders [i].suspensionDistance * kartParts.wheelColliders [i].gameObject.transform.localScale.y);
            }
            // rpm / 60 gives revolutions per second, and multiplying by deltaTime and 360 gives
            // degrees this frame; for example, 120 rpm at 0.02 s gives 14.4 degrees.
            kartParts.wheels [i].transform.Rotate (new Vector3(1, 0, 0), kartParts.wheelColliders[i].rpm / 60 * Time.deltaTime * 360, Space.Self);
        }
        // Index of the checkpoint behind the kart; -1 wraps to the last one.
        int differenceOffset = checkpointPassedLast;
        if(checkpointPassedLast == -1) {
            differenceOffset = checkPointController.numberOfCheckpoints - 1;
        }
        // Progress is the checkpoints passed plus the fraction of the current segment covered. For
        // example, 4 passed, 10 units left on a 40-unit segment gives 4 + 1 - 0.25 = 4.75, and a
        // higher value means further ahead. Indexing by order relies on checkpointObjects being
        // sorted by order.
        rawPosition = checkpointsPassed + 1 - Vector3.Distance(transform.position, checkPointController.checkpointObjects[checkpointNext].transform.position) / Vector3.Distance(checkPointController.checkpointObjects[differenceOffset].transform.position, checkPointController.checkpointObjects[checkpointNext].transform.position);
        
        if(finished) {
            // Finished karts outrank everyone still racing, and an earlier finish, with a smaller
            // time, ranks higher.
            rawPosition = 99999 - time;
        }
        // Only the local human kart's camera is switched on during the countdown.
        if(GameController.GUIMode == GameController.GUIModes.Countdown && movement.AIControlled == false && movement.networkRemote == false) {
            kartParts.myCamera.enabled = true;
        }
        if(GameController.GUIMode == GameController.GUIModes.RaceFinish) {
            kartParts.myCamera.enabled = false;
        }

        // Outside time trials, once all but one racer has finished, the remaining one is marked
        // finished and AI-driven. The defeat sound plays only on the frame it flips.
        if(GameController.totalPlayersFinished >= (GameController.totalPlayers - 1) && GameController.GameMode != GameController.GameModes.TimeTrials) {
            if(finished == false && effects.audioActive) {
                GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().PlayOneShot(effects.defeatSound, 0.5f);
            }
            finished = true;
            // The handicap is set only when a player kart passes to AI control.
            if(movement.AIControlled == false) {
                movement.AIHandicap = 1;
            }
            movement.AIControlled = true;
        }

        // Stuck behavior
        if (Mathf.Abs(transform.rotation.eulerAngles.z - 180) <= 25) {
            stuckTime += Time.deltaTime;
        } else {
            stuckTime = 0;
        }
        Vector3 vel = GetComponent<Rigidbody>().velocity;
        // A squared speed of 2 or less is about 1.41 units per second or slower.
        if(vel.sqrMagnitude <= 2 && movement.AIControlled && racing && movement.disabledType == 0) {
            stationaryTime += Time.deltaTime;
        } else {
            stationaryTime = 0;
        }
        // After 2 seconds upside down or 5 seconds motionless, the kart is disabled with type 1
        // for 1.5 seconds, unless a disable is already running; leaving the height band forces
        // this regardless.
        if(stuckTime >= 2f || stationaryTime >= 5f) {
            if(movement.disabledType == 0) {
                movement.disabledTime = 1.5f;
                movement.disabledType = 1;
            }
        }
        if(transform.position.y < -50 || transform.position.y > 2000) {
            movement.disabledTime = 1.5f;
            movement.disabledType = 1;
        }

        
        // The warning shows for 3 seconds after the kart turns backwards, then stays hidden at 0
        // until a checkpoint touch resets the timer to -1 and re-arms it.
        if(_backwards && _wrongTimer < 0) {
            WrongWay = true;
            _wrongTimer = 3f;
        } else if(_backwards) {
            _wrongTimer -= Time.deltaTime;
            if(_wrongTimer <= 0) {
                WrongWay = false;
                _wrongTimer = 0;
            }
        } else {
            WrongWay = false;
            _wrongTimer = -1;
        }
	}

	void OnTriggerEnter(Collider col) {
		if (col.tag == "Checkpoint") {
            checkPointController cpc = col.GetComponent<checkPointController>();
			if(cpc.finishLine) {
				// The finish line counts forward after the last checkpoint or on the very first
				// crossing, and backward right after checkpoint 1; any other approach leaves the
				// count alone.
				if (checkpointPassedLast == checkPointController.numberOfCheckpoints - 1 || checkpointsPassed == -1) {
					checkpointsPassed++;
					_backwards = false;
                } else if(checkpointPassedLast == 1) {
                    checkpointsPassed--;
                    _backwards = true;
				}
				// Crossing the finish line resets the lap's highest checkpoint to 0.
				checkpointPassedHighest = (sbyte)cpc.order;
			} else {
				// Touching the last checkpoint straight after 0 means the kart has reversed over
				// the line.
				if(cpc.order == checkPointController.numberOfCheckpoints - 1 && checkpointPassedLast == 0) {
					checkpointsPassed--;
                    _backwards = true;
                } else if (cpc.order == checkPointController.numberOfCheckpoints - 1 && checkpointPassedLast == -1) {
                    // ignore
                } else {
                    // The count moves by the difference in order, so going from 2 to 3 adds 1,
                    // from 3 to 2 subtracts 1, and skipped checkpoints are all counted.
                    checkpointsPassed += (sbyte)cpc.order - checkpointPassedLast;
					_backwards = cpc.order < checkpointPassedLast;
					checkpointPassedHighest = (sbyte)cpc.order <= checkpointPassedHighest ? checkpointPassedHighest : (sbyte)cpc.order;
				}
			}

			checkpointPassedLast = (sbyte)cpc.order;

            // Any checkpoint touch re-arms the wrong-way warning.
            _wrongTimer = -1;

			// With 5 checkpoints, passed 0 gives ceil(0.2) = 1, passed 4 gives 1, and passed 5
			// gives 2, so each finish-line crossing after the first starts a new lap.
			currentLap = (byte) Mathf.Max(0, Mathf.CeilToInt((checkpointsPassed + 1f) / checkPointController.numberOfCheckpoints));
			if (currentLap > highestLap) {
				highestLap = currentLap;
                // No lap sound plays for the crossing that finishes the race. On the final lap the
                // music is stopped only by the first kart to reach it, tracked by a shared flag on
                // the track camera.
                if(effects.audioActive && currentLap != GameController.numberOfLaps + 1) {
                    if(currentLap == GameController.numberOfLaps) {
                        if (GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<TrackCameraBehavior>().someoneOnFinalLap == false) {
                            GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().Stop ();
                        }
                        GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<TrackCameraBehavior>().someoneOnFinalLap = true;
                        GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().PlayOneShot(effects.finalLapSound, 0.5f);
                    } else if(currentLap < GameController.numberOfLaps) {
                        GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().PlayOneShot(effects.lapCompleteSound, 0.4f);
                    }
                }
			}
			checkpointNext = (sbyte)((checkpointPassedHighest + 1) % (checkPointController.numberOfCheckpoints));
			
			if (highestLap > GameController.numberOfLaps) {
                if(finished == false && effects.audioActive) {
                    // Integer division puts the top half in the victory sound; with 8 players,
                    // that is places 1 to 4.
                    if(place <= GameController.totalPlayers/2 || GameController.GameMode == GameController.GameModes.TimeTrials) {
                        GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().PlayOneShot(effects.victorySound, 0.6f);
                    } else {
                        GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().PlayOneShot(effects.defeatSound, 0.6f);
                    }
                }
				finished = true;
                if(movement.AIControlled == false) {
                    movement.AIHandicap = 1;
                }
                movement.AIControlled = true;
			}
		}
		if (col.tag == "Explosion") {
            if(items.invincible) { return; }
			// Within 0.4 seconds of the blast a kart takes the strong impact, loses its items and
			// credits the owner if it is another kart; up to 1.1 seconds it takes the mild impact,
			// and after that nothing happens.
			if (col.GetComponent<explosionControl> ().timeElapsed <= 0.4f) {
				movement.Impact (2);
                if(col.gameObject.GetComponent<explosionControl>().owner != null && col.gameObject.GetComponent<explosionControl>().owner != gameObject) {
                    col.gameObject.GetComponent<explosionControl>().owner.GetComponent<KartEffects>().CelebrateOnce(true);
                }
                items.LoseAllItems ();
			} else if (col.GetComponent<explosionControl> ().timeElapsed <= 1.1f) {
				movement.Impact (0);
			}
		}

	}

    void OnCollisionEnter(Collision col) {
        if(col.gameObject.tag == "Kart") {
            // An invincible kart knocks over any kart it touches and strips its items.
            if(items.invincible) {
                col.gameObject.GetComponent<KartMovement>().Impact(2);
                col.gameObject.GetComponent<KartItems>().LoseAllItems();
            }
            if(items.invincible || movement.boostSeconds > 0.1f) {
                // While invincible or boosting, the kart takes the collision impulse again and
                // shoves the other kart along its own right axis at 1.5 times the impulse size.
                // The push is negative when the other kart lies to its right.
                GetComponent<Rigidbody>().AddForce(col.impulse, ForceMode.Impulse);
                col.gameObject.GetComponent<Rigidbody>().AddForce(col.impulse.magnitude * transform.right * (transform.InverseTransformPoint(col.gameObject.transform.position).x > 0 ? -1.5f : 1.5f), ForceMode.Impulse);
            }
        }
    }

    void OnGUI() {
    }
}
