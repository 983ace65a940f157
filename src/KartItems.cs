/*
 * Runs one kart's item system. It turns the itemButton flag into a one-frame press, a held state
 * and a one-frame release, then spends, holds or launches the item code stored in myItem. Spawned
 * item objects go into itemInstances, and each frame Update re-derives the item code from which of
 * them still exist and stay parented to the kart. It also counts down the timers for timed items,
 * stars and lightning. Item boxes start a roulette that draws a code from a weighted pool chosen
 * by race position and game mode. Trigger and collision callbacks apply hits from other items, and
 * LoseAllItems, which another kart's item 21 calls, strips items and scatters some as pickups.
 */
using UnityEngine;

/// <summary>
/// Reads a BoxCollider, Rigidbody, KartParts, KartMovement and KartController on the same object,
/// and a KartSounds in a child, all through GetComponent.
/// </summary>
public class KartItems : MonoBehaviour
{
    private KartMovement movement;
    private KartParts kartParts;
    private KartController kc;
    private KartSounds sfx;

    [System.NonSerialized] public bool choosingItem;
    /// <summary>
    /// Current item code: 0 means no item, and the code handles values 1 to 25; during the roulette
    /// it only holds the code on show.
    /// </summary>
    public byte myItem;
    /// <summary>
    /// Seconds left in the roulette; when it reaches 0 while choosingItem is set, Update draws the
    /// real item.
    /// </summary>
    private float itemTimer = 0;
    /// <summary>
    /// Counts down with itemTimer from the same start value but is never clamped, so it goes
    /// negative after the roulette ends.
    /// </summary>
    [System.NonSerialized] public float itemDisplayTimer = 0;
    /// <summary>
    /// Seconds left for the timed items 18, 22, 24 and 25; when it reaches 0 with one of them
    /// equipped, Update ends that item.
    /// </summary>
    private float itemUseTimer = 0;
    /// <summary>
    /// Seconds of star invincibility left; set to 6.5 when a star is used or picked up.
    /// </summary>
    public float starTimer = 0;
    /// <summary>
    /// Seconds of lightning effect left; another kart's item 21 sets it to 9 minus place, and this
    /// class only counts it down.
    /// </summary>
    public float lightningLeft = 0;
    /// <summary>
    /// Recomputed every frame in Update from the rocket ride and starTimer, so a direct write lasts
    /// only until the next frame.
    /// </summary>
    public bool invincible = false;
    /// <summary>
    /// Raw button state; this class only reads it, and Update derives the press, hold and release
    /// edges from it.
    /// </summary>
    [System.NonSerialized] public bool itemButton;
    private bool itemButtonHold;
    private bool itemButtonPress;
    private bool itemButtonRelease;
    /// <summary>
    /// Direction input read at launch time: thresholds of ±0.2 for multi-item and timed launches
    /// and ±0.1 for single held items choose between the kart's -x and +x sides.
    /// </summary>
    [System.NonSerialized] public float itemDirectionAxis;
    /// <summary>
    /// Set once the item is in use (held out, orbiting, or its timer started); several checks below
    /// act only on equipped items.
    /// </summary>
    private bool itemEquipped;
    /// <summary>
    /// Item code fixed ahead of the roulette, set for Time Trials; 0 means none, and the draw
    /// consumes it.
    /// </summary>
    private byte itemPreDet;
    /// <summary>
    /// Box collider size in local units, used to place held and launched items just outside the
    /// kart.
    /// </summary>
    private Vector3 kartDimensions;
    /// <summary>
    /// Indexes 0 to 9 are read; 4 and 6 are scattered by LoseAllItems, 7 is parented to the kart
    /// for the star, and 8 carries DestroyAfterTime and a ParticleSystem.
    /// </summary>
    public GameObject[] itemPrefabs = new GameObject[10];
    /// <summary>
    /// Three slots for this kart's spawned objects: slot 0 for single held items and one-shot
    /// launches, all three for orbiting sets; the slots are cleared whenever myItem is 0.
    /// </summary>
    public GameObject[] itemInstances = new GameObject[3];

    // Use this for initialization
    void Start()
    {
        // Start runs before the first Update, so these cached references are set before any item
        // logic reads them.
        kartDimensions = GetComponent<BoxCollider>().size;
        kartParts = GetComponent<KartParts>();
        movement = GetComponent<KartMovement>();
        kc = GetComponent<KartController>();
        sfx = GetComponentInChildren<KartSounds>();
    }

