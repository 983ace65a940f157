/*
 * Turns a kart's movement, item and race state into feedback every frame. It sets character
 * animator parameters, chooses drift spark rate and color by boost tier, and drives engine audio
 * pitch and enablement. It also writes shader values onto the kart model through a
 * MaterialPropertyBlock. Collision callbacks choose impact sounds, effects and sparks according to
 * impulse strength, and KartController plays its lap and result clips through audioActive.
 */
using UnityEngine;

public class KartEffects : MonoBehaviour {
    KartParts kartParts;
    KartItems item;
    KartMovement movement;
    KartController kc;

    [System.NonSerialized]
    public bool audioActive = true;
    public AudioClip[] impactSounds = new AudioClip[3];
    public AudioClip lapCompleteSound;
    public AudioClip finalLapSound;
    public AudioClip victorySound;
    public AudioClip defeatSound;
    public GameObject[] impactEffects = new GameObject[2];

    public ParticleSystem collisionSparkEmitter;
    /// <summary>
    /// applyShapeToPosition spreads each emitted spark by the emitter's shape around the position
    /// set before emitting.
    /// </summary>
    private ParticleSystem.EmitParams eparams = new ParticleSystem.EmitParams { applyShapeToPosition = true };

    public bool AudioActive {
        // The first four conditions must all hold, or manual override alone turns audio on.
        get { return audioActive && kc.activated && kc.finished == false && GameController.mute == false || movement.manualOverride; }
    }

    void Start() {
        kartParts = GetComponent<KartParts>();
        movement = GetComponent<KartMovement>();
        item = GetComponent<KartItems>();
        kc = GetComponent<KartController>();
        _shaderProps = new MaterialPropertyBlock();
    }

    Animator charAnim;
    MaterialPropertyBlock _shaderProps;
    float sparkRate = 50;
    Color sparkColor = new Color(0.2f, 0.2f, 0.2f);

    void Update() {
        // The animator is found lazily, so until the character has one, animation updates and the
        // CelebrateOnce and HitOnce triggers do nothing.
        if (charAnim != null) {
            charAnim.SetBool("CelebratingB", item.invincible);
            charAnim.SetFloat("Turn Right", Mathf.Lerp(charAnim.GetFloat("Turn Right"), movement.wheelRotation / 30, Time.deltaTime * 4));
            // Finishing in the top half, or in time trials, overrides the invincibility
            // celebration; a lower finish sets the sad state.
            if (kc.finished && (kc.place <= GameController.totalPlayers / 2 || GameController.GameMode == GameController.GameModes.TimeTrials)) {
                charAnim.SetBool("CelebratingB", true);
            } else if (kc.finished) {
                charAnim.SetBool("SadB", true);
            }
        } else if(kartParts.character.GetComponent<Animator>()) {
            charAnim = kartParts.character.GetComponent<Animator>();
        }

        // Drift tiers 0 to 4 raise the spark rate from 20 to 170. Another tier value keeps the
        // previous rate and color, and leaving the drift or the ground zeroes the rate but keeps
        // the color.
        if (movement.driftInside != 0 && movement.onGround) {
            if (movement.driftBoostType == 0) {
                sparkRate = 20 + 0;
                sparkColor = new Color(0.2f, 0.2f, 0.2f);
            }
            if (movement.driftBoostType == 1) {
                sparkColor = new Color(0.1f, 0.9f, 1);
                sparkRate = 50 + 0;
            }
            if (movement.driftBoostType == 2) {
                sparkColor = new Color(1, 0.6f, 0.1f);
                sparkRate = 90 + 0;
            }
            if (movement.driftBoostType == 3) {
                sparkColor = new Color(1, 0.1f, 0.9f);
                sparkRate = 120 + 0;
            }
            if(movement.driftBoostType == 4) {
                sparkColor = new Color(1, 1, 1);
                sparkRate = 170 + 0;
            }
        } else {
            sparkRate = 0;
        }

        foreach (GameObject go in kartParts.driftSparkObjs) {
            var emission = go.GetComponent<ParticleSystem>().emission;
            var main = go.GetComponent<ParticleSystem>().main;
            emission.rateOverTime = sparkRate;
            main.startColor = sparkColor;
        }


        if (kc.racing || kc.finished || movement.manualOverride) {
            // Speed as a fraction of nominal top speed.
            float currentSpeedAlt = Mathf.Abs(movement.horizVelocity) / movement.nominalMaxSpeed;
            if (kc.kartID == 8 && movement.horizVelocity >= 0) { // slug kart
                // oh my god, this is so janky
                GetComponent<AudioSource>().pitch = Mathf.Clamp(Mathf.Lerp(GetComponent<AudioSource>().pitch,
                    GetComponent<KartMovement>().boostSeconds > 0.05f ? 2.6f :
                        (currentSpeedAlt <= 1 ? Mathf.Clamp(currentSpeedAlt / 0.24f % (1f / Mathf.Sqrt(currentSpeedAlt + 0.01f)) * 0.8f + 0.8f + currentSpeedAlt, 0.75f, 3f) : 2.3333333f * currentSpeedAlt - 1.1666666f),Time.deltaTime * 4), 0.75f, 3);
            } else {
                // For example, at half speed the pitch is 0.5 * 1.9 + 0.8 = 1.75, kept within 0.75
                // to 3.
                GetComponent<AudioSource>().pitch = Mathf.Clamp(currentSpeedAlt * 1.9f + 0.8f, 0.75f, 3);             //turns the aforementioned number into pitch
            }
        } else {
            // Before and between races, the pitch follows the forward input instead.
            GetComponent<AudioSource>().pitch = Mathf.Clamp((movement.moveForward / 1f) * 1.9f + 0.8f, 0.75f, 3);             //turns the aforementioned number into pitch
        }
        GetComponent<AudioSource>().enabled = AudioActive;
        if (item.invincible) {
            // Invincibility and then pause override the pitch in that order, so pause wins.
            GetComponent<AudioSource>().pitch = 3;
        }
        if(GameController.paused) { GetComponent<AudioSource>().pitch = 0.2f; }

        if(GameController.paused == false) {
            // Bit flags: 1 when throttle opposes motion, 2 when reversing faster than 1, 4 for
            // wrong way and 8 while disabled. Reversing the wrong way, for example, gives 2 + 4 =
            // 6.
            _shaderProps.SetFloat("_Lights", (movement.Throttle * movement.horizVelocity < -1 ? 1 : 0) + (movement.horizVelocity < -1 ? 2 : 0) + (kc.WrongWay ? 4 : 0) + (movement.disabledTime > 0.1f ? 8 : 0));
            _shaderProps.SetFloat("_Speed", movement.Speedometer / 1.5f);
            _shaderProps.SetFloat("_Driftometer", movement.Driftometer / 5);
            // The longest of the disable, boost, lightning and star timers, scaled by a fifth.
            _shaderProps.SetFloat("_Timer", Mathf.Max(movement.disabledTime, movement.boostSeconds, item.lightningLeft, item.starTimer) / 5);
            // The block is applied to material slot 0 only.
            kartParts.kartModel.GetComponent<MeshRenderer>().SetPropertyBlock(_shaderProps, 0);
        }

    }

