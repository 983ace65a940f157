/*
 * Acts as a single persistent controller that holds race, menu and options state in static fields
 * shared with other scripts, and drives each race and scene change frame by frame. Awake keeps
 * only the first instance, loads saved best times and preferences, creates eight racer slots and
 * seeds them through InitializeRacers. While inRace, Update ranks racers by progress, then steps
 * GUIMode from RaceFinish to RaceStandings to the next screen whenever accept is pressed.
 * GoToScene arms a fade timer that Update advances until ChangeScene runs; ChangeScene resets race
 * flags, sets up music or track data by build index, and loads the scene. Preferences and best
 * times persist in PlayerPrefs, with boolean options packed into one bit field.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run; any later controller finds it non-null and destroys itself,
	/// so this always refers to the surviving, scene-persistent instance.
	/// </summary>
	public static GameObject Master = null;
	public static GameController MasterGC = null;

	//Track stuff
	public static byte totalPlayers;
	public static string cupName;
	public static string trackName;
	/// <summary>
	/// Incremented by ChangeScene each time a track scene loads, and reset to 0 whenever a menu
	/// scene (index 3 or lower) loads.
	/// </summary>
	public static byte currentRaceNumber;
	/// <summary>
	/// Filled in by RecountCheckpoints: checkpoint count minus the finish line, and the highest
	/// waypoint order value.
	/// </summary>
	public static byte numberOfCheckpoints = 0;
	public static byte numberOfWaypoints = 0;
	/// <summary>
	/// Written by SetTrackInfo from lapsByTrack when a track scene is entered.
	/// </summary>
	public static byte numberOfLaps = 1;
	public static bool raceOver = false;
	/// <summary>
	/// Set only by ChangeScene for track scenes; it gates the ranking and finish-screen logic in
	/// Update.
	/// </summary>
	public static bool inRace = false;

	//Loading screens
	public static bool changingScenes = false;
	/// <summary>
	/// Seconds since GoToScene armed a change; the loading overlay appears at 0.9 and the scene
	/// swap fires at 0.95.
	/// </summary>
	public static float sceneChangeDelay = 0f;
	/// <summary>
	/// Target build index; when no change is pending, a value below 4 also lets Update fade
	/// fadeBlack back out.
	/// </summary>
	public static int sceneChangingTo = 0;

	//game modes
	public static GUIModes GUIMode = GUIModes.MainMenu;
	public enum GUIModes : byte { Nothing, MainMenu, ControlSetup, CharacterSelect, SelectPlayers, RaceOptions, CourseSelect
			, SelectCup, RaceIntro, Countdown, InRace, RaceFinish, RaceStandings, NextRaceScreen, TrophyScreen, OptionsMenu, EditControlsMenu, Credits,
			NetworkMain, NetworkLobby, NetworkHost, NetworkJoinIP, NetworkConfirm}
	public static GameModes GameMode = GameModes.GrandPrix;
	public enum GameModes : byte { GrandPrix, TimeTrials, VSRace, NetworkRace }
	public static CourseSelectModes CourseSelectMode = CourseSelectModes.InOrder;
	/// <summary>
	/// Indexed by the byte value of CourseSelectModes, so its order must track that enum: Choose
	/// maps to "Host Select".
	/// </summary>
	private static string[] courseSelectModeNameArray = { "Host Select", "In Order", "Random" };
	public enum CourseSelectModes : byte { Choose, InOrder, RandomOrder }

	//item and class modes
	public static Classes RaceClass = Classes.CC100;
	public static LevelLengths LevelLength = LevelLengths.Normal;
	/// <summary>
	/// Parallel to LevelLengths and read by GetLevelLengthString; both must keep the same order.
	/// </summary>
	private static string[] levelLengthNameArray = { "Single", "Short", "Normal", "Long", "Marathon", "Random" };
	public static ItemModes ItemMode = ItemModes.Normal;
	/// <summary>
	/// Parallel to ItemModes by byte value, read by GetItemModeName.
	/// </summary>
	private static string[] itemModeNameArray = { "None", "Normal", "Boring", "Crazy", "Random" };

	public enum Classes : byte { CC50, CC100, CC150, Mirror, CC200, Sanic, Anarchy }; //The order of items here have a determination on what to call them in various parts of the game.
	public enum LevelLengths : byte { Single, Short, Normal, Long, Marathon, Random };
	public enum ItemModes : byte { None, Normal, Boring, Crazy, Random };
	/// <summary>
	/// Indexed by the Classes byte value; for example CC150 (2) and Mirror (3) both give 2.5.
	/// </summary>
	private static float[] classSpeedArray = { 1.5f, 2f, 2.5f, 2.5f, 4f, 5f, 5.2f };
	private static string[] classNameArray = { "60cc", "120cc", "180cc", "M180cc", "240cc", "M300cc", "Anarchy" };
	/// <summary>
	/// True only at Mirror (3) and Sanic (5), the two classes whose names carry the M prefix.
	/// </summary>
	private static bool[] classIsMirror = { false, false, false, true, false, true, false };

	/// <summary>
	/// Refilled by randomizeCourseOrder with a shuffle of the values 1 to 20.
	/// </summary>
	public static byte[] randomCourseOrder = new byte[20];

	//joystick stuff
	public static bool[] joystickConnected = new bool[4];

	//Racer stuff
	public static Racer[] racer = new Racer[8];
	public static byte humanPlayers = 1;
	public static byte networkPlayers = 0;
	public static byte totalPlayersFinished = 0;

	//AI stuff
	public static bool cpusEnabled = true;
	/// <summary>
	/// GetCPUDifficultyName adds one to this because name index 0 is reserved for CPUs being
	/// disabled.
	/// </summary>
	public static byte cpuDifficulty = 0;
	private static string[] aiDifficultyNameArray = { "None", "Easy", "Normal", "Hard" };

	//gp stuff
	public static byte numberOfRaces = 4;
	public static int[] grandPrixResults = new int[4];

	//track stuff
	public static bool[] courseEnabled = new bool[] { true, true, true, true, true, true, true, true, true, true, true, true, true,
													  true, true, true, true, true, true, true };

	//Options
	public static bool musicEnabled = true;
	public static bool mute = false;
	public static bool firstPersonCamera = false;
	public static int curresID;

	//Pause
	private static bool canPause = true;
	public static bool paused = false;
	/// <summary>
	/// The time scale Unpause restores, so it also sets the speed the game resumes at.
	/// </summary>
	public static float gameSpeed = 1f;

	//audio stuff
	public AudioMixer mainMixer;

	private GUIController gui;

	//best time stuff
	public static float[,] bestTimes = new float[20, 2];
	/// <summary>
	/// Same layout as bestTimes, used instead whenever the race class is Anarchy.
	/// </summary>
	public static float[,] bestTimesAnarchy = new float[20, 2];

	//names
	public static string[] cupNames = new string[] { "Crappy Random Stages That Nobody Wants to Play Cup", "Clogan Cup", "Walogan Cup",
													 "VERY Special Cup", "Rejected Ideas Cup" };
	/// <summary>
	/// Indexed by track ID; SetTrackInfo puts every four consecutive tracks into one cup, so track
	/// 6 belongs to cupNames[1].
	/// </summary>
	public static string[] trackNames = new string[] { "Edwin Speedway", "Roundabout", "Toddler Park", "Miserable Rainy Stage",
													   "Clogan Circuit", "I-5 Loop", "ST Circuit", "The Moon", "Parking Lot", "Offshore Platform",
													   "Funtastic Forest", "Vending Machine", "Lame Kiddie Pool", "Construction Zone", "Notréal",
													   "Refracted Light Boulevard", "Snake Valley", "Motel 4", "Tourist Destination", "debug track" };
	/// <summary>
	/// Rows follow LevelLengths byte values Single to Marathon and columns follow track ID; Random
	/// (5) has no row and is resolved in SetTrackInfo.
	/// </summary>
	public static byte[,] lapsByTrack = new byte[,] {	{1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1},        //Standard track lengths
														{3,5,5,3,2,1,1,2,2,2,2,2,2,2,1,1,2,2,2,1},        //Short lengths
														{5,9,7,5,3,2,2,3,3,3,3,3,3,3,2,2,3,3,3,1},        //Normal lengths
														{9,20,12,7,5,3,3,5,7,5,5,5,5,5,3,3,5,5,5,2},      //Long lengths
														{20,50,25,15,7,5,5,7,15,9,7,7,7,7,5,5,7,7,7,3}    //Marathon lengths
													};

	/// <summary>
	/// Build indices 0 to 3 are treated as menu scenes and 4 upward as tracks throughout this
	/// class.
	/// </summary>
	private int _CurrentSceneID => SceneManager.GetActiveScene().buildIndex;

	void Awake() {

		//Allow only one Game Controller and make the very first one a persistent master
		if (Master == null)	{
			Master = this.gameObject;
			MasterGC = this;
		} else {
			// Returning here stops a duplicate from re-running initialization on the shared static
			// state before it is destroyed.
			Destroy(this.gameObject);
			return;
		}

		if (Application.isMobilePlatform && Screen.height >= 600) {
			Resolution currentRes = Screen.currentResolution;
			Screen.SetResolution(currentRes.width / 2, Screen.currentResolution.height / 2, true);		//Lower the resolution to about 720 so the framerate will be kinder to mobile devices.
		}

		// Loading preferences before UpdateMixer below matters because the mixer snapshot is
		// chosen from the loaded mute and music flags.
		LoadBestLapTimes();
		LoadPrefs();

		Cursor.visible = false;

		//get GUIController
		gui = (GUIController)this.gameObject.GetComponent(typeof(GUIController));

		//make this object persistent because it is the game controller and will be in charge of scene changing
		DontDestroyOnLoad(this.gameObject);

		//initialize racers
		for (int i = 0; i < 8; i++) {
			// The slots must exist before InitializeRacers dereferences them below.
			racer[i] = new Racer();
		}

		//create default controls for Racers 1-4
		racer[0].controlScheme = 0;
		racer[1].controlScheme = 1;
		racer[2].controlScheme = 2;
		racer[3].controlScheme = 3;
		// Slots 4 to 7 reuse schemes 0 to 3, so each of the four schemes is shared by two slots.
		racer[4].controlScheme = 0;
		racer[5].controlScheme = 1;
		racer[6].controlScheme = 2;
		racer[7].controlScheme = 3;

		//start racers for 1P mode with CPUs
		InitializeRacers(1, true, 1);	//By default, only Player 1 is human.
		UpdateMixer();

		// Music starts at launch only in scene 0, two seconds in.
		if (musicEnabled && _CurrentSceneID == 0) {
			GetComponent<AudioSource>().PlayDelayed(2);
		}
	}


	// Update is called once per frame
	void Update() {

		// A slot is marked connected once GetJoystickNames has more than i entries; nothing here
		// ever sets it back to false.
		for (int i = 0; i < 4; i++) {
			if (Input.GetJoystickNames().Length > i) {
				joystickConnected[i] = true;
			}
		}



		//While in a race...
		if (inRace) {
			// Ctrl+F toggles the first-person camera during a race.
			if (Input.GetKeyDown(KeyCode.F)) {
				if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) {
					firstPersonCamera = !firstPersonCamera;
				}
			}
			//If the debug console command is pressed, set racers 1-4 to CPU control for a take-over run.
			if (Input.GetKey(KeyCode.Insert) && Input.GetKey(KeyCode.C)) {
				if (Input.GetKeyDown(KeyCode.Alpha1)) {
					racer[0].car.GetComponent<KartMovement>().AIControlled = true;
				}
				if (Input.GetKeyDown(KeyCode.Alpha2)) {
					racer[1].car.GetComponent<KartMovement>().AIControlled = true;
				}
				if (Input.GetKeyDown(KeyCode.Alpha3)) {
					racer[2].car.GetComponent<KartMovement>().AIControlled = true;
				}
				if (Input.GetKeyDown(KeyCode.Alpha4)) {
					racer[3].car.GetComponent<KartMovement>().AIControlled = true;
				}
			}

			//Rank all racers by their raw position in the race-in-progress. The racer with the racePos hightest raw rating is the furthest along.
			byte count = 0;
			// count tallies finished local humans and countFinish finished remote racers; their
			// sum is compared with the human total below.
			byte countFinish = 0;
			totalPlayersFinished = 0;
			// Slots without a car keep negative infinity, so after the descending sort they fall
			// to the end.
			float[] sortedPositions = { Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity };
			for (int i = 0; i < 8; i++) {
				if (racer[i].car != null) {
					sortedPositions[i] = racer[i].car.GetComponent<KartController>().rawPosition;
					if (racer[i].car.GetComponent<KartController>().finished) {
						// Finishers get 99999 minus their time so they sort above racers whose
						// rawPosition is lower, and a faster time ranks higher: time 80 gives
						// 99919, time 90 gives 99909.
						sortedPositions[i] = 99999f - racer[i].car.GetComponent<KartController>().time;
					}

					if (racer[i].car.GetComponent<KartController>().finished == true) {
						totalPlayersFinished++;
						if (!racer[i].isAI && !racer[i].isRemote) {
							count++;
						}
						if (racer[i].isRemote) {
							countFinish++;
						}
					}
				}
			}
			Array.Sort(sortedPositions);

			// Sort is ascending, so reversing yields furthest-along first.
			Array.Reverse(sortedPositions);	//sort in descending order

			int[] truePositions = new int[8];
			bool[] compared = new bool[8];
			bool ranked = false;
			// For each rank k, the first unranked slot among the first totalPlayers whose
			// rawPosition equals sortedPositions[k] gets place k+1; compared stops one racer
			// taking two ranks when values tie.
			for (int k = 0; k < 8; k++) {
				ranked = false;
				for (int i = 0; i < totalPlayers; i++) {
					if (racer[i].car != null) {
						if ((ranked == false) && (compared[i] == false)) {
							if (racer[i].car.GetComponent<KartController>().rawPosition == sortedPositions[k]) {
								compared[i] = true;
								ranked = true;
								truePositions[k] = i;
								racer[i].place = (byte)(k + 1);
							}
						}
					}
				}
			}

			// Accept is a Universal Select press past 0.1, or throttle past 0.3 when player one
			// uses the touchscreen scheme.
			bool accept = (Input.GetAxis("Universal Select") > 0.1f) || (LKInput.ControlSchemes[0].GetThrottleAxis() > 0.3f && LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen);

			// Network races advance the result screens without waiting for input.
			if (GameMode == GameModes.NetworkRace) {
				accept = true;
			}


			// Ends the race when every local and remote human has finished, or when all but one
			// racer has; with 8 racers, 7 finishers suffice.
			if (count + countFinish == humanPlayers + networkPlayers || totalPlayersFinished >= (totalPlayers - 1)) {
				// Mathf.Min over the array needs every entry of gui.timeFinished to reach 3
				// seconds; ChangeScene resets them to zero.
				if (Mathf.Min(gui.timeFinished) >= 3) {
					// Requiring InRace makes this fire once, since GUIMode becomes RaceFinish
					// right after.
					if (accept && (GUIMode == GUIModes.InRace)) {
						GameObject.FindGameObjectWithTag("TrackCamera").GetComponent<TrackCameraBehavior>().SetCam(true);
						imageEffectsManager.UpdateAll();
						raceOver = true;
						GUIMode = GUIModes.RaceFinish;
						gui.animationTimer = 0f;

						if (GameMode == GameModes.TimeTrials) {
							// Time trial records use racer 0 only; a stored 0 counts as no record,
							// so any time replaces it.
							if (racer[0].car.GetComponent<KartController>().time < GetBestTime(_CurrentSceneID - 4, false) || GetBestTime(_CurrentSceneID - 4, false) == 0) {
								SetBestTime(_CurrentSceneID - 4, false, racer[0].car.GetComponent<KartController>().time);
							}
							// lapTime is read from index 1 through numberOfLaps inclusive, each
							// lap tested against the stored best lap.
							for (int i = 1; i <= numberOfLaps; i++) {
								if (racer[0].car.GetComponent<KartController>().lapTime[i] < GetBestTime(_CurrentSceneID - 4, true) || GetBestTime(_CurrentSceneID - 4, true) == 0) {
									SetBestTime(_CurrentSceneID - 4, true, racer[0].car.GetComponent<KartController>().lapTime[i]);
								}
							}
						}
						// Writes all records to PlayerPrefs on every race finish, not only in time
						// trials.
						SaveBestLapTimes();
					}
				}
			}
			//Transition from the debrief to the standings screens
			if ((GUIMode == GUIModes.RaceFinish) && raceOver) {
				//Allow to go to the next GUI screen
				if (accept && gui.animationTimer > 2f) {
					// Restores Time.timeScale to gameSpeed in case the finish screen was reached
					// while paused.
					Unpause();
					GUIMode = GUIModes.RaceStandings;
					gui.animationTimer = 0f;
				}
			}

			//Transition from the standings screen to the next race screen
			if (GUIMode == GUIModes.RaceStandings) {
				//Allow to go to the next GUI screen
				if (accept && gui.animationTimer > 2f) {
					Unpause();
					gui.animationTimer = 0f;
					// Time trials return to course selection instead of the next-race screen.
					if (GameMode==GameModes.TimeTrials) {
						GUIMode = GUIModes.CourseSelect;
					} else {
						GUIMode = GUIModes.NextRaceScreen;
					}
				}
			}
		}

		// Fade to black rises with the timer, capped at 1, and ChangeScene runs once it reaches
		// 0.95.
		if (changingScenes) {
			sceneChangeDelay += Time.deltaTime;
			gui.fadeBlack = Mathf.Min(sceneChangeDelay, 1f);
			if (sceneChangeDelay >= 0.95f) {
				ChangeScene(sceneChangingTo);
			}
		} else if (sceneChangingTo < 4) {
			gui.fadeBlack = Mathf.Max(0f, gui.fadeBlack - Time.deltaTime);	//hide the black-out shader when the scene hasn't started switching over yet (to avoid the weird freeze before the new scene fires up)
		}

		// Music volume is the inverse of the fade, so a fully black screen is silent.
		GetComponent<AudioSource>().volume = 1 - gui.fadeBlack;
		GetComponent<AudioSource>().enabled = !mute;

		if (Input.GetKeyDown(KeyCode.F12)) {
			// The timestamp runs down to the second, so captures taken in separate seconds get
			// distinct file names.
			ScreenCapture.CaptureScreenshot("screenshot-" + System.DateTime.Now.ToString("yyMMdd-HHmmss") + ".png");
		}
	}

	/// <summary>
	/// Play restarts the AudioSource's current clip from the start.
	/// </summary>
	public void ReevaluateMusic() {
		if (!musicEnabled) {
			GetComponent<AudioSource>().Stop();
		} else if (musicEnabled) {
			GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// numberOfWaypoints becomes the highest waypoint order value, not the waypoint count; orders 0
	/// to 11 give 11.
	/// </summary>
	public void RecountCheckpoints() {
		GameObject[] checkers = GameObject.FindGameObjectsWithTag("Checkpoint");
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("AI Waypoint");
		byte waypointMax = 0;
		foreach (GameObject waypoint in waypoints) {
			if (waypoint.GetComponent<AIwaypointController>().order > waypointMax) {
				waypointMax = waypoint.GetComponent<AIwaypointController>().order;
			}
		}
		// With no checkpoints tagged, 0 - 1 = -1 cast to byte becomes 255.
		numberOfCheckpoints = (byte)(checkers.GetLength(0) - 1);	//first checkpoint is the finish line; we don't count it
		numberOfWaypoints = waypointMax;
	}

	/// <summary>
	/// Loads at once through ChangeScene, skipping the fade that GoToScene uses.
	/// </summary>
	public void ReloadCurrentScene() {
		ChangeScene(_CurrentSceneID);
	}

	/// <summary>
	/// Only arms the fade; Update calls ChangeScene once sceneChangeDelay reaches 0.95.
	/// </summary>
	public void GoToScene(int SceneIndex) {
		changingScenes = true;
		sceneChangeDelay = 0f;
		sceneChangingTo = SceneIndex;
	}

	/// <summary>
	/// Forces full black, clears race flags and finish timers and stops music before choosing
	/// per-scene setup and loading.
	/// </summary>
	public void ChangeScene(int SceneIndex) {
		gui.fadeBlack = 1;
		inRace = false;
		raceOver = false;
		gui.timeFinished = new float[4];
		GetComponent<AudioSource>().Stop();

		// Track scenes map to track ID index minus 4: index 6 gives trackNames[2] in cup 0.
		if (SceneIndex > 3) {
			currentRaceNumber++;

			GUIMode = GUIModes.RaceIntro;
			SetTrackInfo(SceneIndex - 4);
			// Set before loading so Update starts ranking as soon as the track scene runs.
			inRace = true;
		} else {
			currentRaceNumber = 0;

			// Scene 1 gets menuMusic after 1.2 s and scene 2 elevatorMusic after 3 s; other menu
			// indices leave the AudioSource stopped.
			if (SceneIndex == 1) {
				GetComponent<AudioSource>().pitch = 1.0f;
				GetComponent<AudioSource>().clip = GetComponent<MenuSounds>().menuMusic;
				GetComponent<AudioSource>().loop = true;
				if (musicEnabled==true) {
					GetComponent<AudioSource>().PlayDelayed(1.2f);
				}
			} else if (SceneIndex == 2) {
				GetComponent<AudioSource>().pitch = 1.0f;
				GetComponent<AudioSource>().clip = GetComponent<MenuSounds>().elevatorMusic;
				GetComponent<AudioSource>().loop = true;
				if (musicEnabled==true) {
					GetComponent<AudioSource>().PlayDelayed(3.0f);
				}
			}
		}
		gui.animationTimer = 0f;

		// Holding R while a scene change fires enables rainbowRoundabout for the next scene.
		if (Input.GetKey(KeyCode.R)) {
			rainbowRoundabout.Enable();
		} else {
			rainbowRoundabout.Disable();
		}

		// When loading completes, sceneLoaded calls _OnLevelWasLoaded to end the fade state.
		SceneManager.LoadScene(SceneIndex);
	}
	private void OnEnable()
	{
		// Pairing with OnDisable keeps the static sceneLoaded event from calling into a disabled
		// or destroyed controller.
		SceneManager.sceneLoaded += _OnLevelWasLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= _OnLevelWasLoaded;
	}

	//called by the hooked event after a new scene has been completed loading
	private void _OnLevelWasLoaded(Scene s, LoadSceneMode m) {
		// Clearing these removes the loading overlay; Update then fades fadeBlack out only for
		// menu targets.
		changingScenes = false;
		sceneChangeDelay = 0f;
	}

	//called internally by the ChangeScene script to return values that are part of that track
	private void SetTrackInfo(int TrackID) {
		// Floor of TrackID / 4 groups tracks 0 to 3 into cup 0 up to 16 to 19 into cup 4.
		cupName = cupNames[Mathf.FloorToInt(TrackID / 4f)];
		trackName = trackNames[TrackID];
		if (LevelLength != LevelLengths.Random) {
			numberOfLaps = lapsByTrack[(byte)LevelLength, TrackID];
		} else {
			// Frame count modulo 10 indexes a weighted table: Single and Short 2 in 10 each,
			// Normal 3, Long 2, Marathon 1; frame 1237 gives 7, so the Long row.
			int rng = Time.frameCount % 10;
			int[] randomTable = new int[] { 0, 0, 1, 1, 2, 2, 2, 3, 3, 4 };
			numberOfLaps = lapsByTrack[randomTable[rng], TrackID];
		}
	}

	/// <summary>
	/// The cpuDifficulty parameter shadows the static field, so only each racer's copy is set here,
	/// not GameController.cpuDifficulty.
	/// </summary>
	public void InitializeRacers(byte numberOfHumanPlayers, bool cpuPlayers, byte cpuDifficulty) {
		humanPlayers = numberOfHumanPlayers;
		if (cpuPlayers) {
			// With CPUs every one of the 8 slots races; without them only the human slots count.
			totalPlayers = 8;
		} else {
			totalPlayers = humanPlayers;
		}

		// Each slot's bias is its multiplier times the difficulty modifier: slot 4 at difficulty 2
		// gives 1.12 * 1.6 = 1.792.
		float[] cpuMultipliers = new float[8] { 0.8f, 0.9f, 0.84f, 0.92f, 1.12f, 1.07f, 0.99f, 0.94f }; //Determine character variance factor
		// Difficulty 0 gives 1.05, 1 gives 1.30, and 2 or more gives 1.60.
		float difficultyModifier = 1.05f;
		if (cpuDifficulty == 1) {
			difficultyModifier = 1.30f;
		} else if (cpuDifficulty >= 2) {
			difficultyModifier = 1.60f;
		}


		for (int i = 0; i < 8; i++) {
			racer[i].isAI = true;
		}
		for (int i = 0; i < 4; i++) {
			if (i < numberOfHumanPlayers) {
				// Client.localPlayerIDs gives the racer slot for local player i, so humans need
				// not occupy the first slots; at most four are set.
				racer[Client.localPlayerIDs[i]].isAI = false;
			}
		}

		for (int i = 0; i < 8; i++) {
			racer[i].participating = false;
			racer[i].points = 0;
			racer[i].lastRacePosition = 0;	//needed if network players don't use it
			racer[i].cpuBias = cpuMultipliers[i] * difficultyModifier;
			racer[i].cpuDifficulty = cpuDifficulty;
			//fill out the car number and participating flag on every race to cover for network races too
			if (i + 1 <= totalPlayers) {
				racer[i].participating = true;
			}
			// setting unique character/kart combinations looks crappy, but this allows cpuDriverEssentials to indentify all cpu slots from other network racers in coop.
			if (racer[i].isAI == true) {
				// Rerolls until no other slot holds the same characterID; seven other slots can
				// hold at most seven of the eight values, so a free one always exists and the loop
				// ends.
				bool unique = false;
				while (!unique) {
					unique = true;
					racer[i].characterID = (byte)UnityEngine.Random.Range(0, 8);
					for (int j = 0; j < 8; j++) {
						if (racer[i].characterID == racer[j].characterID && j != i) {
							unique = false;
						}
					}
				}
				// Kart IDs range 0 to 8 and may repeat between racers.
				racer[i].kartID = (byte)UnityEngine.Random.Range(0, 9);
			}
		}
	}



	//Stuff for "No Course Solve"
	public void randomizeCourseOrder() {
		// A fresh zeroed array means unfilled slots never match a candidate, since candidates run
		// 1 to 20.
		randomCourseOrder = new byte[20];
		for (int i = 0; i < 20; i++) {
			bool random = false;
			while (!random) {
				random = true;
				// Rejection sampling: a value already used elsewhere sets random false and is
				// redrawn, leaving a shuffle of 1 to 20.
				randomCourseOrder[i] = (byte)UnityEngine.Random.Range(1, 21);

				for (int j = 0; j < 20; j++) {
					if (randomCourseOrder[j] == randomCourseOrder[i] && j != i) {
						random = false;
					}
				}
			}
		}
	}


	/// <summary>
	/// The overlay shows from 0.9, just before the swap at 0.95, and stays until _OnLevelWasLoaded
	/// resets the timer.
	/// </summary>
	void OnGUI() {
		// Simple loading screen overlay
		if (sceneChangeDelay >= 0.9f) {
			GUI.depth = -1;
			GUI.color = Color.black;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), gui.mainStyle.normal.background);

			GUI.color = Color.gray;
			GUI.DrawTexture(new Rect(Screen.width - 300, Screen.height - 100, 250, 50), gui.mainStyle.normal.background);

			GUI.color = Color.white;
			GUI.backgroundColor = Color.clear;
			// mainStyle is shared with GUIController, so the text colour is put back to white
			// afterwards; font, size and alignment stay as set here.
			gui.mainStyle.normal.textColor = Color.black;
			gui.mainStyle.font = gui.font[1];
			gui.mainStyle.fontSize = 36;
			gui.mainStyle.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(Screen.width - 300, Screen.height - 100, 250, 50), "Loading...", gui.mainStyle);

			gui.mainStyle.normal.textColor = Color.white;
			GUI.depth = 0;
		}
	}

	public void Play3DSoundKartCameras(AudioClip sound, Vector3 soundPosition, float radius, float volume, float pitch)	{
		// Both 3D helpers hand this controller's AudioSource to Audio3D along with the sound
		// parameters.
		Audio3D.Play3DSoundKartCameras(sound, GetComponent<AudioSource>(), soundPosition, radius, volume, pitch);
	}

	public void Play3DSound(AudioClip sound, Vector3 soundPosition, float radius, float volume, float pitch, Vector3[] listenerPositions) {
		Audio3D.Play3DSound(sound, GetComponent<AudioSource>(), soundPosition, radius, volume, pitch, listenerPositions);
	}

	public void UpdateMixer() {
		// Mute picks "Mute"; otherwise music on picks "All" and off picks "No Music", blended in
		// over 0.5 s at full weight.
		mainMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { mainMixer.FindSnapshot( (!mute)?((musicEnabled)?"All":"No Music"):"Mute" ) },
										new float[] {1}, 0.5f);
	}

	public static void LoadBestLapTimes() {
		for (int i = 0; i < 20; i++) {
			// Column 0 keys end in "bt" and column 1 in "bl", with an extra "A" for Anarchy;
			// missing keys read as 0, meaning no record.
			bestTimes[i, 0] = PlayerPrefs.GetFloat("LK8TTDt" + i.ToString() + "bt", 0);
			bestTimes[i, 1] = PlayerPrefs.GetFloat("LK8TTDt" + i.ToString() + "bl", 0);
		}
		for (int i = 0; i < 20; i++) {
			bestTimesAnarchy[i, 0] = PlayerPrefs.GetFloat("LK8TTDt" + i.ToString() + "btA", 0);
			bestTimesAnarchy[i, 1] = PlayerPrefs.GetFloat("LK8TTDt" + i.ToString() + "blA", 0);
		}
	}

	public static void SaveBestLapTimes() {
		for (int i = 0; i < 20; i++) {
			PlayerPrefs.SetFloat("LK8TTDt" + i.ToString() + "bt", bestTimes[i, 0]);
			PlayerPrefs.SetFloat("LK8TTDt" + i.ToString() + "bl", bestTimes[i, 1]);
		}
		for (int i = 0; i < 20; i++) {
			PlayerPrefs.SetFloat("LK8TTDt" + i.ToString() + "btA", bestTimesAnarchy[i, 0]);
			PlayerPrefs.SetFloat("LK8TTDt" + i.ToString() + "blA", bestTimesAnarchy[i, 1]);
		}
	}

	public static void SavePrefs() {
		//Create bit flag integer for other true/false settings
		int pref_flag = (BoolToInt(musicEnabled) << 0) + (BoolToInt(mute) << 1) + (BoolToInt(GUIController.drawSpeedo) << 2) + (BoolToInt(GUIController.metric) << 3) +
						(BoolToInt(imageEffectsManager.fx_motion_blur_enabled) << 4) + (BoolToInt(GUIController.useVSync) << 5) + (BoolToInt(GUIController.fpsCounter) << 6) +
						(BoolToInt(Screen.fullScreen) << 7) + (BoolToInt(MinimapDrawer.drawMinimap) << 8) + (BoolToInt(firstPersonCamera) << 9);

		imageEffectsManager.UpdateAll();	//Called here and in LoadPrefs to apply the settings immediately and to keep the fx_X bools properly initialized.
		PlayerPrefs.SetInt("LK8OPtf", pref_flag);
		PlayerPrefs.SetInt("LK8OPres", curresID);
		PlayerPrefs.SetInt("LK8OFXQual", imageEffectsManager.fx_quality);
		LKInput.Save();

		// PlayerPrefs.Save runs last so the pending writes are flushed to disk.
		PlayerPrefs.Save();
	}

	public static void LoadPrefs() {
		//Load bit flag integer and apply boolean preferences.
		int pref_flag = PlayerPrefs.GetInt("LK8OPtf", 297);
		// GetBit positions are 1-based, so position 1 reads bit 0 written by musicEnabled; a flag
		// of 5 gives music on, mute off, speedometer on.
		musicEnabled = GetBit(pref_flag, 1);
		mute = GetBit(pref_flag, 2);
		GUIController.drawSpeedo = GetBit(pref_flag, 3);
		GUIController.metric = GetBit(pref_flag, 4);
		imageEffectsManager.fx_motion_blur_enabled = GetBit(pref_flag, 5);
		GUIController.useVSync = GetBit(pref_flag, 6);
		GUIController.fpsCounter = GetBit(pref_flag, 7);
		Screen.fullScreen = GetBit(pref_flag, 8);
		MinimapDrawer.drawMinimap = GetBit(pref_flag, 9);
		firstPersonCamera = GetBit(pref_flag, 10);

		imageEffectsManager.UpdateAll();	//Called here and after the load to apply the settings immediately and to keep the fx_X bools properly initialized.

		// Defaults to the last listed resolution; UpdateResolution clamps the index into range.
		curresID = PlayerPrefs.GetInt("LK8OPres", (Screen.resolutions.Length - 1));
		imageEffectsManager.fx_quality = PlayerPrefs.GetInt("LK8OFXQual", 0);
		LKInput.Load();

		UpdateResolution();
		QualitySettings.vSyncCount = (GUIController.useVSync)?1:0;
	}

	/// <summary>
	/// After DeleteAll both loads fall back to their defaults, leaving every best time at 0.
	/// </summary>
	public static void EraseData() {
		PlayerPrefs.DeleteAll();
		LoadPrefs();
		LoadBestLapTimes();
	}

	public static void Pause() {
		if (canPause) {
			paused = true;
			// A time scale of 0 freezes time-driven updates until Unpause restores gameSpeed.
			Time.timeScale = 0;
		}
	}
	public static void Unpause() {
		paused = false;
		Time.timeScale = gameSpeed;
	}

	public static int BoolToInt(bool b) {
		return (b)?1:0;
	}

	public static bool IntToBool(int i) {
		return (i != 0)?true:false;
	}

	//Bit masks!! We're doing bit masks!
	public static bool GetBit(int i, byte pos) {
		// Tests bit pos-1, so pos 3 checks mask 4.
		return ( (i & (1 << (pos-1)) ) != 0 )?true:false;
	}

	public static float GetBestTime(int track, bool lap) {
		// Anarchy selects the separate table; lap selects column 1, otherwise column 0.
		return (!Anarchy)?bestTimes[track, (!lap)?0:1]:bestTimesAnarchy[track, (!lap)?0:1];
	}

	public static void SetBestTime(int track, bool lap, float value) {
		if (Anarchy) {
			bestTimesAnarchy[track, (!lap)?0:1] = value;
		} else {
			bestTimes[track, (!lap)?0:1] = value;
		}
	}

	public static float GetClassSpeedFactor() {
		return classSpeedArray[(byte)RaceClass];
	}
	public static string GetClassName() {
		return classNameArray[(byte)RaceClass];
	}
	public static string GetClassName(Classes c) {
		return classNameArray[(byte)c];
	}
	public static string GetLevelLengthString() {
		return levelLengthNameArray[(byte)LevelLength];
	}
	public static bool GetClassIsMirror() {
		return classIsMirror[(byte)RaceClass];
	}
	public static bool Anarchy { get { return (RaceClass == Classes.Anarchy); } }
	public static string GetCourseSelectionModeName() {
		return courseSelectModeNameArray[(byte)CourseSelectMode];
	}
	public static string GetItemModeName() {
		return itemModeNameArray[(byte)ItemMode];
	}
	public static string GetCPUDifficultyName() {
		// CPUs off gives "None"; otherwise difficulty 0 gives "Easy" and 2 gives "Hard".
		return aiDifficultyNameArray[(cpusEnabled == false)?0:(cpuDifficulty + 1)];
	}

	/// <summary>
	/// Desktop and fullscreen web apply the stored resolution, windowed web is fixed at 1280x720,
	/// and mobile halves displays taller than 720 or just goes fullscreen.
	/// </summary>
	public static void UpdateResolution() {        //Update the applied resolution to match what's in the settings
		if (!Application.isMobilePlatform) {
			Resolution[] resolutions = Screen.resolutions;
			curresID = Mathf.Clamp(curresID, 0, resolutions.Length - 1);

			// && binds tighter than ||, so this reads (Web and fullscreen) or not Web.
			if (GUIController.Web && Screen.fullScreen || !GUIController.Web) {
				Screen.SetResolution(resolutions[curresID].width, resolutions[curresID].height, Screen.fullScreen);
			}
			else if (GUIController.Web && !Screen.fullScreen) {
				Screen.SetResolution(1280, 720, false);
			}
		} else {
			if (Screen.currentResolution.height > 720) {
				Screen.SetResolution(Screen.currentResolution.width / 2, Screen.currentResolution.height / 2, true);
			} else {
				Screen.fullScreen = true;
			}
		}
	}

	public static void EnterFullscreen() {
		if (Application.isEditor || Application.isMobilePlatform) {
			return;
		}
		if (GUIController.Web) {

			// Web displays 1440 or more tall are halved, so 2560x1440 becomes 1280x720.
			if (Screen.currentResolution.height >= 1440) {
				Screen.SetResolution(Screen.currentResolution.width / 2, Screen.currentResolution.height / 2, true);
			}
			else {
				Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			}
		}
		else {
			Screen.SetResolution(Screen.width, Screen.height, true);
		}

		if (GUIController.Web) {
			GUIController.canchangequality = false;
		}
	}

	public static void ExitFullscreen() {
		if (Application.isEditor || Application.isMobilePlatform) {
			return;
		}
		// Desktop returns to the stored resolution index; web drops to a 1280x720 window.
		Screen.SetResolution(!GUIController.Web ? Screen.resolutions[curresID].width : 1280, !GUIController.Web ? Screen.resolutions[curresID].height : 720, false);

		if (GUIController.Web) {
			GUIController.canchangequality = false;
		}
	}
}
