using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

// Scene 0, the title, as the engine would load it: the game controller object with its components
// and blank placeholder art, and the title's camera. Scenes 1 and 2 hold nothing but what the game
// controller draws; track scenes are engine scenes and are not written here.
public static class TitleScene
{
    static Texture2D Blank() => new Texture2D(1, 1);
    static Texture2D[] Blanks(int n) => Enumerable.Range(0, n).Select(i => Blank()).ToArray();

    public static GameObject Build()
    {
        var master = new GameObject("Game Controller") { tag = "GameController" };
        master.AddComponent<AudioSource>().clip = new AudioClip("title music");
        master.AddComponent<GameController>().mainMixer = new AudioMixer("All", "No Music", "Mute");

        GUIController gui = master.AddComponent<GUIController>();
        gui.font = new[] { new Font(), new Font() };
        gui.placeTextures = Blanks(8);
        gui.rankLetters = Blanks(7);
        gui.countdownFinishTextures = Blanks(5);
        gui.mainTextures = Blanks(2);
        gui.gameLogo = Blank(); gui.logo9064 = Blank(); gui.courseLogos = Blank();
        gui.cupLogos = Blanks(5);
        gui.pTokens = Blanks(8);
        gui.itemImages = Blanks(26);

        master.AddComponent<MinimapDrawer>().charIcons = Blanks(9);
        MenuSounds sounds = master.AddComponent<MenuSounds>();
        sounds.confirm = new AudioClip("confirm"); sounds.change = new AudioClip("change");
        sounds.cancel = new AudioClip("cancel"); sounds.invalid = new AudioClip("invalid");
        sounds.menuMusic = new AudioClip("menu music"); sounds.elevatorMusic = new AudioClip("elevator music");
        master.AddComponent<FPS>();

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<mute>();
        camera.AddComponent<Char9Unlocker>();
        return master;
    }
}