    public void CelebrateOnce(bool animate) {
        if(charAnim != null) {
            if(animate) {
                charAnim.SetTrigger("CelebrateT");
            }
        }
    }

    public void HitOnce() {
        if(charAnim != null) {
            charAnim.SetTrigger("OuchT");
        }
    }

    void OnCollisionEnter(Collision col) {
        // Hits from items or from the kart's own children are ignored, and a contact point is
        // needed to place the effect.
        if(col.gameObject.tag != "Items" && col.gameObject.transform.parent != transform && col.contacts.Length > 0) {
            if(col.impulse.magnitude > 4000) {
                // Integer Random.Range excludes its upper bound, so harder hits draw from the
                // higher sound indices and spawn the heavier effect.
                GameController.MasterGC.Play3DSoundKartCameras(impactSounds[Random.Range(2, 4)], col.contacts[0].point, 50, 0.25f, Random.Range(0.3f, 0.8f));
                Instantiate(impactEffects[1], col.contacts[0].point, Quaternion.identity, transform);
            } else if(col.impulse.magnitude > 2000) {
                GameController.MasterGC.Play3DSoundKartCameras(impactSounds[Random.Range(0, 3)], col.contacts[0].point, 50, 0.25f, Random.Range(0.4f, 0.9f));
                Instantiate(impactEffects[0], col.contacts[0].point, Quaternion.identity, transform);
                EmitSparks(2, col.contacts);
            } else if(col.impulse.magnitude > 800) {
                GameController.MasterGC.Play3DSoundKartCameras(impactSounds[Random.Range(0, 2)], col.contacts[0].point, 50, 0.25f, Random.Range(0.5f, 1f));
                EmitSparks(4, col.contacts);
            }
        }
    }

    void OnCollisionStay(Collision col) {
        // Sustained contact sparks only when the impulse magnitude is at least 20, since its
        // square is compared with 400.
        if (col.impulse.sqrMagnitude < 400f) return;
        EmitSparks(1, col.contacts);
    }

    /// <summary>
    /// Emits count sparks at each contact point.
    /// </summary>
    void EmitSparks(int count, params ContactPoint[] points) {
        foreach (ContactPoint cont in points) {
            eparams.position = cont.point;
            collisionSparkEmitter.Emit(eparams, count);
        }
    }
}
