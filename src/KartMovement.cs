/*
 * Simulates one kart's driving each frame. Update builds a throttle and steering command, either
 * from LKInput for a player or from an AI that follows waypoints and probes with raycasts. It then
 * shapes that command through the disable timers, start boost, speed caps and the drift
 * hop/charge/release cycle. FixedUpdate turns the result into wheel-collider torque and steer
 * angle, plays the disabled-state animations and applies air-control torque. Update writes
 * moveForward and moveRight for FixedUpdate to read, and FixedUpdate writes horizVelocity for
 * Update to read. Trigger callbacks choose the AI's next waypoint and zone data, and OutOfBounds
 * and Impact start the disabledTime/disabledType states that both loops act on.
 */
using UnityEngine;
using System;

public class KartMovement : MonoBehaviour
{
    /// <summary>
    /// Sibling components fetched once in Start; every method dereferences them without null
    /// checks, so they must all live on this GameObject.
    /// </summary>
    private KartParts kartParts;
    private KartItems items;
    private KartEffects effects;
    private KartController kc;
    private Rigidbody _rb;

    public LKInput.ControlType inputMethod;
    [NonSerialized]
    public float moveForward;
    private float moveRight;
    [NonSerialized]
    public bool lookBehindButton;
    /// <summary>
    /// jumpButton is the live drift/hop key state. Update derives jumpButtonPress and
    /// jumpButtonRelease as one-frame edges from it, and jumpButtonHold latches between them.
    /// </summary>
    private bool jumpButton, jumpButtonHold, jumpButtonPress, jumpButtonRelease;
    private Vector2 rotInput;
    /// <summary>
    /// Angular speed (rad/s, local axis) above which air-control torque on that axis is applied
    /// only if it opposes the current spin.
    /// </summary>
    private const float SPIN_MAX = 1f;
    private const float SPIN_SPEED = 12f;
    private bool jumped, drifting;
    /// <summary>
    /// rotateOffsetGoal is the target local yaw of the kart model: 90 is straight, and drifts or
    /// hops lean it ±20. driftScore is the charge gathered during the current drift.
    /// </summary>
    private float rotateOffsetGoal = 90, driftScore;
    [NonSerialized]
    public byte driftBoostType;
    /// <summary>
    /// Seconds the throttle was held at ≥0.2 during the countdown; it is judged only while the
    /// track camera's timePassed is between 15 and 15.5.
    /// </summary>
    private float initialBoost;
    [NonSerialized]
    public sbyte driftInside;
    [NonSerialized]
    public float boostSeconds;
    public float nominalMaxSpeed = 30;
    /// <summary>
    /// Recomputed every Update from nominalMaxSpeed, then modified by boost, lightning, AI
    /// handicap, speed zone and star, in that order.
    /// </summary>
    private float realMaxSpeed = 30;
    public float acceleration = 2, handling = 1;
    /// <summary>
    /// Extra multiplier from tier-3/4 drift boosts, reset to 1 once boostSeconds runs out.
    /// </summary>
    private float boostBoost = 1;
    [NonSerialized]
    public float horizVelocity;
    public float Throttle { get; private set; }
    /// <summary>
    /// Fraction of nominalMaxSpeed. The Min picks horizVelocity when reversing makes it negative,
    /// and the Abs keeps the gauge positive.
    /// </summary>
    public float Speedometer { get { return Mathf.Abs(Mathf.Min(_rb.velocity.magnitude, horizVelocity) / nominalMaxSpeed); } }
    /// <summary>
    /// Continuous drift gauge: 0–1 before tier 1, 1–2 in tier 1, 2–3 in tier 2, 3–4 in tier 3,
    /// above 4 in tier 4.
    /// </summary>
    public float Driftometer { get; private set; }
    [NonSerialized]
    public bool onGround = true;
    [NonSerialized]
    public float wheelRotation;
    /// <summary>
    /// wheelRotation eases toward wheelRotationGoal and drives the front wheel meshes only. maxTurn
    /// is the speed-dependent steering scale used outside drifts.
    /// </summary>
    private float wheelRotationGoal, wheelRotationDiff, maxTurn = 1;
    public bool AIControlled;
    public float AIHandicap;
    public bool manualOverride;
    public byte currentWaypointPath;
    public GameObject nextWaypoint;
    private GameObject lastWaypoint;
    /// <summary>
    /// AI aim point: the next waypoint's position plus a random horizontal offset.
    /// </summary>
    private Vector3 headingTo = new Vector3();
    /// <summary>
    /// dummyForward and dummyRight are smoothed versions of the raw AI goals throttleGoal and
    /// steeringGoal.
    /// </summary>
    private float dummyForward, dummyRight, throttleGoal = 1, steeringGoal;
    /// <summary>
    /// Infinity outside AI speed zones; it caps realMaxSpeed only for AI karts.
    /// </summary>
    private float speedLimit = Mathf.Infinity;
    /// <summary>
    /// Set by AI drift-zone triggers: zoneDriftDir is the zone's direction used as a steering sign,
    /// and AIinzoneA means the kart is inside a zone. AIslow comes from the next waypoint and
    /// halves the AI throttle goal.
    /// </summary>
    private sbyte zoneDriftDir;
    private bool AIinzoneA, AIdriftTight, AIslow;
    /// <summary>
    /// Countdown in seconds. disabledType 1 is out of bounds, 2 the Impact(0) spin, 3 the shell
    /// flip (Impact 1) and 4 Impact(2); it resets to 0 when the timer reaches 0.
    /// </summary>
    public float disabledTime;
    [NonSerialized]
    public byte disabledType;
    public bool networkRemote;

