/*
 * Checks what the player sees during a race: kart and track camera placement, mirroring, HUD text
 * and place icons, the item roulette and the minimap. Each test starts a race with Game.Race, then
 * presses keys, moves a kart or sets a velocity, and advances frames with Host. It then reads the
 * GUI calls recorded in Game.Labels and GUI.textures, or the camera state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewTests
{
    static GUIController Gui => GameController.Master.GetComponent<GUIController>();

    [Fact]
    public void TheKartCameraFollowsAndLooksBehind()
    {
        GameObject kart = Game.Race();
        Transform cam = kart.GetComponent<KartParts>().myCamera.transform;
        // The chase camera sits 9 units out on local x and 4 up; holding Q for one frame or so
        // flips x to -9 to look behind.
        Assert.Equal(9, cam.localPosition.x, 2);
        Assert.Equal(4, cam.localPosition.y, 2);
        Game.Hold(KeyCode.Q, 0.04f);
        Assert.Equal(-9, cam.localPosition.x, 2);
    }

    [Fact]
    public void CtrlFTogglesTheFirstPersonCamera()
    {
        GameObject kart = Game.Race();
        // LeftControl stays held for both F taps, so the second tap toggles first-person off
        // again.
        Input.SetKey(KeyCode.LeftControl, true);
        Game.Tap(KeyCode.F);
        Camera cam = kart.GetComponent<KartParts>().myCamera;
        Assert.True(GameController.firstPersonCamera);
        Assert.Equal(kart.GetComponent<KartParts>().kartModel.transform, cam.transform.parent);
        Assert.Equal(75, cam.fieldOfView);
        Game.Tap(KeyCode.F);
        Assert.False(GameController.firstPersonCamera);
    }

    [Fact]
    public void MirrorClassesFlipTheCamerasAndTheSteering()
    {
        // The setup callback sets the class before the race begins; a negative m00 in the
        // projection flips the picture left to right.
        GameObject kart = Game.Race(setup: () => GameController.RaceClass = GameController.Classes.Mirror);
        Assert.Equal(-1, kart.GetComponent<KartParts>().myCamera.projectionMatrix.m00);
        Assert.True(Object.FindObjectOfType<TrackCameraBehavior>().mirrored);
        Game.Hold(KeyCode.D, 0.1f);
        Assert.True(kart.GetComponent<KartParts>().wheelColliders[0].steerAngle < 80);
    }

    [Fact]
    public void TheTrackCameraShowsTheIntroThenFollowsTheNearestKart()
    {
        // At 5 s the intro camera is still on. At 10 s its Camera and Animator are off, and depth
        // of field focuses on the kart with the largest x. The grid runs from x -6 to -48, so that
        // kart is the one nearest waypoint 0, where the camera ends up.
        Game.Race(seconds: 5);
        GameObject trackCamera = GameObject.FindGameObjectWithTag("TrackCamera");
        Assert.True(trackCamera.GetComponent<Camera>().enabled);
        Host.Run(5);
        Assert.False(trackCamera.GetComponent<Camera>().enabled);
        Assert.False(trackCamera.GetComponent<Animator>().enabled);
        GameObject nearest = GameObject.FindGameObjectsWithTag("Kart").OrderBy(k => k.transform.position.x).Last();
        Assert.Equal(nearest.transform, trackCamera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>().focalTransform);
        Assert.True(Vector3.Distance(trackCamera.transform.position, GameObject.Find("Waypoint 0").transform.position) < 13);
    }

    [Fact]
    public void TheHudShowsLapTimePlaceAndSpeedInTheChosenUnits()
    {
        GameObject kart = Game.Race(setup: () => { GUIController.drawSpeedo = true; GUIController.metric = false; });
        Game.Trigger(kart, GameObject.Find("Checkpoint 0"));
        // The same velocity is expected to read 013 in mph and 022 in km/h, drawn as three
        // zero-padded digits.
        kart.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
        Host.Run(0.04f);
        string[] labels = Game.Labels;
        Assert.Contains("LAP", labels);
        // After crossing checkpoint 0 the HUD shows lap 1 of the default three.
        Assert.Contains("1/3", labels);
        Assert.Contains(GUIController.formatTime(kart.GetComponent<KartController>().time), labels);
        Assert.Contains("mph", labels);
        Assert.Contains("013", labels);
        // The place icon is placeTextures[place - 1], so first place uses index 0.
        Assert.Contains(GUI.textures, t => t.texture == Gui.placeTextures[GameController.racer[0].place - 1]);
        GUIController.metric = true;
        Host.Frame();
        Assert.Contains("km/h", Game.Labels);
        Assert.Contains("022", Game.Labels);
    }

    [Fact]
    public void LapTimesAreShownAfterTheFinish()
    {
        GameObject kart = Game.Race(length: GameController.LevelLengths.Single);
        Game.Lap(kart, fromStart: true);
        Host.Run(1.5f);
        Assert.Contains("LAP 1", Game.Labels);
        Assert.Contains(GUIController.formatTime(kart.GetComponent<KartController>().lapTime[1]), Game.Labels);
    }

    [Fact]
    public void TheItemRouletteScrollsThenShowsTheItem()
    {
        GameObject kart = Game.Race();
        Game.Trigger(kart, GameObject.FindGameObjectWithTag("Item Box"));
        Host.Frame();
        // Right after a box hit, two item images are drawn at once while the roulette scrolls.
        // After 3.4 s, the last one drawn is the image at the held item's index.
        Assert.Equal(2, GUI.textures.Count(t => Gui.itemImages.Contains(t.texture)));
        Host.Run(3.4f);
        Assert.Equal(Gui.itemImages[kart.GetComponent<KartItems>().myItem], GUI.textures.Last(t => Gui.itemImages.Contains(t.texture)).texture);
    }

    [Fact]
    public void TheMinimapDrawsEachKartWhereItIsWhenItIsOn()
    {
        GameObject kart = Game.Race();
        Texture icon = GameController.Master.GetComponent<MinimapDrawer>().charIcons[GameController.racer[0].characterID];
        // One icon is drawn per kart, chosen by each racer's characterID.
        Assert.Equal(8, GUI.textures.Count(t => GameController.Master.GetComponent<MinimapDrawer>().charIcons.Contains(t.texture)));
        Rect before = GUI.textures.Single(t => t.texture == icon).rect;
        kart.transform.position += new Vector3(20, 0, 10);
        Host.Frame();
        Rect after = GUI.textures.Single(t => t.texture == icon).rect;
        // Moving 20 on x and 10 on z shifts the icon 20·scale right and 10·scale up, since GUI y
        // grows downward. On a 600 px high screen, scale = 600 / 3 / 148 ≈ 1.35, which gives about
        // 27 px and -13.5 px.
        float scale = Screen.height / 3f / 148;   // the track spans x from -48 to 100
        Assert.Equal(20 * scale, after.x - before.x, 2);
        Assert.Equal(-10 * scale, after.y - before.y, 2);
        // With drawMinimap off, the next frame draws no kart icons.
        MinimapDrawer.drawMinimap = false;
        Host.Frame();
        Assert.DoesNotContain(GUI.textures, t => t.texture == icon);
    }
}
