/*
 * Exercises the item system in races started by Game.Race: item boxes, the roulette that picks an
 * item, and the use of each item kind. Checks are made through fields of KartItems, KartMovement,
 * the shell component and the kart sounds. Game.Trigger and SendMessage stand in for physics
 * contacts, and Host.Run or Host.Frame advance time so that the components' updates run. Items are
 * handed out by writing KartItems.myItem directly and used by tapping LeftShift for racer 0. Each
 * Game.Race restarts the game, so no state carries over from an earlier test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    /// <summary>
    /// Reads the kart of the current race through GameController.racer, so it is valid only after
    /// Game.Race has built the karts.
    /// </summary>
    static KartItems Items(int racer) => GameController.racer[racer].car.GetComponent<KartItems>();
    /// <summary>
    /// Unity names each instantiated prefab with a "(Clone)" suffix. This returns null when no such
    /// item exists, which is how tests see an item not yet spawned or already gone.
    /// </summary>
    static GameObject Find(string prefabName) => GameObject.FindGameObjectsWithTag("Items").FirstOrDefault(g => g.name == prefabName + "(Clone)");

    [Fact]
    public void ItemBoxesSpawnRotateRespawnAndGiveAnItemByPlace()
    {
        GameObject kart = Game.Race();
        // Crossing checkpoints 0 and 1 first gives the kart race progress before it reaches the
        // box.
        Game.Trigger(kart, GameObject.Find("Checkpoint 0"));
        Game.Trigger(kart, GameObject.Find("Checkpoint 1"));
        GameObject box = GameObject.FindGameObjectWithTag("Item Box");
        Transform spinning = box.GetComponent<itemBox>().objectsToRotate[1].transform;
        float before = spinning.eulerAngles.y;
        // One frame later the second rotating part has turned by about 2 degrees.
        Host.Frame();
        Assert.InRange(spinning.eulerAngles.y - before, 1.9f, 2.1f);

        // A destroyed Unity object compares equal to null through Unity's overloaded ==. That is
        // why box == null is used here, since Assert.Null would not see it.
        Game.Trigger(kart, box);
        Host.Frame();
        Assert.True(box == null);
        KartItems items = kart.GetComponent<KartItems>();
        AudioSource sfx = kart.GetComponentInChildren<KartSounds>().GetComponent<AudioSource>();
        Assert.True(items.choosingItem);
        Assert.Equal("item box hit", sfx.lastOneShot.name);
        Assert.Equal("item box loop", sfx.clip.name);
        // After 2.6 seconds the roulette has ended and the done clip has played.
        Host.Run(2.6f);
        Assert.False(items.choosingItem);
        Assert.Equal("item box done", sfx.lastOneShot.name);
        Assert.Equal(1, GameController.racer[0].place);
        Assert.Contains(items.myItem, new byte[] { 1, 4, 5, 8, 9, 13 });   // the pool of first place
        // About 7.1 seconds after the hit, a box with the same tag is back on the track.
        Host.Run(4.5f);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Item Box"));
    }

    [Fact]
    public void NoItemBoxesInTimeTrialsOrWithItemsOff()
    {
        // Setup runs after the fresh start and before the mode is applied, so each of the three
        // races sees only its own setting.
        Game.Race(GameController.GameModes.TimeTrials, seconds: 3);
        Assert.Null(GameObject.FindGameObjectWithTag("Item Box"));
        Game.Race(seconds: 3, setup: () => GameController.ItemMode = GameController.ItemModes.None);
        Assert.Null(GameObject.FindGameObjectWithTag("Item Box"));
        // Anarchy class brings boxes back even in Time Trials, which the next test relies on.
        Game.Race(GameController.GameModes.TimeTrials, seconds: 3, setup: () => GameController.RaceClass = GameController.Classes.Anarchy);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Item Box"));
    }

    [Fact]
    public void TimeTrialItemBoxesGiveAnItemFromThePlaceOfTheBox()
    {
        GameObject kart = Game.Race(GameController.GameModes.TimeTrials, setup: () => GameController.RaceClass = GameController.Classes.Anarchy);
        // Starting from 0, the empty hand that a thrown item also leaves, makes the item handed
        // out by the box visible.
        kart.GetComponent<KartItems>().myItem = 0;
        Game.Trigger(kart, GameObject.Find("Checkpoint 0"));
        Game.Trigger(kart, GameObject.FindGameObjectWithTag("Item Box"));
        Host.Run(0.6f);
        Assert.Equal(15, kart.GetComponent<KartItems>().myItem);   // (50 + 2) * lap 1 gives 2 % 10 = 2
    }

    [Fact]
    public void AMushroomBoostsAndSmokesTheExhaust()
    {
        GameObject kart = Game.Race();
        // One tap uses one charge, so item 17 drops to 16.
        Items(0).myItem = 17;
        Game.Tap(KeyCode.LeftShift);
        Assert.Equal(16, Items(0).myItem);
        KartMovement movement = kart.GetComponent<KartMovement>();
        // The tap itself runs 0.12 seconds of frames, so the remaining boost time is read after
        // part of it has already run down.
        Assert.InRange(movement.boostSeconds, 1.3f, 1.5f);
        exhaustSmokeEffect exhaust = kart.GetComponent<KartParts>().exhaustParticleEffect[0].GetComponent<exhaustSmokeEffect>();
        Assert.True(exhaust.activated);
        // The smoke subemitter emits at a constant 25 while the boost lasts, and 1.5 seconds later
        // the effect is off.
        Assert.Equal(25, exhaust.subemitter.emission.rateOverTime.constant);
        Host.Run(1.5f);
        Assert.False(exhaust.activated);
    }

    [Fact]
    public void AGreenShellIsHeldThrownAndHitsAnotherKartAndItsOwnerCelebrates()
    {
        GameObject kart = Game.Race();
        Items(0).myItem = 1;
        // While the key is held, the shell stays parented to the kart. Releasing throws it, which
        // clears the parent and empties the hand.
        Input.SetKey(KeyCode.LeftShift, true);
        Host.Run(0.1f);
        GameObject shellObj = Find("item_shellPrefab");
        Assert.Equal(kart.transform, shellObj.transform.parent);
        Assert.True(shellObj.GetComponent<itemHolding>().inPlace);
        Input.SetKey(KeyCode.LeftShift, false);
        Host.Run(0.1f);
        Assert.Null(shellObj.transform.parent);
        Assert.Equal(0, Items(0).myItem);

        GameObject victim = GameController.racer[1].car;
        // The hit goes straight to the victim's trigger handler, and one frame later it has taken
        // effect.
        Game.Trigger(victim, shellObj);
        Host.Frame();
        // The tests expect a different disabledType for each hit: 3 for a shell, 2 for a banana
        // and 4 for an explosion.
        Assert.Equal(3, victim.GetComponent<KartMovement>().disabledType);
        Assert.True(shellObj == null);
        // The Animator triggers show the owner celebrating and the victim hurt, and the victim
        // must not celebrate.
        Assert.True(kart.GetComponent<KartParts>().character.GetComponent<Animator>().GetTrigger("CelebrateT"));
        Assert.True(victim.GetComponent<KartParts>().character.GetComponent<Animator>().GetTrigger("OuchT"));
        Assert.False(victim.GetComponent<KartParts>().character.GetComponent<Animator>().GetTrigger("CelebrateT"));
    }

    [Fact]
    public void ARedShellHomesAlongTheWaypoints()
    {
        GameObject kart = Game.Race();
        Items(0).myItem = 9;
        Game.Tap(KeyCode.LeftShift);
        shell red = Find("item_shellPrefab").GetComponent<shell>();
        Assert.Equal(shell.ShellTypes.Red, red.type);
        // The red shell locks on to the kart in place 7.
        Assert.Equal(GameController.racer.First(r => r.place == 7).car, red.target);
        Assert.Equal("Waypoint 0", red.nextWaypoint.name);
        // Touching waypoint 0 advances nextWaypoint. The velocity must then point at waypoint 1
        // with a dot product above 0.99, which is within about 8 degrees.
        red.SendMessage("OnTriggerStay", GameObject.Find("Waypoint 0").GetComponent<Collider>());
        Host.Run(0.1f);
        Assert.Equal("Waypoint 1", red.nextWaypoint.name);
        Vector3 toWaypoint = (GameObject.Find("Waypoint 1").transform.position - red.transform.position).normalized;
        Assert.True(Vector3.Dot(red.GetComponent<Rigidbody>().velocity.normalized, toWaypoint) > 0.99f);
    }

    [Fact]
    public void ABlueShellFliesAtTheLeader()
    {
        GameObject kart = Game.Race();
        Items(0).myItem = 19;
        Game.Tap(KeyCode.LeftShift);
        // The blue shell is found by its component rather than by prefab name.
        shell blue = GameObject.FindGameObjectsWithTag("Items").Select(g => g.GetComponent<shell>()).First(s => s != null);
        Assert.Equal(shell.ShellTypes.Blue, blue.type);
        Assert.Equal(GameController.racer.First(r => r.place == 1).car, blue.target);
        // The speed is the larger of 160 and the class speed factor times 100, compared to one
        // decimal place. A factor of 1.5 gives 160, and a factor of 2 gives 200.
        Assert.Equal(Mathf.Max(160, GameController.GetClassSpeedFactor() * 100), blue.GetComponent<Rigidbody>().velocity.magnitude, 1);
        Assert.Equal(0, Items(0).myItem);
    }

    [Fact]
    public void ABananaStunsAndABombExplodesAfterItsFuse()
    {
        GameObject kart = Game.Race();
        GameObject victim = GameController.racer[1].car;
        victim.GetComponent<KartMovement>().AIControlled = false;   // a stationary CPU would be put back on the track
        Items(0).myItem = 13;
        Game.Tap(KeyCode.LeftShift);
        GameObject banana = Find("item_bananaPrefab");
        Game.Trigger(victim, banana);
        Host.Frame();
        Assert.Equal(2, victim.GetComponent<KartMovement>().disabledType);
        Assert.True(banana == null);

        Host.Run(3);
        // Racer 1 holds item 17 so the explosion can be seen to knock its item loose.
        Items(1).myItem = 17;
        Items(0).myItem = 14;
        Game.Tap(KeyCode.LeftShift);
        Assert.NotNull(Find("item_bombPrefab"));
        // The bomb still exists after 2.8 seconds. The loop then steps up to 150 frames until an
        // Explosion-tagged object appears, so the exact fuse length need not be known.
        Host.Run(2.8f);
        Assert.NotNull(Find("item_bombPrefab"));
        GameObject explosion = null;
        for (int i = 0; i < 150 && explosion == null; i++) { Host.Frame(); explosion = GameObject.FindGameObjectWithTag("Explosion"); }
        Assert.Null(Find("item_bombPrefab"));
        // The explosion disables the victim and empties its hand, and exactly three strawberry
        // objects are left on the track.
        Game.Trigger(victim, explosion);
        Host.Frame();
        Assert.Equal(4, victim.GetComponent<KartMovement>().disabledType);
        Assert.Equal(0, Items(1).myItem);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Items").Count(g => g.name == "item_strawberryPrefab(Clone)"));
    }

    [Fact]
    public void AStarMakesInvincibleAndLightningStrikesTheOthers()
    {
        GameObject kart = Game.Race();
        Items(0).myItem = 20;
        Game.Tap(KeyCode.LeftShift);
        Assert.True(Items(0).invincible);
        // Racer 1 is taken off AI and put on Keyboard 2 so that RightShift uses its item.
        Items(1).myItem = 21;
        GameController.racer[1].car.GetComponent<KartMovement>().AIControlled = false;
        GameController.racer[1].car.GetComponent<KartMovement>().inputMethod = LKInput.ControlType.Keyboard2;
        // Racer 3 touches a box so it is in the roulette when racer 1 uses its item.
        Game.Trigger(GameController.racer[3].car, GameObject.FindGameObjectWithTag("Item Box"));
        Host.Frame();
        Items(3).myItem = 17;   // the roulette shows three mushrooms
        Game.Tap(KeyCode.RightShift);
        // The strike leaves no strawberries behind.
        Assert.Equal(0, GameObject.FindGameObjectsWithTag("Items").Count(g => g.name == "item_strawberryPrefab(Clone)"));
        // The invincible racer 0 gets no lightning time, while racer 2 gets between 0.1 and 9
        // seconds and is disabled.
        Assert.Equal(0, Items(0).lightningLeft);
        Assert.InRange(Items(2).lightningLeft, 0.1f, 9);
        Assert.True(GameController.racer[2].car.GetComponent<KartMovement>().disabledTime > 0);
        Assert.Equal("electric", GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>().lastOneShot.name);
        // After 6.5 more seconds, racer 0's invincibility has ended.
        Host.Run(6.5f);
        Assert.False(Items(0).invincible);
    }

    [Fact]
    public void ARocketCarriesItsKartAlongTheWaypoints()
    {
        GameObject kart = Game.Race();
        Items(0).myItem = 22;
        Game.Tap(KeyCode.LeftShift);
        // The rocket is found by its component type.
        ItemRocket rocket = Object.FindObjectOfType<ItemRocket>();
        Assert.NotNull(rocket);
        Host.Run(0.5f);
        Assert.True(Items(0).invincible);
        // While riding, the kart sits on layer 9 at the rocket's position. After 6 more seconds it
        // is back on layer 10 and the rocket is destroyed.
        Assert.Equal(9, kart.layer);
        Assert.Equal(rocket.transform.position, kart.transform.position);
        Host.Run(6);
        Assert.False(Items(0).invincible);
        Assert.Equal(10, kart.layer);
        Assert.True(rocket == null);
    }
}
