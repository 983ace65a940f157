/*
 * Drives the menus the way a player would, through Game.Start, Game.MainMenu and Game.Choose. It
 * checks the GUI mode, the GameController settings and the labels drawn. Game.Choose(301), for
 * example, taps Up 12 times, Down 3, Left 10, Right 1 and then Return. Saved settings are checked
 * by starting again with erase: false, which keeps the PlayerPrefs file that the next start reads.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartOnTheTitleFadesToTheMainMenuShowingLoading()
    {
        Game.Start();
        Assert.Contains("START", Game.Labels);
        // The 1.2 second wait before Return matches Game.MainMenu.
        Host.Run(1.2f);
        // Return is held while up to 100 frames run, until the active scene leaves index 0. Each
        // frame records whether the Loading... label is drawn.
        Input.SetKey(KeyCode.Return, true);
        bool loading = false;
        for (int i = 0; i < 100 && SceneManager.GetActiveScene().buildIndex == 0; i++) { Host.Frame(); loading |= Game.Labels.Contains("Loading..."); }
        Input.SetKey(KeyCode.Return, false);
        Host.Run(1.5f);
        Assert.True(loading);
        // The main menu shows exactly these five labels in this order. The tests reach Grand Prix
        // with 0, Time Trials with 100, VS Race with 200, Options with 300 and Quit with 301.
        Assert.Equal(new[] { "Grand Prix", "Time Trials", "VS Race", "Options", "Quit" }, Game.Labels);
    }

    [Fact]
    public void InsertNineLOnTheTitleEngagesCrappyAwfulMode()
    {
        // Insert and L stay held while 9 is tapped. Afterwards exactly one character is unlocked
        // and the second one is renamed.
        Game.Start();
        Input.SetKey(KeyCode.Insert, true);
        Input.SetKey(KeyCode.L, true);
        Game.Tap(KeyCode.Alpha9);
        Assert.True(CrappyAwfulMode.Engaged);
        Assert.Equal(1, Racer.unlocked.Count(u => u));
        Assert.Equal("Not Logan", Racer.charNames[1]);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Game.MainMenu();
        Game.Choose(301);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ThreeAndFourPlayersNeedJoysticks()
    {
        Game.MainMenu();
        // The same choice 101 gives 2 players while no joysticks are present, and 4 once two
        // joystick names are present.
        Game.Choose(200);
        Assert.Equal(GameController.GUIModes.SelectPlayers, GameController.GUIMode);
        Game.Choose(101);
        Assert.Equal(2, GameController.humanPlayers);
        Input.joystickNames = new[] { "Pad A", "Pad B" };
        Game.Choose(101);
        Assert.Equal(4, GameController.humanPlayers);
    }

    [Fact]
    public void ControlSetupMovesAPlayerToAnotherScheme()
    {
        Game.MainMenu();
        // 200 opens player select, and 201 there opens control setup, as the assert below checks.
        Game.Choose(200);
        Game.Choose(1);
        Game.Choose(201);
        Assert.Equal(GameController.GUIModes.ControlSetup, GameController.GUIMode);
        Game.Choose(1);   // player 2 takes Keyboard 1, and player 1 gets player 2's scheme
        Assert.Equal(0, GameController.racer[1].controlScheme);
        Assert.Equal(1, GameController.racer[0].controlScheme);
        Assert.Contains("Keyboard 1", Game.Labels);
    }

    /// <summary>
    /// Shared route for Grand Prix: 0 picks Grand Prix, 600 reaches character select, and the 0.3
    /// second wait lets that screen take input.
    /// </summary>
    static void ToCharacterSelect()
    {
        Game.MainMenu();
        Game.Choose(0);
        Game.Choose(600);
        Assert.Equal(GameController.GUIModes.CharacterSelect, GameController.GUIMode);
        Host.Run(0.3f);
    }

    [Fact]
    public void CharacterSelectRefusesALockedCharacterAndShowsKartStats()
    {
        ToCharacterSelect();
        Game.Tap(KeyCode.S, 9);   // down the list; the ninth character is locked
        // The selection ends on ID 7 rather than the locked ID 8.
        Assert.Equal(7, GameController.racer[0].characterID);
        // After D, the labels show the kart stats headings and the kart name.
        Game.Tap(KeyCode.D);
        Game.Tap(KeyCode.S, 2);
        Assert.Contains("Speed:\nAcceleration:\nWeight:\nHandling:", Game.Labels);
        Assert.Contains("Scogan Bus", Game.Labels);
        Game.Tap(KeyCode.D);
        Host.Frame();
        Assert.Equal(GameController.GUIModes.SelectCup, GameController.GUIMode);
        // The seven CPUs get seven different characters, none of them the player's ID 7.
        var cpus = GameController.racer.Skip(1).Select(r => r.characterID).ToArray();
        Assert.Equal(7, cpus.Distinct().Count());
        Assert.DoesNotContain((byte)7, cpus);
    }

    [Fact]
    public void VsRaceSetupSetsClassItemsCpusLengthRacesAndCourses()
    {
        Game.MainMenu();
        Game.Choose(200);
        Game.Choose(201);
        Game.Choose(600);
        Host.Run(0.3f);
        // Two D taps take the screen from character select to race options.
        Game.Tap(KeyCode.D, 2);
        Host.Frame();
        Assert.Equal(GameController.GUIModes.RaceOptions, GameController.GUIMode);
        // Each Choose sets one option. The asserts below give the outcome: 150cc, long levels, CPU
        // difficulty 2, 5 races, crazy items and random course order.
        Game.Choose(1);
        Game.Choose(3);
        Game.Choose(103);
        Game.Choose(105);
        Game.Choose(206);
        Game.Choose(202);
        Assert.Equal(GameController.Classes.CC150, GameController.RaceClass);
        Assert.Equal(GameController.LevelLengths.Long, GameController.LevelLength);
        Assert.Equal(2, GameController.cpuDifficulty);
        Assert.Equal(5, GameController.numberOfRaces);
        Assert.Equal(GameController.ItemModes.Crazy, GameController.ItemMode);
        Assert.Equal(GameController.CourseSelectModes.RandomOrder, GameController.CourseSelectMode);
        // Track scenes start at index 4, so a first randomCourseOrder entry of 5 loads scene 8.
        Game.Choose(301);
        Host.Run(1.1f);
        Assert.Equal(GameController.randomCourseOrder[0] + 3, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void CupSelectStartsTheCupsFirstTrack()
    {
        // 101 picks a cup and 201 confirms it. Scene 8 is that cup's first track, with 3 laps.
        ToCharacterSelect();
        Game.Tap(KeyCode.D, 2);
        Game.Choose(101);
        Game.Choose(201);
        Host.Run(1.1f);
        Assert.Equal(8, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Clogan Circuit", GameController.trackName);
        Assert.Equal("Clogan Cup", GameController.cupName);
        Assert.Equal(3, GameController.numberOfLaps);
        Assert.Contains("Clogan Circuit", Game.Labels);
    }

    [Fact]
    public void TimeTrialCourseSelectStartsTheChosenCourse()
    {
        Game.MainMenu();
        Game.Choose(100);
        Game.Choose(600);
        Host.Run(0.3f);
        Game.Tap(KeyCode.D, 2);
        Host.Run(0.4f);
        Assert.Equal(GameController.GUIModes.CourseSelect, GameController.GUIMode);
        // A disabled course plays the invalid sound and leaves the menu where it is.
        GameController.courseEnabled[6] = false;   // the tile in row 2, column 1
        Game.Choose(201);
        Assert.Equal("invalid", GameController.Master.GetComponent<AudioSource>().lastOneShot.name);
        // Disabling a different course shows that only the chosen tile is checked. Course 6 then
        // loads scene 10.
        GameController.courseEnabled[6] = true;
        GameController.courseEnabled[9] = false;   // the tile in row 1, column 2
        Game.Choose(201);
        Host.Run(1.1f);
        Assert.Equal(10, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("ST Circuit", GameController.trackName);
        Assert.Equal(2, GameController.numberOfLaps);
    }

    [Fact]
    public void OptionsSaveKeepsThemForTheNextStart()
    {
        Game.MainMenu();
        // 300 opens options. The next choices turn on the FPS counter, metric units, mute and
        // quality level 4, as the asserts show.
        Game.Choose(300);
        Game.Choose(106);
        Game.Choose(6);
        Game.Choose(3);
        Game.Choose(100);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal("Mute", GameController.MasterGC.mainMixer.current.name);
        // In options, 300 saves and returns to the main menu.
        Game.Choose(300);
        Assert.Equal(GameController.GUIModes.MainMenu, GameController.GUIMode);
        // A restart that keeps the PlayerPrefs file must load every saved value back.
        Game.Start(erase: false);
        Assert.True(GUIController.fpsCounter);
        Assert.True(GUIController.metric);
        Assert.True(GameController.mute);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal("Mute", GameController.MasterGC.mainMixer.current.name);
    }

    [Fact]
    public void EraseDataPutsTheDefaultsBack()
    {
        // The FPS option and a best time are saved first, so the erase has values on file to
        // clear.
        Game.MainMenu();
        Game.Choose(300);
        Game.Choose(106);
        Game.Choose(300);
        GameController.bestTimes[3, 0] = 61;
        GameController.SaveBestLapTimes();
        Game.Choose(300);
        Game.Choose(303);
        Assert.False(GUIController.fpsCounter);
        Assert.Equal(0, GameController.bestTimes[3, 0]);
    }

    [Fact]
    public void CreditsAndBack()
    {
        Game.MainMenu();
        Game.Choose(300);
        Game.Choose(302);
        Assert.Contains(Game.Labels, l => l.StartsWith("©2014"));
        // Return leaves the credits and goes back to the options menu.
        Game.Tap(KeyCode.Return);
        Assert.Equal(GameController.GUIModes.OptionsMenu, GameController.GUIMode);
    }

    [Fact]
    public void EditControlsRebindsResetsAndSaves()
    {
        Game.MainMenu();
        Game.Choose(300);
        Game.Choose(301);
        Assert.Equal(GameController.GUIModes.EditControlsMenu, GameController.GUIMode);
        Game.Choose(1);          // Keyboard 2, accelerate
        // The chosen slot takes the next key pressed, and the label then shows its name.
        Game.Tap(KeyCode.I);
        Assert.Equal(KeyCode.I, LKInput.Keyboard2.accelerate);
        Assert.Contains("I", Game.Labels);
        Game.Choose(1001);       // Pause
        Game.Tap(KeyCode.P);
        Assert.Equal(KeyCode.P, LKInput.Pause);
        // 900 leaves the editor, and the restart below shows the bindings were saved.
        Game.Choose(900);
        Game.Start(erase: false);
        Assert.Equal(KeyCode.I, LKInput.Keyboard2.accelerate);
        Assert.Equal(KeyCode.P, LKInput.Pause);
        Game.MainMenu(erase: false);
        Game.Choose(300);
        Game.Choose(301);
        // 1000 resets the bindings, and UpArrow and Escape are the defaults checked here.
        Game.Choose(1000);
        Assert.Equal(KeyCode.UpArrow, LKInput.Keyboard2.accelerate);
        Assert.Equal(KeyCode.Escape, LKInput.Pause);
    }

    [Fact]
    public void EditControlsTakesOnlyItsOwnJoysticksButtons()
    {
        Game.MainMenu();
        // With one joystick present, the Joystick 1 drift slot ignores a joystick 2 button and the
        // keyboard key K, and takes only Joystick1Button9.
        Input.joystickNames = new[] { "Pad A" };
        Game.Choose(300);
        Game.Choose(301);
        Game.Choose(602);        // Joystick 1, drift
        Game.Tap(KeyCode.Joystick2Button9);
        Game.Tap(KeyCode.K);
        Game.Tap(KeyCode.Joystick1Button9);
        Assert.Equal(KeyCode.Joystick1Button9, LKInput.Joystick1.drift);
    }

    [Fact]
    public void FpsCounterIsShownAndHidden()
    {
        // 106 and 107 turn the FPS label on and off.
        Game.MainMenu();
        Game.Choose(300);
        Game.Choose(106);
        Assert.Contains(Game.Labels, l => l.StartsWith("FPS "));
        Game.Choose(107);
        Assert.DoesNotContain(Game.Labels, l => l.StartsWith("FPS "));
    }

    [Fact]
    public void TheNinthCharacterUnlocksAfterEnoughLaunches()
    {
        Game.Start();
        // Each Start with erase: false counts as one more launch on the same prefs file. The loop
        // stops when the ninth character unlocks or after 25 launches, and the two stored counts
        // are then checked against it.
        int launches = 1;
        for (; !Racer.unlocked[8] && launches < 25; launches++) Game.Start(erase: false);
        Assert.True(Racer.unlocked[8]);
        Assert.Equal(launches, PlayerPrefs.GetInt("FLOSHINGDO"));
        Assert.Equal(PlayerPrefs.GetInt("UNLOCK9") + 1, launches);
    }
}
