/*
 * Checks the game's effect scripts: engine sound and kart lights, explosions, thunder, small
 * helper behaviours, parked cars, track variants, mute, menu sounds, image-effect settings, the
 * material factory and the example wheel. Each fact starts the game, the main menu or a race, then
 * builds its objects or takes them from the race. It then advances the host by frames or seconds
 * and reads the state that the stubbed engine keeps. That state includes an AudioSource's last
 * one-shot clip and volume, a light's intensity and enabled flag, a renderer's property block and
 * material floats, and profile flags.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class EffectTests
{
    [Fact]
    public void KartEffectsDriveTheEngineSoundAndTheKartLights()
    {
        GameObject kart = Game.Race();
        AudioSource engine = kart.GetComponent<AudioSource>();
        // At rest the engine pitch is 0.8 and the kart sounds' volume is 0.6.
        Assert.Equal(0.8f, engine.pitch, 3);
        Assert.Equal(0.6f, kart.GetComponentInChildren<KartSounds>().GetComponent<AudioSource>().volume, 3);
        Game.Trigger(kart, GameObject.Find("Checkpoint 0"));
        // Passing Checkpoint 0 and then Checkpoint 3 is what sets the kart model's _Lights value
        // to 4 on the next frame.
        Game.Trigger(kart, GameObject.Find("Checkpoint 3"));
        Host.Frame();
        Assert.Equal(4, kart.GetComponent<KartParts>().kartModel.GetComponent<MeshRenderer>().propertyBlock.GetFloat("_Lights"));
        GameController.Pause();
        Host.Frame();
        // Pausing drops the engine pitch to 0.2.
        Assert.Equal(0.2f, engine.pitch);
    }

    [Fact]
    public void AnExplosionFadesItsLightAndSoundsLoudestNearAKartCamera()
    {
        GameObject kart = Game.Race();
        // Moving the kart 300 units along x and z puts its camera far from the origin, where the
        // first explosion is made.
        kart.transform.position += new Vector3(300, 0, 300);
        Host.Frame();
        Vector3 cam = kart.GetComponent<KartParts>().myCamera.transform.position;
        GameObject prefab = kart.GetComponent<KartItems>().itemPrefabs[2].GetComponent<bombControl>().explosionPrefab;
        UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);   // far from the one enabled kart camera
        Host.Frame();
        // No one-shot was played for the far explosion.
        Assert.Null(GameController.Master.GetComponent<AudioSource>().lastOneShot);
        // The second explosion is 10 units behind and 1 below the camera, close enough to be
        // heard.
        GameObject boom = UnityEngine.Object.Instantiate(prefab, cam + new Vector3(0, -1, -10), Quaternion.identity);
        Host.Frame();
        AudioSource master = GameController.Master.GetComponent<AudioSource>();
        Assert.Equal("explosion", master.lastOneShot.name);
        // The expected volume falls linearly over 120 units and is then scaled by 0.7, which gives
        // (1 - 10/120) * 0.7, about 0.642.
        Assert.Equal((1 - 10 / 120f) * 0.7f, master.lastOneShotVolume, 3);
        Host.Run(0.38f);
        // The light has faded to about 3.96 after 0.38 seconds and is out after another second.
        Assert.Equal(3.96f, boom.GetComponent<Light>().intensity, 1);
        Host.Run(1);
        Assert.Equal(0, boom.GetComponent<Light>().intensity);
    }

    [Fact]
    public void RainBringsThunderWithAFlashAfterElevenSeconds()
    {
        Game.Start();
        var storm = new GameObject("Rain");
        storm.AddComponent<ParticleSystem>();
        storm.AddComponent<AudioSource>();
        storm.AddComponent<Light>();
        storm.AddComponent<rainThunder>().thunderSound = new AudioClip("thunder");
        Host.Run(10.9f);
        // At 10.9 seconds no thunder has played; by 11.1 it has, with the light on, and by 11.3
        // the flash is off again.
        Assert.Null(storm.GetComponent<AudioSource>().lastOneShot);
        Host.Run(0.2f);
        Assert.Equal("thunder", storm.GetComponent<AudioSource>().lastOneShot.name);
        Assert.True(storm.GetComponent<Light>().enabled);
        Host.Run(0.2f);
        Assert.False(storm.GetComponent<Light>().enabled);
    }

    [Fact]
    public void SmallEffectsRotateLockOrientationDestroyAndSkipAnimations()
    {
        Game.Start();
        var spinner = new GameObject("Spinner").AddComponent<rotate>();
        spinner.rotateRate = new Vector3(0, 90, 0);
        var parent = new GameObject("Parent");
        var locked = new GameObject("Locked");
        locked.transform.SetParent(parent.transform, false);
        locked.transform.localPosition = new Vector3(0, 2, 0);
        locked.AddComponent<LockOrientation>();
        var doomed = new GameObject("Doomed").AddComponent<DestroyAfterTime>();
        var skipped = new GameObject("Animated");
        skipped.AddComponent<Animator>();
        skipped.AddComponent<AnimationSkip>().offset = 0.5f;
        var scroll = new GameObject("Scroll").AddComponent<boostTextureScroll>();
        Host.Frame();
        parent.transform.rotation = Quaternion.Euler(30, 45, 0);
        parent.transform.position = new Vector3(5, 0, 0);
        Host.Run(1.02f);
        // The 1.8 degrees per frame is the 90 degrees per second rate over a 0.02 second frame.
        Assert.Equal(93.6f, spinner.transform.eulerAngles.y, 1);   // 52 frames of 1.8 degrees
        // The parent's 30 degree pitch is dropped and only its 45 degree yaw is kept.
        Assert.Equal(new Vector3(0, 45, 0), locked.transform.eulerAngles);
        // The locked child sits at the parent's position plus its local offset, not rotated by the
        // parent.
        Assert.Equal(new Vector3(5, 2, 0), locked.transform.position);
        // A destroyed object compares equal to null through the overloaded == operator, even
        // though the C# reference still exists.
        Assert.True(doomed == null);
        Assert.Equal(0.5f, skipped.GetComponent<Animator>().playbackTime);
        // An offset of 0.5 gives playback time 0.5 and speed 2/3.
        Assert.Equal(2 / 3f, skipped.GetComponent<Animator>().speed, 3);
        // The scroll component removes itself but leaves its GameObject.
        Assert.True(scroll == null);
        Assert.NotNull(GameObject.Find("Scroll"));
    }

    [Fact]
    public void AParkedCarLeavesACarInOneOfItsColoursOrNothing()
    {
        Game.Start();
        var street = new GameObject("Street");
        var model = Host.Prefab(new GameObject("Car"));
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Register("Standard"));
        var spot = new GameObject("Spot");
        spot.transform.SetParent(street.transform, false);
        var parked = spot.AddComponent<ParkedCar>();
        // Three entries of one prefab let any random pick give the same car.
        parked.models = new[] { model, model, model };
        parked.colors.colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.red, 1) };
        QualitySettings.SetQualityLevel(5);
        // Seeding Random makes the parked car's choice repeatable.
        UnityEngine.Random.InitState(1);
        Host.Frame();
        // At quality 5 the spot's component is gone and one clone, coloured from the all-red
        // gradient, is left under the street.
        Assert.True(parked == null);
        Assert.Equal(1, street.transform.childCount);
        Transform car = street.transform.GetChild(0);
        Assert.Equal("Car(Clone)", car.name);
        Assert.Equal(Color.red, car.GetComponent<MeshRenderer>().materials[0].color);
        // At quality 0 the second spot is removed and no car is added.
        QualitySettings.SetQualityLevel(0);
        spot = new GameObject("Spot 2");
        spot.AddComponent<ParkedCar>().models = parked.models;
        UnityEngine.Random.InitState(1);
        Host.Frame();
        Assert.Null(GameObject.Find("Spot 2"));
        Assert.Equal(1, street.transform.childCount);
    }

    [Fact]
    public void HoldingRWhileATrackLoadsGivesItsRainbowVariant()
    {
        // Holding R while the track loads picks the rainbow variant in the cup.
        Game.Race(seconds: 1, setup: () => Input.SetKey(KeyCode.R, true));
        Assert.Equal("Edwin's Rainbow", GameController.trackName);
        Assert.Equal("Super Duper Cup", GameController.cupName);
        Assert.Equal("rainbow music", UnityEngine.Object.FindObjectOfType<TrackCameraBehavior>().trackMusic.name);
        // In time trials holding R leaves the normal track.
        Game.Race(GameController.GameModes.TimeTrials, seconds: 1, setup: () => Input.SetKey(KeyCode.R, true));
        Assert.Equal("Edwin Speedway", GameController.trackName);
    }

    [Fact]
    public void MuteSilencesTheTrackAndTheMenuSounds()
    {
        // Mute is set before the race starts, so every listener and source is already disabled.
        GameObject kart = Game.Race(setup: () => GameController.mute = true);
        GameObject trackCamera = GameObject.FindGameObjectWithTag("TrackCamera");
        Assert.False(trackCamera.GetComponent<AudioListener>().enabled);
        Assert.False(trackCamera.GetComponent<AudioSource>().enabled);
        Assert.False(kart.GetComponent<AudioSource>().enabled);
        Assert.False(GameController.Master.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void MenuMovesAndChoicesPlayTheirSoundsAndNoneWhileMuted()
    {
        Game.MainMenu();
        AudioSource source = GameController.Master.GetComponent<AudioSource>();
        Assert.Equal("menu music", source.clip.name);
        Assert.True(source.isPlaying && source.loop);
        Game.Tap(KeyCode.DownArrow);
        Assert.Equal("change", source.lastOneShot.name);
        Game.Choose(300);
        Assert.Equal("confirm", source.lastOneShot.name);
        Game.Choose(3);
        Game.Tap(KeyCode.DownArrow);
        // The tap after Choose(3) plays no sound of its own, so the last one-shot stays "confirm".
        Assert.Equal("confirm", source.lastOneShot.name);
    }

    [Fact]
    public void TrackMusicStartsAfterTheCountdown()
    {
        // Sixteen seconds are run so the countdown has ended before the music is checked.
        Game.Race(seconds: 16);
        AudioSource music = GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>();
        Assert.Equal("track music", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
    }

    [Fact]
    public void PostEffectQualityAndMotionBlurSwitchTheImageEffects()
    {
        Game.MainMenu();
        var camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        var fx = camera.AddComponent<imageEffectsManager>();
        fx.ImageEffects = new MonoBehaviour[] { camera.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>() };
        fx.MaxQualityOnly = new MonoBehaviour[] { camera.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>() };
        var post = camera.AddComponent<PostProcessingBehaviour>();
        var changer = new GameObject("Profiles").AddComponent<PostProfileChanger>();
        changer.kartEffects = new PostProcessingProfile();
        changer.mainEffects = new PostProcessingProfile();
        Host.Frame();
        Game.Choose(300);
        Game.Choose(103);
        // Each Choose(103) steps the effect quality, and the asserts after each step show which
        // effects and profile modules that level turns on.
        Assert.True(post.enabled);
        Assert.False(fx.ImageEffects[0].enabled);
        Assert.True(changer.mainEffects.colorGrading.enabled);
        Assert.False(changer.mainEffects.vignette.enabled);
        Game.Choose(103);
        Assert.True(fx.ImageEffects[0].enabled);
        Assert.False(fx.MaxQualityOnly[0].enabled);
        Assert.True(changer.kartEffects.vignette.enabled);
        Game.Choose(103);
        Game.Choose(103);
        // After the fourth step the quality level is 3 and the max-quality-only effects are
        // enabled.
        Assert.Equal(3, imageEffectsManager.fx_quality);
        Assert.True(fx.MaxQualityOnly[0].enabled);
        Assert.True(changer.mainEffects.bloom.enabled);
        Game.Choose(104);
        // Motion blur is turned on in the kart profile only.
        Assert.True(changer.kartEffects.motionBlur.enabled);
        Assert.False(changer.mainEffects.motionBlur.enabled);
        int quality = QualitySettings.GetQualityLevel();
        Game.Choose(100);
        // Choice 100 lowers the engine's quality level by one.
        Assert.Equal(quality - 1, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialAShaderAndThrowsForAnUnknownOne()
    {
        Game.Start();
        Shader.Register("Hidden/Blur");
        var factory = new MaterialFactory();
        Material blur = factory.Get("Hidden/Blur");
        Assert.Equal("PostFX - Blur", blur.name);
        // Asking again for the same shader returns the same material.
        Assert.Same(blur, factory.Get("Hidden/Blur"));
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Nothing"));
        factory.Dispose();
        Host.Frame();
        // Dispose destroys the cached material once the frame ends, so a later Get builds a new
        // one.
        Assert.True(blur == null);
        Assert.NotSame(blur, factory.Get("Hidden/Blur"));
    }

    [Fact]
    public void TheExampleWheelSpinsUpAndShowsItsMotion()
    {
        Game.Start();
        var wheel = new GameObject("Wheel");
        wheel.AddComponent<Rigidbody>();
        var marker = new GameObject("Marker").AddComponent<MeshRenderer>();
        marker.sharedMaterial = new Material(Shader.Register("Motion"));
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 500;
        controller.motionVectorRenderer = marker;
        Host.Frame();
        Input.SetKey(KeyCode.UpArrow, true);
        Host.Frame();
        // One frame with UpArrow held gives an angular velocity of -10 around x.
        Assert.Equal(-10, wheel.GetComponent<Rigidbody>().angularVelocity.x, 3);
        Assert.Equal(0.1f, marker.material.GetFloat("_MotionAmount"), 3);
        Host.Run(0.2f);
        // The motion amount starts at 0.1 and grows to 0.25 after another 0.2 seconds.
        Assert.Equal(0.25f, marker.material.GetFloat("_MotionAmount"));
    }
}
