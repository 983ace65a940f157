/*
 * Runs whole races on the host's simulated clock and checks the race flow from outside. Each test
 * sets up racers and a track through GameController's static state, or lets Game.Race do it.
 * Host.Run then advances simulated seconds, while Game helpers tap keys, fire checkpoint triggers
 * and accept menus. The asserts read that shared static state (mode, GUI mode, racer array) rather
 * than return values. The Run durations are picked to land inside a phase of the race, such as the
 * intro, the countdown or after the start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests
{
    /// <summary>
    /// Looks the camera up by tag on every read, so it follows whichever track scene is loaded; the
    /// lap, final-lap and victory clips are checked through its lastOneShot by the clip names
    /// TrackScene gives them.
    /// </summary>
    static AudioSource TrackAudio => GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<AudioSource>();

    [Fact]
    public void RaceStartSpawnsTheKartsAndRunsIntroCountdownAndStart()
    {
        Game.Start();
        GameController.GameMode = GameController.GameModes.VSRace;
        // With these arguments racer[1] exists and can be given control scheme 1, which its kart
        // later reports as Keyboard2 input.
        GameController.MasterGC.InitializeRacers(2, true, 1);
        GameController.racer[1].controlScheme = 1;
        // Scene 5 is the track asserted as Roundabout below; 1.2 s lets it load and spawn the
        // karts while the intro is still running.
        GameController.MasterGC.GoToScene(5);
        Host.Run(1.2f);
        Assert.Equal("Roundabout", GameController.trackName);
        Assert.Equal(GameController.GUIModes.RaceIntro, GameController.GUIMode);
        GameObject[] karts = GameObject.FindGameObjectsWithTag("Kart");
        Assert.Equal(8, karts.Length);
        KartController p2 = Game.Kart(1);
        Assert.StartsWith("Player 2 - ", p2.name);
        Assert.EndsWith("/ Human", p2.name);
        Assert.Equal(LKInput.ControlType.Keyboard2, p2.movement.inputMethod);
        // Max speed is stat 0 times the class factor, and acceleration is stat 1 times half that
        // factor but at least 1. For example, factor 4 with stats 20 and 5 gives 80 and 10, while
        // factor 1 gives 20 and 5.
        Assert.Equal(GameController.racer[1].getKartStats()[0] * GameController.GetClassSpeedFactor(), p2.movement.nominalMaxSpeed);
        Assert.Equal(GameController.racer[1].getKartStats()[1] * Mathf.Max(1, GameController.GetClassSpeedFactor() / 2), p2.movement.acceleration);
        // Viewport rects start at the bottom, so player 1 gets the upper half of the screen and
        // player 2 the lower half.
        Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), Game.Kart(0).kartParts.myCamera.rect);
        Assert.Equal(new Rect(0, 0, 1, 0.5f), p2.kartParts.myCamera.rect);
        Assert.False(Game.Kart(2).effects.audioActive);

        // The timeline is cumulative. At 10.2 s the countdown is showing, by 13.2 s the karts are
        // activated but not racing, and by 16.2 s they race and the GUI is InRace.
        Host.Run(9);
        Assert.Equal(GameController.GUIModes.Countdown, GameController.GUIMode);
        Assert.False(p2.activated);
        Host.Run(3);
        Assert.True(p2.activated);
        Assert.False(p2.racing);
        Host.Run(3);
        Assert.True(p2.racing);
        Assert.Equal(GameController.GUIModes.InRace, GameController.GUIMode);
    }

    [Fact]
    public void UniversalSelectSkipsTheIntro()
    {
        Game.Race(seconds: 2);
        // Return acts as select here: pressed 2 s into the intro, it moves the track camera's
        // timer to about 8 s, and the range leaves room for the frame the tap runs.
        Game.Tap(KeyCode.Return);
        Assert.InRange(Object.FindObjectOfType<TrackCameraBehavior>().timePassed, 8f, 8.2f);
    }

    [Fact]
    public void CheckpointsCountLapsWithSoundsAndTheFinalLapStopsTheMusic()
    {
        GameObject kart = Game.Race();
        KartController kc = kart.GetComponent<KartController>();
        // With fromStart, one Game.Lap completes lap 1, so highestLap becomes 2. The music stops
        // only once the final lap, lap 3 of the default length, begins.
        Game.Lap(kart, fromStart: true);
        Assert.Equal(2, kc.highestLap);
        Assert.Equal("lap", TrackAudio.lastOneShot.name);
        Assert.True(TrackAudio.isPlaying);
        Game.Lap(kart);
        Assert.Equal(3, kc.highestLap);
        Assert.Equal("final lap", TrackAudio.lastOneShot.name);
        Assert.True(Object.FindObjectOfType<TrackCameraBehavior>().someoneOnFinalLap);
        Assert.False(TrackAudio.isPlaying);
    }

    [Fact]
    public void ABackwardPassCountsDownAndWarnsOfTheWrongWay()
    {
        GameObject kart = Game.Race();
        KartController kc = kart.GetComponent<KartController>();
        Game.Lap(kart, fromStart: true);
        int passed = kc.checkpointsPassed;
        // Checkpoint 3 comes just before the finish line, so touching it right after a lap is a
        // backward pass. The count drops by one and WrongWay is set; it clears by 3.1 s, and
        // crossing checkpoint 0 again restores the count.
        Game.Trigger(kart, GameObject.Find("Checkpoint 3"));
        Host.Frame();
        Assert.Equal(passed - 1, kc.checkpointsPassed);
        Assert.True(kc.WrongWay);
        Host.Run(3.1f);
        Assert.False(kc.WrongWay);
        Game.Trigger(kart, GameObject.Find("Checkpoint 0"));
        Host.Frame();
        Assert.Equal(passed, kc.checkpointsPassed);
    }

    [Fact]
    public void PlacesAreRankedByProgressEveryFrame()
    {
        GameObject kart = Game.Race();
        Game.Trigger(kart, GameObject.Find("Checkpoint 0"));
        Host.Frame();
        Assert.NotEqual(1, GameController.racer[0].place);
        Game.Trigger(kart, GameObject.Find("Checkpoint 1"));
        // Checkpoint 1 passed and a position past corner 1 toward corner 2 give racer 0 the most
        // progress; 0.04 s runs at least one frame so places are re-ranked.
        kart.transform.position = new Vector3(100, 0, 60);
        Host.Run(0.04f);
        Assert.Equal(1, GameController.racer[0].place);
        // The places must be exactly 1 to 8, with no ties or gaps.
        Assert.Equal(Enumerable.Range(1, 8), GameController.racer.Select(r => (int)r.place).OrderBy(p => p));
    }

    [Fact]
    public void FinishingLeadsThroughResultsAndStandingsToTheNextRaceScreen()
    {
        // With the Single length, the one lap from the start finishes the race.
        GameObject kart = Game.Race(length: GameController.LevelLengths.Single);
        Game.Lap(kart, fromStart: true);
        Assert.True(kart.GetComponent<KartController>().finished);
        Assert.Equal("victory", TrackAudio.lastOneShot.name);
        Host.Run(1);
        // Each Accept advances one screen: finish, then, 1.5 s later, results with +10 for the
        // winner, then standings, then the next-race screen.
        Game.Accept();
        Assert.Equal(GameController.GUIModes.RaceFinish, GameController.GUIMode);
        Host.Run(1.5f);
        Assert.Contains("Race Results", Game.Labels);
        Assert.Contains("+ 10", Game.Labels);
        Game.Accept();
        Assert.Equal(GameController.GUIModes.RaceStandings, GameController.GUIMode);
        Game.Accept();
        Assert.Equal(GameController.GUIModes.NextRaceScreen, GameController.GUIMode);
        Assert.Contains("Next Race", Game.Labels);
        Assert.Equal(1, GameController.racer[0].lastRacePosition);
        Assert.Equal(10, GameController.racer[0].points);
    }

    [Fact]
    public void TimeTrialsKeepTheBestRaceAndLapTimesApartFromAnarchy()
    {
        GameObject kart = Game.Race(GameController.GameModes.TimeTrials, length: GameController.LevelLengths.Single);
        // Two seconds of driving before the lap make the race time nonzero.
        Host.Run(2);
        Game.Lap(kart, fromStart: true);
        float time = kart.GetComponent<KartController>().time;
        Host.Run(1);
        Game.Accept();
        // The race time becomes the best time in both the getter and the stored PlayerPrefs float,
        // and lap 1's time is stored as well. bestTimesAnarchy[0,0] stays 0, so the anarchy table
        // is untouched.
        Assert.Equal(time, GameController.GetBestTime(0, false));
        Assert.Equal(time, PlayerPrefs.GetFloat("LK8TTDt0bt"));
        Assert.Equal(kart.GetComponent<KartController>().lapTime[1], GameController.bestTimes[0, 1]);
        Assert.Equal(0, GameController.bestTimesAnarchy[0, 0]);
    }

    [Fact]
    public void GrandPrixRunsItsRacesInOrderThenShowsTheTrophy()
    {
        Game.Start();
        GameController.GameMode = GameController.GameModes.GrandPrix;
        // In order with two races, the loop expects scene 4 and then scene 5.
        GameController.CourseSelectMode = GameController.CourseSelectModes.InOrder;
        GameController.LevelLength = GameController.LevelLengths.Single;
        GameController.numberOfRaces = 2;
        GameController.MasterGC.InitializeRacers(1, true, 1);
        GameController.MasterGC.GoToScene(4);
        foreach (int scene in new[] { 4, 5 })
        {
            // 16.2 s covers the intro and countdown, as traced in the first test, so the race is
            // running before the lap is driven.
            Host.Run(16.2f);
            Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
            Game.Lap(GameController.racer[0].car, fromStart: true);
            Host.Run(1);
            Game.Accept(); Game.Accept(); Game.Accept(); Game.Accept();
        }
        Host.Run(5);
        // After the last race, scene 2 holds the trophy, and first place shows the gold material.
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(new[] { 1, 1, 0, 0 }, GameController.grandPrixResults);
        Assert.Contains("Congratulations!", Game.Labels);
        Assert.Equal(1, trophy.place);
        Assert.Equal("gold", Object.FindObjectOfType<trophy>().GetComponent<Renderer>().sharedMaterial.name);
        Racer winner = GameController.racer[0];
        short points = winner.points;
        // Old exceptions are cleared, so only ones raised while scene 0 loads are counted; the
        // racer object and its points must survive that reload unchanged.
        Host.exceptions.Clear();
        SceneManager.LoadScene(0);   // the title scene's game controller wakes again
        Host.Frame();
        Assert.Empty(Host.exceptions);
        Assert.Same(winner, GameController.racer[0]);
        Assert.Equal(points, winner.points);
    }

    [Fact]
    public void PauseStopsTimeAndResumes()
    {
        GameObject kart = Game.Race();
        // Escape pauses and sets timeScale to 0, so the kart's race time does not advance over the
        // following simulated second; Return picks Resume.
        Game.Tap(KeyCode.Escape);
        Assert.True(GameController.paused);
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Resume", Game.Labels);
        Assert.Contains("Quit To Menu", Game.Labels);
        float time = kart.GetComponent<KartController>().time;
        Host.Run(1);
        Assert.Equal(time, kart.GetComponent<KartController>().time);
        Game.Tap(KeyCode.Return);
        Assert.False(GameController.paused);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PauseQuitsToTheMenuAndTimeTrialsRestart()
    {
        GameObject kart = Game.Race(GameController.GameModes.TimeTrials);
        Game.Tap(KeyCode.Escape);
        Host.Run(0.6f);
        Assert.Contains("Restart", Game.Labels);
        // One step down selects Restart in the Time Trials menu; the old kart is destroyed and a
        // fresh, not yet racing kart is spawned in scene 4.
        Game.Tap(KeyCode.DownArrow);
        Game.Tap(KeyCode.Return);
        Assert.False(GameController.paused);
        Host.Run(1.2f);
        // Unity's overloaded equality reports a destroyed object as null, which is why == is used
        // here.
        Assert.True(kart == null);
        Assert.False(Game.Kart(0).racing);
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        // This waits until the restarted race has passed its countdown; two steps down then select
        // Quit To Menu, which loads scene 1 in MainMenu mode.
        Host.Run(15.2f);
        Game.Tap(KeyCode.Escape);
        Host.Run(0.6f);
        Game.Tap(KeyCode.DownArrow, 2);
        Game.Tap(KeyCode.Return);
        Host.Run(1.2f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(GameController.GUIModes.MainMenu, GameController.GUIMode);
    }
}
