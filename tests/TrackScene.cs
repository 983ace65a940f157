/*
 * Builds track and trophy scenes out of plain GameObjects so the game's own components have
 * everything they look up. Build lays out the corners as checkpoint and waypoint pairs, assigns
 * the road as Physics.ground and fills the grid. It also hands a kart template to the grid and
 * sets up the track camera and an item box spawner. Private helpers assemble each template through
 * Host.Prefab and fill every field with blank clips, materials and meshes. These carry readable
 * names so tests can recognise which one was played or shown.
 */
using System.Linq;
using UnityEngine;

// A track scene as the engine would load it from its scene file (scene files are not written): the
// road as the ground, a loop of four checkpoints with AI waypoints on them, the starting grid with a
// kart template built from the game's own components, the track camera and an item box creator, with
// blank placeholder prefabs and art. The karts drive along +x from the finish line at the origin.
static class TrackScene
{
    /// <summary>
    /// The corners are listed in driving order, and index i becomes checkpoint i and waypoint i.
    /// Checkpoint 0 at the origin is the finish line the tests cross.
    /// </summary>
    public static readonly Vector3[] Corners = { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 0, 100), new Vector3(0, 0, 100) };

    /// <summary>
    /// A parent is attached with worldPositionStays false, so a child keeps its local zero pose
    /// relative to the parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Prefab(string name, string tag = "Untagged") => Host.Prefab(Obj(name, null, tag));
    static AudioClip Clip(string name) => new AudioClip(name);
    /// <summary>
    /// Each material uses the shader registered as Standard and carries a name that tests compare,
    /// such as the trophy's gold.
    /// </summary>
    static Material Mat(string name) => new Material(Shader.Register("Standard")) { name = name };

    static GameObject Particles(string name)
    {
        // Each spawned copy brings DestroyAfterTime along with its particle system and renderer.
        GameObject p = Prefab(name);
        p.AddComponent<ParticleSystem>();
        p.AddComponent<ParticleSystemRenderer>();
        p.AddComponent<DestroyAfterTime>();
        return p;
    }

    public static void Build()
    {
        // Each corner gets a box-trigger checkpoint and a sphere-trigger waypoint at the same
        // spot, both ordered by the corner index cast to byte.
        for (int i = 0; i < Corners.Length; i++)
        {
            GameObject cp = Obj("Checkpoint " + i, null, "Checkpoint");
            cp.transform.position = Corners[i];
            cp.AddComponent<BoxCollider>().isTrigger = true;
            cp.AddComponent<checkPointController>().order = (byte)i;
            GameObject wp = Obj("Waypoint " + i, null, "AI Waypoint");
            wp.transform.position = Corners[i];
            wp.AddComponent<SphereCollider>().isTrigger = true;
            wp.AddComponent<AIwaypointController>().order = (byte)i;
        }

        GameObject road = Obj("Road");
        road.transform.position = new Vector3(0, -0.5f, 0);
        // The road box, half a unit below y 0 with dynamic friction 0.8, is the collider the
        // physics treats as ground.
        Physics.ground = road.AddComponent<BoxCollider>();
        Physics.ground.sharedMaterial = new PhysicMaterial("road") { dynamicFriction = 0.8f };

        GameObject grid = Obj("Starting Positions");
        var spc = grid.AddComponent<startingPositionsController>();
        // The eight slots form two staggered columns behind the line: x = -6 - 6i, with z 0 for
        // even i and 4 for odd i. For example, slot 0 is at (-6,0,0), slot 1 at (-12,0,4) and slot
        // 7 at (-48,0,4).
        for (int i = 0; i < 8; i++)
        {
            spc.StartingPositions[i] = Obj("Position " + i, grid.transform);
            spc.StartingPositions[i].transform.position = new Vector3(-6 - 6 * i, 0, 4 * (i % 2));
        }
        // The grid controller receives the kart template built by Kart below.
        spc.kartObj = Kart();

        GameObject trackCamera = Obj("Track Camera", null, "TrackCamera");
        trackCamera.transform.position = new Vector3(50, 30, -30);
        trackCamera.AddComponent<Camera>();
        trackCamera.AddComponent<AudioSource>();
        trackCamera.AddComponent<AudioListener>();
        // Besides the camera and the listener, the track camera carries the AudioSource that
        // RaceTests reads, the Animator and the DepthOfField whose focalTransform ViewTests
        // checks.
        trackCamera.AddComponent<Animator>();
        trackCamera.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
        var tcb = trackCamera.AddComponent<TrackCameraBehavior>();
        tcb.trackMusic = Clip("track music"); tcb.beforeCountdown = Clip("before countdown"); tcb.countdown = Clip("countdown");
        tcb.raceFinishMusicWin = Clip("win music"); tcb.raceFinishMusicLoss = Clip("loss music");

        Obj("Sun").AddComponent<Light>();
        var rainbow = Obj("Rainbow").AddComponent<rainbowRoundabout>();
        rainbow.rainbowMusic = Clip("rainbow music");
        rainbow.Rainbowify = new GameObject[0];
        rainbow.Hide = new GameObject[0];

        GameObject boxSpot = Obj("Item Box Spot");
        // The item box spawner sits on the first straight at x 50, halfway between checkpoints 0
        // and 1.
        boxSpot.transform.position = new Vector3(50, 0, 0);
        boxSpot.AddComponent<itemBoxCreator>().itemBoxObj = ItemBox();
    }

    /// <summary>The trophy scene (2): the trophy, whose materials show the player's place.</summary>
    public static void Trophy()
    {
        GameObject cup = Obj("Trophy");
        cup.AddComponent<MeshRenderer>();
        var t = cup.AddComponent<trophy>();
        // Tests read these material names back; first place is expected to show gold.
        t.gold = Mat("gold"); t.silver = Mat("silver"); t.bronze = Mat("bronze");
        t.happySkybox = Mat("happy sky"); t.sadSkybox = Mat("sad sky");
    }

    static GameObject ItemBox()
    {
        // The box is tagged Item Box so tests can find a spawned box by tag; its inner and outer
        // children are the objects it rotates.
        GameObject box = Prefab("itemBox", "Item Box");
        box.AddComponent<BoxCollider>().isTrigger = true;
        var ib = box.AddComponent<itemBox>();
        ib.objectsToRotate = new[] { Obj("inner", box.transform), Obj("outer", box.transform) };
        // The destruction particles come from Particles, so they carry DestroyAfterTime.
        ib.destructionParticles = Particles("box particles");
        return box;
    }

    static GameObject Explosion()
    {
        // The explosion is tagged Explosion and given a trigger sphere, particles, a light and its
        // sound; bombs and shells each get their own copy.
        GameObject e = Prefab("explosion", "Explosion");
        e.AddComponent<SphereCollider>().isTrigger = true;
        e.AddComponent<ParticleSystem>();
        e.AddComponent<Light>();
        e.AddComponent<explosionControl>().sound = Clip("explosion");
        return e;
    }

    static GameObject Held(string name)
    {
        // Held items are tagged Items and carry a Rigidbody, a plain box collider and itemHolding.
        GameObject item = Prefab(name, "Items");
        item.AddComponent<Rigidbody>();
        item.AddComponent<BoxCollider>();
        item.AddComponent<itemHolding>();
        return item;
    }

    static GameObject Shell(shell.ShellTypes type)
    {
        GameObject s = Prefab("item_shellPrefab", "Items");
        s.AddComponent<Rigidbody>();
        s.AddComponent<CapsuleCollider>();
        s.AddComponent<TrailRenderer>();
        s.AddComponent<AudioSource>();
        var sh = s.AddComponent<shell>();
        sh.type = type;
        s.GetComponent<itemHolding>().inPlace = false;
        // The visual shell and the blue-shell detail are child objects, each with its own
        // MeshRenderer.
        sh.visualShell = Obj("visualShell", s.transform);
        sh.visualShell.AddComponent<MeshRenderer>();
        sh.visualBlueShellDetail = Obj("visualBlueShellDetail", s.transform);
        sh.visualBlueShellDetail.AddComponent<MeshRenderer>();
        // Three colours and three trails, in the same order as the green, red and blue material
        // names.
        sh.shellColors = new[] { Mat("green"), Mat("red"), Mat("blue") };
        sh.trails = new[] { new Gradient(), new Gradient(), new Gradient() };
        sh.shellDestructionParticles = Particles("shell particles");
        sh.explosionPrefab = Explosion();
        sh.breakSound = Clip("break"); sh.bounceSound = Clip("bounce"); sh.blueshellSound = Clip("blue shell"); sh.redshellSound = Clip("red shell");
        return s;
    }

    static GameObject Kart()
    {
        GameObject kart = Prefab("Kart", "Kart");
        kart.layer = 10;
        kart.AddComponent<Rigidbody>();
        kart.AddComponent<BoxCollider>();
        kart.AddComponent<AudioSource>();
        // Each corner adds two children, a wheel mesh named wheel plus the corner and a
        // WheelCollider named wheelCollider plus the corner.
        foreach (string corner in new[] { "FL", "FR", "BL", "BR" })
        {
            Obj("wheel" + corner, kart.transform).AddComponent<MeshRenderer>();
            Obj("wheelCollider" + corner, kart.transform).AddComponent<WheelCollider>();
        }
        GameObject model = Obj("kartModel", kart.transform);
        model.AddComponent<MeshFilter>();
        model.AddComponent<MeshRenderer>();
        GameObject cam = Obj("Kart Camera", kart.transform, "Kart Camera");
        cam.AddComponent<Camera>();
        // The chase camera is a tagged child of the kart.
        cam.AddComponent<KartCamera>().offset = 1;
        GameObject sounds = Obj("Sounds", kart.transform);
        sounds.AddComponent<AudioSource>();
        var ks = sounds.AddComponent<KartSounds>();
        ks.itemBoxHit = Clip("item box hit"); ks.itemBoxLoop = Clip("item box loop"); ks.itemBoxDone = Clip("item box done"); ks.electric = Clip("electric");
        // The sparks child is only created here; its particle system is added at the end and
        // assigned to the effects.
        GameObject sparks = Obj("Collision Sparks", kart.transform);

        kart.AddComponent<KartParts>();
        kart.AddComponent<KartController>();
        kart.AddComponent<KartMovement>();

        var init = kart.AddComponent<KartInit>();
        init.driftSparkPrefab = Prefab("drift sparks");
        init.driftSparkPrefab.AddComponent<ParticleSystem>();
        init.exhaustEffeckPrefab = Prefab("exhaust");
        init.exhaustEffeckPrefab.AddComponent<exhaustSmokeEffect>().subemitter = init.exhaustEffeckPrefab.AddComponent<ParticleSystem>();
        // Nine character prefabs, each with an Animator, and nine kart meshes, all indexed 0 to 8
        // and named by index, plus three engine clips.
        init.characterPrefabs = Enumerable.Range(0, 9).Select(i => { GameObject c = Prefab("character " + i); c.AddComponent<Animator>(); return c; }).ToArray();
        init.kartModels = Enumerable.Range(0, 9).Select(i => new Mesh { name = "kart " + i }).ToArray();
        init.engineNoises = new[] { Clip("engine 0"), Clip("engine 1"), Clip("engine 2") };

        var items = kart.AddComponent<KartItems>();
        GameObject rocket = Prefab("item_rocket", "Items");
        rocket.AddComponent<Rigidbody>();
        rocket.AddComponent<ItemRocket>();
        GameObject bomb = Held("item_bombPrefab");
        bomb.AddComponent<bombControl>().explosionPrefab = Explosion();
        // Positions 0 to 9 hold green shell, rocket, bomb, banana, strawberry, red shell, star,
        // star effect, poof particles and lightning.
        items.itemPrefabs = new[] { Shell(shell.ShellTypes.Green), rocket, bomb, Held("item_bananaPrefab"), Held("item_strawberryPrefab"), Shell(shell.ShellTypes.Red),
                                    Held("item_starPrefab"), Prefab("star effect"), Particles("poof"), Prefab("lightning") };

        var fx = kart.AddComponent<KartEffects>();
        fx.impactSounds = Enumerable.Range(0, 4).Select(i => Clip("impact " + i)).ToArray();
        // These clip names (lap, final lap, victory, defeat) are the ones RaceTests compare with
        // the track audio's lastOneShot.
        fx.lapCompleteSound = Clip("lap"); fx.finalLapSound = Clip("final lap"); fx.victorySound = Clip("victory"); fx.defeatSound = Clip("defeat");
        fx.impactEffects = new[] { Particles("impact small"), Particles("impact big") };
        fx.collisionSparkEmitter = sparks.AddComponent<ParticleSystem>();
        return kart;
    }
}