    /// <summary>
    /// Caches components, seeds both waypoints with the finish line, and unless manualOverride is
    /// set, disables this kart's camera and aims at the finish line with ±2 jitter.
    /// </summary>
    void Start()
    {
        kartParts = GetComponent<KartParts>();
        items = GetComponent<KartItems>();
        effects = GetComponent<KartEffects>();
        kc = GetComponent<KartController>();
        _rb = GetComponent<Rigidbody>();

        realMaxSpeed = nominalMaxSpeed;

        nextWaypoint = AIwaypointController.finishLine;
        lastWaypoint = AIwaypointController.finishLine;
        if (!manualOverride)
        {
            kartParts.myCamera.enabled = false;
            headingTo = nextWaypoint.transform.position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0, UnityEngine.Random.Range(-2f, 2f));
        }
    }

    void FixedUpdate()
    {
        // Remote karts run no local simulation in either loop.
        if (networkRemote) { return; }

        // Out of Bounds behavior
        if (disabledTime > 0.1f && disabledType == 1)
        {
            // Out-of-bounds recovery: the kart faces the next waypoint, with the same extra 90°
            // yaw used by the wheel steer angles and model offset. It then eases toward a point 4
            // units above the last waypoint at 3 × dt per step, with physics made kinematic and
            // wheel colliders off.
            transform.LookAt(nextWaypoint.transform);
            transform.Rotate(0, 90, 0);
            transform.position = Vector3.Lerp(transform.position, lastWaypoint.transform.position + new Vector3(0, 4, 0), Time.fixedDeltaTime * 3);
            _rb.velocity = transform.position - Vector3.Lerp(transform.position, lastWaypoint.transform.position + new Vector3(0, 3, 0), Time.fixedDeltaTime * 1.5f);
            _rb.isKinematic = true;
            for (int i = 0; i < 4; i++)
            {
                kartParts.wheelColliders[i].enabled = false;
            }
        }
        // Physics return once the timer is at or below 0.05 or no state is active. Between 0.05
        // and 0.1 with type 1, neither branch runs, so the kart stays kinematic.
        if (disabledTime <= 0.05f || disabledType == 0)
        {
            _rb.isKinematic = false;
            for (int i = 0; i < 4; i++)
            {
                kartParts.wheelColliders[i].enabled = true;
            }
        }

        // GameController item effects
        if (disabledType == 2 && disabledTime >= 0.2f && disabledTime <= 1.2f)
        {
            // Impact(0) spin: 7.2° a step about up while 1.2–0.2 s remain. At a 0.02 s fixed step,
            // that 1 s window is 50 steps, a full 360°.
            _rb.angularVelocity = Vector3.zero;
            transform.RotateAround(transform.position, transform.up, 7.2f);
            moveForward = 0.5f;
        }

        if (disabledType == 3 && disabledTime >= 0.9f && disabledTime <= 1.9f)
        {
            // Shell hit: a −7.2° roll a step from 1.9 to 0.9 s remaining, which starts 0.1 s after
            // Impact(1) sets 2 s.
            _rb.angularVelocity = Vector3.zero;
            transform.RotateAround(transform.position, transform.forward, -7.2f);
            moveForward = 0f;
        }

        if (disabledType == 4 && disabledTime >= 0.9f && disabledTime <= 2.9f)
        {
            // Impact(2): half-speed roll over a 2 s window (2.9 to 0.9 s), which likewise totals
            // 360° at a 0.02 s step.
            _rb.angularVelocity = Vector3.zero;
            transform.RotateAround(transform.position, transform.forward, -3.6f);
            moveForward = 0f;
        }

        // Kart Wheel Movement
        horizVelocity = kartParts.wheelColliders[0].rpm * Mathf.PI * kartParts.wheelColliders[0].radius * kartParts.wheelColliders[0].transform.localScale.y / -30;

        for (int i = 0; i < 4; i++)
        {
            // Wheels get torque and steering only while racing, after finishing, or under
            // override, so countdown throttle doesn't move the kart. Steer angles sit on a 90°
            // base, front wheels (0, 1) add up to ±24°, and outside drifts the front angle also
            // sets the visual wheel goal.
            if (kc.racing || kc.finished || manualOverride)
            {
                kartParts.wheelColliders[i].motorTorque = -400 * moveForward;
                kartParts.wheelColliders[i].steerAngle = 90 + (i > 1 ? 0 : moveRight * 24);
                if (!drifting && i <= 1)
                    wheelRotationGoal = kartParts.wheelColliders[i].steerAngle - 90;
            }
        }

        // Kart Body Movement
        if ((kc.activated && !kc.finished) || manualOverride)
        {
            // Air control runs only when airborne and not disabled. Local angular velocity decides
            // whether more torque on an axis is allowed: the axis must be under SPIN_MAX or input
            // must oppose the spin. Example: rotVel.y 1.5 with input −1 still gets torque.
            if (!onGround && disabledTime < 0.01f)
            {
                Vector3 rotVel = transform.InverseTransformVector(_rb.angularVelocity);

                // Holding drift, or any AI kart, yaws at quarter strength with horizontal input;
                // otherwise the same input turns about local x at full strength.
                if (jumpButton || AIControlled)
                {
                    if (Mathf.Abs(rotVel.y) < SPIN_MAX || rotInput.x * rotVel.y < 0)
                        _rb.AddRelativeTorque(new Vector3(0, rotInput.x * SPIN_SPEED / 4, 0), ForceMode.Acceleration);
                }
                else
                {
                    if (Mathf.Abs(rotVel.x) < SPIN_MAX || rotInput.x * rotVel.x < 0)
                        _rb.AddRelativeTorque(new Vector3(rotInput.x * SPIN_SPEED, 0, 0), ForceMode.Acceleration);
                }

                // Vertical input always turns about local z at one-eighth strength.
                if (Mathf.Abs(rotVel.z) < SPIN_MAX || rotInput.y * rotVel.z < 0)
                {
                    _rb.AddRelativeTorque(new Vector3(0, 0, rotInput.y * SPIN_SPEED / 8f), ForceMode.Acceleration);
                }
            }
        }
    }

    void Update()
    {
        if (networkRemote) { return; }

        // Input & AI
        if (!AIControlled && (kc.activated && !kc.finished) || manualOverride)
        {
            rotInput = new Vector2(LKInput.ControlSchemes[(byte)inputMethod].GetHorizontalAxis(), LKInput.ControlSchemes[(byte)inputMethod].GetVerticalAxis());
            moveForward = Throttle = LKInput.ControlSchemes[(byte)inputMethod].GetThrottleAxis();
            moveRight = rotInput.x;

            jumpButton = LKInput.GetKey((byte)inputMethod, LKInput.LKKeys.Drift);
            items.itemButton = LKInput.GetItemButtonSpecial((byte)inputMethod);
            items.itemDirectionAxis = LKInput.ControlSchemes[(byte)inputMethod].GetVerticalAxis();
            lookBehindButton = LKInput.GetKey((byte)inputMethod, LKInput.LKKeys.LookBehind);
            // A mirrored camera flips horizontal input for both steering and air control.
            if (kartParts.myCamera.GetComponent<KartCamera>().mirrored)
            {
                moveRight = -moveRight;
                rotInput = Vector2.Scale(rotInput, new Vector2(-1, 1));
            }

            // Pausing blocks only item and drift buttons; steering and throttle are still read.
            if (GameController.paused)
            {
                items.itemButton = false;
                jumpButton = false;
            }

            dummyForward = Mathf.Lerp(dummyForward, moveForward, Time.deltaTime * 4);

        }
        else if (AIControlled)
        {
            // During the countdown the AI throttle is max(0, U(−2, 1)): zero about two thirds of
            // the time, otherwise 0–1.
            if (kc.activated && (!kc.racing && !kc.finished))
            {
                throttleGoal = Mathf.Max(0, UnityEngine.Random.Range(-2f, 1f));
            }
            else
            {
                throttleGoal = (!AIslow ? 1f : 0.5f);
            }

            Debug.DrawLine(transform.position, headingTo);
            // Compares |d + f| with |d − f|, where d is the target direction clamped to length 1
            // and f is transform.forward. A target straight along forward gives (2 − 0) × 0.9 =
            // 1.8, clamped to 1; a perpendicular target gives 0; a target behind gives −1.
            Vector3 targetPlusForward = Vector3.ClampMagnitude(headingTo - transform.position, 1) + transform.forward;
            float plusLength = targetPlusForward.magnitude;
            Vector3 targetMinusForward = Vector3.ClampMagnitude(headingTo - transform.position, 1) - transform.forward;
            float steerSignal = (plusLength - targetMinusForward.magnitude) * 0.9f;

            steeringGoal = Mathf.Min(1, Mathf.Max(-1, steerSignal));

            jumpButton = false;

            Ray responder = new Ray();
            bool outsideResponding = false;

            // Probe 1 starts 2 units along −right and angles toward +forward, length 6, ignoring
            // colliders parented directly to this kart. The throttle drops by max(5 − 2 × dist,
            // −0.8): a hit at 1 unit subtracts 3, while a hit at 4 units adds 0.8. Steering is
            // forced to −1.
            responder = new Ray(transform.position - transform.right * 2f, -transform.right + transform.forward * .5f);
            Debug.DrawRay(responder.origin, responder.direction, Color.red);
            if (Physics.Raycast(responder, out RaycastHit hit, 6))
            {
                if (hit.collider.gameObject.transform.parent != transform)
                {
                    throttleGoal -= Mathf.Max(5 - Vector3.Distance(responder.origin, hit.point) * 2, -0.8f);
                    steeringGoal = -1;
                    // outsideResponding marks a wall probe on the drift's outer side; it cancels
                    // continuing a drift below.
                    if (driftInside == -1) { outsideResponding = true; }
                }
            }

            // Mirror of probe 1, angled toward −forward with base 6, forcing steering to +1.
            responder = new Ray(transform.position - transform.right * 2f, -transform.right - transform.forward * .5f);
            Debug.DrawRay(responder.origin, responder.direction, Color.red);
            if (Physics.Raycast(responder, out hit, 6))
            {
                if (hit.collider.gameObject.transform.parent != transform)
                {
                    throttleGoal -= Mathf.Max(6 - Vector3.Distance(responder.origin, hit.point) * 2, -0.8f);
                    steeringGoal = 1;
                    if (driftInside == 1) { outsideResponding = true; }
                }
            }

            // Straight probe along −right, length 12, base 10 and factor 4, so a hit at 1 unit
            // subtracts 6. Any hit sets outsideResponding, and below speed 3 the throttle goes to
            // full reverse.
            responder = new Ray(transform.position - transform.right * 2f, -transform.right);
            if (Physics.Raycast(responder, out hit, 12))
            {
                if (hit.collider.gameObject.transform.parent != transform)
                {
                    throttleGoal -= Mathf.Max(10 - Vector3.Distance(responder.origin, hit.point) * 4, -0.8f);
                    outsideResponding = true;

                    if (horizVelocity < 3f)
                    {
                        throttleGoal = -1;
                    }
                }
            }

            // Parsed as START || (CONTINUE && !outsideResponding). START needs |steerSignal| ≥ 0.1
            // at difficulty ≥2 or ≥ 0.25 at difficulty ≥1, and never holds at difficulty 0; it
            // also needs |steerSignal| ≤ 1.25, speed ≥ 80% of nominal and being inside a drift
            // zone. CONTINUE holds drift while driftScore ≤ 1.2 in a zone or ≤ 0.6 outside one.
            if ((((Mathf.Abs(steerSignal) >= 0.1f && GameController.cpuDifficulty >= 2) || (Mathf.Abs(steerSignal) >= 0.25f && GameController.cpuDifficulty >= 1)) && (Mathf.Abs(steerSignal) <= 1.25f && horizVelocity / nominalMaxSpeed >= 0.8f && AIinzoneA)) ||
                (drifting && (driftScore <= 1.2f && AIinzoneA || driftScore <= 0.6f && !AIinzoneA))
                 && !outsideResponding)
            {
                // During the first 0.2 of charge, steering commits to the zone's direction for
                // tight zones, otherwise to the sign of steerSignal.
                if (driftScore <= 0.2f)
                {
                    if (AIdriftTight)
                        steeringGoal = zoneDriftDir;
                    else
                        steeringGoal = Mathf.Sign(steerSignal);
                }
                jumpButton = true;
            }
            if (!onGround && kc.activated && kc.racing)
            {
                // When airborne mid-race, the AI drift key toggles every 0.2 s, producing repeated
                // press and release edges.
                jumpButton = (Time.time % 0.4f) < .2f;
            }
            if (AIinzoneA && AIdriftTight)
            {
                steeringGoal = Mathf.Clamp(steeringGoal + zoneDriftDir * 0.6f, -1, 1);
            }

            // Throttle scales from ×1 when straight to ×0.5 at full lock. Example: steering 0.5
            // gives 0.5 + 0.25 = ×0.75.
            throttleGoal *= 0.5f + (1 - Mathf.Abs(steeringGoal)) / 2f;
            throttleGoal = Mathf.Max(-3, Mathf.Min(throttleGoal, 1.01f));

            dummyForward = Mathf.Lerp(dummyForward, throttleGoal, Time.deltaTime * 4);
            dummyRight = Mathf.Lerp(dummyRight, steeringGoal, Time.deltaTime * 15);

            // The AI feeds back the negative of its own angular velocity, so the air-control
            // torque in FixedUpdate damps yaw and z spin.
            Vector3 rotVel = transform.InverseTransformVector(_rb.angularVelocity);
            rotInput = new Vector2(-rotVel.y, -rotVel.z);

            // Steering is inverted when reversing.
            moveRight = dummyRight * Mathf.Sign(horizVelocity);
            moveForward = Throttle = dummyForward;

            items.itemDirectionAxis = 0;
            // The last rule wins. Example: with 2 players, place 1 ≥ 2 − 1, so the first-place −1
            // is overwritten with 1.
            if (kc.place == 1) { items.itemDirectionAxis = -1; }
            if (kc.place == 2) { items.itemDirectionAxis = 1; }
            if (kc.place >= GameController.totalPlayers - 1) { items.itemDirectionAxis = 1; }
            if (items.myItem != 0 && !items.choosingItem)
            {
                if (!items.itemButton)
                {
                    // Range(0, 70) returns 0–69, so this is a 1-in-70 chance per frame to press; a
                    // pressed button then releases with a 3-in-4 chance per frame.
                    if (UnityEngine.Random.Range(0, 70) == 64)
                        items.itemButton = true;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 4) <= 2)
                        items.itemButton = false;
                }
            }
        }
        if (!kc.racing && !manualOverride)
        {
            items.itemButton = false;
        }
        if (items.choosingItem || disabledTime > 0)
        {
            items.itemButton = false;
        }

        // Boost/Hitting Items
        disabledTime = Mathf.Max(0, disabledTime - Time.deltaTime);
        if (disabledTime <= 0)
        {
            disabledType = 0;
        }
        if (disabledTime > 0.05f)
        {
            jumpButton = false;
            moveForward = 0;
            moveRight = 0;
        }
        if ((kc.activated && !kc.racing && !kc.finished) && moveForward >= 0.2f && !manualOverride)
        {
            initialBoost += Time.deltaTime;
        }

        // AI karts overwrite the countdown charge every frame from their handicap: ≥0.995 lands in
        // the boost range, ≤0.925 gives 2.5 (spin), and anything between gives 0–1 (nothing).
        if (AIControlled && AIHandicap >= 0.995f)
            initialBoost = UnityEngine.Random.Range(1.1f, 1.9f);
        else if (AIControlled && AIHandicap <= 0.925f)
            initialBoost = 2.5f;
        else if (AIControlled && AIHandicap > 0.925f && AIHandicap < 0.995f)
            initialBoost = UnityEngine.Random.Range(0f, 1f);

        // The start-boost window is evaluated every frame. Boost values are re-set throughout the
        // window, so the boost outlasts it by 1.1 or 1.5 s. A charge in 2–2.9 spins via Impact(0),
        // which Impact's own guard limits to once. A charge of 2.9 or more spawns itemPrefabs[2]
        // once, because the 999 leaves the range.
        if (GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<TrackCameraBehavior>().timePassed >= 15f &&
            GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<TrackCameraBehavior>().timePassed <= 15.5f)
        {
            // The 1.35–1.65 check runs second, so it overrides the 1.1 s boost with 1.5 s.
            if (initialBoost > 1f && initialBoost < 2f)
            {
                boostSeconds = 1.1f;
            }
            if (initialBoost > 1.35f && initialBoost < 1.65f)
            {
                boostSeconds = 1.5f;
            }
            if (initialBoost >= 2f && initialBoost <= 2.9f)
            {
                Impact(0);
            }
            if (initialBoost >= 2.9f && initialBoost <= 100f)
            {
                Instantiate(items.itemPrefabs[2], transform.position, transform.rotation);
                initialBoost = 999f;
            }
        }

        kartParts.exhaustParticleEffect[0].GetComponent<exhaustSmokeEffect>().activated = boostSeconds > 0.01f;
        kartParts.exhaustParticleEffect[1].GetComponent<exhaustSmokeEffect>().activated = boostSeconds > 0.01f;

        if (boostSeconds > 0)
        {
            // Boost raises the cap by (ln(acceleration) + 1). Example: acceleration 2 and nominal
            // 30 give about 50.8, and with acceleration 1 there is no gain. Below the cap minus 1,
            // the command gets +1.2, limited to 2, then times boostBoost.
            realMaxSpeed = nominalMaxSpeed * (Mathf.Log(acceleration) + 1) * boostBoost;
            if (horizVelocity <= realMaxSpeed - 1)
                moveForward = Mathf.Min(moveForward + 1.2f, 2) * boostBoost;
        }
        else 
        {
            realMaxSpeed = nominalMaxSpeed;
            boostBoost = 1f;
        }

        if (items.lightningLeft > 0) { realMaxSpeed /= 2; }

        if (AIControlled)
        {
            realMaxSpeed *= AIHandicap;
            if (realMaxSpeed > speedLimit) { realMaxSpeed = speedLimit; }
        }
        // The command becomes acceleration × (command − speed / cap). Example: acceleration 2,
        // command 1, at 15 of 30 gives 1, and at the cap it gives 0. AI karts multiply by the
        // handicap only when it exceeds 1.
        moveForward = acceleration * (moveForward - (horizVelocity / realMaxSpeed)) * (!AIControlled ? 1 : Mathf.Max(AIHandicap, 1));
        boostSeconds = Mathf.Max(0, boostSeconds - Time.deltaTime);
        // The star's 1.5× cap is applied after the formula above, so it affects only this
        // comparison and the overridden command, (command + 0.8) × 2 limited to 2.
        if (items.starTimer > 0)
        {
            realMaxSpeed *= 1.5f;
            if (horizVelocity <= realMaxSpeed - 1)
                moveForward = Mathf.Min((moveForward + 0.8f) * 2, 2);
        }

        // Drifting
        if (jumpButton && !jumpButtonPress && !jumpButtonHold)
        {
            jumpButtonHold = true;
            jumpButtonPress = true;
        }
        else
        {
            jumpButtonPress = false;
        }
        if (!jumpButton && !jumpButtonRelease && jumpButtonHold)
        {
            jumpButtonHold = false;
            jumpButtonRelease = true;
        }
        else
        {
            jumpButtonRelease = false;
        }

        WheelFrictionCurve cur;
        if (jumpButton && !drifting)
        {
            // Starting a drift needs the ground, steering beyond ±0.5, a prior hop (jumped), and
            // more than half nominal speed. Sideways friction on all wheels then drops to 0.3 ×
            // the class factor.
            if (onGround && Mathf.Abs(moveRight) > 0.5f && jumped && Mathf.Abs(horizVelocity) > nominalMaxSpeed / 2)
            {
                drifting = true;
                jumped = false;

                if (moveRight > 0.5f)
                    driftInside = 1;
                else
                    driftInside = -1;

                cur = kartParts.wheelColliders[0].sidewaysFriction;
                cur.stiffness = 0.3f * GameController.GetClassSpeedFactor();
                kartParts.wheelColliders[0].sidewaysFriction = cur;
                kartParts.wheelColliders[1].sidewaysFriction = cur;
                kartParts.wheelColliders[2].sidewaysFriction = cur;
                kartParts.wheelColliders[3].sidewaysFriction = cur;
            }
        }

        // Steering tampering
        maxTurn = Mathf.Lerp(maxTurn, Mathf.Clamp(1 - (Mathf.Abs(horizVelocity) / (realMaxSpeed * 1.3f)), 0.05f, 1.1f), Time.deltaTime * 2);
        if (!drifting)
        {
            moveRight *= maxTurn;
        }

        if (jumpButtonPress)
        {
            Driftometer = driftScore = 0;
            // The big hop (15 along local up, or 6 in Anarchy) fires when airborne and slow, or
            // airborne at any speed in Anarchy, or after 0.2 s stationary. Otherwise a 3.5
            // world-up hop fires, and either one arms jumped for a drift start.
            if ((!onGround && (GetComponent<Rigidbody>().velocity.magnitude < 2 || GameController.Anarchy)) || kc.StationaryTime > 0.2f)
            {
                _rb.AddForce((!GameController.Anarchy ? 15 : 6) * transform.up, ForceMode.VelocityChange);
            }
            else
            {
                _rb.AddForce(new Vector3(0, 3.5f, 0), ForceMode.VelocityChange);
            }
            jumped = true;
        }
        if (drifting && jumpButton)
        {
            driftBoostType = 0;
            // Charge grows with dt × steering², so harder steering charges faster.
            driftScore += Time.deltaTime * Mathf.Abs(moveRight * moveRight);
            // The visual wheels start counter-steered at −30 × input, cross zero at charge 0.2 and
            // reach full +30 at 0.4.
            wheelRotationGoal = (moveRight * 30 * Mathf.Min(-1 + (driftScore * 5), 1));
            // Drift steering is speed-damped, then biased 0.35 toward the inside and clamped to
            // the inside half. A final factor of min(score − 0.2, 0.3) is negative below 0.2,
            // which steers outward briefly, and reaches its 0.3 cap at score 0.5.
            moveRight *= Mathf.Max(0.05f, 1 - (Mathf.Abs(horizVelocity) / (realMaxSpeed * 3)));
            if (driftInside == 1)
            {
                moveRight += .35f;
                moveRight = Mathf.Clamp(moveRight, 0, 1);
            }
            if (driftInside == -1)
            {
                moveRight -= .35f;
                moveRight = Mathf.Clamp(moveRight, -1, 0);
            }
            moveRight *= Mathf.Min(-0.2f + (driftScore * 1), 0.3f);

            // Nothing here resets the score, so itemPrefabs[2] is instantiated every frame while
            // the charge stays above 16.5.
            if (driftScore > 16.5f)
            {
                Instantiate(items.itemPrefabs[2], transform.position, transform.rotation);
            }
            else if (driftScore > 8)
            {
                driftBoostType = 4;
                Driftometer = 3 + (driftScore / 8f);
            }
            else if (driftScore > 4)
            {
                driftBoostType = 3;
                Driftometer = 2 + (driftScore / 4f);
            }
            else if (driftScore > 1.6f)
            {
                driftBoostType = 2;
                Driftometer = 2 + ((driftScore - 1.6f) / 2.4f);
            }
            else if (driftScore > 0.8f)
            {
                driftBoostType = 1;
                Driftometer = driftScore / 0.8f;
            }
            else
            {
                Driftometer = driftScore / 0.8f;
            }
        }

        // Kart Rotation
        rotateOffsetGoal = 90;
        if (drifting)
            rotateOffsetGoal += driftInside * 20;
        if (!drifting && jumped && jumpButton)
            rotateOffsetGoal += Mathf.Sign(moveRight) * 20;

        // Only the model's local yaw is eased, at rate 3, toward the lean goal; pitch and roll are
        // kept.
        kartParts.kartModel.transform.localEulerAngles = new Vector3(kartParts.kartModel.transform.localRotation.eulerAngles.x, Mathf.Lerp(kartParts.kartModel.transform.localRotation.eulerAngles.y, rotateOffsetGoal, Time.deltaTime * 3), kartParts.kartModel.transform.localRotation.eulerAngles.z);

        // Check For Back to Normal
        if (jumpButtonRelease || Mathf.Abs(horizVelocity) < nominalMaxSpeed / 5)
        {
            cur = kartParts.wheelColliders[0].sidewaysFriction;
            cur.stiffness = handling * (GameController.GetClassSpeedFactor() + 3) / 4;
            foreach (WheelCollider wc in kartParts.wheelColliders)
            {
                wc.sidewaysFriction = cur;
            }
            if (drifting)
            {
                moveRight = 0;
                driftScore = 0;
                driftInside = 0;
                if (AIinzoneA)
                {
                    AIinzoneA = false;
                }
                if (jumpButtonRelease)
                {
                    // Boost is paid only on release, not on a speed dropout. Tier 1 gives 0.85 s,
                    // tier 2 1.7 s, tier 3 2.8 s at ×1.1, and tier 4 9.4 s at ×1.2.
                    boostSeconds = driftBoostType * 0.85f;
                    if (driftBoostType == 3)
                    {
                        boostSeconds += 0.25f;
                        boostBoost = 1.1f;
                    }
                    if (driftBoostType == 4)
                    {
                        boostSeconds += 6;
                        boostBoost = 1.2f;
                    }
                }
                driftBoostType = 0;
            }
            drifting = false;
        }

        // Wheel Animations
        Vector3 localForward = transform.up;
        // The mesh rotation is taken after wheelRotation has already moved, so each frame the
        // front wheel meshes turn by one-eighth of the remaining gap, about the kart's up axis in
        // world space.
        wheelRotation = wheelRotation + ((wheelRotationGoal - wheelRotation) / 8);
        wheelRotationDiff = (wheelRotationGoal - wheelRotation) / 8;
        kartParts.wheels[0].transform.Rotate(localForward, wheelRotationDiff, Space.World);
        kartParts.wheels[1].transform.Rotate(localForward, wheelRotationDiff, Space.World);
    }

    /// <summary>
    /// Waypoint triggers pick the next target. Its order is this one's order + 1, wrapping to 0
    /// past numberOfWaypoints, and candidates are all tagged waypoints with that order.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "AI Waypoint")
        {
            AIwaypointController waypointData = col.gameObject.GetComponent<AIwaypointController>();
            lastWaypoint = col.gameObject;
            if (waypointData.trackID != currentWaypointPath)
            {
                currentWaypointPath = waypointData.trackID; // Waypoint put us on its path
            }

            byte WaypointNeedsPath = (byte)(waypointData.order + 1);
            if (WaypointNeedsPath > GameController.numberOfWaypoints)
            {
                WaypointNeedsPath = 0;
            }

            GameObject[] waypoints = GameObject.FindGameObjectsWithTag("AI Waypoint");
            GameObject[] needWaypoints = new GameObject[0];
            foreach (GameObject waypoint in waypoints)
            {
                if (waypoint.GetComponent<AIwaypointController>().order == WaypointNeedsPath)
                {
                    Array.Resize(ref needWaypoints, needWaypoints.Length + 1);
                    needWaypoints[needWaypoints.Length - 1] = waypoint.gameObject;
                }
            }

            bool addedWaypoint = false;

            // A single candidate is taken and returns the kart to path 0. On path 0, a trackID-0
            // candidate is preferred; otherwise a branch 1..count is chosen at random. The kart
            // then follows its path, falling back to trackID 0. If nothing matches, including when
            // there are zero candidates, nextWaypoint stays unchanged.
            if (needWaypoints.Length == 1)
            {
                nextWaypoint = needWaypoints[0];
                currentWaypointPath = 0;
            }
            else
            {
                if (currentWaypointPath == 0)
                {
                    foreach (GameObject w in needWaypoints)
                    {
                        if (w.GetComponent<AIwaypointController>().trackID == 0)
                        {
                            nextWaypoint = w;
                            addedWaypoint = true;
                        }
                    }
                    if (!addedWaypoint)
                    {
                        currentWaypointPath = (byte)UnityEngine.Random.Range(1, needWaypoints.Length + 1);
                    }
                }
                if (!addedWaypoint)
                {
                    foreach (GameObject w in needWaypoints)
                    {
                        if (w.GetComponent<AIwaypointController>().trackID == currentWaypointPath)
                        {
                            nextWaypoint = w;
                            addedWaypoint = true;
                        }
                    }
                }
                if (!addedWaypoint)
                {
                    foreach (GameObject w in needWaypoints)
                    {
                        if (w.GetComponent<AIwaypointController>().trackID == 0)
                        {
                            nextWaypoint = w;
                            addedWaypoint = true;
                        }
                    }
                }
            }
            // Aim jitter is the waypoint's radius divided by the class speed factor.
            float turnRadius = nextWaypoint.GetComponent<AIwaypointController>().radius / GameController.GetClassSpeedFactor();
            AIslow = nextWaypoint.GetComponent<AIwaypointController>().slow;
            headingTo = nextWaypoint.transform.position + new Vector3(UnityEngine.Random.Range(-turnRadius, turnRadius), 0, UnityEngine.Random.Range(-turnRadius, turnRadius));

            // The handicap drifts by ±0.003 per waypoint, capped at 1.15, 1.5 or 1.85 by
            // difficulty, with no lower bound.
            if (GameController.cpuDifficulty == 0)
            {
                AIHandicap = Mathf.Min(1.15f, AIHandicap + UnityEngine.Random.Range(-.003f, .003f));
            }
            else if (GameController.cpuDifficulty == 1)
            {
                AIHandicap = Mathf.Min(1.5f, AIHandicap + UnityEngine.Random.Range(-.003f, .003f));
            }
            else if (GameController.cpuDifficulty == 2)
            {
                AIHandicap = Mathf.Min(1.85f, AIHandicap + UnityEngine.Random.Range(-.003f, .003f));
            }
        }

        if (col.tag == "Out of Bounds" && !GameController.Anarchy)
        {
            OutOfBounds();
        }
        if (AIControlled)
        {
            // The zone's direction value is cast to sbyte and used directly as a steering sign.
            if (col.tag == "AI Drift Zone")
            {
                AIinzoneA = true;
                if (col.GetComponent<driftZone>().severity == driftZone.DriftSev.Tight)
                    AIdriftTight = true;
                else
                    AIdriftTight = false;
                zoneDriftDir = (sbyte)col.GetComponent<driftZone>().direction;
            }
            if (col.tag == "AI Speed Zone")
            {
                speedLimit = col.GetComponent<AISpeedZone>().Limit;
            }
        }
    }

    /// <summary>
    /// Leaving zones clears the drift-zone flag and lifts the speed limit.
    /// </summary>
    private void OnTriggerExit(Collider col)
    {
        if (AIControlled)
        {
            if (col.tag == "AI Drift Zone")
            {
                AIinzoneA = false;
            }
            if (col.tag == "AI Speed Zone")
            {
                speedLimit = Mathf.Infinity;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Out of Bounds" && !GameController.Anarchy)
        {
            OutOfBounds();
        }
    }

    public void ShellHit(ref Collider col)
    {
        // A shell hits once trackDelay ≤ 0.01. Someone else's shell always counts; this kart's own
        // shell counts only when it is not inPlace and trackDelay ≤ −0.25. A qualifying shell is
        // always destroyed.
        if (col.gameObject.GetComponent<shell>().trackDelay <= 0.01f && (col.gameObject.GetComponent<itemHolding>().owner != gameObject || (!col.gameObject.GetComponent<itemHolding>().inPlace && !(col.gameObject.GetComponent<shell>().trackDelay > -0.25f))))
        {
            // Non-blue shells flip the kart unless invincible and credit a different owner; blue
            // shells explode instead.
            if (col.gameObject.GetComponent<shell>().type != shell.ShellTypes.Blue)
            {
                if (!items.invincible)
                {
                    Impact(1);
                }
                if (col.gameObject.GetComponent<itemHolding>().owner != gameObject)
                {
                    col.gameObject.GetComponent<itemHolding>().owner.GetComponent<KartEffects>().CelebrateOnce(true);
                }
            }
            else
            {
                col.gameObject.GetComponent<shell>().Explode();
            }

            col.gameObject.GetComponent<shell>().DestroyWithParticles();
        }
    }


    /// <summary>
    /// Starts 1.5 s of type-1 recovery and cancels any boost and drift charge.
    /// </summary>
    public void OutOfBounds()
    {
        disabledTime = 1.5f;
        disabledType = 1;

        boostSeconds = 0f;
        driftBoostType = 0;
        driftScore = 0f;
        Driftometer = 0f;
    }

    /// <summary>
    /// Boost and drift charge are cleared even when already disabled, but the early return prevents
    /// a new hit from stacking. Type 1 gives a 2 s flip with speed quartered and a 16.25 hop, type
    /// 2 a 3 s stop with a 21 hop, and any other value a 1.2 s spin from a stop.
    /// </summary>
    public void Impact(byte type)
    {
        boostSeconds = 0f;
        driftBoostType = 0;
        driftScore = 0f;
        Driftometer = 0f;

        if (disabledTime > 0f)
        { return; }
        effects.HitOnce();

        switch (type)
        {
            case 1:
                disabledTime = 2f;
                disabledType = 3;
                _rb.angularVelocity = Vector3.zero;
                _rb.velocity = _rb.velocity / 4;
                _rb.AddForce(new Vector3(0, 16.25f, 0), ForceMode.VelocityChange);
                break;
            case 2:
                disabledTime = 3f;
                disabledType = 4;
                _rb.angularVelocity = Vector3.zero;
                _rb.velocity = Vector3.zero;
                _rb.AddForce(new Vector3(0, 21f, 0), ForceMode.VelocityChange);
                break;
            default:
                disabledTime = 1.2f;
                disabledType = 2;
                _rb.velocity = Vector3.zero;
                break;
        }

    }
}
