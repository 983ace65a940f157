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
    public static void Start(bool erase = true, int scene = 0)
    {
        if (erase && File.Exists(PrefsFile)) File.Delete(PrefsFile);
        Host.Reset();
        foreach (var (field, value) in initial) field.SetValue(null, Copy(value));
        PlayerPrefs.FilePath = PrefsFile;
        UnityEngine.Random.InitState(7);
        Host.BuildScene = i => { if (i == 0) TitleScene.Build(); else if (i > 3) TrackScene.Build(); };
        SceneManager.LoadScene(0);
        Host.Run(0.1f);
        if (scene != 0) { GameController.MasterGC.ChangeScene(scene); Host.Frame(); }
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

    public static string[] Labels => GUI.labels.Select(l => l.text).Where(t => t.Length > 0).ToArray();

    /// <summary>A race on track scene 4 with one human (racer 0) and seven CPUs, run to the start.</summary>
    public static GameObject Race(GameController.GameModes mode = GameController.GameModes.VSRace, float seconds = 15.1f)
    {
        Start();
        GameController.GameMode = mode;
        GameController.MasterGC.InitializeRacers(1, mode != GameController.GameModes.TimeTrials, 1);
        GameController.MasterGC.GoToScene(4);
        Host.Run(1.1f + seconds);
        return GameController.racer[0].car;
    }

    public static KartController Kart(int racer) => GameController.racer[racer].car.GetComponent<KartController>();

    public static void Trigger(GameObject receiver, GameObject other) => receiver.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
}
