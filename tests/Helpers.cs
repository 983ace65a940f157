using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does, scene 0 first, with every static of the game as at a
// fresh start and a PlayerPrefs file of its own; track scenes (index 4 and up) are filled by
// TrackScene.
static class Game
{
    static readonly List<(FieldInfo field, object value)> initial = typeof(GameController).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, Copy(f.GetValue(null)))).ToList();

    static object Copy(object v) => v is Array a ? a.Clone() : v;

    public static string PrefsFile = Path.Combine(Path.GetTempPath(), "kart-tests-" + Guid.NewGuid() + ".txt");

    /// <summary>A fresh start of the program; the PlayerPrefs file stays unless erase is set.</summary>
    public static void Start(bool erase = true)
    {
        if (erase && File.Exists(PrefsFile)) File.Delete(PrefsFile);
        else PlayerPrefs.Save();   // the engine keeps PlayerPrefs when the program quits
        Host.Reset();
        foreach (var (field, value) in initial) field.SetValue(null, Copy(value));
        PlayerPrefs.FilePath = PrefsFile;
        UnityEngine.Random.InitState(7);
        Host.BuildScene = i => { if (i == 0) TitleScene.Build(); else if (i == 2) TrackScene.Trophy(); else if (i > 3) TrackScene.Build(); };
        SceneManager.LoadScene(0);
        Host.Run(0.1f);
    }

    /// <summary>From a fresh start to the main menu.</summary>
    public static void MainMenu(bool erase = true)
    {
        Start(erase);
        Host.Run(1.2f);
        Tap(KeyCode.Return);
        Host.Run(2.5f);
    }

    /// <summary>Moves the menu highlight to the button row * 100 + option and confirms it.</summary>
    public static void Choose(int id)
    {
        Tap(KeyCode.UpArrow, 12);
        Tap(KeyCode.DownArrow, id / 100);
        Tap(KeyCode.LeftArrow, 10);
        Tap(KeyCode.RightArrow, id % 100);
        Tap(KeyCode.Return);
    }

    public static void Tap(KeyCode key, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Input.SetKey(key, true);
            Host.Run(0.06f);
            Input.SetKey(key, false);
            Host.Run(0.06f);
        }
    }

    public static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Host.Run(seconds);
        Input.SetKey(key, false);
    }

    public static string[] Labels => GUI.labels.Select(l => l.text).Where(t => t.Length > 0).ToArray();

    /// <summary>A race on a track scene with one human (racer 0, Keyboard 1) and seven CPUs, run to the start.</summary>
    public static GameObject Race(GameController.GameModes mode = GameController.GameModes.VSRace, float seconds = 15.1f,
                                  GameController.LevelLengths length = GameController.LevelLengths.Short, int scene = 4, Action setup = null)
    {
        Start();
        setup?.Invoke();
        GameController.GameMode = mode;
        GameController.LevelLength = length;
        GameController.MasterGC.InitializeRacers(1, mode != GameController.GameModes.TimeTrials, 1);
        GameController.MasterGC.GoToScene(scene);
        Host.Run(1.1f + seconds);
        return GameController.racer[0].car;
    }

    /// <summary>Passes every checkpoint of the loop once, from the finish line round to it.</summary>
    public static void Lap(GameObject kart, bool fromStart = false)
    {
        foreach (int i in fromStart ? new[] { 0, 1, 2, 3, 0 } : new[] { 1, 2, 3, 0 })
        {
            Trigger(kart, GameObject.Find("Checkpoint " + i));
            Host.Frame();
        }
    }

    /// <summary>Holds Universal Select long enough for the results screens to take it.</summary>
    public static void Accept() { Host.Run(2.1f); Tap(KeyCode.Return); }

    public static KartController Kart(int racer) => GameController.racer[racer].car.GetComponent<KartController>();

    public static void Trigger(GameObject receiver, GameObject other) => receiver.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
}