    // Update is called once per frame
    void Update()
    {
        // While paused nothing advances: input edges, timers and the roulette all wait for
        // timeScale to return.
        if (Time.timeScale == 0) return;

        //item button is only press for 1 frame. This part makes it hold to stay true
        if (itemButton && !itemButtonPress && !itemButtonHold)
        {
            // Trace for a held button: the first frame sets press and hold; the second frame finds
            // press already true and clears it, so press lasts exactly one frame while hold stays
            // true until the button goes false.
            itemButtonHold = true;
            itemButtonPress = true;
        }
        else itemButtonPress = false; // reset if held for multiple frames
        if (!itemButton && !itemButtonRelease && itemButtonHold)
        {
            itemButtonHold = false;
            // Release mirrors press: it is true for the single frame after the button goes false
            // while hold was set, and the else branch clears it on the next frame.
            itemButtonRelease = true;
        }
        else itemButtonRelease = false;
        // Marks the item equipped on every release; for orbiting sets this is the step that equips
        // them after the press spawned them, and for single held items the release switch below
        // clears it again in the same frame.
        if (itemButtonRelease && myItem != 0) itemEquipped = true;
        if (myItem == 0)
        {
            // Only the references are dropped; objects already launched or detached live on by
            // themselves.
            itemInstances[0] = itemInstances[1] = itemInstances[2] = null;
            itemEquipped = false;
        }

        Quaternion faceForward = transform.rotation;
        Quaternion faceForwardCar = transform.rotation;
        // Launch speed scales with the class factor but never drops below 80; for example a factor
        // of 1.5 gives 90, while 1.0 gives 60, which is raised to 80.
        float shootSpeed = Mathf.Max(80, GameController.GetClassSpeedFactor() * 60);
        // Both rotations overwrite the copy taken from transform.rotation: faceForward looks along
        // the kart's up axis with -right as up, and faceForwardCar looks along the kart's right
        // axis; each spawn below picks one of them.
        faceForward.SetLookRotation(transform.up, -transform.right);
        faceForwardCar.SetLookRotation(transform.right, -transform.right);
        //if you have a holding item, and it no longer exists, you have no item.
        //greens, reds, bombs, bananas
        if (myItem == 1 || myItem == 5 || myItem == 9 || myItem == 13 || myItem == 14)
        {
            // Unity's null test is true for destroyed objects, so a held item that was hit or
            // removed clears the item here, before the press, hold and release code would touch
            // the slot.
            if (itemInstances[0] == null && itemEquipped)
            {
                myItem = 0;
                itemEquipped = false;
            }
        }
        //multiple green, red, blues
        if (myItem > 1 && myItem < 13 && myItem != 5 && myItem != 9 && itemEquipped)
        {
            int itemCount = 0; // how many entries we have
            for (int n = 0; n < 3; n++)
            {
                // Only instances still parented count, so a detached or destroyed one lowers the
                // count.
                if (itemInstances[n] != null && itemInstances[n].transform.parent == transform) itemCount++;
            }
            // Rebuilds the code from the group base plus the attached count: (code-1)/4*4+1 gives
            // 1, 5 or 9, so code 8 with two objects still parented becomes 5+2 = 7, and code 4
            // with three becomes 1+3 = 4.
            myItem = (byte)(((myItem - 1) / 4) * 4 + 1 + itemCount);
            // With none left the formula would give the bare group base 1, 5 or 9, a single held
            // item code, so a count of zero is handled separately.
            if (itemCount == 0)   // no items listed
            {
                myItem = 0;
                itemEquipped = false;
            }
        }
        // All three timers clamp at 0, which lets the checks below test for exactly 0.
        itemUseTimer = Mathf.Max(0, itemUseTimer - Time.deltaTime);
        starTimer = Mathf.Max(0, starTimer - Time.deltaTime);
        lightningLeft = Mathf.Max(0, lightningLeft - Time.deltaTime);
        //cancel bullet used (it stays for a moment to hit any players by accident
        if (itemUseTimer == 0)
        {
            // Fires on the first frame itemUseTimer is 0 while a timed item is still equipped,
            // ending the boost window, the rocket ride or the rapid-fire window.
            if ((myItem == 22 || myItem == 18 || myItem == 24 || myItem == 25) && itemEquipped)
            {
                //we finished with the boo
                if (myItem == 22)
                {
                    // Ends the rocket ride: the copied rocket velocity is cut to a third, spin is
                    // almost removed, and the wheels hidden during the ride come back.
                    GetComponent<Rigidbody>().velocity /= 3;
                    GetComponent<Rigidbody>().angularVelocity /= 100;
                    foreach (WheelCollider wc in kartParts.wheelColliders) wc.gameObject.SetActive(true);
                    foreach (GameObject go in kartParts.wheels) go.SetActive(true);
                }

                //this should cancel both boo and bullet
                {
                    // Runs for all four timed items, so gravity, the model and layer 10 are also
                    // restored after items 18, 24 and 25, which did not change them.
                    myItem = 0;
                    itemEquipped = false;
                    GetComponent<Rigidbody>().useGravity = true;
                    kartParts.kartModel.GetComponent<Renderer>().enabled = true;
                    gameObject.layer = 10; //Karts, can't hurt ourselves
                }
            }
        }
        //move to where we want.
        if (myItem == 22 && itemUseTimer > 0 && itemEquipped && itemInstances[0] != null)
        {
            // Each frame of the ride, the kart is snapped onto the rocket object, takes its
            // velocity, and turns toward its rotation with a lerp factor of deltaTime*15, about
            // 0.25 at 60 fps.
            transform.position = itemInstances[0].transform.position;
            transform.rotation = Quaternion.Lerp(transform.rotation, itemInstances[0].transform.rotation, Time.deltaTime * 15);
            GetComponent<Rigidbody>().velocity = itemInstances[0].GetComponent<Rigidbody>().velocity;
            GetComponent<Rigidbody>().useGravity = false;
            kartParts.kartModel.GetComponent<Renderer>().enabled = false;
            foreach (WheelCollider wc in kartParts.wheelColliders) wc.gameObject.SetActive(false);
            foreach (GameObject go in kartParts.wheels) go.SetActive(false);
            gameObject.layer = 9; //Invincible (to bullet's layer) so it doesn't hit ourselves
        }

        // Recomputed every frame from the rocket ride or any star time left; && binds tighter than
        // ||, so star time alone is enough.
        if (myItem == 22 && itemUseTimer > 0 && itemEquipped && itemInstances[0] != null ||
            starTimer > 0)
             invincible = true;
        else invincible = false;

        if (itemButtonPress)
        {
            // Each case handles the one-frame press for its item code; codes not listed do nothing
            // on press.
            switch (myItem)
            {
                case 1: //green spawn front
                case 5: //red spawn front
                case 9: //reverse red spawn front
                case 13: //banana spawn front
                case 14: //bomb spawn front
                    // Maps the code to a prefab slot: 1 uses 0, 5 and 9 share 5, 13 uses 3, and 14
                    // uses 2.
                    byte prefabID = 0;
                    if (myItem == 1) prefabID = 0;
                    else if (myItem == 5) prefabID = 5;
                    else if (myItem == 9) prefabID = 5;
                    else if (myItem == 13) prefabID = 3;
                    else if (myItem == 14) prefabID = 2;
                    // Codes 1 and 14 use the up-facing rotation, and the others use the
                    // right-facing one.
                    itemInstances[0] = Instantiate(itemPrefabs[prefabID], transform.position, (myItem == 1 || myItem == 14) ? faceForward : faceForwardCar);
                    // Codes 5 and 9 share a prefab and differ only in the shell type set here: 5
                    // gets Green and 9 gets Red.
                    if (myItem == 5) itemInstances[0].GetComponent<shell>().type = shell.ShellTypes.Green;
                    if (myItem == 9) itemInstances[0].GetComponent<shell>().type = shell.ShellTypes.Red;
                    itemInstances[0].GetComponent<itemHolding>().inPlace = true;
                    itemInstances[0].GetComponent<itemHolding>().owner = gameObject;
                    itemInstances[0].transform.parent = transform;
                    // Held items sit on the +x side, half a collider length plus 1 out and 40% of
                    // the height down; codes 13 and 14 sit 1.6 out and 20% of the height up
                    // instead.
                    itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 1, -(kartDimensions.y * 0.4f), 0);
                    if (myItem == 13 || myItem == 14) itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 1.6f, kartDimensions.y * 0.2f, 0);
                    itemEquipped = true;
                    break;
                case 2: //green back x3
                case 3:
                case 4:
                case 6: //red back x3
                case 7:
                case 8:
                case 10: //reverse red back x3
                case 11:
                case 12:
                    int ID = 0;
                    // A press with nothing equipped on a full set (4, 8 or 12) only spawns three
                    // orbiting objects and leaves the switch; the release then equips them, and
                    // each later press launches one.
                    if (!itemEquipped)
                    {
                        if (myItem == 4 || myItem == 8 || myItem == 12)
                        {
                            if (myItem == 4)
                            {
                                itemInstances[0] = Instantiate(itemPrefabs[0], transform.position, faceForward);
                                itemInstances[1] = Instantiate(itemPrefabs[0], transform.position, faceForward);
                                itemInstances[2] = Instantiate(itemPrefabs[0], transform.position, faceForward);
                            }
                            else
                            {
                                itemInstances[0] = Instantiate(itemPrefabs[5], transform.position, faceForwardCar);
                                itemInstances[1] = Instantiate(itemPrefabs[5], transform.position, faceForwardCar);
                                itemInstances[2] = Instantiate(itemPrefabs[5], transform.position, faceForwardCar);
                                if (myItem == 12)
                                {
                                    itemInstances[0].GetComponent<shell>().type = shell.ShellTypes.Red;
                                    itemInstances[1].GetComponent<shell>().type = shell.ShellTypes.Red;
                                    itemInstances[2].GetComponent<shell>().type = shell.ShellTypes.Red;
                                }
                            }
                            // Each orbiter gets its slot index as rotateID, the larger of collider
                            // x and z as radius, and the collider height as orbit height (1.2
                            // times that for code 4).
                            for (ID = 0; ID < 3; ID++)
                            {
                                itemInstances[ID].transform.parent = transform;
                                itemInstances[ID].GetComponent<itemHolding>().rotateID = ID;
                                itemInstances[ID].GetComponent<itemHolding>().rotateRadius = Mathf.Max(kartDimensions.x, kartDimensions.z);
                                itemInstances[ID].GetComponent<itemHolding>().rotateHeight = kartDimensions.y;
                                itemInstances[ID].GetComponent<itemHolding>().owner = gameObject;
                                if (myItem == 4) itemInstances[ID].GetComponent<itemHolding>().rotateHeight = kartDimensions.y * 1.2f;
                            }
                            break;
                        }
                    }
                    // Scans from slot 2 down to the first slot still parented, so launches take
                    // slot 2, then 1, then 0; after the loop ID is -1 when none is parented.
                    for (ID = 2; ID >= 0; ID--) //find first instance that exists
                        {
                            if (itemInstances[ID] != null && itemInstances[ID].transform.parent == transform) break;
                        }
                    if (ID < 0) ID = 0; // none attached, use the first slot

                    bool setBack = false;
                    itemInstances[ID].GetComponent<itemHolding>().inPlace = false;

                    // Shell codes 6 to 12 default to the -x side, codes 2 to 4 go there only when
                    // the axis is above 0.2, and an axis below -0.2 sends any code to the +x side.
                    if (itemDirectionAxis > 0.2f || myItem > 4) setBack = true; //spawn at back
                    if (itemDirectionAxis < -0.2f) setBack = false; //on reverse, spawn at front

                    if (setBack)
                    {
                        if (myItem < 5) // not a shell
                        {
                            // Non-shell throw: placed 4 past the -x end and given 36 along -right,
                            // 12 upward and the kart's own velocity, so it arcs out relative to
                            // the moving kart.
                            itemInstances[ID].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 4, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[ID].GetComponent<Rigidbody>().velocity = (-transform.right * 36) + new Vector3(0, 12, 0) + GetComponent<Rigidbody>().velocity;
                        }
                        else
                        {
                            itemInstances[ID].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 4, -(kartDimensions.y * 0.05f), 0);
                            // A shell on the -x side flies at full shootSpeed and gets place-1 as
                            // its target through SetTarget, so from place 1 the target passed is
                            // 0.
                            itemInstances[ID].GetComponent<Rigidbody>().velocity = (-transform.right * shootSpeed);
                            //homing shell stuff for shells
                            itemInstances[ID].GetComponent<shell>().nextWaypoint = movement.nextWaypoint;
                            itemInstances[ID].GetComponent<shell>().SetTarget(GetComponent<KartController>().place - 1);
                            itemInstances[ID].GetComponent<shell>().trackDelay = 0.04f; //extra shrinking on unnatural trajectories
                        }
                    }
                    else //front
                    {
                        // On the +x side, codes 2 to 4 are only repositioned and keep whatever
                        // velocity they have, while shells go at half shootSpeed along +right.
                        if (myItem < 5)
                            itemInstances[ID].transform.localPosition = new Vector3(kartDimensions.x / 2 + 4, -(kartDimensions.y * 0.4f), 0); //local position

                        else
                        {
                            itemInstances[ID].transform.localPosition = new Vector3(kartDimensions.x / 2 + 4, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[ID].GetComponent<Rigidbody>().velocity = (transform.right * (shootSpeed / 2));
                        }
                    }


                    // Clearing the parent and the slot is what the recount in the next Update
                    // sees: the count drops by one and myItem steps down, for example from 8 to 7.
                    itemInstances[ID].transform.parent = null; //detach

                    itemInstances[ID].GetComponent<itemHolding>().rotateID = -1; //stop rotation
                    itemInstances[ID] = null;
                    break;
                case 15: //mushroom
                    // Each mushroom press adds 1.5 s to any boost already running and steps the
                    // code down 17, 16, 15, then 0.
                    movement.boostSeconds = movement.boostSeconds + 1.5f;
                    myItem = 0;
                    itemEquipped = false;
                    break;
                case 16: //two mushrooms
                    movement.boostSeconds = movement.boostSeconds + 1.5f;
                    myItem = 15;
                    itemEquipped = false;
                    break;
                case 17: //3 mushrooms
                    movement.boostSeconds = movement.boostSeconds + 1.5f;
                    myItem = 16;
                    itemEquipped = false;
                    break;
                case 18: //trident stuff
                    if (!itemEquipped)
                    {
                        // The first press sets (does not add) 1.5 s of boost and opens a 7 s
                        // window; presses inside the window reset the boost to 1.5 s, and the
                        // timed-item block ends the item when the window reaches 0.
                        movement.boostSeconds = 1.5f;
                        itemUseTimer = 7;
                        itemEquipped = true;
                    }
                    else if (itemUseTimer > 0)
                    {
                        movement.boostSeconds = 1.5f;
                    }
                    break;
                case 19: //homing banana
                    // Code 19 uses the shell prefab set to the Blue type, spawned 4 units above
                    // the kart.
                    itemInstances[0] = 
                        Instantiate(itemPrefabs[5], transform.position + new Vector3(0, 4, 0), faceForwardCar);
                    itemInstances[0].GetComponent<shell>().type = shell.ShellTypes.Blue;

                    // Target search: start at place 1 and step past racers at the target place who
                    // have finished, repeating full passes until a pass finds no finished racer
                    // there or the place reaches 8.
                    int targetPlace = 1;
                    bool goodTarget = false;
                    do {
                        goodTarget = true;
                        for(int i = 0; i < GameController.totalPlayers; i++)
                            if(GameController.racer[i].car.GetComponent<KartController>().place == targetPlace && GameController.racer[i].car.GetComponent<KartController>().finished) {
                                goodTarget = false;
                                targetPlace++;
                            }
                    } while (!goodTarget && targetPlace < 8);
                    //don't target yourself or finished players
                    if (targetPlace == kc.place || !goodTarget) targetPlace = 1;

                    itemInstances[0].GetComponent<shell>().nextWaypoint = movement.nextWaypoint;
                    itemInstances[0].GetComponent<shell>().SetTarget(targetPlace);
                    // Flattening y drops any vertical part of the launch along -right; the object
                    // is never parented, and the slot is cleared so the kart keeps no hold on it.
                    itemInstances[0].GetComponent<Rigidbody>().velocity = -transform.right * shootSpeed;
                    itemInstances[0].GetComponent<Rigidbody>().velocity = new Vector3(itemInstances[0].GetComponent<Rigidbody>().velocity.x, 0, itemInstances[0].GetComponent<Rigidbody>().velocity.z);
                    itemInstances[0].GetComponent<itemHolding>().owner = gameObject; //to count me for celebration
                    itemEquipped = false;
                    myItem = 0; //banana is used
                    itemInstances[0] = null;
                    break;
                case 20: //star
                    // The star effect is parented to the kart so it follows it, and 6.5 s of
                    // starTimer keeps invincible true through the per-frame recompute.
                    GameObject go = Instantiate(itemPrefabs[7], transform.position, Quaternion.identity);
                    go.transform.parent = transform;
                    starTimer = 6.5f;
                    myItem = 0;
                    itemEquipped = false;
                    invincible = true;
                    break;
                case 21: //lightning
                    myItem = 0;
                    itemEquipped = false;
                    for (int id = 0; id < GameController.totalPlayers; id++)
                    {
                        // Every racer except this kart is visited; the invincibility check guards
                        // only the hit itself.
                        if (GameController.racer[id].car != gameObject)
                        {
                            if (!GameController.racer[id].car.GetComponent<KartItems>().invincible)
                            {
                                GameObject poof = Instantiate(itemPrefabs[8], GameController.racer[id].car.transform.position, Quaternion.identity); //explosion
                                // Better places get longer effects: place 1 gives 8.5 s of effect
                                // and 8 s of lightningLeft, and place 8 gives 1.5 s and 1 s.
                                poof.GetComponent<DestroyAfterTime>().timeBeforeDestrucion = 9.5f - GameController.racer[id].car.GetComponent<KartController>().place; //better placements last less lightning effect
                                poof.transform.parent = GameController.racer[id].car.transform;
                                GameController.racer[id].car.GetComponent<KartItems>().lightningLeft = 9 - GameController.racer[id].car.GetComponent<KartController>().place; //scale for how much time to be delayed for
                                // Speed is cut to a tenth, then that kart's held items are
                                // stripped through its LoseAllItems before Impact(0) is applied.
                                GameController.racer[id].car.GetComponent<Rigidbody>().velocity = GameController.racer[id].car.GetComponent<Rigidbody>().velocity * 0.1f;
                                GameController.racer[id].car.GetComponent<KartItems>().LoseAllItems();
                                GameController.racer[id].car.GetComponent<KartMovement>().Impact(0); //lightning faster than shrink
                            }
                            // This spawn happens for every other racer, hit or not, 100 units
                            // above it and with the prefab's own rotation.
                            Instantiate(itemPrefabs[9], GameController.racer[id].car.transform.position + new Vector3(0, 100, 0), itemPrefabs[9].transform.rotation);
                        }
                    }
                    // The sound plays once per use, after all racers have been processed.
                    sfx.UseEel();
                    break;
                case 22: // boo
                    if (!itemEquipped)
                    {
                        // Only the first press acts: it launches the rocket 3 units above the kart
                        // at shootSpeed/1.2 flattened to the ground plane (66.7 at a shootSpeed of
                        // 80), aims it at the kart's next waypoint, and starts 6.2 s of riding.
                        itemInstances[0] = Instantiate(itemPrefabs[1], transform.position + new Vector3(0, 3, 0), transform.rotation);
                        itemInstances[0].GetComponent<Rigidbody>().velocity = (-transform.right * (shootSpeed / 1.2f));
                        itemInstances[0].GetComponent<Rigidbody>().velocity = new Vector3(itemInstances[0].GetComponent<Rigidbody>().velocity.x, 0, itemInstances[0].GetComponent<Rigidbody>().velocity.z);
                        itemInstances[0].GetComponent<ItemRocket>().nextWaypoint = movement.nextWaypoint;
                        itemInstances[0].GetComponent<ItemRocket>().headingTo = movement.nextWaypoint.transform.position;
                        itemUseTimer = 6.2f;
                        itemEquipped = true;
                    }
                    break;
                case 23:
                    // Fires one blue shell per place ahead, with targets from 1 up to place-1; at
                    // place 4 that is three shells for places 1, 2 and 3, and at place 1 none,
                    // though the item is still used up.
                    for (int id = 1; id < kc.place; id++) //shoot at who you beat in order (who's left)
                    {
                        itemInstances[0] = Instantiate(itemPrefabs[5], transform.position + new Vector3(0, 4, 0), faceForwardCar);
                        itemInstances[0].GetComponent<shell>().type = shell.ShellTypes.Blue;
                        itemInstances[0].GetComponent<shell>().nextWaypoint = movement.nextWaypoint;
                        itemInstances[0].GetComponent<shell>().SetTarget(id);
                        itemInstances[0].GetComponent<Rigidbody>().velocity = -transform.right * shootSpeed;
                        itemInstances[0].GetComponent<Rigidbody>().velocity = new Vector3(itemInstances[0].GetComponent<Rigidbody>().velocity.x, 0, itemInstances[0].GetComponent<Rigidbody>().velocity.z);
                        itemInstances[0].GetComponent<itemHolding>().owner = gameObject; //to count me for celebration
                    }
                    itemEquipped = false;
                    myItem = 0; //all shells are shot
                    itemInstances[0] = null;
                    break;
                case 24: //bullet
                    if (!itemEquipped)
                    {
                        // The first press opens a 10 s window; that press and every later press
                        // inside it each fire a shell and take 0.4 s off the window, on top of the
                        // normal countdown.
                        itemUseTimer = 10;
                        itemEquipped = true;
                    }
                    if (itemUseTimer > 0 && itemEquipped)
                    {
                        // An axis above -0.2 sends a homing shell from the -x side at full speed;
                        // a lower axis sends it from the +x side at half speed with no target set.
                        bool sameDirection = itemDirectionAxis > -0.2f; // same or opposite direction
                        itemInstances[0] = Instantiate(itemPrefabs[5], transform.position, faceForwardCar);
                        // About 10% of shots are the Red type and the rest Green.
                        itemInstances[0].GetComponent<shell>().type = Random.value < 0.1f ? shell.ShellTypes.Red : shell.ShellTypes.Green;
                        itemInstances[0].GetComponent<itemHolding>().owner = gameObject;
                        // Parenting first lets localPosition place the shell relative to the kart;
                        // clearing the parent afterwards leaves it at that world spot with its
                        // velocity.
                        itemInstances[0].transform.parent = transform;
                        itemUseTimer -= 0.4f;
                        if (sameDirection)
                        {
                            itemInstances[0].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 4, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (-transform.right * shootSpeed);
                            itemInstances[0].GetComponent<shell>().nextWaypoint = movement.nextWaypoint;
                            itemInstances[0].GetComponent<shell>().SetTarget(GetComponent<KartController>().place - 1);
                            itemInstances[0].GetComponent<shell>().trackDelay = 0.04f; //extra shrinking on unnatural trajectories
                        }
                        else
                        {
                            itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 4, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (transform.right * (shootSpeed / 2));
                        }
                        itemInstances[0].transform.parent = null;
                    }
                    break;
                case 25: //reverse bullet
                    if (!itemEquipped)
                    {
                        itemUseTimer = 10;
                        itemEquipped = true;
                    }
                    if (itemUseTimer > 0 && itemEquipped)
                    {
                        // Same window rules as code 24 but with prefab 2: above -0.2 it is thrown
                        // in an arc with the kart's velocity added, otherwise it is placed on the
                        // +x side at rest.
                        bool throwBack = itemDirectionAxis > -0.2f; // throw back or drop in front
                        itemInstances[0] = Instantiate(itemPrefabs[2], transform.position, faceForwardCar);
                        itemInstances[0].GetComponent<itemHolding>().owner = gameObject;
                        itemInstances[0].transform.parent = transform;
                        itemUseTimer -= 0.4f;
                        if (throwBack)
                        {
                            itemInstances[0].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 4, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (-transform.right * 46) + new Vector3(0, 16, 0) + GetComponent<Rigidbody>().velocity;
                        }
                        else
                        {
                            itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 4, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = Vector3.zero;
                        }
                        itemInstances[0].transform.parent = null;
                    }
                    break;
                }
        }
        if (itemButtonHold)
        {
            switch (myItem)
            {
                case 13: //banana spawn front
                case 14: //bomb spawn front
                case 1: //green spawn front
                case 5: //red spawn front
                case 9: //reverse red spawn front
                    // While the button is held, the item is set back every frame to its held place
                    // and rotation so it follows the kart exactly.
                    if (myItem == 1 || myItem == 14) itemInstances[0].transform.rotation = faceForward;
                    else itemInstances[0].transform.rotation = faceForwardCar;
                    itemInstances[0].GetComponent<itemHolding>().inPlace = true;
                    itemInstances[0].transform.parent = transform;
                    itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 1, -(kartDimensions.y * 0.4f), 0);
                    if (myItem == 13 || myItem == 14) itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 1.6f, kartDimensions.y * 0.2f, 0);
                    break;
            }
        }
        if (itemButtonRelease)
        {
            bool setBack = false;
            switch (myItem)
            {
                case 13: //banana spawn front
                case 14: //bomb spawn front
                case 1: //green spawn front
                case 5: //red spawn front
                case 9: //reverse red spawn front
                    itemEquipped = false;
                    itemInstances[0].GetComponent<itemHolding>().inPlace = false;
                    // Codes 5, 9 and 14 default to the -x side, 1 and 13 go there only when the
                    // axis is above 0.1, and below -0.1 every code goes to the +x side.
                    if (itemDirectionAxis > 0.1f || myItem == 5 || myItem == 9|| myItem == 14) setBack = true; //spawn at back
                    if (itemDirectionAxis < -0.1f) setBack = false; //on reverse, spawn at front

                    if (setBack)
                    {
                        if (myItem == 1) //throws
                        {
                            // Code 1 is thrown in an arc from 3 past the -x end with 36 along
                            // -right, 12 up and the kart's velocity; codes 13 and 14 below use a
                            // stronger 46 and 16.
                            itemInstances[0].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 3, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (-transform.right * 36) + new Vector3(0, 12, 0) + GetComponent<Rigidbody>().velocity;
                        }
                        else if (myItem == 13 || myItem == 14) //throws
                        {
                            itemInstances[0].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 3, kartDimensions.y * 0.2f, 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (-transform.right * 46) + new Vector3(0, 16, 0) + GetComponent<Rigidbody>().velocity;
                        }
                        else if (myItem == 5 || myItem == 9) //drops
                        {
                            // Shells leave from 2 past the -x end at full shootSpeed, with
                            // kc.place-1 passed as their homing target.
                            itemInstances[0].transform.localPosition = new Vector3(-(kartDimensions.x / 2) - 2, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (-transform.right * shootSpeed);
                            //homing shell stuff
                            itemInstances[0].GetComponent<shell>().nextWaypoint = movement.nextWaypoint;
                            itemInstances[0].GetComponent<shell>().SetTarget(kc.place - 1);
                            itemInstances[0].GetComponent<shell>().trackDelay = 0.04f; //extra shrinking on unnatural trajectories
                        }

                    }
                    else //front
                    {
                        // On the +x side only shells get a new position and speed; codes 1, 13 and
                        // 14 are released where they were held, with their current velocity.
                        if (myItem == 5 || myItem == 9 ) //red shells. do some shooting.
                        {
                            itemInstances[0].transform.localPosition = new Vector3(kartDimensions.x / 2 + 2, -(kartDimensions.y * 0.05f), 0);
                            itemInstances[0].GetComponent<Rigidbody>().velocity = (transform.right * (shootSpeed / 2));
                        }
                    }

                    // Once released the object is on its own: its parent and slot are cleared and
                    // the item is used up.
                    itemInstances[0].transform.parent = null;
                    myItem = 0; //spawned, empty item box
                    itemEquipped = false;
                    itemInstances[0] = null;
                    break;
            }
        }


        // itemTimer counts down the roulette; at 0 it is pinned there and, if a roulette was
        // running, the real item is drawn once.
        itemTimer -= Time.deltaTime;
        itemDisplayTimer -= Time.deltaTime;
        if (itemTimer <= 0)
        {
            itemTimer = 0;
            if (choosingItem)
            {
                // choosingItem is cleared at once so the draw runs a single time per box.
                choosingItem = false;
                sfx.ItemBoxGet();
                // This buffer is replaced by one of the pools below on every path before it is
                // read.
                byte[] fromItemPool = new byte[20];	// item list that we will draw from

                // Maps place onto the 8-row table by place*(2.3333 - players/6): with 8 players
                // the factor is 1, so ItemPlace equals place; with 4 it is 1.667, so place 2 gives
                // 3 and place 4 gives 7; with 2 it is 2, so place 2 gives 4.
                byte ItemPlace = (byte)(Mathf.Round(kc.place * ((-1.0f / 6.0f) * GameController.totalPlayers + 2.33333334f))); //get formulaic ratio between player count and place. with 1.0 for those totals that are not divisible
                // First place always uses the first table, whatever the factor.
                if (kc.place == 1) ItemPlace = 1;

                do
                {

                switch (ItemPlace)
                {
                    // ItemPlace values outside 1 to 8, such as 0 from very large player counts,
                    // fall to the case 1 pool.
                    default:
                    case 1: //how to get 1st place items
                        fromItemPool = new byte[] {
                            1,1,1,1,1, //5/20
                            4,4,4, //3/20
                            5,5,5,5,5, // 5/20
                            8,8, //2/20
                            9, //1/20
                            13,13,13,13, //4/20
                        };
                        break;
                    case 2: //how to get 2nd place items
                        // Most pools hold 20 entries, so each copy of a code is a 5% chance.
                        fromItemPool = new byte[] {
                            1,1,4,4,5,5,8,8,8,9,9,9,9,12,13,14,15,15,15,17,
                        };
                        break;
                    case 3: //how to get 3rd place items
                        fromItemPool = new byte[] {
                            4,5,5,8,8,8,9,9,9,9,9,12,12,14,15,15,15,15,17,19,
                        };
                        break;
                    case 4: //how to get 4th place items
                        fromItemPool = new byte[] {
                            4,5,8,8,8,9,9,9,9,9,12,12,14,15,15,17,17,17,19,19,
                        };
                        break;
                    case 5: //how to get 5th place items
                        fromItemPool = new byte[] {
                            5,8,8,8,9,9,9,9,9,12,12,14,15,17,17,17,19,19,19,20,
                        };
                        break;
                    case 6: //how to get 6th place items
                        fromItemPool = new byte[] {
                            8,8,9,9,9,9,12,12,12,14,15,17,17,17,18,19,19,20,20,20,
                        };
                        break;
                    case 7: //how to get 7th place items
                        fromItemPool = new byte[] {
                            8,9,9,12,12,12,17,17,17,17,18,18,18,19,20,20,20,21,22,22,
                        };
                        break;
                    case 8: //how to get last place
                        fromItemPool = new byte[] {
                            12,17,17,17,17,18,18,18,18,20,20,20,20,21,21,22,22,22,22,22,
                        };
                        break;
                    }

                    // The mode checks run in order and each later match replaces the pool, so
                    // Anarchy with Crazy or Random ends on the last pool whatever came before.
                    if (GameController.ItemMode == GameController.ItemModes.Boring)
                    {
                        switch (ItemPlace)
                        {
                            default:
                            case 1:
                            case 2:
                                fromItemPool = new byte[] {
                                    1,1,1,1,1, //5/20
                                    4,4,4, //3/20
                                    5,5,5,5,5, // 5/20
                                    8,8, //2/20
                                    9, //1/20
                                    13,13,13,13, //4/20
                                    };
                                break;
                            case 3:
                            case 4:
                                fromItemPool = new byte[] {
                                    1,4,4,5,5,8,8,8,9,9,9,9,9,9,9,13,14,15,15,15
                                    };
                                break;
                            case 5:
                            case 6:
                                fromItemPool = new byte[] {
                                    4,5,5,8,8,8,9,9,9,9,9,9,14,14,15,15,15,15,17,19
                                    };
                                break;
                            case 7:
                            case 8:
                                fromItemPool = new byte[] {
                                    8,8,9,9,9,12,12,12,12,14,14,17,17,17,18,19,19,20,20,20,
                                    };
                                break;
                            }
                    }
                    // Crazy uses these pools, and so does Anarchy on top of Boring, which replaces
                    // the Boring pool set just above.
                    if (GameController.ItemMode == GameController.ItemModes.Crazy ||
                        (GameController.Anarchy && GameController.ItemMode == GameController.ItemModes.Boring))
                    {
                        switch (ItemPlace)
                        {
                            default:
                            case 1:
                            case 2:
                                fromItemPool = new byte[] {
                                    4,5,5,8,8,8,9,9,9,9,9,12,14,14,15,15,15,15,17,19
                                    };
                                break;
                            case 3:
                            case 4:
                                fromItemPool = new byte[] {
                                    8,8,8,9,9,9,12,12,12,14,14,15,17,17,17,19,19,19,20,20
                                    };
                                break;
                            case 5:
                            case 6:
                                fromItemPool = new byte[] {
                                    8,9,9,9,12,12,12,17,17,17,18,18,19,20,20,20,21,22,22,23,
                                    };
                                break;
                            case 7:
                            case 8:
                                fromItemPool = new byte[] {
                                    12,17,17,17,17,18,18,18,18,20,20,20,21,21,21,22,22,22,22,23,
                                    };
                                break;
                        }
                    }
                    if (GameController.ItemMode == GameController.ItemModes.Random ||
                        (GameController.Anarchy && GameController.ItemMode == GameController.ItemModes.Normal))
                    {
                        // This 47-entry pool includes 0, so a draw can leave the kart with no
                        // item; it serves Random mode and Anarchy on Normal.
                        fromItemPool = new byte[] {
                            0,
                            1,1,1,4,4,4,5,5,5,8,8,8,9,9,9,12,12,12,13,13,13,14,14,14,15,15,15,17,17,17,
                            18,18,18,19,19,19,20,20,20,21,21,22,22,23,24,25,
                        };
                    }

                    if(GameController.Anarchy)
                    {
                        if(GameController.ItemMode == GameController.ItemModes.Crazy
                        || GameController.ItemMode == GameController.ItemModes.Random)
                        {
                            // 19 entries with 22 listed twice, so each code is about a 5.3% chance
                            // and 22 about 10.5%.
                            fromItemPool = new byte[] {
                                1,4,5,8,9,12,13,14,15,17,18,19,20,21,22,22,23,24,25,
                            };
                        }
                    }

                    // Random.Range with ints excludes the upper bound, so every index of the pool
                    // is equally likely.
                    myItem = fromItemPool[Random.Range(0, fromItemPool.Length)];

                    // In Crazy mode without Anarchy, a drawn 8 or 9 becomes 24 with a 7% chance,
                    // and a drawn 14 becomes 25 with the same chance.
                    if (myItem == 8 || myItem == 9) //maybe reverse big missile
                    {
                        if (Random.value < 0.07f && GameController.ItemMode == GameController.ItemModes.Crazy && !GameController.Anarchy) myItem = 24;
                    }

                    if (myItem == 14 && Random.value < 0.07f && GameController.ItemMode == GameController.ItemModes.Crazy && !GameController.Anarchy) //maybe reverse Boo
                        myItem = 25;

                    // A predetermined code overrides the draw and is consumed, so the next box
                    // rolls normally.
                    if (itemPreDet > 0) //predetermine item after picking a good item
                    {
                        myItem = itemPreDet;
                        itemPreDet = 0;
                    }
                } while (myItem < 0 || myItem > 25);
            }
        }
        else if (choosingItem && Time.renderedFrameCount % 5 == 0)
            myItem = (byte)Random.Range(1, 22);
    }

    void OnTriggerEnter(Collider col)
    {
        // Objects tagged Items that are still parented to this kart, meaning held or orbiting
        // ones, are ignored; once detached, even this kart's own items can hit it.
        if (col.gameObject.tag == "Items" && col.gameObject.transform.parent != transform) //so you don't hit yourself with your own items
        {
            if (col.gameObject.GetComponent<shell>() != null)
            {
                // Shell hits go to KartMovement.ShellHit whatever the invincible flag says.
                movement.ShellHit(ref col);
            }
            // Bananas are recognised by object name, with or without the (Clone) suffix that Unity
            // adds to instantiated copies.
            if (col.gameObject.name == "item_bananaPrefab(Clone)" || col.gameObject.name == "item_bananaPrefab")
            {
                Destroy(col.gameObject); //we don't need that banana anymore
                // Destroy takes effect at the end of the frame, so the owner can still be read
                // after the call; the owner celebrates only when it is another kart.
                if (col.gameObject.GetComponent<itemHolding>().owner != gameObject) col.gameObject.GetComponent<itemHolding>().owner.GetComponent<KartEffects>().CelebrateOnce(true);
                if (invincible == false)
                    movement.Impact(0); //stun
            }
        }
        if (col.tag == "Item Box") //get an item box
        {
            // The box is destroyed even when the kart already holds an item; only an empty kart
            // starts the 2.5 s roulette.
            col.gameObject.GetComponent<itemBox>().DestroyWithParticles();
            if (myItem == 0)
            {
                sfx.ItemBoxHit();
                sfx.ItemBoxLoop();
                itemEquipped = false;
                itemTimer = itemDisplayTimer = 2.5f;
                choosingItem = true;
                if (GameController.GameMode == GameController.GameModes.TimeTrials)
                {
                    // In Time Trials the item is chosen from the box position and the lap, not
                    // from Random. For example, a coordinate sum of 12.3 on lap 2 gives |24.6 %
                    // 10| = 4.6, floor 4, which picks timeTrialItems[4] = 15.
                    float r = (col.transform.position.x + col.transform.position.y + col.transform.position.z) * kc.highestLap;
                    int idx = Mathf.FloorToInt(Mathf.Abs(r % 10));
                    byte[] timeTrialItems = { 15, 15, 15, 15, 15, 17, 17, 18, 20, 20 };
                    itemPreDet = timeTrialItems[idx];
                    itemTimer = itemDisplayTimer = 0.5f; // shorter animation
                }
            }
        }
    }

    /// <summary>
    /// Handles the same item hits for solid contacts, plus the fake box, strawberry and star
    /// pickups that only this handler checks.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Items" && col.gameObject.transform.parent != transform) //so you don't hit yourself with your own items
        {
            if (col.gameObject.GetComponent<shell>() != null)
            {
                 // ShellHit takes a Collider by ref, so the contact's collider is copied into a
                 // local first.
                 Collider col2 = col.collider;
                movement.ShellHit(ref col2);
            }
            if (col.gameObject.name == "item_bananaPrefab(Clone)" || col.gameObject.name == "item_bananaPrefab")
            {
                Destroy(col.gameObject); //we don't need that banana anymore
                if(col.gameObject.GetComponent<itemHolding>().owner != gameObject) col.gameObject.GetComponent<itemHolding>().owner.GetComponent<KartEffects>().CelebrateOnce(true);
                if (invincible == false)
                    movement.Impact(0); //stun

            }
            if (col.gameObject.name == "item_fakeItemBox(Clone)" || col.gameObject.name == "item_fakeItemBox")
            {
                Destroy(col.gameObject); //destroy box
                // The fake box leaves a red burst parented to the kart for 2.2 s, credits another
                // kart as owner, and calls Impact(1) unless the kart is invincible.
                GameObject go = Instantiate(itemPrefabs[8], transform.position, Quaternion.identity); //poof particles
                go.GetComponent<DestroyAfterTime>().timeBeforeDestrucion = 2.2f;
                go.transform.parent = transform;
                var main = go.GetComponent<ParticleSystem>().main;
                main.startColor = Color.red;
                if (col.gameObject.GetComponent<itemHolding>().owner != gameObject) col.gameObject.GetComponent<itemHolding>().owner.GetComponent<KartEffects>().CelebrateOnce(true);
                if (invincible == false)
                    movement.Impact(1); //shrink!
            }
            if (col.gameObject.name == "item_strawberryPrefab(Clone)" || col.gameObject.name == "item_strawberryPrefab")
            {
                Destroy(col.gameObject); //destroy strawberry
                // Strawberries add 1.5 s of boost with no owner or invincibility check.
                movement.boostSeconds = movement.boostSeconds + 1.5f;
            }
            if (col.gameObject.name == "item_starPrefab(Clone)" || col.gameObject.name == "item_starPrefab")
            {
                Destroy(col.gameObject); //destroy star
                // A star pickup gives the same 6.5 s star as using item 20, without touching
                // myItem.
                GameObject go = Instantiate(itemPrefabs[7], transform.position, Quaternion.identity);
                go.transform.parent = transform;
                starTimer = 6.5f;
                invincible = true;
            }
        }
    }

    public void LoseAllItems()//remove access to held items. Does not remove invincibility.
    {
        // Skipped while a star runs or the rocket ride is active, the same cases that make the
        // kart invincible.
        if (starTimer > 0 || (myItem == 22 && itemUseTimer > 0 && itemEquipped)) return;
        // While the roulette spins, myItem is only the value on show, so nothing is dropped.
        if (choosingItem) { sfx.ItemBoxGet(); myItem = 0; }
        // With choosingItem false and itemTimer at 0, the next Update draws nothing.
        choosingItem=false;
        itemTimer = 0;
        for (int i = 0; i < 3; i++)
            if (itemInstances[i] != null) //detach all green/reds
            {
                // The slot references are kept, but with the parent cleared the recount no longer
                // counts them, and the next Update with myItem at 0 drops them.
                itemInstances[i].transform.parent = null;
                // so they can be spawned outside the kart, directly
                if (itemInstances[i].GetComponent<itemHolding>() != null)
                {
                    // rotateID -1 and inPlace false release orbiting and held objects from the
                    // kart.
                    itemInstances[i].GetComponent<itemHolding>().rotateID = -1;
                    itemInstances[i].GetComponent<itemHolding>().inPlace = false;
                }
            }

        //spin, with random rotations
        float[] angles = { Random.Range(0, 6.28f), Random.Range(0, 6.28f), Random.Range(0, 6.28f) };
        // Three angles from 0 to 6.28 radians give points on a circle of radius 6 around the kart
        // in the world XZ plane, one point per scattered pickup.
        Vector2[] offsets = { new Vector2(Mathf.Cos(angles[0]), Mathf.Sin(angles[0])) * 6.0f,
                              new Vector2(Mathf.Cos(angles[1]), Mathf.Sin(angles[1])) * 6.0f,
                              new Vector2(Mathf.Cos(angles[2]), Mathf.Sin(angles[2])) * 6.0f};
        // Only mushroom codes 15 to 17 and star code 20 leave pickups behind; every other code is
        // simply cleared.
        switch (myItem)
        {
            case 15: //1 mushroom
                Instantiate(itemPrefabs[4], transform.position + new Vector3(offsets[0].x, 0, offsets[0].y), transform.rotation * itemPrefabs[4].transform.rotation);
                break;
            case 16: //2 mushrooms
                Instantiate(itemPrefabs[4], transform.position + new Vector3(offsets[0].x, 0, offsets[0].y), transform.rotation * itemPrefabs[4].transform.rotation);
                Instantiate(itemPrefabs[4], transform.position + new Vector3(offsets[1].x, 0, offsets[1].y), transform.rotation * itemPrefabs[4].transform.rotation);
                break;
            case 17: //3 mushrooms
                Instantiate(itemPrefabs[4], transform.position + new Vector3(offsets[0].x, 0, offsets[0].y), transform.rotation * itemPrefabs[4].transform.rotation);
                Instantiate(itemPrefabs[4], transform.position + new Vector3(offsets[1].x, 0, offsets[1].y), transform.rotation * itemPrefabs[4].transform.rotation);
                Instantiate(itemPrefabs[4], transform.position + new Vector3(offsets[2].x, 0, offsets[2].y), transform.rotation * itemPrefabs[4].transform.rotation);
                break;
            case 20: //star
                Instantiate(itemPrefabs[6], transform.position + new Vector3(offsets[0].x, 0, offsets[0].y), transform.rotation * itemPrefabs[6].transform.rotation);
                break;
        }
        // myItem is cleared last because the switch above reads it to decide what to scatter.
        myItem = 0; //remove item
    }
}
