/*
 * Drives every menu screen, the race HUD and the results and trophy screens from one component,
 * using Unity's immediate-mode GUI. Update turns raw input into one-frame flags: a shared
 * up/down/left/right/confirm/back set for single-controller menus, and per-player arrays for
 * character select. Update also captures new key bindings and, once every local human has finished
 * a race, adds race points and builds the finish and standings orders. OnGUI then branches on
 * GameController.GUIMode and the active scene index, draws buttons through DrawMenuButton, and
 * reacts to the flags by writing static settings on GameController and switching GUIMode. The
 * highlighted button is a row and option pair encoded as row * 100 + option. Each screen sets
 * menu_numberOfRows and menu_optionsInRow while it draws, and the next Update clamps the cursor
 * against them, so the two methods depend on running in that alternating order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start fetches GameController, MinimapDrawer and MenuSounds with GetComponent on its own
/// GameObject, so all three must sit on that same object. Nearly all other shared state is static
/// on GameController, LKInput, Racer and Client.
/// </summary>
public class GUIController : MonoBehaviour {

	/// <summary>
	/// Instance handle for calls that need an object: GoToScene, InitializeRacers,
	/// randomizeCourseOrder, ReevaluateMusic and ReloadCurrentScene. Settings themselves are read
	/// and written on the GameController type directly.
	/// </summary>
	private GameController gc;

    //Used to draw the fancy menu buttons
	public GUIStyle mainStyle = new GUIStyle();
    /// <summary>
    /// font[0] sets headings, button captions and word labels; font[1] sets digits, times and the
    /// small subtitles under buttons. The shared mainStyle above is mutated by every draw. Callers
    /// pick font and fontSize first, and DrawMenuButton overwrites alignment, border, padding and
    /// background. A fontSize left behind by one draw therefore carries into the next unless it is
    /// set again.
    /// </summary>
    public Font[] font = new Font[2];

	/// <summary>
	/// placeTextures is read with a 1-based place minus one, and rankLetters with CalculateRank's
	/// result of 0 to 6. countdownFinishTextures is read with 15 minus the whole seconds of the
	/// intro clock (0 to 3) during the countdown, and at index 4 for the finish banner drawn by
	/// DrawLapTimes.
	/// </summary>
	public Texture[] placeTextures = new Texture[8], rankLetters = new Texture[7], countdownFinishTextures = new Texture[5];

	/// <summary>
	/// These initialisers read the screen size only once. OnGUI stores fresh values at its start,
	/// and Update and the draw helpers use whatever that last pass stored.
	/// </summary>
	private int w = Screen.width, h = Screen.height;

	/// <summary>
	/// Fetched in Start. It supplies the character icons on the character screen and draws the
	/// minimap during races.
	/// </summary>
	private MinimapDrawer minimap;

    /// <summary>
    /// Default fill for panels and for greyed-out buttons (colour scheme 5); its 0.85 alpha lets
    /// the scene show faintly through.
    /// </summary>
    private Color transparentBlack = new Color(0.02f, 0.02f, 0.02f, 0.85f);

    //Fade to black amount
	public float fadeBlack = 0f;

    //Particularly useful for intro scene
	public float animationTimer = 0f;

	//Used to determine when to set whether to draw each end of race place
	public float[] timeFinished = new float[4];
	/// <summary>
	/// Set once the finished race's points have been added in Update, and cleared when the next
	/// race intro shows, so the tally runs once per race. The per-slot timeFinished array above
	/// holds seconds since each local player finished. Its minimum gates the tally, the pause key,
	/// the lap counter and the place badge.
	/// </summary>
	private bool racerPositionArrayUpToDate = false;
	/// <summary>
	/// racerAtPosition[i] is the racer index that finished in place i + 1. The tally fills it and
	/// the Race Results list reads it.
	/// </summary>
	private byte[] racerAtPosition = new byte[8];
	/// <summary>
	/// Points totals copied in place order, then sorted high to low so the standings order can be
	/// matched back to racers.
	/// </summary>
	private short[] racerAtPositionPoints = new short[8];
	/// <summary>
	/// racerLeaderboardPosition[i] is the racer index ranked i + 1 by total points. The standings
	/// list and the trophy screen both read it.
	/// </summary>
	private byte[] racerLeaderboardPosition = new byte[8];
	/// <summary>
	/// Points awarded for places 1 to 8 in the last race. The tally picks the table by field size,
	/// and the results list shows each value as "+ n" beside the finisher.
	/// </summary>
	private short[] pointsByPosition;

    /// <summary>
    /// [0] is the plain button background. [1] is the highlight frame, and is also drawn behind the
    /// item roulette.
    /// </summary>
    public Texture2D[] mainTextures = new Texture2D[2];

	public Texture gameLogo, logo9064, courseLogos;

	/// <summary>
	/// Static display options switched from the Options menu and read by the HUD helpers. useVSync
	/// is reapplied whenever the quality level changes, so the choice survives level switches.
	/// </summary>
	public static bool metric = false, fpsCounter = false, drawSpeedo = true, useVSync = true;

	/// <summary>
	/// Cleared on WebGL when the window is windowed at a size other than 1280 x 720 after
	/// fullscreen has been seen. While it is false, the four quality arrows in Options do nothing.
	/// </summary>
	public static bool canchangequality = true;

	/// <summary>
	/// Key-capture state. -1 means idle. A value of 0 or more is the ID of the binding waiting for
	/// input: row * 100 + scheme column, or 1001 to 1004 for the universal keys. -2 means a key was
	/// captured this frame; OnGUI's Edit Controls branch then sets it back to -1.
	/// </summary>
	private int gettingKey = -1;

	/// <summary>
	/// One logo per cup, indexed by cup number 0 to 4 on Select Cup, Course Select and the trophy
	/// screen.
	/// </summary>
	public Texture2D[] cupLogos = new Texture2D[5];

	/// <summary>
	/// Cursor position plus the grid of the current screen: menu_numberOfRows rows, with
	/// menu_optionsInRow[row] options each. menu_cupSelected outlives the Select Cup screen, so the
	/// trophy screen can show the same cup logo.
	/// </summary>
	private byte menu_rowHighlighted = 0, menu_numberOfRows = 2, menu_optionHighlighted = 0, menu_cupSelected = 0;
	/// <summary>
	/// Replaced by every screen as it draws. Update reads it one frame later to move and clamp the
	/// cursor, so its length must be at least menu_numberOfRows.
	/// </summary>
	private byte[] menu_optionsInRow = new byte[10];
	/// <summary>
	/// Equal to row * 100 + option and rebuilt in Update; for example, row 3 option 1 gives 301.
	/// Button IDs throughout OnGUI are written in this form.
	/// </summary>
	private int menu_IDHighlighted = 0;

	/// <summary>
	/// Cursor token per player on the character screen, indexed by local player ID rather than by
	/// slot.
	/// </summary>
	public Texture2D[] pTokens = new Texture2D[8];

	/// <summary>
	/// One-frame flags for single-controller menus. Update clears them at the start of each frame
	/// and sets one only on the frame an axis first passes its threshold.
	/// </summary>
	private bool up = false, down = false, left = false, right = false, confirm = false, back = false;
	/// <summary>
	/// Latches that stay true while an axis is held, so holding a direction gives a single step.
	/// Each is released once its axis returns inside the dead zone.
	/// </summary>
	private bool triggeredHoriz = false, triggeredVert = false, triggeredButton = false;

	//Using True/False to trigger a button is the old way
	//This becomes our new "Keypress" variable,
	//Which keeps track of what each player's triggers read
	private bool[] pUp = new bool[4], pDown = new bool[4], pConfirm = new bool[4], pBack = new bool[4], pTriggered = new bool[4];
	/// <summary>
	/// Stage of each local slot on the character screen: 1 choosing a character, 2 choosing a kart,
	/// 3 done. The pUp, pDown, pConfirm and pBack arrays above are that screen's one-frame presses,
	/// and pTriggered holds their latches. Backing out of stage 1 gives 0, a holding step. Backing
	/// again wraps the byte to 255, which OnGUI reads as a request to return to control setup.
	/// </summary>
	private byte[] pStage = new byte[] {1, 1, 1, 1};
    /// <summary>
    /// Starts the slots on characters 0, 1, 2 and 3, so players begin on different entries. The
    /// value is both the cursor and the live selection.
    /// </summary>
    private byte[] pHighlighted = new byte[] { 0, 1, 2, 3 };

	/// <summary>
	/// Item icons indexed by the KartItems item number. Item 0 means no item, and DrawItemRoulette
	/// draws nothing for it.
	/// </summary>
	public Texture2D[] itemImages = new Texture2D[23];

    /// <summary>
    /// Remembers that the window has been fullscreen at least once, so a later windowed size on
    /// WebGL can lock the quality settings.
    /// </summary>
    private static bool userexit;

    /// <summary>
    /// Plays the Change, Confirm, Cancel and Invalid cues. Fetched in Start from the same
    /// GameObject.
    /// </summary>
    private MenuSounds sound;

    /// <summary>
    /// Build index of the active scene. In this code 0 is the title, 1 the main menu and 2 the
    /// trophy screen. Courses sit at 4 and above, which is why best times are looked up with the
    /// index minus 4.
    /// </summary>
    private int _CurrentSceneID
    {
        get
        {
            return SceneManager.GetActiveScene().buildIndex;
        }
    }

    /// <summary>
    /// Compared with "ERROR": pausing is allowed in that scene, and the full-screen fade box is not
    /// drawn there.
    /// </summary>
    private string _CurrentSceneName
    {
        get
        {
            return SceneManager.GetActiveScene().name;
        }
    }

    /// <summary>
    /// True only in a WebGL player. It greys resolution controls, blocks resolution steps and runs
    /// the fullscreen checks in Update.
    /// </summary>
    public static bool Web
    {
        get
        {
            return Application.platform == RuntimePlatform.WebGLPlayer;
        }
    }

	// Use this for initialization
	void Start () {
		// GetComponent on this GameObject returns null for a component that is not attached, and
		// later calls on that field would then throw.
		gc = gameObject.GetComponent<GameController> ();
		minimap = gameObject.GetComponent<MinimapDrawer> ();
        sound = GetComponent<MenuSounds>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Update runs before OnGUI each frame. It tracks fullscreen, handles key capture, turns
	    // input into one-frame flags, moves the menu cursor, steps each player through character
	    // select and tallies race points. Being fullscreen once sets userexit, which the check
	    // below relies on.
	    if (Screen.fullScreen)
	    {
	        userexit = true;
	    }
        if (!Screen.fullScreen)
        {
                // On WebGL, a windowed size other than 1280 x 720 makes this call ExitFullscreen
                // again. If fullscreen had been seen before, quality changes are also disabled.
                if (Screen.width != 1280 || Screen.height != 720)
                {
                    if (Web)
                    {
                        GameController.ExitFullscreen();
                        if (Web & userexit)
                            canchangequality = false;
                    }
                }

	    }
        // Every one-frame flag starts false, so a flag set below lasts only until the next Update.
        right = left = up = down = confirm = back = false;

        // Fresh arrays drop last frame's per-player presses. pTriggered is kept, so a stick still
        // held counts as held.
        pUp = new bool[4];
        pDown = new bool[4];
        pConfirm = new bool[4];
        pBack = new bool[4];
		
		//Rebind Keys//
	    if (gettingKey > -1)
	    {
	        // && binds tighter than ||, so this reads as (capture below 1000 on scheme 0 or 1) or
	        // (a universal key above 1000). The scheme is gettingKey % 10 and the action row is
	        // gettingKey / 100; for example, 301 is scheme 1, action 3. Keyboard schemes accept
	        // any key from LKInput.GetAnyKey.
	        if (gettingKey < 1000 && gettingKey % 10 < 2 || gettingKey > 1000) //start of type-7 check
	        {
	            //Do it!
	            KeyCode k = LKInput.GetAnyKey();
	            // Until something other than KeyCode.None comes back, the capture stays pending
	            // and is polled again next frame.
	            if (k != KeyCode.None && gettingKey < 1000)
	            {
	                LKInput.ControlSchemes[gettingKey % 10][gettingKey / 100] = k;
	                // -2 marks the capture as done. The early return below then keeps this same
	                // press from also moving the menu, and OnGUI resets the value to -1.
	                gettingKey = -2;
	            }
	            if (gettingKey > 1000) //Special cases
	            {
	                //Overrules any clone key errors
	                if (LKInput.GetJoystickButton(0) != KeyCode.None && (gettingKey == 1002 || gettingKey == 1004))
	                {
	                    k = LKInput.GetJoystickButton(0);
	                }
	                if (k != KeyCode.None)
	                {
	                    // IDs 1001 to 1004 map to Pause, PauseAlt, Back and BackAlt. The Edit
	                    // Controls screen offers buttons for 1001 and 1002.
	                    switch (gettingKey)
	                    {
	                        case 1001:
	                            LKInput.Pause = k;
	                            break;
	                        case 1002:
	                            LKInput.PauseAlt = k;
	                            break;
	                        case 1003:
	                            LKInput.Back = k;
	                            break;
	                        case 1004:
	                            LKInput.BackAlt = k;
	                            break;
	                    }
	                    gettingKey = -2;
	                }
	            }
	        } //end of type-7 check
	        else if (gettingKey < 1000 && gettingKey % 10 >= 2) //start of Gamepad check
	        {
	            // Gamepad columns accept only button presses. Scheme n reads from
	            // LKInput.GetJoystickButton(n - 1); for example, gettingKey 204 is scheme 4,
	            // action 2, polled with GetJoystickButton(3).
	            KeyCode k = LKInput.GetJoystickButton(gettingKey % 10 - 1);
	            if (k != KeyCode.None)
	            {
	                LKInput.ControlSchemes[gettingKey % 10][gettingKey / 100] = k;
	                gettingKey = -2;
	            }
	        } //end of Gamepad check
	    }

		//Handle player option selections//
		if (gettingKey == -2 || gettingKey > -1) { return; }
		// Reads all four local slots, including any beyond humanPlayers. Each slot is read through
		// the control scheme of the racer it drives, looked up via Client.localPlayerIDs.
		for (int i = 0; i < 4; i++)
		{
		    LKInput.ControlScheme c = LKInput.ControlSchemes[GameController.racer[Client.localPlayerIDs[i]].controlScheme];
		    // A vertical axis past 0.3 either way gives one up or down press. pTriggered then
		    // blocks further presses until the release test below passes.
		    if (c.GetVerticalAxis() > 0.3f && !pTriggered[i])
		    {
		        pUp[i] = true; pTriggered[i] = true;
		    }
		    if (c.GetVerticalAxis() < -0.3f && !pTriggered[i])
		    {
		        pDown[i] = true; pTriggered[i] = true;
		    }
		    //Accelerate, Brake, Death-Saucer-Press, and Drift
		    if ((c.GetThrottleAxis() > 0.3f && (c.joystick || c.type == LKInput.ControlType.Touchscreen))
		         || (Input.GetKey(c.right) || Input.GetKey(c.drift) || (Input.GetKey(c.item) && 
		         c.item != c.up && c.item != c.down))) //end of if statement
		    {
		        // Confirm comes from a positive throttle on joystick or touch schemes, or from the
		        // right, drift or item keys. The item key is skipped when it shares a key with up
		        // or down, so pressing menu-up does not also confirm.
		        if (!pTriggered[i])
		        {
		            pConfirm[i] = true; pTriggered[i] = true;
		        }
		    }
		    // Back comes from a negative throttle on joystick or touch schemes, or from the left
		    // or look-behind keys.
		    if ((c.GetThrottleAxis() < -0.3f && (c.joystick || c.type == LKInput.ControlType.Touchscreen)) ||
		        (Input.GetKey(c.left) || Input.GetKey(c.lookbehind)))
		    {
		        if (!pTriggered[i])
		        {
		            pBack[i] = true; pTriggered[i] = true;
		        }
		    }

		    // The latch clears only when both axes are inside 0.3 and none of the listed keys is
		    // held. A player must fully let go before the next press counts.
		    if (Mathf.Abs(c.GetVerticalAxis()) <= 0.3f && !Input.GetKey(c.decelerate) &&
		        !Input.GetKey(c.left) && !Input.GetKey(c.lookbehind) && !Input.GetKey(c.accelerate) &&
		        !Input.GetKey(c.right) && !Input.GetKey(c.drift) && !Input.GetKey(c.item) &&
		        Mathf.Abs(c.GetThrottleAxis()) <= 0.3f)
		    {
		        pTriggered[i] = false;
		    }
		}

		//Handle (one-controller) menu selections//
		bool buttoncondition = !(GameController.GUIMode == GameController.GUIModes.Countdown ||
								  GameController.GUIMode == GameController.GUIModes.InRace || 
								  GameController.GUIMode == GameController.GUIModes.RaceStandings ||
								  GameController.GUIMode == GameController.GUIModes.RaceFinish ||
		                          GameController.GUIMode == GameController.GUIModes.RaceIntro ||
		                          GameController.GUIMode == GameController.GUIModes.Nothing ||
		                          GameController.GUIMode == GameController.GUIModes.CharacterSelect);

		if (confirm) { confirm = !confirm; }
		if (back) { back = !back; }

		//Old Way//
		if (buttoncondition)
		{
			// A horizontal press comes from the "Universal Horizontal" input axis, or from scheme
			// 0's horizontal axis only when scheme 0 is touchscreen. This whole block runs only
			// while buttoncondition is true, that is outside the race screens and character
			// select.
			if (Input.GetAxis ("Universal Horizontal") > 0.3f || (LKInput.ControlSchemes[0].GetHorizontalAxis() > 0.3f &&
			    LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
			    //end of if statement
			{
				if (!triggeredHoriz) { right = true; triggeredHoriz = true; }
			}
			if (Input.GetAxis ("Universal Horizontal") < -0.3f || (LKInput.ControlSchemes[0].GetHorizontalAxis() < -0.3f &&
			    LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
			    //end of if statement
			{
				if (!triggeredHoriz) { left = true; triggeredHoriz = true; }
			}
			// Multiplying scheme 0's axis by 0 when it is not touchscreen leaves only the
			// universal axis in the release test.
			if (Mathf.Max(Mathf.Abs (Input.GetAxis ("Universal Horizontal")),
			              Mathf.Abs (LKInput.ControlSchemes[0].GetHorizontalAxis() * 
			            	  (LKInput.ControlSchemes[0].type != LKInput.ControlType.Touchscreen ? 0 : 1))) <= 0.3f)
			{
				triggeredHoriz = false;
			}
			
			if (Input.GetAxis ("Universal Vertical") > 0.3f || (LKInput.ControlSchemes[0].GetVerticalAxis() > 0.3f &&
			                                                    LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
			    //end of if statement
			{
				if (!triggeredVert) { up = true; triggeredVert = true; }
			}
			if (Input.GetAxis ("Universal Vertical") < -0.3f || (LKInput.ControlSchemes[0].GetVerticalAxis() < -0.3f &&
			                                                     LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
			    //end of if statement
			{
				if (!triggeredVert) { down = true; triggeredVert = true; }
			}
			if (Mathf.Max(Mathf.Abs (Input.GetAxis ("Universal Vertical")),
			              Mathf.Abs (LKInput.ControlSchemes[0].GetVerticalAxis() * 
			                         	 (LKInput.ControlSchemes[0].type != LKInput.ControlType.Touchscreen ? 0 : 1))) <= 0.3f)
			{
				triggeredVert = false;
			}
			
			if (Input.GetAxis ("Universal Select") > 0.3f || (LKInput.ControlSchemes[0].GetThrottleAxis() > 0.3f &&
			                                                  LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
			    //end of if statement
			{
				if (!triggeredButton) { confirm = true; triggeredButton = true; }
			}
			if (Input.GetAxis ("Universal Select") < -0.3f || (LKInput.ControlSchemes[0].GetThrottleAxis() < -0.3f &&
			                                                   LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
			    //end of if statement
			{
				if (!triggeredButton) { back = true; triggeredButton = true; }
			}
			// Select releases at 0.1 instead of the 0.3 trigger, so the axis must come nearer rest
			// before another confirm or back can count.
			if (Mathf.Max(Mathf.Abs (Input.GetAxis ("Universal Select")),
			              Mathf.Abs (LKInput.ControlSchemes[0].GetThrottleAxis() * 
			                         	 (LKInput.ControlSchemes[0].type != LKInput.ControlType.Touchscreen ? 0 : 1))) <= 0.1f)
			{
				triggeredButton = false;
			}

			// During a fade of 0.1 or more, moves and confirm are dropped, but back is kept.
			if (fadeBlack >= 0.1f)
			{
				right = left = up = down = confirm = false;
			}
			
			// Changing rows keeps the option at the same relative place: option / old count * new
			// count, truncated by the byte cast. For example, on Options, option 9 of row 0 (10
			// options) moving down to row 1 (8 options) gives 9 / 10 * 8 = 7.2, so 7.
			if (up && menu_rowHighlighted > 0)
			{
				if (buttoncondition)
				{
					menu_optionHighlighted = (byte)((float)menu_optionHighlighted / menu_optionsInRow[menu_rowHighlighted] * menu_optionsInRow[menu_rowHighlighted - 1]);
					menu_rowHighlighted --;
					sound.Change();
				}
			}
			if (down && menu_rowHighlighted < menu_numberOfRows - 1)
			{
				if (buttoncondition)
				{
					menu_optionHighlighted = (byte)((float)menu_optionHighlighted / menu_optionsInRow[menu_rowHighlighted] * menu_optionsInRow[menu_rowHighlighted + 1]);
					menu_rowHighlighted ++;
					sound.Change();
				}
			}
			if (left && menu_optionHighlighted > 0)
			{
				if (buttoncondition)
				{
					menu_optionHighlighted --;
					sound.Change();
				}
			}
			if (right && menu_optionHighlighted < menu_optionsInRow[menu_rowHighlighted] - 1)
			{
				if (buttoncondition)
				{
					menu_optionHighlighted ++;
					sound.Change();
				}
			}

			// OnGUI may have swapped in a smaller grid since the last frame, so the cursor is
			// clamped back inside it here.
			menu_rowHighlighted = (byte)Mathf.Clamp (menu_rowHighlighted, 0, menu_numberOfRows - 1);
			menu_optionHighlighted = (byte)Mathf.Clamp (menu_optionHighlighted, 0, menu_optionsInRow[menu_rowHighlighted] - 1);
		}
		
		// Computed even when navigation is off, so OnGUI always compares buttons against this
		// frame's cursor.
		menu_IDHighlighted = menu_rowHighlighted * 100 + menu_optionHighlighted;

        //New Way; for multiplayer//
	    for (int i = 0; i < GameController.humanPlayers; i ++)
	    {
	        // Per-player handling covers slots 0 to humanPlayers - 1, each mapped to its racer
	        // through Client.localPlayerIDs.
	        int curRacer = Client.localPlayerIDs[i];
	        // Outside character select, or within its first 0.2 s, presses are discarded and the
	        // loop stops. This keeps the confirm that opened the screen from also picking a
	        // character.
	        if (GameController.GUIMode != GameController.GUIModes.CharacterSelect || animationTimer <= 0.2f)
	        {
	            pConfirm = new bool[4]; pBack = new bool[4];
                break;
	        }

	        if (pStage[i] == 1)
	        {
	            // The highlighted entry is written straight into the racer, so the preview box and
	            // the cursor always show the current highlight.
	            GameController.racer[curRacer].characterID = pHighlighted[i];
	        }
	        else if (pStage[i] == 2)
	        {
	            GameController.racer[curRacer].kartID = pHighlighted[i];
	        }

            //Handle confirming and backing
	        if (pConfirm[i])
	        {
	            // Confirm raises the stage to at most 3. On reaching stage 2, the kart cursor
	            // starts on the racer's current kart.
	            if (pStage[i] < 3)
	            {
	                pStage[i] ++;
                    sound.Confirm();
	            }
	            if (pStage[i] == 2) { pHighlighted[i] = GameController.racer[curRacer].kartID; }
	        }
	        // Back lowers the stage unless it is 3. From 1 it drops to 0, and from 0 the byte
	        // wraps to 255. Landing back on stage 1 puts the cursor on the racer's chosen
	        // character.
	        if (pBack[i])
	        {
	            if (pStage[i] != 3)
	            {
	                pStage[i] --;
                    sound.Cancel();
	            }
	            if (pStage[i] == 1) { pHighlighted[i] = GameController.racer[curRacer].characterID; }
	        }

            //Sometimes you need to get here
	        if ((pUp[i] || pDown[i]) || pConfirm[i])
	        {
	            // Up, down or confirm from stage 0 returns the slot to stage 1. Stage 0 therefore
	            // gives one more back press before leaving the screen.
	            if (pStage[i] == 0) { pStage[i] ++; }
	        }

            //Switch characters or karts
            int sel = pHighlighted[i];
            // While the slot is still choosing, up moves one entry toward index 0 and down moves
            // one toward the end of the list.
            if (pUp[i] && pStage[i] < 3) { sound.Change(); sel --; }
            if (pDown[i] && pStage[i] < 3) { sound.Change(); sel ++; }

	        if (pStage[i] == 2)
	        {
	            // Kart indices are clamped to the kart list, so pressing down on the last kart
	            // stays there.
	            sel = (byte)Mathf.Clamp(sel, 0, Racer.kartNames.Length - 1);
                pHighlighted[i] = (byte)sel;
	        }
	        else
	        {
                // Character indices are clamped to the name list, and the move is kept only if
                // Racer.unlocked marks that character. A step onto a locked entry leaves the
                // highlight where it was.
                sel = (byte)Mathf.Clamp(sel, 0, Racer.charNames.Length - 1);
                if (Racer.unlocked[sel])
                {
                    pHighlighted[i] = (byte)sel;
                }
	        }
	    }
		
		// Advances by scaled game time, so delays measured against it stretch or stop with
		// Time.timeScale.
		animationTimer += Time.deltaTime;

	    // In a race, each local slot's finish clock runs once its kart reports finished. AI-driven
	    // or non-participating slots are set to 9999, so they never hold the minimum down.
	    if (GameController.inRace)
	    {
	        for (int i = 0; i < 4; i++)
	        {
	            if (GameController.racer[Client.localPlayerIDs[i]].isAI || !GameController.racer[Client.localPlayerIDs[i]].participating)
	            {
	                timeFinished[i] = 9999;
	            }
	            else if (GameController.racer[Client.localPlayerIDs[i]].car.GetComponent<KartController> ().finished)
	            {
	                timeFinished[i] += Time.deltaTime;
	            }
	        }
	        // The tally runs once, after every local human has been finished for at least 0.2 s.
	        // racerPositionArrayUpToDate blocks repeats until the next race intro clears it.
	        if (Mathf.Min(timeFinished) >= 0.2f && !racerPositionArrayUpToDate)
	        {
	            // Points table by field size. Six or more players use 10, 8, 6, 4, 3, 2, 1, 0;
	            // four or five use 10, 7, 4, 2; three use 10, 6, 3; two or fewer use 10, 5. Places
	            // past the listed values score 0.
	            pointsByPosition = new short[] { 10, 8, 6, 4, 3, 2, 1, 0 };
	            if (GameController.totalPlayers <= 5) { pointsByPosition = new short[] { 10, 7, 4, 2, 0, 0, 0, 0 }; }
	            if (GameController.totalPlayers <= 3) { pointsByPosition = new short[] { 10, 6, 3, 0, 0, 0, 0, 0 }; }
	            if (GameController.totalPlayers <= 2) { pointsByPosition = new short[] { 10, 5, 0, 0, 0, 0, 0, 0 }; }

	            // For each place 1 to 8, the racer in slots 0 to 7 whose lastRacePosition matches
	            // gets that place's points, and its new total is stored at that place.
	            for (int i = 0; i < 8; i++)
	            {
	                for (int j = 0; j < 8; j++)
	                {
	                    if (GameController.racer[j].lastRacePosition == i + 1)
	                    {
	                        racerAtPosition[i] = (byte)j;
	                        GameController.racer[j].points += pointsByPosition[i];
	                        racerAtPositionPoints[i] = GameController.racer[j].points;
	                    }
	                }
	            }

	            // Sorting and then reversing leaves the totals in descending order.
	            System.Array.Sort(racerAtPositionPoints);
	            System.Array.Reverse(racerAtPositionPoints);

	            // Each ranked total goes to the lowest-index racer with that total who is not yet
	            // placed, so ties favour the lower racer index. For example, if racers 2 and 5
	            // both have 20 points, racer 2 takes the first 20 and racer 5 the next.
	            bool[] placed = new bool[8];
	            for (int i = 0; i < 8; i++)
	            {
	                for (int j = 0; j < 8; j++)
	                {
	                    bool brokeout = false;
	                    // placed[j] stops one racer from filling two ranks when several totals are
	                    // equal.
	                    if (GameController.racer[j].points == racerAtPositionPoints[i] && !placed[j])
	                    {
	                        racerLeaderboardPosition[i] = (byte)j;
	                        placed[j] = true;
	                        brokeout = true;
	                    }
	                    if (brokeout)
	                    {
	                        break;
	                    }
	                }
	            }
	            racerPositionArrayUpToDate = true;
	        }
	    }
	}

	/// <summary>
	/// Draws and handles whichever screens GUIMode and the scene select; in a race, several can
	/// draw in one pass, such as the HUD under the pause menu. Unity calls OnGUI for several events
	/// per frame, so handlers clear confirm and back after acting. That way each press takes effect
	/// once.
	/// </summary>
	void OnGUI()
	{
		// Refreshed on every pass, so every rectangle below scales with the current window.
		// Layouts are written as fractions of w and h.
		w = Screen.width; h = Screen.height;

		// Title scene: a single START button (ID 0), shown once the fade has fully cleared.
		if (_CurrentSceneID == 0 && fadeBlack == 0)
		{
			menu_numberOfRows = 1;
			menu_optionsInRow = new byte[] {1};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 24;
			
			// Holding Insert and L while pressing 9, or holding all eight touch buttons at once,
			// calls CrappyAwfulMode.Engage.
			if ((Input.GetKey (KeyCode.Insert) && Input.GetKeyDown (KeyCode.Alpha9)
					  && Input.GetKey (KeyCode.L)) || (TouchControls.btn_accel && TouchControls.btn_behind && TouchControls.btn_decel && TouchControls.btn_item &&
			         TouchControls.btn_left && TouchControls.btn_right && TouchControls.btn_up && TouchControls.btn_down))
			{
				CrappyAwfulMode.Engage();
                sound.Cancel();
			}
			
			DrawMenuButton (0, new Rect (w / 2 - h / 5, 3 * h / 4, 2 * h / 5, h / 12), 0, "START", TextAnchor.MiddleCenter, 2, false);
			
			// Confirm is ignored for the first 1.2 s, while the title fade-in drawn at the end of
			// OnGUI (1 - animationTimer) runs.
			if (confirm && animationTimer > 1.2f)
			{
				gc.GoToScene(1);
                sound.Confirm();
			}
		}
		
		// Main menu in scene 1, drawn while the fade is at most 0.9. Rows 0 to 2 hold one button
		// each, and row 3 holds Options (300) and Quit (301).
		if (GameController.GUIMode == GameController.GUIModes.MainMenu && _CurrentSceneID == 1 && fadeBlack <= 0.9f)
		{
			// True only in a standalone player. On WebGL or in the editor, Quit is drawn greyed
			// and plays the invalid cue.
			bool nativeBuild = (!(Web || Application.isEditor));
			
			//Logo
			GUI.DrawTexture (new Rect (w / 50, h / 35, 5 * h / 6, h / 3), gameLogo, ScaleMode.StretchToFill);
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 20;
			menu_numberOfRows = 4;
			menu_optionsInRow = new byte[] {1, 1, 1, 2};
			
			DrawMenuButton (0, new Rect (w / 2 + 0 * w / 50, h / 24 * 9, 2 * w / 5, h / 10), 0, "Grand Prix", TextAnchor.MiddleRight, 0, false);
			DrawMenuButton (100, new Rect (w / 2 + 1 * w / 50, h / 24 * 12, 2 * w / 5, h / 10), 0, "Time Trials", TextAnchor.MiddleRight, 0, false);
			DrawMenuButton (200, new Rect (w / 2 + 2 * w / 50, h / 24 * 15, 2 * w / 5, h / 10), 0, "VS Race", TextAnchor.MiddleRight, 0, false);
			
			DrawMenuButton (300, new Rect (w / 2 + 3 * w / 50, h / 24 * 18, w / 5 - w / 100, h / 10), 0, "Options", TextAnchor.MiddleRight, 0, false);
			DrawMenuButton (301, new Rect (w / 2 + 3 * w / 50 + w / 5 + w / 100, h / 24 * 18, w / 5 - w / 100, h / 10), 0, "Quit", TextAnchor.MiddleRight, !nativeBuild ? 5 : 0, false);

			// Each mode button writes its own preset of GameController's static settings before
			// leaving the menu. Grand Prix also zeroes the four race results that CalculateRank
			// later reads.
			if (confirm)
			{
				if (menu_IDHighlighted == 0)
				{
					GameController.GameMode = GameController.GameModes.GrandPrix;
					GameController.grandPrixResults = new int[] {0, 0, 0, 0};
					GameController.GUIMode = GameController.GUIModes.ControlSetup;
					GameController.CourseSelectMode = GameController.CourseSelectModes.InOrder;
					GameController.ItemMode = GameController.ItemModes.Normal;
					GameController.RaceClass = GameController.Classes.CC100;
					GameController.cpusEnabled = true;
					GameController.cpuDifficulty = 1;
					GameController.humanPlayers = 1;
					GameController.numberOfRaces = 4;
                    GameController.LevelLength = GameController.LevelLengths.Normal;
                    gc.randomizeCourseOrder();
					
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
				}
				if (menu_IDHighlighted == 100)
				{
					GameController.GameMode = GameController.GameModes.TimeTrials;
					GameController.GUIMode = GameController.GUIModes.ControlSetup;
					GameController.CourseSelectMode = GameController.CourseSelectModes.Choose;
					GameController.ItemMode = GameController.ItemModes.None;
					GameController.RaceClass = GameController.Classes.CC150;
					GameController.cpusEnabled = false;
					GameController.cpuDifficulty = 0;
					GameController.humanPlayers = 1;
					GameController.numberOfRaces = 1;
                    GameController.LevelLength = GameController.LevelLengths.Normal;
                    gc.randomizeCourseOrder();
					
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
				}
				// VS Race keeps humanPlayers as it was and goes to SelectPlayers first. Grand Prix
				// and Time Trials go to ControlSetup with one human.
				if (menu_IDHighlighted == 200)
				{
					GameController.GameMode = GameController.GameModes.VSRace;
					GameController.GUIMode = GameController.GUIModes.SelectPlayers;
					GameController.CourseSelectMode = GameController.CourseSelectModes.Choose;
					GameController.ItemMode = GameController.ItemModes.Normal;
					GameController.RaceClass = GameController.Classes.CC100;
					GameController.cpusEnabled = true;
					GameController.cpuDifficulty = 1;
					GameController.numberOfRaces = 4;
                    GameController.LevelLength = GameController.LevelLengths.Normal;
                    gc.randomizeCourseOrder();

					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
				}
				if (menu_IDHighlighted == 300)
				{
					GameController.GUIMode = GameController.GUIModes.OptionsMenu;
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
				}
				// Application.Quit is called whether or not the build is native; the invalid cue
				// only marks the greyed case.
				if (menu_IDHighlighted == 301)
				{
					if (!nativeBuild)
					{
                        sound.Invalid();
					}
					Application.Quit ();
				}
				else
				{
                    // This else belongs only to the Quit check. Every other ID, including the ones
                    // handled above, plays confirm and restarts the screen timer.
                    sound.Confirm();
					animationTimer = 0f;
				}
				
				confirm = false;
			}
		}
		
		// Options grid: row 0 has ten toggles (IDs 0 to 9), and rows 1 and 2 have eight each (100
		// to 107 and 200 to 207). Row 3 has four buttons: Save 300, Edit Controls 301, Credits 302
		// and Erase Data 303. Labels drawn with ID -1 are never highlighted.
		if (GameController.GUIMode == GameController.GUIModes.OptionsMenu)
		{
			// The Save button's ID. Back on any other button jumps the cursor onto Save; back on
			// Save saves and leaves.
			int saveButtonID = 300;
			menu_numberOfRows = 4;
			menu_optionsInRow = new byte[] {10, 8, 8, 4};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Options", TextAnchor.MiddleRight, 0, false);
			
			mainStyle.fontSize = h / 32;
			DrawMenuButton (-1, new Rect (w / 31, h / 5, 5 * w / 31, h / 7), 0, "Music", TextAnchor.UpperLeft, 0, false);
			DrawMenuButton (-1, new Rect (7 * w / 31, h / 5, 5 * w / 31, h / 7), 0, "All Sound", TextAnchor.UpperLeft, 0, false);
			mainStyle.fontSize = h / 48;
			DrawMenuButton (-1, new Rect (13 * w / 31, h / 5, 5 * w / 31, h / 7), 0, "Speedometers", TextAnchor.UpperLeft, 0, false);
			mainStyle.fontSize = h / 32;
			DrawMenuButton (-1, new Rect (19 * w / 31, h / 5, 5 * w / 31, h / 7), 0, "Units", TextAnchor.UpperLeft, 0, false);
			DrawMenuButton (-1, new Rect (25 * w / 31, h / 5, 5 * w / 31, h / 7), 0, "Minimap", TextAnchor.UpperLeft, 0, false);
			
			DrawMenuButton (-1, new Rect (w / 31, 2 * h / 5, 9 * w / 31 - w / 50, h / 7), 0, "Graphics Quality", TextAnchor.UpperLeft, 0, false);
			DrawMenuButton (-1, new Rect (9 * w / 31 + w / 50, 2 * h / 5, 9 * w / 31 - w / 50, h / 7), 0, "Post Effects Qual.", TextAnchor.UpperLeft, 0, false);
			mainStyle.fontSize = h / 48;
			DrawMenuButton (-1, new Rect (19 * w / 31, 2 * h / 5, 5 * w / 31, h / 7), 0, "Motion Blur", TextAnchor.UpperLeft, 0, false);
			DrawMenuButton (-1, new Rect (25 * w / 31, 2 * h / 5, 5 * w / 31, h / 7), 0, "Display FPS", TextAnchor.UpperLeft, 0, false);
			
			mainStyle.fontSize = h / 32;
			// Save uses colour scheme 2 (green) and Erase Data scheme 1 (red). The toggle pairs
			// below use scheme 4, lit when their bool is true.
			DrawMenuButton (saveButtonID, new Rect (w / 31, 4 * h / 5, 5 * w / 31, h / 16), 0, "Save", TextAnchor.MiddleCenter, 2, false);
			DrawMenuButton (301, new Rect (7 * w / 31, 4 * h / 5, 5 * w / 31, h / 16), 0, "Edit Controls", TextAnchor.MiddleCenter, 0, false);
			DrawMenuButton (302, new Rect (19 * w / 31, 4 * h / 5, 5 * w / 31, h / 16), 0, "Credits", TextAnchor.MiddleCenter, 0, false);
			DrawMenuButton (303, new Rect (25 * w / 31, 4 * h / 5, 5 * w / 31, h / 16), 0, "Erase Data", TextAnchor.MiddleCenter, 1, false);
			
			mainStyle.fontSize = h / 48;
			DrawMenuButton (-1, new Rect (w / 31, 3 * h / 5, 5 * w / 31, h / 7), 0, "1st Person Camera", TextAnchor.UpperLeft, 0, false);
			mainStyle.fontSize = h / 32;
			// The colour scheme is 5 minus (5 on desktop, else 0). That gives 0 in a standalone
			// desktop player and 5 (greyed) in the editor, on mobile or on WebGL. Fullscreen below
			// uses the same rule without the WebGL test.
			DrawMenuButton (-1, new Rect (7 * w / 31, 3 * h / 5, 11 * w / 31, h / 7), 0, "Screen Resolution", TextAnchor.UpperLeft, 5 - 
			                (!Application.isEditor && !Application.isMobilePlatform && !Web ? 5 : 0), false);
			DrawMenuButton (-1, new Rect (19 * w / 31, 3 * h / 5, 5 * w / 31, h / 7), 0, "Fullscreen", TextAnchor.UpperLeft, 5 - (!Application.isEditor && 
			                !Application.isMobilePlatform? 5 : 0), false);
			DrawMenuButton (-1, new Rect (25 * w / 31, 3 * h / 5, 5 * w / 31, h / 7), 0, "VSync", TextAnchor.UpperLeft, 0, false);
			
			DrawMenuButton (0, new Rect (w / 31 + w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	GameController.musicEnabled);
			DrawMenuButton (1, new Rect (4 * w / 31 - w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!GameController.musicEnabled);
			DrawMenuButton (2, new Rect (7 * w / 31 + w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	!GameController.mute);
			DrawMenuButton (3, new Rect (10 * w / 31 - w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	GameController.mute);
			DrawMenuButton (4, new Rect (13 * w / 31 + w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	drawSpeedo);
			DrawMenuButton (5, new Rect (16 * w / 31 - w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!drawSpeedo);
			
			mainStyle.fontSize = h / 48;
			DrawMenuButton (6, new Rect (19 * w / 31 + w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "km/h", TextAnchor.MiddleCenter, 4, 
			                	metric);
			DrawMenuButton (7, new Rect (22 * w / 31 - w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "mph", TextAnchor.MiddleCenter, 4, 
			                	!metric);
			mainStyle.fontSize = h / 32;
			DrawMenuButton (8, new Rect (25 * w / 31 + w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	MinimapDrawer.drawMinimap);
			DrawMenuButton (9, new Rect (28 * w / 31 - w / 93, h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!MinimapDrawer.drawMinimap);
			
			DrawMenuButton (100, new Rect (w / 31 + w / 93, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "<<", TextAnchor.MiddleCenter, 0, 
			                	true);
			DrawMenuButton (101, new Rect (7 * w / 31 + w / 279, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, ">>", TextAnchor.MiddleCenter, 0, 
			                	true);
			DrawMenuButton (102, new Rect (10 * w / 31 - w / 279, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "<<", TextAnchor.MiddleCenter, 0, 
			                	true);
			DrawMenuButton (103, new Rect (16 * w / 31 - w / 93, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, ">>", TextAnchor.MiddleCenter, 0, 
			                	true);
			DrawMenuButton (104, new Rect (19 * w / 31 + w / 93, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	imageEffectsManager.fx_motion_blur_enabled);
			DrawMenuButton (105, new Rect (22 * w / 31 - w / 93, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!imageEffectsManager.fx_motion_blur_enabled);
			DrawMenuButton (106, new Rect (25 * w / 31 + w / 93, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	fpsCounter);
			DrawMenuButton (107, new Rect (28 * w / 31 - w / 93, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!fpsCounter);
			
			DrawMenuButton (200, new Rect (w / 31 + w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	GameController.firstPersonCamera);
			DrawMenuButton (201, new Rect (4 * w / 31 - w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!GameController.firstPersonCamera);
			DrawMenuButton (202, new Rect (7 * w / 31 + w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "<<", TextAnchor.MiddleCenter, 5 - 
			                (!Application.isEditor && !Application.isMobilePlatform && !Web ? 5 : 0), false);
			DrawMenuButton (203, new Rect (16 * w / 31 - w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, ">>", TextAnchor.MiddleCenter, 5 - 
			                (!Application.isEditor && !Application.isMobilePlatform && !Web ? 5 : 0), false);
			DrawMenuButton (204, new Rect (19 * w / 31 + w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	Screen.fullScreen);
			DrawMenuButton (205, new Rect (22 * w / 31 - w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	!Screen.fullScreen);
			DrawMenuButton (206, new Rect (25 * w / 31 + w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "On", TextAnchor.MiddleCenter, 4, 
			                	!(QualitySettings.vSyncCount == 0));
			DrawMenuButton (207, new Rect (28 * w / 31 - w / 93, 3 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, "Off", TextAnchor.MiddleCenter, 4, 
			                	QualitySettings.vSyncCount == 0);
			// Shows the current window size and, when the resolution list is not empty, the
			// refresh rate of Screen.resolutions[curresID].
			DrawMenuButton (-1, new Rect (10 * w / 31, 3 * h / 5 + h / 14, 5 * w / 31, h / 16), 0, Screen.width.ToString () + " x " +
			                Screen.height.ToString () + (Screen.resolutions.Length <= 0 ? string.Empty : "\n" +
			                             Screen.resolutions[GameController.curresID].refreshRate.ToString () + " Hz"), 
			                TextAnchor.MiddleCenter, -1, true);
			mainStyle.fontSize = h / 16;
			// The quality level is shown 1-based, so level 0 reads "1". Post-effect quality of 0
			// or below reads "Off".
			DrawMenuButton (-1, new Rect (4 * w / 31 + w / 186, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, 
			                (QualitySettings.GetQualityLevel () + 1).ToString (), TextAnchor.MiddleCenter, -1, true);
			DrawMenuButton (-1, new Rect (13 * w / 31 - w / 186, 2 * h / 5 + h / 14, 2 * w / 31, h / 16), 0, imageEffectsManager.fx_quality <= 0 ? "Off" : 
			                imageEffectsManager.fx_quality.ToString (), TextAnchor.MiddleCenter, -1, true);
			
			// Each ID writes one setting at once. Nothing is written to preferences until Save
			// (300), or back while on Save, runs SavePrefs.
			if(confirm)
			{
                sound.Confirm();
				int ID = menu_IDHighlighted;
				
				// The music and mute toggles call UpdateMixer, so the change is heard immediately.
				if(ID == 0)
				{
					GameController.musicEnabled = true;
                    GameController.MasterGC.UpdateMixer();
				}
				if(ID == 1)
				{
					GameController.musicEnabled = false;
                    GameController.MasterGC.UpdateMixer();
				}
				if(ID == 2)
				{
					GameController.mute = false;
                    GameController.MasterGC.UpdateMixer();
				}
				if(ID == 3)
				{
					GameController.mute = true;
                    GameController.MasterGC.UpdateMixer();
				}
				if(ID == 4)
				{
					drawSpeedo = true;
				}
				if(ID == 5)
				{
					drawSpeedo = false;
				}
				if(ID == 6)
				{
					metric = true;
				}
				if(ID == 7)
				{
					metric = false;
				}
				if(ID == 8)
				{
					MinimapDrawer.drawMinimap = true;
				}
				if(ID == 9)
				{
					MinimapDrawer.drawMinimap = false;
				}
				if(ID == 100)
				{
					if (canchangequality)
                    {
                        // The level change passes true to apply expensive changes. vSync is then
                        // reapplied, because each Unity quality level carries its own vSyncCount.
                        QualitySettings.DecreaseLevel(true);
                        QualitySettings.vSyncCount = (useVSync ? 1 : 0);
                    }
				}
				if(ID == 101)
				{
                    if (canchangequality)
                    {
                        QualitySettings.IncreaseLevel(true);
                        QualitySettings.vSyncCount = (useVSync ? 1 : 0);
                    }
				}
				if(ID == 102)
				{
                    if (canchangequality)
                    {
                        imageEffectsManager.DecreaseQuality();
                    }
				}
				if(ID == 103)
				{
                    if (canchangequality)
                    {
                        imageEffectsManager.IncreaseQuality();
                    }
				}
				if(ID == 104)
				{
					imageEffectsManager.fx_motion_blur_enabled = true;
					imageEffectsManager.UpdateAll ();
				}
				if(ID == 105)
				{
					imageEffectsManager.fx_motion_blur_enabled = false;
					imageEffectsManager.UpdateAll ();
				}
				if(ID == 106)
				{
					fpsCounter = true;
				}
				if(ID == 107)
				{
					fpsCounter = false;
				}
				if(ID == 200)
				{
					GameController.firstPersonCamera = true;
				}
				if(ID == 201)
				{
					GameController.firstPersonCamera = false;
				}
				// Resolution steps are skipped on WebGL. Elsewhere curresID moves by one and
				// UpdateResolution applies it.
				if(ID == 202 && !Web)
				{
					GameController.curresID --;
					GameController.UpdateResolution ();
				}
				if(ID == 203 && !Web)
				{
					GameController.curresID ++;
					GameController.UpdateResolution ();
				}
				// Entering fullscreen here also sets userexit, so a later windowed size other than
				// 1280 x 720 on WebGL locks the quality settings.
				if(ID == 204)
				{
                    GameController.EnterFullscreen();
					userexit = true;
				}
				if(ID == 205)
				{
                    GameController.ExitFullscreen();
				}
				if(ID == 206)
				{
					QualitySettings.vSyncCount = 1;
					useVSync = true;
				}
				if(ID == 207)
				{
					QualitySettings.vSyncCount = 0;
					useVSync = false;
				}
				// Calls SavePrefs then LoadPrefs, returns to the main menu with row 3 (Options)
				// highlighted, and re-evaluates the music.
				if(ID == 300)
				{
					GameController.SavePrefs ();
					GameController.LoadPrefs ();
					GameController.GUIMode = GameController.GUIModes.MainMenu;
					menu_rowHighlighted = 3;
					animationTimer = 0f;
					gc.ReevaluateMusic ();
				}
				if(ID == 301)
				{
					// Row 9 on Edit Controls is that screen's Save button (ID 900).
					menu_rowHighlighted = 9;
					menu_optionHighlighted = 0;
					animationTimer = 0f;
					GameController.GUIMode = GameController.GUIModes.EditControlsMenu;
				}
				if(ID == 302)
				{
				    GameController.GUIMode = GameController.GUIModes.Credits;
				    menu_rowHighlighted = 0;
				    animationTimer = 0f;
				}
				if(ID == 303)
				{
					GameController.EraseData ();
				}
				
				confirm = false;
			}
			
			// The first back press jumps to the bottom row, option 0, which is Save. A second back
			// there saves and leaves as ID 300 does, but without ReevaluateMusic.
			if(back)
			{
				if(menu_IDHighlighted != saveButtonID)
				{
					menu_rowHighlighted = (byte)(menu_numberOfRows - 1);
					menu_optionHighlighted = 0;
				}
				else
				{
                    sound.Confirm();
					GameController.SavePrefs ();
					GameController.LoadPrefs ();
					GameController.GUIMode = GameController.GUIModes.MainMenu;
					menu_rowHighlighted = 3;
					animationTimer = 0f;
				}
			}
		}
		
		// Edit Controls: rows 0 to 8 are actions and columns 0 to 5 are control schemes, so a
		// button ID of row * 100 + scheme doubles as the capture code for gettingKey. Row 9 is
		// Save (900), and row 10 holds Reset (1000), Pause (1001) and Pause Alternate (1002).
		if (GameController.GUIMode == GameController.GUIModes.EditControlsMenu)
		{
			int saveButtonID = 900;
			int[] invalidSchemes = new int[4];
			
			if (Input.GetJoystickNames().Length < 1) {invalidSchemes[0] = 1;}
			if (Input.GetJoystickNames().Length < 2) {invalidSchemes[1] = 1;}
			if (Input.GetJoystickNames().Length < 3) {invalidSchemes[2] = 1;}
			if (Input.GetJoystickNames().Length < 4) {invalidSchemes[3] = 1;}
			
			menu_numberOfRows = 11;
			menu_optionsInRow = new byte[] {6, 6, 6, 6, 6, 6, 6, 6, 6, 1, 3};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;

			//Header//
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Edit / View Controls", TextAnchor.MiddleRight, 0, false);

			//Background Box//
			mainStyle.fontSize = h / 32;
			// Background panel behind the universal-key buttons in row 10.
			DrawMenuButton (-1, new Rect (w / 50 + 4 * w / 25, h / 5 + 11 * (h / 16) - h / 50, 40 * w / 50, h / 18 + h / 25), 
			                0, "Universal", TextAnchor.MiddleLeft, 0, false);

			//Configurations//
			for (int i = 0; i < 6; i ++)
			{
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 24;
				// Scheme column i is greyed when i is above the joystick count + 1. The two
				// keyboard schemes come first, so with one pad connected, columns 0 to 2 are live.
				int invalid = i <= Input.GetJoystickNames().Length + 1 ? 0 : 1;
				// Racers 0 to 5 are pulled back to a scheme that exists, at most 1 + the number of
				// connected joysticks.
				GameController.racer[i].controlScheme = 
					                (byte)Mathf.Min (GameController.racer[i].controlScheme, 1 + Input.GetJoystickNames().Length);
			    mainStyle.fontSize = h / 48;
				// Passing type i + 1 makes DrawMenuButton add a subtitle: "Configuration 1",
				// "Configuration 2" or the joystick's name.
				DrawMenuButton (-1, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 0 * (h / 16), 7 * w / 50, h / 18), 
				                i + 1, LKInput.ControlSchemes[i].name, TextAnchor.UpperCenter, 5 * invalid, false);
				mainStyle.font = font[1];
				mainStyle.fontSize = h / 64;
				
				// Binding buttons pass type 100 + 10 * row + scheme, so DrawMenuButton prints the
				// bound key. Colour scheme 6 lights a button red while its capture is pending.
				if (i < 2)
				{DrawMenuButton (i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 1 * (h / 16), 7 * w / 50, h / 18),
				                 100 + i, "Accelerate", TextAnchor.UpperLeft, 6 - invalid, gettingKey == i);}
				else
				{DrawMenuButton (i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 1 * (h / 16), 7 * w / 50, h / 18), 
				                 100 + i, "Accelerate / Confirm", TextAnchor.UpperLeft, 6 - invalid, gettingKey == i);}
				DrawMenuButton (100 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 2 * (h / 16), 7 * w / 50, h / 18),
				                110 + i, i < 2 ? "Brake" : "Brake / Back", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 100 + i);
				
				if (i < 2)
				{
					DrawMenuButton (200 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 3 * (h / 16), 7 * w / 50, h / 18),
					                120 + i, "Left", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 200 + i);
					DrawMenuButton (300 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 4 * (h / 16), 7 * w / 50, h / 18),
					                130 + i, "Right", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 300 + i);
					DrawMenuButton (400 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 5 * (h / 16), 7 * w / 50, h / 18),
					                140 + i, "Item Forward / Menu Up", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 400 + i);
					DrawMenuButton (500 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 6 * (h / 16), 7 * w / 50, h / 18),
					                150 + i, "Item Back / Menu Down", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 500 + i);
					DrawMenuButton (600 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 7 * (h / 16), 7 * w / 50, h / 18),
					                160 + i, "Drift / Confirm", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 600 + i);
					DrawMenuButton (700 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 8 * (h / 16), 7 * w / 50, h / 18),
					                170 + i, "Use Item", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 700 + i);
					DrawMenuButton (800 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 9 * (h / 16), 7 * w / 50, h / 18),
					                180 + i, "Look Behind / Back", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 800 + i);
				}
				else
				{
					// On gamepads, rows 2 to 5 are axes. Their buttons use types that print X-AXIS
					// or Y-AXIS, are never lit, and the confirm check below refuses to capture
					// them.
					DrawMenuButton (200 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 3 * (h / 16), 7 * w / 50, h / 18),
					                120 + i, "Left", TextAnchor.UpperLeft, 5 * invalid, false);
					DrawMenuButton (300 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 4 * (h / 16), 7 * w / 50, h / 18),
					                130 + i, "Right", TextAnchor.UpperLeft, 5 * invalid, false);
					DrawMenuButton (400 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 5 * (h / 16), 7 * w / 50, h / 18),
					                140 + i, "Item Forward / Menu Up", TextAnchor.UpperLeft, 5 * invalid, false);
					DrawMenuButton (500 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 6 * (h / 16), 7 * w / 50, h / 18),
					                150 + i, "Item Back / Menu Down", TextAnchor.UpperLeft, 5 * invalid, false);
					DrawMenuButton (600 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 7 * (h / 16), 7 * w / 50, h / 18),
					                160 + i, "Drift", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 600 + i);
					DrawMenuButton (700 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 8 * (h / 16), 7 * w / 50, h / 18),
					                170 + i, "Use Item", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 700 + i);
					DrawMenuButton (800 + i, new Rect (w / 50 + i * (4 * w / 25), h / 5 + 9 * (h / 16), 7 * w / 50, h / 18),
					                180 + i, "Look Behind", TextAnchor.UpperLeft, 6 - invalid, gettingKey == 800 + i);
				}
			}
			// The universal keys use types 200 and 201 to print Pause and PauseAlt. Their IDs 1001
			// and 1002 go into gettingKey for Update's special cases.
			DrawMenuButton (1001, new Rect (w / 50 + 2 * (4 * w / 25), h / 5 + 11 * (h / 16), 7 * w / 50, h / 18), 
			                	200, "Pause", TextAnchor.UpperLeft, 6, gettingKey == 1001);
			DrawMenuButton (1002, new Rect (w / 50 + 3 * (4 * w / 25), h / 5 + 11 * (h / 16), 7 * w / 50, h / 18), 
			                	201, "Pause Alternate", TextAnchor.UpperLeft, 6, gettingKey == 1002);

			//Save/Reset Options//
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 36;

			DrawMenuButton (saveButtonID, new Rect (w / 50, h / 5 + 10 * (h / 16), 7 * w / 50, h / 18), 0, "Save", TextAnchor.MiddleCenter, 
			                	2, false);
			DrawMenuButton (1000, new Rect (w / 50, h / 5 + 11 * (h / 16), 7 * w / 50, h / 18), 0, "Reset", TextAnchor.MiddleCenter, 
			                	1, false);

			//Confirm//
			if (confirm && gettingKey == -1)
			{
				//Checks to make sure you didn't invalidly assign controls
				if (menu_optionHighlighted > Input.GetJoystickNames().Length + 1 && menu_rowHighlighted < 9 ||
				    menu_optionHighlighted > 1 && menu_rowHighlighted >= 2 && menu_rowHighlighted <= 5)
				{
                    // The press is invalid on a scheme column with no joystick behind it in rows 0
                    // to 8, or on a gamepad column in the axis rows 2 to 5.
                    sound.Invalid();
				}
				else
				{
                    sound.Confirm();
					// Starting a capture only stores the ID here; Update polls for the key from
					// the next frame on. Save and Reset never start a capture.
					if (menu_IDHighlighted != saveButtonID && menu_IDHighlighted != 1000 && gettingKey == -1)
					{
						gettingKey = menu_IDHighlighted;
					}
				}
				
				// Save writes and reloads preferences, then returns to Options at the top with any
				// capture cancelled.
				if(menu_IDHighlighted == saveButtonID)
				{
					GameController.SavePrefs ();
					GameController.LoadPrefs ();
					GameController.GUIMode = GameController.GUIModes.OptionsMenu;
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
					animationTimer = 0f;
					gettingKey = -1;
				}
				// Reset restores all six schemes and the four universal keys to built-in defaults,
				// then saves immediately.
				if (menu_IDHighlighted == 1000)
				{
					LKInput.Keyboard1.Reset (KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, 
					                         KeyCode.W, KeyCode.S, KeyCode.Space, KeyCode.LeftShift, KeyCode.Q);
					LKInput.Keyboard2.Reset (KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow,
					                         KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.RightShift, KeyCode.RightControl);
					LKInput.Joystick1.Reset (KeyCode.Joystick1Button0, KeyCode.Joystick1Button1, KeyCode.None, KeyCode.None,
					                         KeyCode.None, KeyCode.None, KeyCode.Joystick1Button5, KeyCode.Joystick1Button4, KeyCode.Joystick1Button3);
					LKInput.Joystick2.Reset (KeyCode.Joystick2Button0, KeyCode.Joystick2Button1, KeyCode.None, KeyCode.None,
					                         KeyCode.None, KeyCode.None, KeyCode.Joystick2Button5, KeyCode.Joystick2Button4, KeyCode.Joystick2Button3);
					LKInput.Joystick3.Reset (KeyCode.Joystick3Button0, KeyCode.Joystick3Button1, KeyCode.None, KeyCode.None,
					                         KeyCode.None, KeyCode.None, KeyCode.Joystick3Button5, KeyCode.Joystick3Button4, KeyCode.Joystick3Button3);
					LKInput.Joystick4.Reset (KeyCode.Joystick4Button0, KeyCode.Joystick4Button1, KeyCode.None, KeyCode.None,
					                         KeyCode.None, KeyCode.None, KeyCode.Joystick4Button5, KeyCode.Joystick4Button4, KeyCode.Joystick4Button3);
					LKInput.Pause = KeyCode.Escape;
					LKInput.PauseAlt = KeyCode.JoystickButton7;
					LKInput.Back = KeyCode.Backspace;
					LKInput.BackAlt = KeyCode.JoystickButton1;
                    GameController.SavePrefs();
				}

				confirm = false;
			}
			else if (gettingKey == -2)
			{
				// Update set -2 and skipped menu input this frame. Setting -1 here lets input
				// resume on the next frame.
				gettingKey = -1;
			}

			//Back//
			if (back && gettingKey <= -1)
			{
				// As on Options, back jumps to Save first, and a second back saves and leaves.
				// Back is ignored while a capture is pending.
				if(menu_IDHighlighted != saveButtonID)
				{
					menu_rowHighlighted = 9;
					menu_optionHighlighted = 0;
				}
				else
				{
                    sound.Confirm();
					GameController.SavePrefs ();
					GameController.LoadPrefs ();
					GameController.GUIMode = GameController.GUIModes.OptionsMenu;
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
					animationTimer = 0f;
					gettingKey = -1;
				}
			}
		}

		// Credits: confirm or back returns to Options with the cursor at the top.
		if (GameController.GUIMode == GameController.GUIModes.Credits)
		{
			menu_numberOfRows = 1;
			menu_optionsInRow = new byte[] {1};

			mainStyle.fontSize = h / 16;
			mainStyle.font = font[0];

            DrawMenuButton(-1, new Rect(0, h / 25, 5 * w / 6, h / 7), 0, "Credits", TextAnchor.MiddleRight, 0, false);
            
			mainStyle.fontSize = h / 48;
			mainStyle.wordWrap = true;
			// Word wrap is switched on only for this block and off again straight after, because
			// mainStyle is shared by every draw.
			DrawMenuButton (-1, new Rect (w / 2 - w / 6, h / 4, w / 3, h / 2), 0, "©2014 - 8 telvilor CO\nA few rights reserved" +
			                "\n\nAny content in the game not belonging to the game’s creators belongs to its respective owner(s).\n" +
			                "telvilor does not claim ownership of such content.\nAny non-original content is used for non-commercial and/or parodic purposes." +
			                "\n\nSpecial thanks to:\nTamsin Rowe\nAnybody who made sound effects\n...and probably some others too\n", 
			                	TextAnchor.UpperLeft, 0, false);
			mainStyle.wordWrap = false;
			mainStyle.fontSize = h / 32;
			
			DrawMenuButton (0, new Rect (13 * w / 31, 4 * h / 5, 5 * w / 31, h / 16), 0, "Back", TextAnchor.MiddleCenter,1, false);
			
			if (confirm || back)
			{
                sound.Cancel();
				GameController.GUIMode = GameController.GUIModes.OptionsMenu;
				menu_rowHighlighted = 0;
				menu_optionHighlighted = 0;
				confirm = false;
				back = false;
			}
		}
		
		// Player count screen: 1 and 2 are always offered. 3 needs one connected joystick and 4
		// needs two; otherwise those buttons are greyed.
		if (GameController.GUIMode == GameController.GUIModes.SelectPlayers)
		{
			int unplayable = 1;
			int unplayable2 = 1;
			if (Input.GetJoystickNames().Length > 0) {unplayable = 0;}
			if (Input.GetJoystickNames().Length > 1) {unplayable2 = 0;}
			
			// The rows are 1/2 (IDs 0, 1), 3/4 (100, 101) and Back/Next (200, 201).
			menu_numberOfRows = 3;
			menu_optionsInRow = new byte[] {2, 2, 2};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Select Number of Players", TextAnchor.MiddleRight, 0, false);
			
			mainStyle.fontSize = h / 10;
			
			DrawMenuButton (0, new Rect (w / 2 - w / 5 - w / 100, h / 3 + 0 * h / 6, w / 5, h / 7), 0, 
			                	"1", TextAnchor.MiddleCenter, 4, GameController.humanPlayers == 1);
			DrawMenuButton (1, new Rect (w / 2 + w / 100, h / 3 + 0 * h / 6, w / 5, h / 7), 0, 
			                	"2", TextAnchor.MiddleCenter, 4, GameController.humanPlayers == 2);
			DrawMenuButton (100, new Rect (w / 2 - w / 5 - w / 100, h / 3 + 1 * h / 6, w / 5, h / 7), 0, 
			                		"3", TextAnchor.MiddleCenter, 4 + unplayable, GameController.humanPlayers == 3);
			DrawMenuButton (101, new Rect (w / 2 + w / 100, h / 3 + 1 * h / 6, w / 5, h / 7), 0, 
			                	"4", TextAnchor.MiddleCenter, 4 + unplayable2, GameController.humanPlayers == 4);
			
			mainStyle.fontSize = h / 24;
			
			DrawMenuButton (200, new Rect (w / 2 - w / 5 - w / 100, h*2/3 + h/12, w / 5, h / 12), 0, "Back", TextAnchor.MiddleCenter, 1, false);			
			DrawMenuButton (201, new Rect (w / 2 + w / 100, h*2/3 + h/12, w / 5, h / 12), 0, "Next", TextAnchor.MiddleCenter, 2, false);
			
			if (confirm)
			{
                sound.Confirm();
				if (menu_IDHighlighted == 0)
				{
					GameController.humanPlayers = 1;
				}
				if (menu_IDHighlighted == 1)
				{
					GameController.humanPlayers = 2;
				}
				if (menu_IDHighlighted == 100)
				{
					GameController.humanPlayers = 3;
				}
				if (menu_IDHighlighted == 101)
				{
					GameController.humanPlayers = 4;
				}
				if (menu_IDHighlighted == 200)
				{
					GameController.GUIMode = GameController.GUIModes.MainMenu;
					animationTimer = 0f;
					// Returning to the main menu highlights VS Race (row 2), or row 3 for a
					// network race.
					menu_rowHighlighted = (byte)(GameController.GameMode != GameController.GameModes.NetworkRace ? 2 : 3);
				}
				if (menu_IDHighlighted == 201)
				{
				    // Network races continue to the network main screen; the other modes go to
				    // ControlSetup.
				    if (GameController.GameMode != GameController.GameModes.NetworkRace)
					    GameController.GUIMode = GameController.GUIModes.ControlSetup;
                    else GameController.GUIMode = GameController.GUIModes.NetworkMain;
					animationTimer = 0f;
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
				}

				confirm = false;
			}

			if (back)
			{
				if (menu_IDHighlighted == 200)
				{
                    sound.Confirm();
					GameController.GUIMode = GameController.GUIModes.MainMenu;
					animationTimer = 0f;
					menu_rowHighlighted = (byte)(GameController.GameMode != GameController.GameModes.NetworkRace ? 2 : 3);
				}
				else
				{
					menu_optionHighlighted = 0;
					menu_rowHighlighted = 2;
				}
				
				back = false;
			}
			
			// Clamped on every pass. With no pads the maximum is 4 - 1 - 1 = 2, and with one pad
			// it is 3. This also undoes a choice of 3 or 4 when too few pads are connected.
			GameController.humanPlayers = (byte)Mathf.Clamp (GameController.humanPlayers, 1, 4 - unplayable - unplayable2);
		}
		
		// Control setup: rows 0 to 5 are the six control schemes with one option per player, row 6
		// is Next (600) and row 7 is Back (700). A scheme button's ID is therefore scheme * 100 +
		// player slot.
		if (GameController.GUIMode == GameController.GUIModes.ControlSetup)
		{			
			menu_numberOfRows = 8;
			
			// One column per human, with humanPlayers held to 1 to 4.
			byte op = (byte)Mathf.Clamp (GameController.humanPlayers, 1, 4);
			
			menu_optionsInRow = new byte[] {op, op, op, op, op, op, 1, 1};
			
			int sharedScheme = 0;
			
			// skippedScheme[k] is 1 when fewer than k + 1 joysticks are connected. It greys the
			// row for scheme k + 2.
			int[] skippedScheme = new int[] {1, 1, 1, 1};//Skip over control schemes that are unavailable
			if (Input.GetJoystickNames().Length > 0) {skippedScheme[0] = 0;}
			if (Input.GetJoystickNames().Length > 1) {skippedScheme[1] = 0;}
			if (Input.GetJoystickNames().Length > 2) {skippedScheme[2] = 0;}
			if (Input.GetJoystickNames().Length > 3) {skippedScheme[3] = 0;}
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;

            DrawMenuButton(-1, new Rect(0, h / 25, 5 * w / 6, h / 7), 0, "Select Controls", TextAnchor.MiddleRight, 0, false);
            // With several humans, or in VS Race, four columns are drawn. A lone player in other
            // modes gets a single column in the fourth slot's position, whose buttons still use
            // option 0.
            if (GameController.humanPlayers > 1 || GameController.GameMode == GameController.GameModes.VSRace)
            {
                for (int i = 0; i < 4; i++)
                {
                    int curRacer = Client.localPlayerIDs[i];
                    // Each slot's scheme is clamped to one that exists before drawing. For
                    // example, scheme 4 with one pad connected becomes 2.
                    GameController.racer[curRacer].controlScheme = (byte) Mathf.Min(GameController.racer[curRacer].controlScheme, 1 + Input.GetJoystickNames().Length);
                    // Slots at or above humanPlayers are greyed and left out of the shared-scheme
                    // test.
                    int unplayable = i > GameController.humanPlayers - 1 ? 1 : 0;

                    mainStyle.fontSize = h/24;
                    DrawMenuButton(-1, new Rect(w/25 + i*(6*w/25), h/4 + 0*(h/13), w/5, h/15), 0, "Player " + (curRacer + 1), TextAnchor.MiddleCenter, 5*unplayable, false);
                    mainStyle.fontSize = h/36;
                    // The third argument, scheme + 1, prints the configuration or joystick name
                    // under the button. Colour scheme 4 lights the scheme a slot currently uses.
                    DrawMenuButton(i, new Rect(w/25 + i*(6*w/25), h/4 + 1*(h/13), w/5, h/15), 1, LKInput.ControlSchemes[0].name,
                                   TextAnchor.UpperLeft, 4 + unplayable, GameController.racer[curRacer].controlScheme == 0);
                    DrawMenuButton(100 + i, new Rect(w/25 + i*(6*w/25), h/4 + 2*(h/13), w/5, h/15), 2, LKInput.ControlSchemes[1].name,
                                   TextAnchor.UpperLeft, 4 + unplayable, GameController.racer[curRacer].controlScheme == 1);
                    DrawMenuButton(200 + i, new Rect(w/25 + i*(6*w/25), h/4 + 3*(h/13), w/5, h/15), 3, LKInput.ControlSchemes[2].name,
                                   TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[0], unplayable), GameController.racer[curRacer].controlScheme == 2);
                    DrawMenuButton(300 + i, new Rect(w/25 + i*(6*w/25), h/4 + 4*(h/13), w/5, h/15), 4, LKInput.ControlSchemes[3].name,
                                   TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[1], unplayable), GameController.racer[curRacer].controlScheme == 3);
                    DrawMenuButton(400 + i, new Rect(w/25 + i*(6*w/25), h/4 + 5*(h/13), w/5, h/15), 5, LKInput.ControlSchemes[4].name,
                                   TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[2], unplayable), GameController.racer[curRacer].controlScheme == 4);
                    DrawMenuButton(500 + i, new Rect(w/25 + i*(6*w/25), h/4 + 6*(h/13), w/5, h/15), 6, LKInput.ControlSchemes[5].name,
                                   TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[3], unplayable), GameController.racer[curRacer].controlScheme == 5);

                    // sharedScheme turns 1 when two active players share a scheme. That greys
                    // out Next and blocks moving on.
                    for (int j = 0; j < 4; j++)
                    {
                        if (GameController.racer[curRacer].controlScheme == GameController.racer[Client.localPlayerIDs[j]].controlScheme && j != i &&
                            j < GameController.humanPlayers && i < GameController.humanPlayers)
                        {
                            sharedScheme = 1;
                        }
                    }
                }
            }
            else
            {
                int curRacer = Client.localPlayerIDs[0];
                GameController.racer[curRacer].controlScheme = (byte) Mathf.Min(GameController.racer[curRacer].controlScheme, 1 + Input.GetJoystickNames().Length);
                int unplayable = 0;

                mainStyle.fontSize = h/24;
                DrawMenuButton(-1, new Rect(w/25 + 3*(6*w/25), h/4 + 0*(h/13), w/5, h/15), 0, "Player " + (curRacer + 1), TextAnchor.MiddleCenter, 5*unplayable, false);
                mainStyle.fontSize = h/36;
                DrawMenuButton(0, new Rect(w/25 + 3*(6*w/25), h/4 + 1*(h/13), w/5, h/15), 1, LKInput.ControlSchemes[0].name,
                               TextAnchor.UpperLeft, 4 + unplayable, GameController.racer[curRacer].controlScheme == 0);
                DrawMenuButton(100, new Rect(w/25 + 3*(6*w/25), h/4 + 2*(h/13), w/5, h/15), 2, LKInput.ControlSchemes[1].name,
                               TextAnchor.UpperLeft, 4 + unplayable, GameController.racer[curRacer].controlScheme == 1);
                DrawMenuButton(200, new Rect(w/25 + 3*(6*w/25), h/4 + 3*(h/13), w/5, h/15), 3, LKInput.ControlSchemes[2].name,
                               TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[0], unplayable), GameController.racer[curRacer].controlScheme == 2);
                DrawMenuButton(300, new Rect(w/25 + 3*(6*w/25), h/4 + 4*(h/13), w/5, h/15), 4, LKInput.ControlSchemes[3].name,
                               TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[1], unplayable), GameController.racer[curRacer].controlScheme == 3);
                DrawMenuButton(400, new Rect(w/25 + 3*(6*w/25), h/4 + 5*(h/13), w/5, h/15), 5, LKInput.ControlSchemes[4].name,
                               TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[2], unplayable), GameController.racer[curRacer].controlScheme == 4);
                DrawMenuButton(500, new Rect(w/25 + 3*(6*w/25), h/4 + 6*(h/13), w/5, h/15), 6, LKInput.ControlSchemes[5].name,
                               TextAnchor.UpperLeft, 4 + Mathf.Max(skippedScheme[3], unplayable), GameController.racer[curRacer].controlScheme == 5);
            }

			mainStyle.fontSize = h/30;

            DrawMenuButton(700, new Rect(w / 25 + 3 * (6 * w / 25), h / 4 + 8 * (h / 13), w / 5, h / 20), 0, "Back", TextAnchor.MiddleCenter, 1, false);
            // Next is green, or greyed (scheme 5) while two active players share a scheme.
            DrawMenuButton(600, new Rect(w / 25 + 3 * (6 * w / 25), h / 4 + 7 * (h / 13), w / 5, h / 16), 0, "Next", TextAnchor.MiddleCenter, 2 + sharedScheme * 3, false);

			if (confirm)
			{
				if(menu_IDHighlighted < 600)//Change control schemes
				{
					// The scheme index is ID / 100 and must be below 2 + the joystick count. The
					// player slot is ID % 100.
					if(Mathf.FloorToInt((float)menu_IDHighlighted / 100) < 2 + Input.GetJoystickNames().Length)
					{
						for (int i = 0; i < 4; i ++)
						{
							int curRacer = Client.localPlayerIDs[i]; 
							//Overwrite other players with the same control scheme
							if(GameController.racer[curRacer].controlScheme == Mathf.FloorToInt((float)menu_IDHighlighted / 100) && i != menu_IDHighlighted % 100)
							{
								// Any other slot on the chosen scheme is given the chooser's old
								// scheme. This swap keeps schemes distinct: if slot 0 is on 0 and
								// slot 1 on 1, slot 0 picking 1 (ID 100) moves slot 1 to 0.
								GameController.racer[curRacer].controlScheme = 
										GameController.racer[Client.localPlayerIDs[menu_IDHighlighted % 100]].controlScheme;
							}
						}
						GameController.racer[Client.localPlayerIDs[menu_IDHighlighted % 100]].controlScheme = 
								(byte)Mathf.FloorToInt((float)menu_IDHighlighted / 100);
                        sound.Confirm();
					}
					else
					{
                        sound.Invalid();
					}
				}

				// Back returns to SelectPlayers in VS Race. In the other modes it returns to the
				// main menu with the Grand Prix or Time Trials row highlighted.
				if(menu_IDHighlighted == 700)
				{
					if(GameController.GameMode == GameController.GameModes.VSRace)
					{
						menu_rowHighlighted = 0;
						GameController.GUIMode = GameController.GUIModes.SelectPlayers;
                        sound.Confirm();
					}
					else
					{
						if(GameController.GameMode == GameController.GameModes.GrandPrix)
						{
							menu_rowHighlighted = 0;
						}
						if(GameController.GameMode == GameController.GameModes.TimeTrials)
						{
							menu_rowHighlighted = 1;
						}
						GameController.GUIMode = GameController.GUIModes.MainMenu;
                        sound.Confirm();
					}
					animationTimer = 0f;
				}
				
				//Go to next menu
				if(menu_IDHighlighted == 600 && sharedScheme == 0)
				{
                    sound.Confirm();
					GameController.GUIMode = GameController.GUIModes.CharacterSelect;

				    // Entering character select resets every slot to stage 1 on different starting
				    // characters and clears stale presses. The humans' racers are then initialised
				    // with no CPUs.
				    pStage = new byte[] { 1, 1, 1, 1 };
                    pHighlighted = new byte[] { 0, 1, 2, 3 };
				    pConfirm = new bool[4];
				    pBack = new bool[4];

					animationTimer = 0f;
					menu_rowHighlighted = 0;
					menu_optionHighlighted = 0;
					gc.InitializeRacers (GameController.humanPlayers, true, 0);
				}
				else if (menu_IDHighlighted == 600)
				{
                    // Next while schemes are shared only plays the invalid cue.
                    sound.Invalid();
				}
				
				confirm = false;
			}
			
			if (back)
			{
				if (menu_IDHighlighted == 700)
				{
					if(GameController.GameMode == GameController.GameModes.VSRace)
					{
                        sound.Confirm();
						menu_rowHighlighted = 0;
						GameController.GUIMode = GameController.GUIModes.SelectPlayers;
					}
					else
					{
						if(GameController.GameMode == GameController.GameModes.GrandPrix)
						{
							menu_rowHighlighted = 0;
						}
						if(GameController.GameMode == GameController.GameModes.TimeTrials)
						{
							menu_rowHighlighted = 1;
						}
						GameController.GUIMode = GameController.GUIModes.MainMenu;
					}
					animationTimer = 0f;
				}
				else
				{
					// Back on any other button jumps to the Back button in row 7.
					menu_optionHighlighted = 0;
					menu_rowHighlighted = 7;
				}
				
				back = false;
			}
		}
		
		// Character select: Update moves each player's stage and highlight. This branch draws the
		// screen and acts only when every active slot is done, or when one has backed out.
		if (GameController.GUIMode == GameController.GUIModes.CharacterSelect)
		{
			mainStyle.fontSize = h / 16;
			mainStyle.font = font[0];

            DrawMenuButton(-1, new Rect(0, h / 25, 5 * w / 6, h / 7), 0, "Select Character", TextAnchor.MiddleRight, 0, false);

            //Draw character/kart selection boxes/display
		    for (int i = 0; i < GameController.humanPlayers; i ++)
		    {
		        int pID = Client.localPlayerIDs[i];
				// Player boxes form a 2 x 2 grid: slot i goes to column i % 2 and row i / 2.
				int boxPosX = w / 25 + (i % 2) * (6 * w / 25);
				int boxPosY = h / 4 + (i / 2) * (h / 3);
				int boxSizeX = w / 5;
				int boxSizeY = h / 3 - h / 18;

				DrawMenuButton (-1, new Rect (boxPosX, boxPosY, boxSizeX, boxSizeY),
				                	0, string.Empty, TextAnchor.MiddleCenter, 0, false);
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 20;
				DrawMenuButton (-1, new Rect (boxPosX, boxPosY + boxSizeY / 24, boxSizeX, boxSizeY / 4),
				                	0, "Player " + (pID + 1), TextAnchor.UpperCenter, -1, false);
				mainStyle.fontSize = h / 36;
				DrawMenuButton (-1, new Rect (boxPosX, boxPosY + boxSizeY / 4, boxSizeX, boxSizeY / 4),
				                	0, GameController.racer[pID].getRacerName (GameController.racer,pID), TextAnchor.UpperLeft, -1,
				                	false);
				// The character icon comes from minimap.charIcons at the racer's current
				// characterID.
				GUI.DrawTexture (new Rect (boxPosX + boxSizeX - boxSizeY / 3, boxPosY + boxSizeY / 4, boxSizeY / 4, boxSizeY / 4), 
				                 minimap.charIcons[GameController.racer[pID].characterID]);
				// The kart name and four stats appear from stage 2 on. The stats are shown with 0,
				// 1, 0 and 2 decimals.
				if (pStage[i] >= 2)
				{
					mainStyle.fontSize = h / 42;
					mainStyle.font = font[1];
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY + 3 * boxSizeY / 8, boxSizeX, boxSizeY / 4),
					                0, GameController.racer[pID].getKartName (), TextAnchor.UpperLeft, -1,
					                false);
					float[] kartStats = GameController.racer[pID].getKartStats ();
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY + boxSizeY / 2, boxSizeX, boxSizeY / 2),
					                0, "Speed:\nAcceleration:\nWeight:\nHandling:", TextAnchor.UpperLeft, -1,
					                false);
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY + boxSizeY / 2, boxSizeX, boxSizeY / 2),
					                0, string.Format ("{0:F0}\n{1:F1}\n{2:F0}\n{3:F2}",
					                                  kartStats[0], kartStats[1], kartStats[2], kartStats[3]), 
					                                  TextAnchor.UpperRight, -1, false);
				}
				// Stage 3 overlays a green "OK!" on the player's box.
				if (pStage[i] > 2)
				{
					mainStyle.fontSize = h / 24;
					mainStyle.font = font[0];
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY + boxSizeY / 16, boxSizeX, boxSizeY / 3),
					                0, "OK!", TextAnchor.MiddleCenter, 2, false);
				}
		    }
			//Drawing the Character Names
			for (int i = 0; i <= 9; i ++)
			{
				// Character list with ten cells: cell 0 is the header and cell i shows character i
				// - 1. Locked characters and cells past the list are greyed and blank.
				int boxPosX = w / 25 + 12 * w / 25;
				int boxPosY = h / 4 + i * (h / 15);
				int boxSizeX = w / 5;
				int boxSizeY = h / 18;

				mainStyle.font = font[0];
				mainStyle.fontSize = h / 36;

			    if (i == 0)
			    {
			        DrawMenuButton(-1, new Rect(boxPosX, boxPosY, boxSizeX, boxSizeY),
			                       0, "Characters", TextAnchor.MiddleCenter, 0, false);
			    }
				else if (i <= Racer.charNames.Length && Racer.unlocked[i - 1])
				{
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY, boxSizeX, boxSizeY),
					                	0, Racer.getRacerNameUnbiased(i - 1), TextAnchor.UpperLeft, 2, false);
				}
				else
				{
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY, boxSizeX, boxSizeY),
					                	0, string.Empty, TextAnchor.UpperLeft, 5, false);
				}
			}
			for (int i = 0; i <= 9; i ++)
			{
				int boxPosX = w / 25 + 18 * w / 25;
				int boxPosY = h / 4 + i * (h / 15);
				int boxSizeX = w / 5;
				int boxSizeY = h / 18;
				
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 36;
			    if (i == 0)
			    {
			        DrawMenuButton(-1, new Rect(boxPosX, boxPosY, boxSizeX, boxSizeY),
			                       0, "Karts", TextAnchor.MiddleCenter, 0, false);
			    }
                else if (i <= Racer.kartNames.Length)
				{
					// Kart list laid out like the character list, but with no lock test.
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY, boxSizeX, boxSizeY),
					                0, Racer.getKartNameUnbiased(i - 1), TextAnchor.UpperLeft, 1, false);
				}
				else
				{
					DrawMenuButton (-1, new Rect (boxPosX, boxPosY, boxSizeX, boxSizeY),
					                0, string.Empty, TextAnchor.UpperLeft, 5, false);
				}
			}

			// If any active slot is at 255, everyone returns to control setup. When all active
			// slots are at 3, the screen finishes.
			bool backToControlSetup = false;
			bool finished = true;
			for (int i = 0; i < GameController.humanPlayers; i++)
			{
				if (pStage[i] == 255) { backToControlSetup = true; }
				if (pStage[i] != 3) { finished = false; }
			}

			//Draw Cursors
			for (int j = 0; j < GameController.humanPlayers; j++)
			{
			    int pID = Client.localPlayerIDs[j];
				// Tokens sit in one column per player, offset by (j + 1) * h / 25. The row is the
				// racer's current character index + 1, which skips the header cell.
				int cursorPosX = w / 25 + 12 * w / 25 + (j + 1) * (h / 25);
				int cursorPosY = h / 4 + (GameController.racer[pID].characterID + 1) * (h / 15) + h / 20;
				int cursorSize = h / 30;
				

                //Character Cursor
				if (pStage[j] == 1)
				{
					// A token is white while its list is being chosen, green once past it, and red
					// at stage 0 or 255.
					GUI.color = Color.white;
				}
				else if (pStage[j] > 1)
				{
					GUI.color = Color.green;
				}
				else
				{
					GUI.color = Color.red;
				}
				GUI.DrawTexture(new Rect(cursorPosX - cursorSize / 2, cursorPosY - cursorSize / 2, cursorSize, cursorSize), pTokens[pID], ScaleMode.StretchToFill);

				if (pStage[j] > 1)
				{
					cursorPosX = w / 25 + 18 * w / 25 + (j + 1) * (h / 25);
					cursorPosY = h / 4 + (GameController.racer[pID].kartID + 1) * (h / 15) + h / 20;
					if (pStage[j] == 2)
					{
						GUI.color = Color.white;
					}
					else if (pStage[j] > 2)
					{
						GUI.color = Color.green;
					}
					else
					{
						GUI.color = Color.red;
					}
					
					GUI.DrawTexture (new Rect (cursorPosX - cursorSize / 2, cursorPosY - cursorSize / 2, cursorSize, cursorSize), pTokens[pID], ScaleMode.StretchToFill);
				}
			}

			GUI.color = Color.white;

			// Holding triggeredButton keeps the single-controller select latched. Update does not
			// release it during this screen, so the next screen needs the select axis to settle
			// first.
			triggeredButton = true;
			
			if (backToControlSetup && !confirm && !back)
			{
				menu_rowHighlighted = 6;
				menu_optionHighlighted = 1;
				GameController.GUIMode = GameController.GUIModes.ControlSetup;
				animationTimer = 0f;
                sound.Confirm();
			}
			if (finished && !confirm && !back)  
			{
				// Racers are initialised again with the CPU settings, then the mode picks the next
				// screen. Grand Prix goes to cup choice and Time Trials to course choice. A
				// network guest goes to the lobby, and everything else to race options.
				animationTimer = 0f;
				menu_rowHighlighted = 0;
				menu_optionHighlighted = 0;
				gc.InitializeRacers (GameController.humanPlayers, GameController.cpusEnabled, GameController.cpuDifficulty);
			    if (GameController.GameMode == GameController.GameModes.GrandPrix)
			    {
                    GameController.GUIMode = GameController.GUIModes.SelectCup;
			    }
			    else if (GameController.GameMode == GameController.GameModes.TimeTrials)
			    {
					GameController.GUIMode = GameController.GUIModes.CourseSelect;
			    }
			    else if (GameController.GameMode == GameController.GameModes.NetworkRace && !NetworkController.IsHost)
			    {
					GameController.GUIMode = GameController.GUIModes.NetworkLobby;
			    }
			    else
			    {
			        GameController.GUIMode = GameController.GUIModes.RaceOptions;
			    }
			}

		    // Clears the shared flags so they cannot carry over into the next screen.
		    confirm = false;
		    back = false;
		}
		
		if (GameController.GUIMode == GameController.GUIModes.RaceOptions)
		{
		    // With one human, CPUs are forced on and the None button is greyed.
		    bool doingCPUs = GameController.humanPlayers > 1;
            menu_numberOfRows = 4;
			// Rows: class and length arrows (0 to 3); CPU None/Easy/Normal/Hard plus race-count
			// arrows (100 to 105); course modes (200 to 202) plus item modes (203 to 206); then
			// Back 300 and Next 301.
			menu_optionsInRow = new byte[] {4, 6, 7, 2};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Race Setup", TextAnchor.MiddleRight, 0, false);
			
			mainStyle.fontSize = h / 32;
			
			DrawMenuButton (-1, new Rect (w / 25, h / 4, 11 * w / 25, h / 24), 0, "Class", TextAnchor.MiddleLeft, 0, false);
			DrawMenuButton (-1, new Rect (13 * w / 25, h / 4, 11 * w / 25, h / 24), 0, "Race Length", TextAnchor.MiddleLeft, 0, false);
			
			DrawMenuButton (-1, new Rect (w / 25, h / 4 + 3 * (h / 16), 11 * w / 25, h / 24), 0, "CPU", TextAnchor.MiddleLeft, 0, false);
			DrawMenuButton (-1, new Rect (13 * w / 25, h / 4 + 3 * (h / 16), 11 * w / 25, h / 24), 0, "Races", TextAnchor.MiddleLeft, 0, false);
			
			DrawMenuButton (-1, new Rect (w / 25, h / 4 + 6 * (h / 16), 11 * w / 25, h / 24), 0, "Courses", TextAnchor.MiddleLeft, 0, false);
			DrawMenuButton (-1, new Rect (13 * w / 25, h / 4 + 6 * (h / 16), 11 * w / 25, h / 24), 0, "Items", TextAnchor.MiddleLeft, 0, false);
			
			mainStyle.fontSize = h / 20;
			
			DrawMenuButton (-1, new Rect (w/25 + 0 * w/25, h/4 + 0 * (h/16) + h/20, 11 * w/25, h/9), 0,
			                	GameController.GetClassName (), TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (-1, new Rect ( 13 * w/25, h/4 + 0 * (h/16) + h/20, 11 * w/25, h/9), 0,
			                	GameController.GetLevelLengthString (), TextAnchor.MiddleCenter, 0, true);
			
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (0, new Rect (2 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, "<<", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (1, new Rect (9 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, ">>", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (2, new Rect (14 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, "<<", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (3, new Rect (21 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, ">>", TextAnchor.MiddleCenter, 0, true);

			if (!doingCPUs) {GameController.cpusEnabled = true;}

			mainStyle.fontSize = h / 40;
			
			DrawMenuButton (100, new Rect (w / 25 + 0 * w / 25, h/4 + 3 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"None", TextAnchor.MiddleCenter, !doingCPUs ? 5 : 4, !GameController.cpusEnabled);
			DrawMenuButton (101, new Rect (4 * w / 25, h/4 + 3 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"Easy", TextAnchor.MiddleCenter, 4, GameController.cpusEnabled && GameController.cpuDifficulty == 0);
			DrawMenuButton (102, new Rect (7 * w / 25, h/4 + 3 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"Normal", TextAnchor.MiddleCenter, 4, GameController.cpusEnabled && GameController.cpuDifficulty == 1);
			DrawMenuButton (103, new Rect (10 * w / 25, h/4 + 3 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"Hard", TextAnchor.MiddleCenter, 4, GameController.cpusEnabled && GameController.cpuDifficulty == 2);
			
			DrawMenuButton (203, new Rect (13 * w / 25 + 0 * w / 25, h/4 + 6 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"None", TextAnchor.MiddleCenter, 4, GameController.ItemMode == GameController.ItemModes.None);
			DrawMenuButton (204, new Rect (16 * w / 25, h/4 + 6 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"Normal", TextAnchor.MiddleCenter, 4, GameController.ItemMode == GameController.ItemModes.Normal);
			DrawMenuButton (205, new Rect (19 * w / 25, h/4 + 6 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"Boring", TextAnchor.MiddleCenter, 4, GameController.ItemMode == GameController.ItemModes.Boring);
			DrawMenuButton (206, new Rect (22 * w / 25, h/4 + 6 * (h/16) + h/20, 2 * w / 25, h / 9), 0,
			                	"Crazy", TextAnchor.MiddleCenter, 4, GameController.ItemMode == GameController.ItemModes.Crazy);
			
			mainStyle.fontSize = h / 36;

			DrawMenuButton (200, new Rect (w / 25 + 0 * w / 25, h/4 + 6 * (h/16) + h/20, 3 * w / 25, h / 9), 0,
			                	"Choose", TextAnchor.MiddleCenter, 4, GameController.CourseSelectMode == GameController.CourseSelectModes.Choose);
			DrawMenuButton (201, new Rect (5 * w / 25, h/4 + 6 * (h/16) + h/20, 3 * w / 25, h / 9), 0,
			                "In Order", TextAnchor.MiddleCenter, 4, GameController.CourseSelectMode == GameController.CourseSelectModes.InOrder);
			DrawMenuButton (202, new Rect (9 * w / 25, h/4 + 6 * (h/16) + h/20, 3 * w / 25, h / 9), 0,
			                	"Random", TextAnchor.MiddleCenter, 4, GameController.CourseSelectMode == GameController.CourseSelectModes.RandomOrder);
			
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (-1, new Rect (13 * w / 25 + 0 * w / 25, h/4 + 3 * (h/16) + h/20, 11 * w / 25, h/9), 0,
			                GameController.numberOfRaces.ToString (), TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (104, new Rect (14 * w / 25, h/4 + 3 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, "<<", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (105, new Rect (21 * w / 25, h/4 + 3 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, ">>", TextAnchor.MiddleCenter, 0, true);
			
			mainStyle.fontSize = h / 20;
			
			DrawMenuButton (300, new Rect (7 * w / 25, h/4 + 9 * (h/16) + h/20, w / 5, h / 12), 0, "Back",
			                	TextAnchor.MiddleCenter, 1, false);
			DrawMenuButton (301, new Rect (13 * w / 25, h/4 + 9 * (h/16) + h/20, w / 5, h / 12), 0, "Next",
			                	TextAnchor.MiddleCenter, 2, false);
			
			if (confirm)
			{
				// Confirm on a greyed None plays the invalid cue, and the ID 100 handler below
				// leaves the settings alone.
				if (menu_IDHighlighted == 100 && !doingCPUs)
				{
                    sound.Invalid();
				}
				else
				{
                    sound.Confirm();
				}

				int ID = menu_IDHighlighted;
				if(ID == 300)
				{
                    GameController.GUIMode = GameController.GUIModes.CharacterSelect;

				    // Going back to character select resets the stages but not the highlights, so
				    // each player resumes on their previous character.
				    pStage = new byte[] { 1, 1, 1, 1 };
				    pConfirm = new bool[4];
				    pBack = new bool[4];
				    animationTimer = 0f;
				}
				if(ID == 301)
				{
					
					// Racers are initialised again for the chosen CPU settings before leaving.
					// Random order skips course choice and loads randomCourseOrder[0] + 3
					// directly.
					animationTimer = 0f;
					gc.InitializeRacers (GameController.humanPlayers, GameController.cpusEnabled,
					                     GameController.cpuDifficulty);
					menu_optionHighlighted = 0;
					menu_rowHighlighted = 0;
				    if (GameController.GameMode == GameController.GameModes.NetworkRace)
				    {
                        GameController.GUIMode = GameController.GUIModes.NetworkLobby;
				    }
				    else if (GameController.CourseSelectMode == GameController.CourseSelectModes.RandomOrder)
				    {
				        gc.GoToScene(GameController.randomCourseOrder[0] + 3);
				    }
				    else
				    {
                        GameController.GUIMode = GameController.GUIModes.CourseSelect;
				    }
				}
				if(ID == 0)
				{
					// Class steps through the enum as a byte, bounded by 0 and Anarchy.
					if(GameController.RaceClass > 0)
					{
						GameController.RaceClass = (GameController.Classes)(byte)((byte)GameController.RaceClass - 1);
					}
				}
				if(ID == 1)
				{
					if(GameController.RaceClass < GameController.Classes.Anarchy)
					{
						GameController.RaceClass = (GameController.Classes)(byte)((byte)GameController.RaceClass + 1);
					}
				}
				if(ID == 2)
				{
					if(GameController.LevelLength > 0)
					{
						GameController.LevelLength = (GameController.LevelLengths)(byte)((byte)GameController.LevelLength - 1);
					}
				}
				if(ID == 3)
				{
					// Race options go up to Random. Cup select below stops at Marathon.
					if(GameController.LevelLength < GameController.LevelLengths.Random)
					{
						GameController.LevelLength = (GameController.LevelLengths)(byte)((byte)GameController.LevelLength + 1);
					}
				}
				if(ID == 100)
				{
					if(doingCPUs)
					{
						GameController.cpusEnabled = false;
						GameController.cpuDifficulty = 0;
					}
				}
				if(ID == 101)
				{
					GameController.cpusEnabled = true;
					GameController.cpuDifficulty = 0;
				}
				if(ID == 102)
				{
					GameController.cpusEnabled = true;
					GameController.cpuDifficulty = 1;
				}
				if(ID == 103)
				{
					GameController.cpusEnabled = true;
					GameController.cpuDifficulty = 2;
				}
				// numberOfRaces is a byte, so a decrement from 0 wraps to 255; both 0 and 255 are
				// reset to 1. The count stays within 1 to 20.
				if(ID == 104)
				{
					GameController.numberOfRaces --;
					if(GameController.numberOfRaces == 255 || GameController.numberOfRaces == 0)
					{
						GameController.numberOfRaces = 1;
					}
				}
				if(ID == 105)
				{
					if((++GameController.numberOfRaces) > 20)
					{
						GameController.numberOfRaces = 20;
					}
				}
                if (ID == 200)
                {
                    GameController.CourseSelectMode = GameController.CourseSelectModes.Choose;
                }
                if (ID == 201)
                {
                    GameController.CourseSelectMode = GameController.CourseSelectModes.InOrder;
                }
                if (ID == 202)
                {
                    if (Input.GetKey(KeyCode.I))
                    {
                        GameController.ItemMode = GameController.ItemModes.Random;
                    }
                    else
                    {
                        GameController.CourseSelectMode = GameController.CourseSelectModes.RandomOrder;
                    }
                }
                if (ID == 203)
				{
					GameController.ItemMode = GameController.ItemModes.None;
				}
				if(ID == 204)
				{
					GameController.ItemMode = GameController.ItemModes.Normal;
				}
				if(ID == 205)
				{
					GameController.ItemMode = GameController.ItemModes.Boring;
				}
				if(ID == 206)
				{
					GameController.ItemMode = GameController.ItemModes.Crazy;
				}

				confirm = false;
			}
			
			if (back)
			{
				if (menu_IDHighlighted == 300) {
                    sound.Confirm();
					GameController.GUIMode = GameController.GUIModes.CharacterSelect;

				    pStage = new byte[] { 1, 1, 1, 1 };
				    pConfirm = new bool[4];
				    pBack = new bool[4];
				    animationTimer = 0f;
				}
				else
				{
					menu_optionHighlighted = 0;
					menu_rowHighlighted = 3;
				}

				back = false;
			}
		}

		// Course select: rows 0 to 3 are the four course slots of each cup and columns 0 to 4 are
		// the five cups, so course index = 4 * option + row. Row 4 holds Back (400) and, in Time
		// Trials, the two class buttons (401, 402).
		if(GameController.GUIMode == GameController.GUIModes.CourseSelect)
		{		
			menu_numberOfRows = 5;
			if (GameController.GameMode == GameController.GameModes.TimeTrials)
			{menu_optionsInRow = new byte[] {5, 5, 5, 5, 3};}
			else
			{menu_optionsInRow = new byte[] {5, 5, 5, 5, 1};}
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Select Course", TextAnchor.MiddleRight, 0, false);
			
			GUI.DrawTexture (new Rect (w/2 - h / 2, h / 5, h / 5, h/8), cupLogos[0], ScaleMode.StretchToFill);
			GUI.DrawTexture (new Rect (w/2 - 3 * h / 10, h / 5, h / 5, h/8), cupLogos[1], ScaleMode.StretchToFill);
			GUI.DrawTexture (new Rect (w/2 - h / 10, h / 5, h / 5, h/8), cupLogos[2], ScaleMode.StretchToFill);
			GUI.DrawTexture (new Rect (w/2 + h / 10, h / 5, h / 5, h/8), cupLogos[3], ScaleMode.StretchToFill);
			GUI.DrawTexture (new Rect (w/2 + 3 * h / 10, h / 5, h / 5, h/8), cupLogos[4], ScaleMode.StretchToFill);
			
			GUI.DrawTexture (new Rect (w/2 - h / 2, h / 3 + h / 64, h, 2 * h / 5), courseLogos, ScaleMode.StretchToFill);
			
			for(int i = 0; i < 20; i ++)
			{
				// Course i gets ID 100 * (i % 4) + i / 4; course 6, for example, is row 2, option
				// 1, ID 201. The lookup ID / 100 + ID % 100 * 4 below turns 201 back into 6, and
				// its scene is 6 + 4 = 10.
				DrawMenuButton (100 * (i % 4) + i / 4, new Rect (w/2 - h/2 + i / 4 * (h / 5), h / 3 + h / 64 + i % 4 * (h / 10), h / 5, h / 10),
				                	0, string.Empty, TextAnchor.MiddleCenter, 
				                	!GameController.courseEnabled[i] ? 0 : -1, false);
			}
			
			mainStyle.fontSize = h / 20;

		    if (GameController.GameMode == GameController.GameModes.TimeTrials)
		    {
                mainStyle.fontSize = h / 24;

                DrawMenuButton(400, new Rect(w / 2 - h / 2, h / 4 + 8 * (h / 16) + h / 20, h / 4, h / 12), 0, "Back", TextAnchor.MiddleCenter, 1, false);

                DrawMenuButton(-1, new Rect(w / 2 - h / 4 + h / 20, h / 4 + 8 * (h / 16) + h / 20, h - h / 4 - h / 20, h / 12), 0, " Mode", TextAnchor.MiddleLeft, 0, false);
                DrawMenuButton(401, new Rect(w / 2, h / 4 + 8 * (h / 16) + h / 20 + h / 120, h / 5, 8 * h / 120), 0, GameController.GetClassName(GameController.Classes.CC150), TextAnchor.MiddleCenter, 4, GameController.RaceClass == GameController.Classes.CC150);
                // Lit when GameController.Anarchy is true; choosing it also sets the item mode to
                // Random.
                DrawMenuButton(402, new Rect(w / 2 + h / 2 - h / 4, h / 4 + 8 * (h / 16) + h / 20 + h / 120, h / 5, 8 * h / 120), 0, GameController.GetClassName(GameController.Classes.Anarchy), TextAnchor.MiddleCenter, 4, GameController.Anarchy);
		    }
		    else
		    {
                DrawMenuButton(400, new Rect(2 * w / 5, h / 4 + 8 * (h / 16) + h / 20, w / 5, h / 12), 0, "Back", TextAnchor.MiddleCenter, 1, false);
		    }

			mainStyle.font = font[1];
			mainStyle.fontSize = h / 32;
			
			//Time Trial times
			if (GameController.GameMode == GameController.GameModes.TimeTrials && menu_rowHighlighted < 4)
			{
				// Best time and best lap for the highlighted course, shown only while the cursor
				// is on the course grid.
				DrawMenuButton (-1, new Rect (w / 2 - h / 2, h / 4 + 10 * (h / 16) + h / 30, h / 2, h/16), 0,
				                "BEST TIME: " + formatTime (GameController.GetBestTime (4 * menu_optionHighlighted + menu_rowHighlighted, false)),
				                TextAnchor.MiddleCenter, 0, false);
				DrawMenuButton (-1, new Rect (w / 2, h / 4 + 10 * (h / 16) + h / 30, h / 2, h/16), 0,
				                "BEST LAP: " + formatTime (GameController.GetBestTime (4 * menu_optionHighlighted + menu_rowHighlighted, true)),
				                TextAnchor.MiddleCenter, 0, false);
			}
			
			
			// Confirm is ignored for 0.3 s after the screen opens. A disabled course plays the
			// invalid cue instead of loading.
			if (confirm && animationTimer > 0.3f)
			{
				if(menu_IDHighlighted < 400)
				{
					if(!GameController.courseEnabled[menu_IDHighlighted / 100 + menu_IDHighlighted % 100 * 4])
					{
                        sound.Invalid();
					}
					else
					{
						gc.GoToScene(4 * menu_optionHighlighted + menu_rowHighlighted + 4);
                        sound.Confirm();
					}
				}
				else
				{
                    sound.Confirm();
					if(menu_IDHighlighted == 400)
					{
						menu_rowHighlighted = 0;
                        pStage = new byte[] { 1, 1, 1, 1 };
					    pConfirm = new bool[4];
					    pBack = new bool[4];
					    // Back from Time Trials goes to the main menu scene if a course is loaded,
					    // otherwise to character select. Mid-series in a race it returns to the
					    // next-race screen; otherwise it returns to race options.
					    if (GameController.GameMode == GameController.GameModes.TimeTrials)
					    {
					        if (_CurrentSceneID > 3)
					        {
					            gc.GoToScene(1);
					            GameController.GUIMode = GameController.GUIModes.MainMenu;
					        }
					        else
					        {
                                GameController.GUIMode = GameController.GUIModes.CharacterSelect;
					        }
					    }
					    else if (GameController.inRace)
					    {
                            GameController.GUIMode = GameController.GUIModes.NextRaceScreen;
					    }
					    else
					    {
                            GameController.GUIMode = GameController.GUIModes.RaceOptions;
                        }
                        animationTimer = 0f;
					}
					// Time Trials class choice: 150cc with no items.
					if(menu_IDHighlighted == 401)
					{
						GameController.RaceClass = GameController.Classes.CC150;
						GameController.ItemMode = GameController.ItemModes.None;
					}
					if(menu_IDHighlighted == 402)
					{
						GameController.RaceClass = GameController.Classes.Anarchy;
						GameController.ItemMode = GameController.ItemModes.Random;
					}
				}
				confirm = false;
			}
			
			if (back && animationTimer > 0.3f)
			{
				// Back on the grid jumps to row 4 (Back). Back while on Back leaves the screen,
				// the same way confirm on Back does.
				if (menu_IDHighlighted != 400)
				{
					menu_rowHighlighted = 4;
					menu_optionHighlighted = 0;
				}
				else {
                    sound.Confirm();
					menu_rowHighlighted = 0;

                    pStage = new byte[] { 1, 1, 1, 1 };
				    pConfirm = new bool[4];
				    pBack = new bool[4];
				    if (GameController.GameMode == GameController.GameModes.TimeTrials)
				    {
				        if (_CurrentSceneID > 3)
				        {
				            gc.GoToScene(1);
				            GameController.GUIMode = GameController.GUIModes.MainMenu;
				        }
				        else
				        {
                            GameController.GUIMode = GameController.GUIModes.CharacterSelect;
				        }
				    }
				    else if (GameController.inRace)
				    {
                        GameController.GUIMode = GameController.GUIModes.NextRaceScreen;
				    }
				    else
				    {
                        GameController.GUIMode = GameController.GUIModes.RaceOptions;
                    }
                    animationTimer = 0f;
				}

				back = false;
			}
		}

		// Cup select: row 0 holds class and length arrows (0 to 3), row 1 the five cups (100 to
		// 104), and row 2 Back (200) and Next (201).
		if(GameController.GUIMode == GameController.GUIModes.SelectCup)
		{		
			menu_numberOfRows = 3;
			menu_optionsInRow = new byte[] {4, 5, 2};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Select Cup", TextAnchor.MiddleRight, 0, false);
			
			mainStyle.fontSize = h / 32;
			
			DrawMenuButton (-1, new Rect (w / 25, h / 4, 11 * w / 25, h / 24), 0, "Class", TextAnchor.MiddleLeft, 0, false);
			DrawMenuButton (-1, new Rect (13 * w / 25, h / 4, 11 * w / 25, h / 24), 0, "Race Length", TextAnchor.MiddleLeft, 0, false);
			
			DrawMenuButton (-1, new Rect (w / 25, h / 4 + 3 * (h / 16), 23 * w / 25, h / 24), 0, "Cup", TextAnchor.MiddleLeft, 0, false);
			
			mainStyle.fontSize = h / 20;
			
			DrawMenuButton (-1, new Rect (w / 25 + 0 * w / 25, h/4 + 0 * (h/16) + h/20, 11 * w / 25, h/9), 0,
			                	GameController.GetClassName (), TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (-1, new Rect (13 * w / 25, h/4 + 0 * (h/16) + h/20, 11 * w / 25, h/9), 0,
			                	GameController.GetLevelLengthString (), TextAnchor.MiddleCenter, 0, true);
			
			mainStyle.fontSize = h / 16;
			
			DrawMenuButton (0, new Rect (2 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, "<<", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (1, new Rect (9 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, ">>", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (2, new Rect (14 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, "<<", TextAnchor.MiddleCenter, 0, true);
			DrawMenuButton (3, new Rect (21 * w / 25, h/4 + 0 * (h/16) + h/16, 2 * w / 25, h/12),
			                0, ">>", TextAnchor.MiddleCenter, 0, true);

			for (int i = 0; i < 5; i ++)
			{
				DrawMenuButton (100 + i, new Rect ((1 + 10 * i) * w / 50, h / 4 + 3 * (h / 16) + h / 20, 4 * w / 25, h / 5),
				                	0, string.Empty, TextAnchor.MiddleCenter, 4,
				                	menu_cupSelected == i);
			}
			for (int i = 0; i < 5; i ++)
			{
				GUI.DrawTexture (new Rect ((1 + 10 * i) * w / 50, h / 4 + 3 * (h / 16) + h / 20, 4 * w / 25, h / 7), 
				                 cupLogos[i], ScaleMode.ScaleToFit);
			}

			mainStyle.fontSize = h / 20;
			
			DrawMenuButton (200, new Rect (7 * w / 25, h/4 + 9 * (h/16) + h/20, w / 5, h / 12), 0, "Back",
			                	TextAnchor.MiddleCenter, 1, false);
			DrawMenuButton (201, new Rect (13 * w / 25, h/4 + 9 * (h/16) + h/20, w / 5, h / 12), 0, "Next",
			                	TextAnchor.MiddleCenter, 2, false);
			
			if (confirm)
			{
                sound.Confirm();
				int ID = menu_IDHighlighted;
				if(ID == 200)
				{
					GameController.GUIMode = GameController.GUIModes.CharacterSelect;
				    pStage = new byte[] { 1, 1, 1, 1 };
				    pConfirm = new bool[4];
				    pBack = new bool[4];
				    animationTimer = 0f;
				}
				if(ID == 201)
				{
					switch (GameController.RaceClass)
					{
					case GameController.Classes.CC50:
						GameController.cpuDifficulty = 0;
						break;
					case GameController.Classes.CC100:
						GameController.cpuDifficulty = 1;
						break;
					case GameController.Classes.CC150:
						GameController.cpuDifficulty = 1;
						break;
					default:
						GameController.cpuDifficulty = 2;
						break;
					}

					animationTimer = 0f;
					// Next fixes a Grand Prix preset: courses in order, four races, and CPU
					// difficulty 1 for 100cc, 2 for 150cc, Mirror, 200cc and Sanic, and 0
					// otherwise.
					GameController.cpuDifficulty = 0;
					GameController.CourseSelectMode = GameController.CourseSelectModes.InOrder;
					GameController.numberOfRaces = 4;
					if(GameController.RaceClass == GameController.Classes.CC100)
					{
						GameController.cpuDifficulty = 1;
					}
					else if (GameController.RaceClass == GameController.Classes.CC150 || 
					         GameController.RaceClass == GameController.Classes.Mirror ||
					         GameController.RaceClass == GameController.Classes.CC200 ||
					         GameController.RaceClass == GameController.Classes.Sanic)
					{
						GameController.cpuDifficulty = 2;
					}
					gc.InitializeRacers (GameController.humanPlayers, true, GameController.cpuDifficulty);
					// Cup n starts at scene 4 + 4 * n, that is 4, 8, 12, 16 or 20.
					switch(menu_cupSelected)
					{
					case 0:
						gc.GoToScene(4);
						break;
					case 1:
						gc.GoToScene(8);
						break;
					case 2:
						gc.GoToScene(12);
						break;
					case 3:
						gc.GoToScene(16);
						break;
					case 4:
						gc.GoToScene(20);
						break;
					}
				}
				if(ID == 0)
				{
					if(GameController.RaceClass > 0)
					{
						GameController.RaceClass = (GameController.Classes)(byte)((byte)GameController.RaceClass - 1);
					}
				}
				if(ID == 1)
				{
					if(GameController.RaceClass < GameController.Classes.Anarchy)
					{
						GameController.RaceClass = (GameController.Classes)(byte)((byte)GameController.RaceClass + 1);
					}
				}
				if(ID == 2)
				{
					if(GameController.LevelLength > 0)
					{
						GameController.LevelLength = (GameController.LevelLengths)(byte)((byte)GameController.LevelLength - 1);
					}
				}
				if(ID == 3)
				{
					// Race length stops at Marathon on this screen.
					if(GameController.LevelLength < GameController.LevelLengths.Marathon)
					{
						GameController.LevelLength = (GameController.LevelLengths)(byte)((byte)GameController.LevelLength + 1);
					}
				}
                if (ID == 100)
                {
                    menu_cupSelected = 0;
                }
                if (ID == 101)
                {
                    menu_cupSelected = 1;
                }
                if (ID == 102)
                {
                    menu_cupSelected = 2;
                }
                if (ID == 103)
                {
                    menu_cupSelected = 3;
                }
                if (ID == 104)
                {
                    menu_cupSelected = 4;
                }

				confirm = false;
			}

			
			if (back)
			{
				if (menu_IDHighlighted != 200)
				{
					menu_rowHighlighted = 2;
					menu_optionHighlighted = 0;
				}
				else {
                    sound.Confirm();
					GameController.GUIMode = GameController.GUIModes.CharacterSelect;

				    pStage = new byte[] { 1, 1, 1, 1 };
				    pConfirm = new bool[4];
				    pBack = new bool[4];
				    animationTimer = 0f;
				}

				back = false;
			}
		}
		
		// Pause is polled from key state rather than the shared flags, so it works while Update's
		// menu input is off during races.
		if(Input.GetKey (LKInput.Pause) || Input.GetKey (LKInput.PauseAlt) || TouchControls.btn_pause)
		{
			if(GameController.GUIMode == GameController.GUIModes.InRace && !GameController.paused || _CurrentSceneName == "ERROR")
			{
                // Pausing is allowed until every local human has been finished for more than 0.2
                // s. It is never allowed in network races, and only after 0.5 s on the screen
                // timer.
                if (Mathf.Min(timeFinished) <= 0.2f && GameController.GameMode != GameController.GameModes.NetworkRace && animationTimer > 0.5f)   
                {
					sound.Confirm();
                    confirm = back = false;
                    // Latching the select button stops a held confirm from picking a pause-menu
                    // entry straight away.
                    triggeredButton = true;
					GameController.Pause();
					menu_rowHighlighted = 0;
					animationTimer = 0f;
				}
			}
		}
		
		// In-race drawing: intro captions, fade, HUD, minimap, results, next-race prompt,
		// countdown and pause menu, all driven by GUIMode and the track camera's clock.
		if(GameController.inRace)
		{
            mainStyle.alignment = TextAnchor.MiddleLeft;
            // The intro clock comes from the track camera's timePassed, or 0 when no object has
            // the TrackCamera tag. Timeline: fade in over the first second, a fade dip from 8 to
            // 10 s, a banner from 9.5 to 12 s, and the countdown from 12 to 16 s.
            GameObject mainTrackCameraForCountdown = GameObject.FindGameObjectWithTag("TrackCamera");
		    float timeElapsed = 0;
            if (mainTrackCameraForCountdown != null)
                timeElapsed = mainTrackCameraForCountdown.GetComponent<TrackCameraBehavior>().timePassed;
			
			GUI.backgroundColor = transparentBlack;
			// The intro caption band shows the track name, the cup or mode name and the class once
			// the clock has started.
			if(GameController.GUIMode == GameController.GUIModes.RaceIntro && timeElapsed > 0f)
			{
				// Clearing this lets the next finish run the points tally again.
				racerPositionArrayUpToDate = false;

				mainStyle.font = font[0];
				mainStyle.fontSize = h / 13;
				GUI.Label (new Rect (0, h * 0.72f, w, h * 0.2f), string.Empty, mainStyle);
				GUI.backgroundColor = Color.clear;

                GUI.Label(new Rect(w * 0.1f, h * 0.81f, w * 0.8f, h * 0.08f), GameController.trackName, mainStyle);

				mainStyle.fontSize = h / 24;
				GUI.Label (new Rect (w * 0.05f, h * 0.75f, w * 0.8f, h * 0.06f), GameController.GameMode == GameController.GameModes.GrandPrix ?
				           GameController.cupName : (GameController.GameMode == GameController.GameModes.TimeTrials ? "Time Trials" : "VS Race"), mainStyle);
			
				mainStyle.font = font[1];
				mainStyle.fontSize =  h / 22;
				mainStyle.alignment = TextAnchor.MiddleRight;
				GUI.Label (new Rect (w * 0.9f, h * 0.835f, w * 0.05f, h * 0.04f), GameController.GetClassName (), mainStyle);
			}
			
			// Skipped while a scene change is under way, so this code does not overwrite fadeBlack
			// then.
			if(!GameController.changingScenes)
			{
				if(timeElapsed <= 1)
				{
					// Fade in: at 0.25 s the overlay alpha is 0.75.
					fadeBlack = 1 - timeElapsed;
				}
				else if (timeElapsed >= 8 && timeElapsed <= 10)
				{
					// A tent peaking at 9 s, 1 - |t - 9|: 8.5 s gives 0.5 and 9 s gives full
					// black.
					fadeBlack = Mathf.Max (-Mathf.Abs (timeElapsed - 9) + 1, 0);
				}
				else
				{
					fadeBlack = 0f;
				}
			}
			
			if (GameController.GUIMode == GameController.GUIModes.InRace || GameController.GUIMode == GameController.GUIModes.Countdown)
			{
				GUI.color = Color.white;
				// HUD layout by player count. screenPos 0 to 3 are screen quadrants: top-left,
				// top-right, bottom-left, bottom-right. Values 4, 5 and 6 are special spots that
				// each helper defines.
				byte numberOfLaps = GameController.numberOfLaps;
				if (GameController.humanPlayers == 1)
				{
					// One player: lap and timer box in quadrant 2, large place badge in quadrant
					// 3, lap-times panel centred, and a large item box top-left.
					DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[0]], numberOfLaps, GameController.racer[Client.localPlayerIDs[0]]
					                     	.car.GetComponent<KartController> ().time,
					                     	true, true, 2);
					DrawPlaceNumbers (Client.localPlayerIDs[0], 3, true);
					DrawLapTimes (Client.localPlayerIDs[0], 5);
					DrawItemRoulette (Client.localPlayerIDs[0], 0, true);
				}
				if (GameController.humanPlayers > 1)
				{
					// With several players, player 0's box shows laps without the timer, so the
					// time appears only in the shared clock.
					DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[0]], numberOfLaps, GameController.racer[Client.localPlayerIDs[0]].car.GetComponent<KartController> ().time,
					                     true, false, 0);
					if (GameController.humanPlayers < 4)
					{
						// With two or three players, a shared race clock sits in the top-right
						// corner. It shows the camera clock minus 15 s, held between 0 and
						// 599.999.
						DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[0]], numberOfLaps,
						                     Mathf.Min (
							                     Mathf.Max (
								                     GameObject.FindGameObjectWithTag ("TrackCamera").GetComponent<TrackCameraBehavior> ().timePassed - 15, 0),
							                     599.999f),
						                     false, true, 4);
					}
					DrawItemRoulette (Client.localPlayerIDs[0], 0, false);
				}
				if (GameController.humanPlayers == 2)
				{
					DrawPlaceNumbers(Client.localPlayerIDs[1], 3, false);
					DrawLapTimes (Client.localPlayerIDs[1], 6);
				}
			    if (GameController.humanPlayers == 2 || GameController.humanPlayers == 3)
				{
					DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[1]], numberOfLaps, GameController.racer[Client.localPlayerIDs[1]].car.GetComponent<KartController> ().time,
					                     true, false, 2);
					DrawPlaceNumbers (Client.localPlayerIDs[0], 1, false);
					DrawLapTimes (Client.localPlayerIDs[0], 4);
					DrawItemRoulette (Client.localPlayerIDs[1], 2, false);
					if (GameController.humanPlayers == 3)
					{
						DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[2]], numberOfLaps,
						                     GameController.racer[Client.localPlayerIDs[2]].car.GetComponent<KartController> ().time,
						                     true, false, 3);
						DrawPlaceNumbers (Client.localPlayerIDs[1], 2, false);
						DrawPlaceNumbers (Client.localPlayerIDs[2], 3, false);
						DrawLapTimes (Client.localPlayerIDs[1], 2);
						DrawLapTimes (Client.localPlayerIDs[2], 3);
						DrawItemRoulette (Client.localPlayerIDs[2], 3, false);
					}
				}
				if (GameController.humanPlayers == 4)
				{
					DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[1]], numberOfLaps,
					                     GameController.racer[Client.localPlayerIDs[1]].car.GetComponent<KartController> ().time,
					                     true, false, 1);
					DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[2]], numberOfLaps,
					                     GameController.racer[Client.localPlayerIDs[2]].car.GetComponent<KartController> ().time,
					                     true, false, 2);
					DrawLapCounterTimer (GameController.racer[Client.localPlayerIDs[3]], numberOfLaps,
					                     GameController.racer[Client.localPlayerIDs[3]].car.GetComponent<KartController> ().time,
					                     true, false, 3);
					DrawPlaceNumbers (Client.localPlayerIDs[0], 0, false);
					DrawPlaceNumbers (Client.localPlayerIDs[1], 1, false);
					DrawPlaceNumbers (Client.localPlayerIDs[2], 2, false);
					DrawPlaceNumbers (Client.localPlayerIDs[3], 3, false);
					DrawLapTimes (Client.localPlayerIDs[0], 0);
					DrawLapTimes (Client.localPlayerIDs[1], 1);
					DrawLapTimes (Client.localPlayerIDs[2], 2);
					DrawLapTimes (Client.localPlayerIDs[3], 3);
					DrawItemRoulette (Client.localPlayerIDs[1], 1, false);
					DrawItemRoulette (Client.localPlayerIDs[2], 2, false);
					DrawItemRoulette (Client.localPlayerIDs[3], 3, false);
				}
			}
			// The minimap is drawn only on course scenes, when enabled, during the countdown and
			// the race.
			if (_CurrentSceneID > 3 && MinimapDrawer.drawMinimap)
			{
				if (GameController.GUIMode == GameController.GUIModes.InRace || GameController.GUIMode == GameController.GUIModes.Countdown)
				{
					minimap.DrawMinimap ();
				}
			}

			// Results overlays. Outside Time Trials there is a header row plus one row per racer,
			// each appearing 0.15 s after the one above. RaceFinish lists the finish order with
			// points gained; RaceStandings lists the leaderboard with totals.
			if (GameController.GUIMode == GameController.GUIModes.RaceFinish || GameController.GUIMode == GameController.GUIModes.RaceStandings)
			{
				GUI.contentColor = Color.white;
				GUI.backgroundColor = transparentBlack;
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 20;

				if (GameController.GameMode != GameController.GameModes.TimeTrials)
				{
					for(int i = 0; i < GameController.totalPlayers + 1; i ++)
					{
						if (animationTimer > (i + 1) * 0.15f)
						{
							mainStyle.alignment = TextAnchor.MiddleCenter;
							if (GameController.GUIMode == GameController.GUIModes.RaceFinish && i == 0)
							{
								GUI.Label (new Rect (w / 2 - h / 2, h / 20 + i * (h / 10),h, h/12), "Race Results", mainStyle);
							}
							else if (GameController.GUIMode == GameController.GUIModes.RaceStandings && i == 0)
							{
								GUI.Label (new Rect (w / 2 - h / 2, h / 20 + i * (h / 10),h, h/12), "Standings (Race " + GameController.currentRaceNumber + " / " + GameController.numberOfRaces + ")", mainStyle);
							}
							else
							{
								GUI.backgroundColor = transparentBlack;
								GUI.Label (new Rect (w / 2 - h / 2, h / 20 + i * (h / 10),h, h/12), string.Empty, mainStyle);
								mainStyle.alignment = TextAnchor.MiddleLeft;
								GUI.backgroundColor = Color.clear;
								mainStyle.font = font[1];
								mainStyle.fontSize = h / 20;
								
								if (GameController.GUIMode == GameController.GUIModes.RaceFinish)
								{
									GUI.Label (new Rect (w / 2 - h / 3, h / 20 + i * (h / 10), h / 2, h/12), 
									           GameController.racer[racerAtPosition[i - 1]].getRacerName (GameController.racer, racerAtPosition[i - 1]), mainStyle);
								}
								else
								{
									GUI.Label (new Rect (w / 2 - h / 3, h / 20 + i * (h / 10), h / 2, h/12), 
									           GameController.racer[racerLeaderboardPosition[i-1]].getRacerName (GameController.racer, racerLeaderboardPosition[i-1]), mainStyle);
								}
								// The row number is the place, so row i shows entry i - 1 of the
								// order arrays.
								GUI.Label (new Rect (w / 2 - h / 2 + h / 25, h / 20 + i * (h / 10), h / 10, h/12), i.ToString () + ".", mainStyle);
								
								
								mainStyle.alignment = TextAnchor.MiddleRight;
								if (GameController.GUIMode == GameController.GUIModes.RaceFinish)
								{
									GUI.Label (new Rect (w / 2 + h / 4, h / 20 + i * (h / 10), h / 5, h/12), "+ " + pointsByPosition[i-1], mainStyle);
								}
								else
								{
									GUI.Label (new Rect (w / 2 + h / 4, h / 20 + i * (h / 10), h / 5, h/12), 
									           GameController.racer[racerLeaderboardPosition[i-1]].points.ToString (), mainStyle);
								}
							}
						}
					}
				}
				else
				{
					mainStyle.alignment = TextAnchor.MiddleCenter;
					mainStyle.normal.textColor = Color.white;
					GUI.Label (new Rect (w / 2 - h / 2, h / 20,h, h/12), "Results", mainStyle);

					GUI.backgroundColor = transparentBlack;
					GUI.contentColor = Color.white;
					GUI.Label (new Rect (w / 2 - h / 3, h / 3, 2 * h / 3, h/6), string.Empty, mainStyle);
					GUI.Label (new Rect (w / 2 - h / 3, h / 2 + h / 8, 2 * h / 3, h/6), string.Empty, mainStyle);

					if (GameController.GUIMode == GameController.GUIModes.RaceFinish)
					{
						mainStyle.alignment = TextAnchor.LowerLeft;
						GUI.backgroundColor = Color.clear;
						mainStyle.fontSize = h / 32;
						GUI.Label (new Rect (w / 2 - h / 3 + h / 64, h / 3 + h / 12, h / 5, h / 18), "TIME", mainStyle);
						GUI.Label (new Rect (w / 2 - h / 3 + h / 64, h / 2 + h / 8 + h / 12, h / 5, h / 18), "BEST", mainStyle);
						mainStyle.font = font[1];
						mainStyle.fontSize = h / 7;
						mainStyle.alignment = TextAnchor.MiddleCenter;
						// The time counts up from 0 to its final value over the first second,
						// scaled by Clamp01(animationTimer).
						GUI.Label (new Rect (w / 2 - h / 6 - h / 64, h / 3, 9 * h / 20, h/6), 
						           formatTime (GameController.racer[0].car.GetComponent<KartController> ().time * Mathf.Clamp01(animationTimer)), mainStyle);
						// "NEW BEST!" shows after 1 s when racer 0's time equals the stored best
						// for this course (scene index - 4). Its text colour pulses between red
						// and orange.
						if (GameController.racer[0].car.GetComponent<KartController> ().time == GameController.GetBestTime (_CurrentSceneID - 4, false) && animationTimer >= 1)
						{
						    mainStyle.normal.textColor = new Color (1,(Mathf.Sin (animationTimer * 2) + 1) / 3, 0);
							GUI.backgroundColor = transparentBlack;
							mainStyle.font = font[0];
							mainStyle.fontSize = h / 24;
							GUI.Label (new Rect (w / 2  - h / 3, h / 2 + h / 8 - h / 16, h / 3, h / 16), "NEW BEST!", mainStyle);
							mainStyle.font = font[1];
							mainStyle.fontSize = h / 7;
							GUI.backgroundColor = Color.clear;
						}
						GUI.Label (new Rect (w / 2 - h / 6 - h / 64, h / 2 + h / 8, 9 * h / 20, h/6),
						           formatTime(GameController.GetBestTime (_CurrentSceneID - 4, false) * Mathf.Clamp01(animationTimer)), mainStyle);
					}
					else if (GameController.GUIMode == GameController.GUIModes.RaceStandings)
					{
						mainStyle.alignment = TextAnchor.LowerLeft;
						GUI.backgroundColor = Color.clear;
						mainStyle.fontSize = h / 48;
						GUI.Label (new Rect (w / 2 - h / 3 + h / 64, h / 3 + h / 12, h / 5, h / 18), "BEST LAP", mainStyle);
						mainStyle.fontSize = h / 32;
						GUI.Label (new Rect (w / 2 - h / 3 + h / 64, h / 2 + h / 8 + h / 12, h / 5, h / 18), "BEST", mainStyle);

						// The best lap is the smallest non-zero entry among laps 1 to
						// numberOfLaps. It stays at infinity if none is set.
						float timeToShow = float.PositiveInfinity;
						for (int i = 1; i <= GameController.numberOfLaps; i ++)
						{
							if (GameController.racer[0].car.GetComponent<KartController> ().lapTime[i] != 0 &&
							    GameController.racer[0].car.GetComponent<KartController> ().lapTime[i] < timeToShow)
							{
								timeToShow = GameController.racer[0].car.GetComponent<KartController> ().lapTime[i];
							}
						}

						mainStyle.font = font[1];
						mainStyle.fontSize = h / 7;
						mainStyle.alignment = TextAnchor.MiddleCenter;
						GUI.Label (new Rect (w / 2 - h / 6 - h / 64, h / 3, 9 * h / 20, h/6), 
						           formatTime (timeToShow * Mathf.Clamp01(animationTimer)), mainStyle);

						if (timeToShow == GameController.GetBestTime (_CurrentSceneID - 4, true) && animationTimer >= 1)
						{
							mainStyle.normal.textColor = new Color (1,(Mathf.Sin (animationTimer * 2) + 1) / 3, 0);
							GUI.backgroundColor = transparentBlack;
							mainStyle.font = font[0];
							mainStyle.fontSize = h / 24;
							GUI.Label (new Rect (w / 2  - h / 3, h / 2 + h / 8 - h / 16, h / 3, h / 16), "NEW BEST!", mainStyle);
							mainStyle.font = font[1];
							mainStyle.fontSize = h / 7;
							GUI.backgroundColor = Color.clear;
						}
						GUI.Label (new Rect (w / 2 - h / 6 - h / 64, h / 2 + h / 8, 9 * h / 20, h/6),
						           formatTime(GameController.GetBestTime (_CurrentSceneID - 4, true) * Mathf.Clamp01(animationTimer)),  mainStyle);
					}
				}

				mainStyle.alignment = TextAnchor.MiddleLeft;
				// Holds the cursor on row 0, so the next screen opens at its first button.
				menu_rowHighlighted = 0;
			}
			
			// Next-race prompt. In network races only the host gets buttons; guests see a waiting
			// label.
			if (GameController.GUIMode == GameController.GUIModes.NextRaceScreen)
			{
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 16;
                if (GameController.GameMode != GameController.GameModes.NetworkRace || NetworkController.IsHost)
                {
                    // Mid-series the buttons are Next Race (0) and Quit (100); after the final
                    // race there is a single Next (0).
                    if (GameController.currentRaceNumber != GameController.numberOfRaces)
                    {
                        menu_numberOfRows = 2;
                        menu_optionsInRow = new byte[] { 1, 1 };
                        DrawMenuButton(0, new Rect(w / 2 - h / 2, h / 2 - h / 8, h, h / 10), 0, "Next Race", TextAnchor.MiddleCenter, 0,
                                    false);
                        DrawMenuButton(100, new Rect(w / 2 - h / 2, h / 2 + h / 8 - h / 10, h, h / 10), 0, "Quit", TextAnchor.MiddleCenter, 0,
                                    false);
                    }
                    else
                    {
                        menu_numberOfRows = 1;
                        menu_optionsInRow = new byte[] { 1 };
                        DrawMenuButton(0, new Rect(w / 2 - h / 2, h / 2 - h / 24, h, h / 12), 0, "Next", TextAnchor.MiddleCenter, 0,
                                    false);
                    }

                    if (confirm && animationTimer > 0.2f)
                    {
                        sound.Confirm();
                        //Next Race = 0; Exit = 100;
                        if (menu_IDHighlighted == 100)
                        {
                            gc.GoToScene(1);
                            GameController.GUIMode = GameController.GUIModes.MainMenu;
                        }
                        else if (menu_IDHighlighted == 0)
                        {
                            // Nothing hides the menus during the load; each branch then either
                            // picks a screen or loads a scene.
                            GameController.GUIMode = GameController.GUIModes.Nothing;
                            if (GameController.currentRaceNumber != GameController.numberOfRaces)
                            {
                                if (GameController.CourseSelectMode == GameController.CourseSelectModes.Choose)
                                {
                                    GameController.GUIMode = GameController.GUIModes.CourseSelect;
                                }
                                else if (GameController.CourseSelectMode == GameController.CourseSelectModes.RandomOrder)
                                {
                                    gc.GoToScene(GameController.randomCourseOrder[GameController.currentRaceNumber] + 3);
                                }
                                else
                                {
                                    // In-order series load the scene after the current target,
                                    // wrapping from 23 back to 4, the first course scene.
                                    if ((GameController.sceneChangingTo + 1) > 23)
                                    {
                                        gc.GoToScene(4);
                                    }
                                    else
                                    {
                                        gc.GoToScene(GameController.sceneChangingTo + 1);
                                    }
                                }

                            }
                            else
                            {
                                // After the final race, Grand Prix and VS go to the trophy scene
                                // (2), and Time Trials returns to course select.
                                if (GameController.GameMode != GameController.GameModes.TimeTrials)
                                {
                                    GameController.GUIMode = GameController.GUIModes.TrophyScreen;
                                    gc.GoToScene(2);
                                }
                                else
                                {
                                    GameController.GUIMode = GameController.GUIModes.CourseSelect;
                                }
                            }
                        }

                        confirm = false;
                    }
                }
                else
                {
                    menu_numberOfRows = 1;
                    menu_optionsInRow = new byte[] {1};
                    DrawMenuButton(-1, new Rect(w / 2 - h / 2, h / 2 - h / 24, h, h / 12), 0, "Host is selecting stage...", TextAnchor.MiddleCenter, 0, false);
                }
			}

            // Banner from 9.5 to 12 s on the intro clock: the best time in Time Trials, otherwise
            // the race number.
            if (timeElapsed >= 9.5 && timeElapsed < 12)
            {
                GUI.contentColor = Color.white;
                GUI.backgroundColor = transparentBlack;
                mainStyle.alignment = TextAnchor.MiddleCenter;
                mainStyle.font = font[0];
                mainStyle.fontSize = h / 16;
                if (GameController.GameMode == GameController.GameModes.TimeTrials)
                {
                    GUI.Label(new Rect(w / 8, h * 0.80f, w * 0.75f, h * 0.1f),
                                        "Best Time: " + formatTime(GameController.GetBestTime(_CurrentSceneID - 4, false)), mainStyle);
                }
                else
                {
                    GUI.Label(new Rect(w / 8, h * 0.80f, w * 0.75f, h * 0.1f), "Race " + GameController.currentRaceNumber + " / " + GameController.numberOfRaces, mainStyle);
                }
                mainStyle.alignment = TextAnchor.MiddleLeft;
			}
			
			if(timeElapsed >= 12 && timeElapsed < 16)
			{
				GUI.color = new Color (1f, 1f, 1f, 1f - timeElapsed % 1);
				// Countdown images: drawID = 15 - floor(t) counts 3, 2, 1, 0 from 12 to 16 s.
				// Within its second, each image shrinks from h/12 above its base size to h/12
				// below while fading out. Image 0 is drawn h/3 wider.
				float scaleSize = (0.5f - timeElapsed % 1) * (h / 6f);
				int drawID = 15-Mathf.FloorToInt(timeElapsed);
				float portSize = 0;
				if(drawID == 0) {portSize = h/3;}
				GUI.DrawTexture(new Rect(w/2 - h/4 - scaleSize/2f - portSize/2, h * 0.25f - scaleSize/2, h / 2 + scaleSize + portSize, h * 0.5f + scaleSize),countdownFinishTextures[drawID]);
			}
			GUI.color = Color.white;
			
			// Pause menu. Update reads no single-controller input during InRace, so this block
			// polls its own with raw axes. It triggers at 0.5 on the vertical axis and at 0.3 on
			// select.
			if (GameController.paused && GameController.GUIMode == GameController.GUIModes.InRace)
			{
				if (Input.GetAxisRaw("Universal Vertical") > 0.5f || (LKInput.ControlSchemes[0].GetVerticalAxis() > 0.5f &&
				                                                         LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
				    //end of if statement
				{
					if (!triggeredVert) { up = true; triggeredVert = true; }
				}
				if (Input.GetAxisRaw("Universal Vertical") < -0.5f || (LKInput.ControlSchemes[0].GetVerticalAxis() < -0.5f &&
				                                                          LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
				    //end of if statement
				{
					if (!triggeredVert) { down = true; triggeredVert = true; }
				}
				if (Mathf.Max(Mathf.Abs (Input.GetAxisRaw ("Universal Vertical")),
				              Mathf.Abs (LKInput.ControlSchemes[0].GetVerticalAxis() * 
				                         	(LKInput.ControlSchemes[0].type != LKInput.ControlType.Touchscreen ? 0 : 1))) <= 0.3f)
				{
					triggeredVert = false;
				}
				
				if (Input.GetAxisRaw("Universal Select") > 0.3f || (LKInput.ControlSchemes[0].GetThrottleAxis() > 0.3f &&
				                                                   LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
				    //end of if statement
				{
					if (!triggeredButton) { confirm = true; triggeredButton = true; }
				}
				if (Input.GetAxisRaw("Universal Select") < -0.3f || (LKInput.ControlSchemes[0].GetThrottleAxis() < -0.3f &&
				                                                    LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen))
				    //end of if statement
				{
					if (!triggeredButton) { back = true; triggeredButton = true; }
				}
				if (Mathf.Max(Mathf.Abs (Input.GetAxisRaw ("Universal Select")),
				              Mathf.Abs (LKInput.ControlSchemes[0].GetThrottleAxis() *
				                         	(LKInput.ControlSchemes[0].type != LKInput.ControlType.Touchscreen ? 0 : 1))) <= 0.3f)
				{
					triggeredButton = false;
				}

				// Unscaled time, so the 0.5 s input delay runs while the game is paused; OnGUI runs
				// more than once a frame, so only the repaint pass advances it.
				if (Event.current.type == EventType.Repaint) animationTimer += Time.unscaledDeltaTime;
				
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 16;

				DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, "Game Paused", TextAnchor.MiddleRight, 0, false);
				// Pause menus are a single column, so the option is pinned to 0.
				menu_optionHighlighted = 0;
				if (GameController.GameMode != GameController.GameModes.TimeTrials)
				{
					menu_numberOfRows = 2;
					menu_optionsInRow = new byte[] {1, 1};
					DrawMenuButton (0, new Rect (w / 2 - h / 2, h / 2 - h / 8, h, h/10), 0, "Resume", TextAnchor.MiddleCenter, 0, false);
					DrawMenuButton (100, new Rect (w / 2 - h / 2, h / 2 + h / 8 - h / 10, h, h/10), 0, "Quit To Menu", TextAnchor.MiddleCenter, 0, false);
					// Two-row version: up always selects Resume (row 0) and down selects Quit (row
					// 1). The cue plays only when the row actually changes.
					if (up)
					{
						if (menu_rowHighlighted != 0)
                        {
                            sound.Change();
                        }
						menu_rowHighlighted = 0;
					}
					if (down)
					{
						if (menu_rowHighlighted != 1)
                        {
                            sound.Change();
                        }
						menu_rowHighlighted = 1;
					}
					if (back)
					{
						back = false;
					}
					// Confirm waits 0.5 s after pausing. Quit unpauses first and then loads the
					// main menu scene; Resume only unpauses.
					if (confirm && animationTimer > 0.5f)
					{
						if (menu_IDHighlighted == 100)
						{
                            sound.Confirm();
							GameController.Unpause();
							menu_rowHighlighted = 0;
							gc.GoToScene (1);
							GameController.GUIMode = GameController.GUIModes.MainMenu;
						}
						else {GameController.Unpause ();}
						animationTimer = 0f;
						confirm = false;
					}
				}
				else
				{
					// Time Trials adds Restart (100), which unpauses and reloads the current
					// scene; Quit moves to ID 200.
					menu_numberOfRows = 3;
					menu_optionsInRow = new byte[] {1, 1, 1};
					DrawMenuButton (0, new Rect (w / 2 - h / 2, h / 2 - h / 16 - h/10, h, h/10), 0, "Resume", TextAnchor.MiddleCenter, 0, false);
					DrawMenuButton (100, new Rect (w / 2 - h / 2, h / 2 + h / 16 - h/10, h, h/10), 0, "Restart", TextAnchor.MiddleCenter, 0, false);
					DrawMenuButton (200, new Rect (w / 2 - h / 2, h / 2 + h / 16 + h / 8 - h/10, h, h/10), 0, "Quit To Menu", TextAnchor.MiddleCenter, 0, false);
					if (up)
					{
						if (menu_rowHighlighted > 0)
						{
							menu_rowHighlighted --;
                            sound.Change();
						}
						up = false;
					}
					if (down)
					{
						if (menu_rowHighlighted < menu_numberOfRows - 1)
						{
							menu_rowHighlighted ++;
                            sound.Change();
						}
						down = false;
					}
					if (back)
					{
						back = false;
					}
					if (confirm && animationTimer > 0.5f)
					{
						if (menu_IDHighlighted == 200)
						{
                            sound.Confirm();
							GameController.Unpause();
							menu_rowHighlighted = 0;
							gc.GoToScene (1);
							GameController.GUIMode = GameController.GUIModes.MainMenu;
						}
						else if (menu_IDHighlighted == 100)
						{
                            sound.Confirm();
							GameController.Unpause();
							menu_rowHighlighted = 0;
							gc.ReloadCurrentScene ();
						}
						else {GameController.Unpause ();}
						animationTimer = 0f;
						confirm = false;
					}
				}
			}
		}
		
		// Trophy screen in scene 2, drawn once the fade is at most 0.6.
		if(GameController.GUIMode == GameController.GUIModes.TrophyScreen && _CurrentSceneID == 2 && fadeBlack <= 0.6f)
		{
			int place = 0;
			string shownStatement = "Session Results";
			trophy.place = 0;
			// place becomes racer 0's 1-based standing, the rank whose leaderboard entry is racer
			// 0. It stays 0 if racer 0 is not among the first totalPlayers ranks.
			for(int i = 0; i < GameController.totalPlayers; i ++)
			{
				if (racerLeaderboardPosition[i] == 0) { place = i + 1; }
			}
			if (GameController.GameMode == GameController.GameModes.GrandPrix)
			{
				// Grand Prix: places 1 to 3 set trophy.place to that place, and any other place
				// sets it to 4.
				if (place >= 1 && place <= 3) {shownStatement = "Congratulations!"; trophy.place = (byte) place;}
				else {shownStatement = "Try Again!"; trophy.place = 4;}
			}

			menu_numberOfRows = 1;
			menu_optionsInRow = new byte[] {1};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 16;
			DrawMenuButton (-1, new Rect (0, h / 25, 5 * w / 6, h / 7), 0, shownStatement, TextAnchor.MiddleRight, 0, false);
			
			menu_numberOfRows = 1;
			menu_optionsInRow = new byte[] {1};
			
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 24;
			for (int i = 0; i < GameController.totalPlayers; i ++)
			{
				// Rows slide in from the left, starting with the last row. Row i starts at (8 - i)
				// * 0.2 s, and its offset runs from -h/2 to 0 over 0.25 s. For example, with h =
				// 720 and 0.125 s in: -360 + 0.125 * 1440 = -180.
				if (animationTimer > (8 - i) * 0.2f)
				{
					float skew = -h / 2 + Mathf.Min (animationTimer - (8 - i) * 0.2f, 0.25f) * (h * 2);
					GUI.backgroundColor = transparentBlack;
					// Row colours: red for local humans, blue for remote humans, dark for AI.
					if (!GameController.racer[racerLeaderboardPosition[i]].isAI)
					{
						GUI.backgroundColor = new Color (0.9f, 0, 0, 0.9f);
					    if (GameController.racer[racerLeaderboardPosition[i]].isRemote)
					    {
					        GUI.backgroundColor = new Color(0, 0, 0.9f, 0.9f);
					    }
					}
					GUI.Label (new Rect(skew + w / 80, h / 4 + h / 12 * i, h / 2 + w / 80, h / 14), string.Empty, mainStyle);
					mainStyle.alignment = TextAnchor.MiddleLeft;
					GUI.backgroundColor = Color.clear;
					mainStyle.font = font[1];
					mainStyle.fontSize = h / 22;
					GUI.Label (new Rect(skew + w / 40 + h / 24, h / 4 + h / 12 * i, h / 2, h / 14),
					           GameController.racer[racerLeaderboardPosition[i]].getRacerName (GameController.racer, 
					                                                                           	racerLeaderboardPosition[i]), mainStyle);
					GUI.Label (new Rect(skew + w / 40, h / 4 + h / 12 * i, h / 10, h / 14), (i + 1) + ".",
					           mainStyle);
					
					mainStyle.alignment = TextAnchor.MiddleRight;
					GUI.Label (new Rect(skew + w / 40 + h / 3 - h / 25, h / 4 + h / 12 * i, h / 6, h / 14),
					           	GameController.racer[racerLeaderboardPosition[i]].points.ToString (), mainStyle);
				}
			}
			if (GameController.GameMode == GameController.GameModes.GrandPrix)
			{
				GUI.DrawTexture (new Rect (w - h / 2 - h / 40, h / 4, 0.45f * h, h / 4),
				                 cupLogos[menu_cupSelected],
				                 ScaleMode.StretchToFill);
				mainStyle.fontSize = h / 32;
				DrawMenuButton (-1, new Rect (w - h / 7 - h / 40, 5.5f * h / 12, h / 7, h/24), 0, GameController.GetClassName (),
				                	TextAnchor.MiddleCenter, 0, false);
				if (GameController.LevelLength != GameController.LevelLengths.Normal)
				{
					DrawMenuButton (-1, new Rect (w - h / 2 - h / 40, 5.5f * h / 12, h / 7, h/24), 0, GameController.GetLevelLengthString (),
					                	TextAnchor.MiddleCenter, 0, false);
				}
			}
			mainStyle.font = font[0];
			mainStyle.fontSize = h / 20;
			if (animationTimer >= 0.5f && GameController.GameMode == GameController.GameModes.GrandPrix)
			{
				DrawMenuButton (-1, new Rect (w - h / 2 - h / 40, 6.2f * h / 12, h / 2, h/14), 0, "Rank", TextAnchor.MiddleCenter, 0, false);
				if (animationTimer >= 1.5f)
				{
					// The place image appears at 1.5 s and the CalculateRank letter at 2.5 s; Next
					// responds from 4 s.
					GUI.DrawTexture (new Rect (w - h / 2 - h / 40, 7 * h / 12, h / 4, h/6),
					                 placeTextures[place - 1],
					                 ScaleMode.StretchToFill);
				}
				if (animationTimer >= 2.5f)
				{
					GUI.DrawTexture (new Rect (w - h / 4 - h / 40, 7 * h / 12 + h / 36, h / 4, h/8),
					                 rankLetters[CalculateRank (GameController.grandPrixResults)],
					                 ScaleMode.ScaleToFit);
				}
			}
			DrawMenuButton (0, new Rect (w - h / 2 - h / 40, 5 * h / 6, h / 4, h/14), 0, "Next", TextAnchor.MiddleCenter, 2, false);
			if (confirm && animationTimer >= 4f)
			{
                sound.Confirm();
				gc.GoToScene (1);
				GameController.GUIMode = GameController.GUIModes.MainMenu;
			}

		}

	    if (_CurrentSceneName != "ERROR")
	    {
	        // Drawn last so it covers everything. On the title scene its alpha is 1 -
	        // animationTimer during the first second; elsewhere it is fadeBlack.
	        GUI.backgroundColor = new Color(0, 0, 0, (_CurrentSceneID == 0 && animationTimer <= 1) ? Mathf.Clamp01(1 - animationTimer) : fadeBlack);
	        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, mainStyle);
	        GUI.backgroundColor = Color.white;
	    }
	}

	/// <summary>
	/// Draws one label-style button, plus a pulsing frame 15 px larger on every side if its ID
	/// equals the cursor's row * 100 + option. ID -1 can never match, so plain labels use it. type
	/// 1 to 6 adds a device subtitle and type 100 or more adds the bound key; colorScheme and
	/// enabledColor go to SetButtonColors.
	/// </summary>
	public void DrawMenuButton(int ID, Rect position, int type, string text, TextAnchor alignment, int colorScheme, bool enabledColor)
	{
		SetButtonColors (colorScheme, enabledColor);
		mainStyle.normal.background = mainTextures[0];
		mainStyle.alignment = alignment;
		mainStyle.border = new RectOffset (0, 0, 0, 0);
		mainStyle.padding = new RectOffset (12, 12, h/100, h/100);
		
		GUI.Label (position, text, mainStyle);
		
		if(menu_rowHighlighted * 100 + menu_optionHighlighted == ID)
		{
			mainStyle.border = new RectOffset (24, 24, 24, 24);
			// The frame colour is (1, (sin(2t) + 1) / 3, 0), so it swings between red and orange
			// once every pi seconds.
			GUI.backgroundColor = new Color (1, (Mathf.Sin (animationTimer * 2) + 1) / 3, 0);
			mainStyle.normal.background = mainTextures[1];
			GUI.Label (new Rect (position.x - 15, position.y - 15, position.width + 30, position.height + 30),
			           string.Empty, mainStyle);
			mainStyle.border = new RectOffset (0, 0, 0, 0);
		}
		// Adds a subtitle at two-thirds of the caption size: "Configuration 1" or "Configuration
		// 2" for types 1 and 2. Types 3 to 6 show the name of joystick type - 3, or "N/A" when
		// that joystick is missing.
		if(type > 0 && type <= 6)
		{
			int prev = mainStyle.fontSize;
			Font prevFont = mainStyle.font;
			mainStyle.font = font[1];
			mainStyle.alignment = TextAnchor.LowerLeft;
			mainStyle.fontSize = prev * 2/3;
			GUI.backgroundColor = Color.clear;
			mainStyle.normal.background = mainTextures[0];
			string tmp = "N/A";
			if(type == 1) { tmp = "Configuration 1"; }
			if(type == 2) { tmp = "Configuration 2"; }
			if(type == 3 && Input.GetJoystickNames().Length > 0) { tmp = Input.GetJoystickNames()[0]; }
			if(type == 4 && Input.GetJoystickNames().Length > 1) { tmp = Input.GetJoystickNames()[1]; }
			if(type == 5 && Input.GetJoystickNames().Length > 2) { tmp = Input.GetJoystickNames()[2]; }
			if(type == 6 && Input.GetJoystickNames().Length > 3) { tmp = Input.GetJoystickNames()[3]; }
			// Clipped to w / h * 19 characters, which is 33 on a 16:9 screen (1.78 * 19 = 33.8,
			// truncated).
			GUI.Label (position, tmp.Substring (0, Mathf.Min ((int)((float)w / (float)h * 19), tmp.Length)), mainStyle);
			mainStyle.fontSize = prev;
			mainStyle.font = prevFont;
		}
		if(type >= 100)
		{
			int prev = mainStyle.fontSize;
			Font prevFont = mainStyle.font;
			mainStyle.font = font[0];
			mainStyle.alignment = TextAnchor.LowerCenter;
			// The key caption is drawn at four-thirds of the size, bottom-centred.
			mainStyle.fontSize = prev * 4/3;
			GUI.backgroundColor = Color.clear;
			mainStyle.normal.background = mainTextures[0];
			string key;
			if (type < 200)
			{
			    // Types below 200 encode scheme = type % 10 and action = (type - 100) / 10; for
			    // example, 153 is scheme 3, action 5.
			    key = LKInput.ControlSchemes[type % 10].ToString((type - 100) / 10);
			    // Actions 2 to 5 on gamepad schemes are axes: types 120 to 139 read X-AXIS and 140
			    // to 159 read Y-AXIS.
			    if (type >= 120 && type <= 159 && type % 10 > 1)
			    {
			        key = type >= 140 ? "Y-AXIS" : "X-AXIS";
			    }
			}
			else
			{
                // Types 200 to 203 show the universal keys in upper case; any other value shows
                // "ERROR".
                switch (type)
                {
                        case 200:
                        key = LKInput.Pause.ToString().ToUpper();
                        break;
                        case 201:
                        key = LKInput.PauseAlt.ToString().ToUpper();
                        break;
                        case 202:
                        key = LKInput.Back.ToString().ToUpper();
                        break;
                        case 203:
                        key = LKInput.BackAlt.ToString().ToUpper();
                        break;
                        default:
                        key = "ERROR";
                        break;
                }
			}
            GUI.Label(position, key, mainStyle);
			mainStyle.fontSize = prev;
			mainStyle.font = prevFont;
		}
		
		// Padding and background are reset for the next caller. Font, fontSize, alignment and
		// colours are left as they were set.
		mainStyle.padding = new RectOffset(0, 0, 0, 0);
		mainStyle.normal.background = mainTextures[0];
	}


	/// <summary>
	/// Maps a scheme number to background and text colours. -1 is clear, 0 the dark panel, 1 red
	/// (back, reset), 2 green (save, next) and 3 blue. 4 is a toggle: bright red when enabled, dark
	/// red with black text when not. 5 is greyed: dark panel, black text. 6 is a binding: bright
	/// red while waiting, else dark red, white text either way. Other values fall back to the dark
	/// panel.
	/// </summary>
	void SetButtonColors(int scheme, bool enabled)
	{
		switch (scheme)
		{
		case -1:
			GUI.backgroundColor = Color.clear;
			mainStyle.normal.textColor = Color.white;
			break;
		case 0:
			GUI.backgroundColor = transparentBlack;
			mainStyle.normal.textColor = Color.white;
			break;
		case 1:
			GUI.backgroundColor = new Color (0.6f, 0, 0, 0.9f);
			mainStyle.normal.textColor = Color.white;
			break;
		case 2:
			GUI.backgroundColor = new Color (0, 0.6f, 0, 0.9f);
			mainStyle.normal.textColor = Color.white;
			break;
		case 3:
			GUI.backgroundColor = new Color (0, 0, 0.6f, 0.9f);
			mainStyle.normal.textColor = Color.white;
			break;
		case 4:
			if (enabled)
			{
				GUI.backgroundColor = new Color (1f, 0, 0, 0.9f);
				mainStyle.normal.textColor = Color.white;
			}
			else
			{
				GUI.backgroundColor = new Color (0.2f, 0, 0, 0.9f);
				mainStyle.normal.textColor = Color.black;
			}
			break;
		case 5:
			GUI.backgroundColor = transparentBlack;
			mainStyle.normal.textColor = Color.black;
			break;
		case 6:
			if (enabled)
			{
				GUI.backgroundColor = new Color (1f, 0, 0, 0.9f);
				mainStyle.normal.textColor = Color.white;
			}
			else
			{
				GUI.backgroundColor = new Color (0.2f, 0, 0, 0.9f);
				mainStyle.normal.textColor = Color.white;
			}
			break;
		default:
			GUI.backgroundColor = transparentBlack;
			mainStyle.normal.textColor = Color.white;
			break;
		}
	}

	void DrawItemRoulette(byte racerID, byte screenPos, bool large)
	{
	    // Nothing is drawn once the racer has finished.
	    if (GameController.racer[racerID].car.GetComponent<KartController> ().finished) {return;}
		// Large boxes are h/5 square and small ones h/7. The box sits h/25 in from the top-left
		// corner of its quadrant.
		int drawPositionX = 0, drawPositionY = 0, scaleSize = h/5, scaleSizeY = h/5;
		if(!large) { scaleSize = h/7; scaleSizeY = scaleSize; }
		drawPositionX = w/2 * (screenPos % 2) + h/25;
		drawPositionY = h/2 * (screenPos / 2) + h/25;
	    byte item = GameController.racer[racerID].car.GetComponent<KartItems>().myItem;
        float timer = GameController.racer[racerID].car.GetComponent<KartItems>().itemDisplayTimer;
		// Item 0 means no item, so the box is not drawn.
		if(item != 0)
		{
			GUI.color = Color.white;
			GUI.DrawTexture(new Rect(drawPositionX, drawPositionY, scaleSize, scaleSizeY), mainTextures[1]);
		    // While the display timer is positive, the box spins with its icons inset 10% inside
		    // the frame. The image changes every 0.07 s, and slide, running from 0 to just under
		    // 0.7, scrolls one image out as the next one comes in.
		    if (timer > 0) 
            {
				drawPositionX += scaleSize / 10;
				drawPositionY += scaleSizeY / 10;
				scaleSize = scaleSize * 4 / 5;
				scaleSizeY = scaleSizeY * 4 / 5;
		        float slide = Time.time % 0.07f * 10;
		        // Which image shows is (imageNum % 23) + 1, so index 0 is left out of the cycle.
		        int imageNum = Mathf.FloorToInt(Time.time / 0.07f);
                GUI.DrawTextureWithTexCoords(new Rect(drawPositionX, drawPositionY + scaleSizeY * slide, scaleSize, scaleSizeY - scaleSizeY * slide),
                                    itemImages[(imageNum)%23+1], new Rect(0, slide, 1, 1 - slide));
                GUI.DrawTextureWithTexCoords(new Rect(drawPositionX, drawPositionY, scaleSize, scaleSizeY * slide),
                                    itemImages[(imageNum + 1) % 23 + 1], new Rect(0, 0, 1, slide));
            }
            else if (timer < -0.6f || (-timer + 0.05f) % 0.25f >= 0.1f)
            {
			    // After spinning, the item blinks until the timer passes -0.6, then stays shown.
			    // It is visible when (-timer + 0.05) % 0.25 is at least 0.1: -0.1 gives 0.15
			    // (shown), while -0.2 gives 0 (hidden).
			    GUI.DrawTexture(new Rect(drawPositionX, drawPositionY, scaleSize, scaleSizeY), itemImages[item]);
		    }
		}
	}

	/// <summary>
	/// Shows a finished racer's times: a finish banner for the first second after finishing, then a
	/// panel of total and lap times that grows open.
	/// </summary>
	void DrawLapTimes(byte racerID, byte screenPos)
	{
		if (!GameController.racer[racerID].car.GetComponent<KartController> ().finished) { return; }
		
		int drawPositionX = 0, drawPositionY = 0, scaleSize = w/5, scaleSizeY = h/5;
		// screenPos 5 is the one-player centre panel at w/3 by h/3; the others are w/5 by h/5.
		// Positions 4 and 6 are centred horizontally, in the upper quarter and just below the
		// middle.
		if (screenPos == 5)
		{
			scaleSize = w / 3;
			scaleSizeY = h / 3;
		}
		drawPositionX = w/4 + (screenPos % 2) * (w/2) - scaleSize / 2;
		drawPositionY = h/4 + h/2 * Mathf.FloorToInt((float)screenPos / 2) - scaleSizeY / 2;
		if (screenPos == 4 || screenPos == 5 || screenPos == 6)
		{
			drawPositionX = w / 2 - scaleSize / 2;
		}
		if (screenPos == 6)
		{
			drawPositionY = h/2 + scaleSizeY / 2;
		}
		if (screenPos == 5)
		{
			drawPositionY = h/2 - scaleSizeY / 2;
		}
		if (screenPos == 4)
		{
			drawPositionY = h/4 - scaleSizeY / 2;
		}
		
		// The finish clock comes from this racer's local slot. It stays 9999 if the racer is not
		// local, which skips the banner.
		float timeFin = 9999f;
		for (int i = 0; i < 4; i ++)
		{
			if (Client.localPlayerIDs[i] == racerID)
			{
				timeFin = timeFinished[i];
			}
		}
		
		if (timeFin <= 1)
		{
			GUI.color = new Color (1f, 1f, 1f, 1f - timeFin % 1);
			// The banner shrinks and fades over the first second. Its margin runs from h/36 + h/12
			// down to h/12 - h/36 while alpha drops from 1 to 0.
			float scaleSize2 = (0.5f - timeFin % 1) * (h/18f) + h/12f;
			GUI.DrawTexture(new Rect(drawPositionX - scaleSize2 * 2, drawPositionY + scaleSizeY/3 - scaleSize2, 
			                         scaleSize + scaleSize2 * 4, scaleSizeY/3 + scaleSize2 * 2),countdownFinishTextures[4]);
			GUI.backgroundColor = transparentBlack;
			GUI.color = Color.white;
			return;
		}
		
		// Panel height opens as 4t - 4, clamped to 0.1 to 1: at 1.1 s it is 0.4 of full height,
		// and full from 1.25 s.
		scaleSizeY = (int)(scaleSizeY * Mathf.Min (Mathf.Max((timeFin * 4) - 4, 0.1f), 1));

		GUI.backgroundColor = transparentBlack;
		GUI.Label (new Rect (drawPositionX, drawPositionY - 10, scaleSize, scaleSizeY + 10), string.Empty, mainStyle);
		GUI.backgroundColor = Color.clear;
		
		float[] lapTimes = GameController.racer[racerID].car.GetComponent<KartController> ().lapTime;
		// With up to ten entries, each gets a row: entry 0 as TIME, using KartController.time, and
		// entry i as LAP i. Zero entries are skipped but still keep their row.
		if (lapTimes.Length < 11)
		{
			// Rows are scaleSizeY / height tall, with height = entries + 1.
			int height = 1 + (lapTimes.Length <= 20 ? lapTimes.Length : 0);
			for (int i = 0; i < (lapTimes.Length <= 20 ? lapTimes.Length : 1); i ++)
			{
				float lapTime = lapTimes[i];

				if (lapTime != 0)
				{
					mainStyle.font = font[0];
					mainStyle.fontSize = Mathf.Max (scaleSizeY / 14, 1);
					mainStyle.alignment = TextAnchor.MiddleLeft;
					if (i != 0)
					{
						GUI.Label (new Rect (drawPositionX + scaleSize / 10, drawPositionY + (i + 0.25f) * ((float)scaleSizeY / height), 
					                     scaleSize / 5f, scaleSizeY / 10f), "LAP " + i, mainStyle);
					}
					else
					{
						lapTime = GameController.racer[racerID].car.GetComponent<KartController> ().time;
						GUI.Label (new Rect (drawPositionX + scaleSize / 10, drawPositionY + (i + 0.25f) * ((float)scaleSizeY / height), 
					                     scaleSize / 5f, scaleSizeY / 10f), "TIME", mainStyle);
					}
					mainStyle.alignment = TextAnchor.MiddleCenter;
					mainStyle.font = font[1];
					mainStyle.fontSize = Mathf.Max (scaleSizeY / (height + 1), 1);
					GUI.Label (new Rect (drawPositionX + scaleSize / 4f, drawPositionY + (i + 0.25f) * ((float)scaleSizeY / height), 
			        	                 scaleSize * 0.65f, scaleSizeY / 10f), formatTime (lapTime), mainStyle);
				}
			}
			mainStyle.alignment = TextAnchor.MiddleLeft;
		}
		else
		{
			// With eleven or more entries, the total time goes on top and the laps go in columns
			// of ten. For example, 21 entries give (21 + 8) / 10 = 2 columns.
			mainStyle.alignment = TextAnchor.MiddleCenter;
			mainStyle.font = font[1];
			
			mainStyle.fontSize = Mathf.Max (scaleSizeY / 8, 1);
			GUI.Label (new Rect (drawPositionX, drawPositionY, scaleSize, scaleSizeY / 10f), "TIME   " + 
			           	formatTime (GameController.racer[racerID].car.GetComponent<KartController> ().time),
			           mainStyle);
			
			mainStyle.fontSize = Mathf.Max (scaleSizeY / 12, 1);
			int totalLines = (lapTimes.Length + 8) / 10;
			for (int i = 1; i < lapTimes.Length; i ++)
			{
				GUI.Label (new Rect (drawPositionX + (scaleSize / totalLines) * ((i - 1) / 10), drawPositionY + 
				                     	(3 + 2 * ((i - 1) % 10)) * (scaleSizeY / 24f), scaleSize / totalLines, scaleSizeY / 12f), 
				           lapTimes[i].ToString("F2"),
				           mainStyle);
			}
		}
	}

	/// <summary>
	/// Draws one racer's lap counter, race clock and, outside Time Trials, speedometer in a box at
	/// screenPos. The box is hidden once every local human has been finished for 1.5 s.
	/// </summary>
	void DrawLapCounterTimer(Racer racer, byte numberOfLaps, float time, bool drawLaps, bool drawTimer, byte screenPos)
	{
		if (Mathf.Min (timeFinished) >= 1.5f) {return;}
		
		// The box height is 7% of the screen. Its width is 7 heights with laps and timer, 2 with
		// laps only, 5 with the timer only, plus 3 for the speedometer. For example, at h = 720
		// the box is 50 tall and 350 wide, or 500 wide with speed.
		int drawPositionX = 0, drawPositionY = 0, scaleSize = 15, scaleSizeY = (int)(h * 0.07f);
		byte lap = racer.car.GetComponent<KartController> ().highestLap;
		bool wrongWay = racer.car.GetComponent<KartController> ().WrongWay;
		
		scaleSize = scaleSizeY * 7;
		if (!drawTimer) {scaleSize = scaleSizeY * 2;}
		if (!drawLaps) {scaleSize = scaleSizeY * 5;}
		if (drawSpeedo)
		{
			if(drawLaps && GameController.GameMode != GameController.GameModes.TimeTrials)
			{
				scaleSize += scaleSizeY * 3;
			}
		}
		
		// Quadrant layout: x is h/20 from the quadrant's left edge, and y is 38% of the screen,
		// plus half a screen for the lower row. screenPos 4 is the top-right corner.
		drawPositionX = h/20 + (screenPos % 2) * (w/2);
		drawPositionY = (int)(h*0.38f + h*0.5f * Mathf.FloorToInt ((float)screenPos / 2));

		// The lap count is clamped to 1 to 99 and the current lap to 0 to that count.
		numberOfLaps = (byte)Mathf.RoundToInt (Mathf.Max (1, Mathf.Min (99, numberOfLaps)));
		lap = (byte)Mathf.RoundToInt (Mathf.Max (0, Mathf.Min (numberOfLaps, lap)));
		
		if (screenPos == 4)
		{
			drawPositionX = (int)(w - scaleSize * 1.2f);
			drawPositionY = h / 30;
		}
		
		GUI.backgroundColor = transparentBlack;
		GUI.Label (new Rect (drawPositionX, drawPositionY, scaleSize, scaleSizeY), string.Empty, mainStyle);
		GUI.backgroundColor = transparentBlack;
		mainStyle.font = font[0];
		if(drawLaps)
		{
			// WRONG WAY blinks above the box, shown for 0.3 s of every 0.5 s.
			if(wrongWay && Time.time % 0.5f < 0.3f)
			{
				mainStyle.fontSize = scaleSizeY / 4;
				mainStyle.alignment = TextAnchor.MiddleCenter;
				SetButtonColors (1, false);
				GUI.Label(new Rect (drawPositionX, drawPositionY - scaleSizeY / 2, scaleSize, scaleSizeY / 2), "WRONG WAY", mainStyle);
			}
		}
		mainStyle.fontSize = scaleSizeY / 4;
		GUI.backgroundColor = Color.clear;
		mainStyle.alignment = TextAnchor.MiddleLeft;
		if (drawLaps)
		{
			// Ten or more laps switch to a two-digit lap number with "/ N" beside it, instead of
			// "LAP n/N".
			if (numberOfLaps > 9)
			{
				GUI.Label (new Rect (drawPositionX + scaleSize * 0.05f + scaleSizeY * 1.05f, drawPositionY + scaleSizeY * 0.6f, scaleSizeY * 0.1f, scaleSizeY * 0.3f),
			           	"/  " + numberOfLaps, mainStyle);
				mainStyle.font = font[1];
				mainStyle.fontSize = (int)(scaleSizeY * 0.9f);
				GUI.Label (new Rect (drawPositionX + scaleSize * 0.05f, drawPositionY + scaleSizeY * 0.1f, scaleSizeY * 0.1f, scaleSizeY * 0.8f),
						   lap.ToString ("D2"), mainStyle);
			}
			else {
				GUI.Label (new Rect (drawPositionX + scaleSize * 0.05f, drawPositionY + scaleSizeY * 0.6f, scaleSizeY * 0.1f, scaleSizeY * 0.3f),
			           	"LAP", mainStyle);
				mainStyle.font = font[1];
				mainStyle.fontSize = (int)(scaleSizeY * 0.9f);
				GUI.Label (new Rect (drawPositionX + scaleSize * 0.05f + scaleSizeY * 0.55f, drawPositionY + scaleSizeY * 0.1f, scaleSizeY * 0.1f, scaleSizeY * 0.8f),
			           	lap + "/"+numberOfLaps, mainStyle);
			}
		}

		// In a box with laps and timer, the time starts at 30% of the width when a speedometer
		// follows it, otherwise at 40%.
		if(drawTimer)
		{
			if(drawLaps)
			{
				mainStyle.font = font[0];
				mainStyle.fontSize = scaleSizeY / 4;
				GUI.Label (new Rect (drawPositionX + scaleSize * ((drawSpeedo && GameController.GameMode != GameController.GameModes.TimeTrials) ? 0.3f : 0.4f), 
				                     drawPositionY + scaleSizeY * 0.6f, scaleSizeY * 0.1f, scaleSizeY * 0.3f),
				           	"TIME", mainStyle);
				mainStyle.font = font[1];
				mainStyle.fontSize = (int)(scaleSizeY * 0.9f);
				GUI.Label (new Rect (drawPositionX + scaleSize * ((drawSpeedo && GameController.GameMode != GameController.GameModes.TimeTrials) ? 0.3f : 0.4f) + scaleSizeY * 0.68f, 
				                     drawPositionY + scaleSizeY * 0.1f, scaleSizeY * 0.6f, scaleSizeY * 0.8f),
				           formatTime (time), mainStyle);
			}
		}
		
		if (drawSpeedo)
		{
			if(drawLaps && GameController.GameMode != GameController.GameModes.TimeTrials)
			{
				string speedUnit = !metric ? "mph" : "km/h";
				float kmph;
			    Vector3 inputVelocity;
			    inputVelocity = racer.car.GetComponent<Rigidbody> ().velocity;
                // Rigidbody speed times 2.16 is shown as km/h, and that times 0.621371 as mph, in
                // three digits. For example, a speed of 20 gives 43.2, shown as "043" km/h, or
                // 26.8, shown as "027" mph.
                kmph = Mathf.Abs(inputVelocity.magnitude * 2.16f);
                float mph = kmph * 0.621371f;
                if (!drawTimer)
                {
                    mainStyle.font = font[0];
                    mainStyle.fontSize = scaleSizeY / 4;
                    GUI.Label(new Rect(drawPositionX + scaleSize * 0.5f, drawPositionY + scaleSizeY * 0.6f, scaleSizeY * 0.1f, scaleSizeY * 0.3f),
                              speedUnit, mainStyle);
                    mainStyle.font = font[1];
                    mainStyle.fontSize = (int)(scaleSizeY * 0.9f);
                    GUI.Label(new Rect(drawPositionX + scaleSize * 0.5f + scaleSizeY * 0.68f, drawPositionY + scaleSizeY * 0.1f, scaleSizeY * 0.6f, scaleSizeY * 0.8f),
                              Mathf.RoundToInt(!metric ? mph : kmph).ToString("D3"), mainStyle);
                }
                else
                {
				    mainStyle.font = font[0];
				    mainStyle.fontSize = scaleSizeY / 4;
				    GUI.Label (new Rect (drawPositionX + scaleSize * 0.75f, drawPositionY + scaleSizeY * 0.6f, scaleSizeY * 0.1f, scaleSizeY * 0.3f),
				           speedUnit, mainStyle);
				    mainStyle.font = font[1];
				    mainStyle.fontSize = (int)(scaleSizeY * 0.9f);
				    GUI.Label (new Rect (drawPositionX + scaleSize * 0.75f + scaleSizeY * 0.68f, drawPositionY + scaleSizeY * 0.1f, scaleSizeY * 0.6f, scaleSizeY * 0.8f),
				           Mathf.RoundToInt(!metric ? mph : kmph).ToString ("D3"), mainStyle);
                }
			}
		}
		
		// Timer-only boxes, such as the shared clock, put the label and the time near the left
		// edge.
		if (drawTimer && !drawLaps)
		{
			GUI.Label (new Rect (drawPositionX + scaleSize * 0.12f, drawPositionY + scaleSizeY * 0.6f, scaleSizeY * 0.1f, scaleSizeY * 0.3f),
			           "TIME", mainStyle);
			mainStyle.font = font[1];
			mainStyle.fontSize = (int)(scaleSizeY * 0.9f);
			GUI.Label (new Rect (drawPositionX + scaleSize * 0.12f + scaleSizeY * 0.68f, drawPositionY + scaleSizeY * 0.1f, scaleSizeY * 0.6f, scaleSizeY * 0.8f),
			           formatTime (time), mainStyle);
		}
	}
	
	/// <summary>
	/// Draws the place badge at the bottom-right of the racer's quadrant; in Time Trials a speed
	/// readout takes its place.
	/// </summary>
	void DrawPlaceNumbers(byte racerID, byte screenPos, bool large)
	{
		// Badge height is 15% of the screen, doubled when large, and its width is 1.4 times the
		// height. It sits 12% of its size in from the quadrant's corner.
		int drawPosX = 0, drawPosY = 0, scaleSizeX = (int)(h * 0.15f), scaleSizeY = scaleSizeX;
		if(large) {scaleSizeY = 2 * scaleSizeY;}
		scaleSizeX = (int)(1.4f * scaleSizeY);
		drawPosX = w / 2 + (screenPos % 2) * (w / 2) - (int)(scaleSizeX * 1.12f);
		drawPosY = h / 2 + (h / 2) * Mathf.FloorToInt ((float)screenPos / 2) - (int)(scaleSizeY * 1.12f);

		if (GameController.GameMode == GameController.GameModes.TimeTrials)
		{
			GUI.backgroundColor = Color.clear;
			GUI.contentColor = Color.black;
			bool rpm = false;
			// Drawn twice to give a shadow: first in black, then in white shifted h/200 up and to
			// the left.
			for(int i = 0; i < 2; i ++)
			{
				float kilometersH;
			    Vector3 inputVelocity;
			    inputVelocity = GameController.racer[racerID].car.GetComponent<Rigidbody> ().velocity;
                kilometersH = Mathf.Abs(inputVelocity.magnitude * 2.16f);
				float mph = kilometersH * 0.621371f;
				mainStyle.font = font[0];
				mainStyle.fontSize = h / 30;
				mainStyle.alignment = TextAnchor.LowerRight;
				GUI.Label (new Rect (drawPosX, drawPosY, scaleSizeX, scaleSizeY), 
				           !metric ? "mph" : "km/h", mainStyle);
				if (rpm)
				{
					GUI.Label (new Rect (drawPosX, drawPosY + h / 30, scaleSizeX, scaleSizeY),
					           " rpm", mainStyle);
				}
				mainStyle.font = font[1];
				if (rpm)
				{
					GUI.Label (new Rect (drawPosX, drawPosY + h / 30, scaleSizeX - h/12, scaleSizeY),
					           Mathf.RoundToInt (Mathf.Abs (GameController.racer[racerID].car.GetComponent<KartParts> ().wheelColliders[2].rpm)).ToString ("D4"), 
					           mainStyle);
				}
				mainStyle.fontSize = h / 9;
				GUI.Label (new Rect (drawPosX, drawPosY - h / 50, scaleSizeX, scaleSizeY),
				           Mathf.RoundToInt (!metric ? mph : kilometersH).ToString (), 
				           mainStyle);
				GUI.contentColor = Color.white;
				drawPosX -= h / 200;
				drawPosY -= h / 200;
			}
		}
		else
		{
            // Once every local human has been finished for 0.5 s, the badge shows the recorded
            // lastRacePosition instead of the live place.
            if (Mathf.Min(timeFinished) >= 0.5f)
            {
                GUI.DrawTexture(new Rect(drawPosX, drawPosY, scaleSizeX, scaleSizeY),
                				 placeTextures[GameController.racer[racerID].lastRacePosition - 1],
                				 ScaleMode.StretchToFill);
			}
            else
            {
                GUI.DrawTexture(new Rect(drawPosX, drawPosY, scaleSizeX, scaleSizeY),
                                 placeTextures[GameController.racer[racerID].place - 1],
                                 ScaleMode.StretchToFill);
            }
		}
	}
	
	/// <summary>
	/// Under 600 s the format is M:SS.mmm, so 83.5 gives "1:23.500". From 600 s it is MM:SS.hh, so
	/// 754.25 gives "12:34.25".
	/// </summary>
	public static string formatTime(float seconds)
	{
		return seconds < 600 ? Mathf.FloorToInt (seconds / 60).ToString () + ":" + Mathf.FloorToInt (seconds % 60).ToString ("D2") + "." +
			Mathf.FloorToInt (seconds * 1000 % 1000).ToString ("D3") : Mathf.FloorToInt (seconds / 60).ToString ("D2") + ":" + Mathf.FloorToInt (seconds % 60).ToString ("D2") + "." +
				(Mathf.FloorToInt (seconds * 100 % 100)).ToString ("D2");
	}

	//0 = SSS, 1 = SS, 2 = S, 3 = A, 4 = B, 5 = C, 6 = D
	int CalculateRank (int[] racePlaces)
	{
		// CalculateRank sums the four race places (1 = win), and the total minus 4 is a penalty.
		// All wins give 0, which is SSS. SS needs a best place of 1 and a penalty of at most 2, as
		// with places 1, 1, 2, 2. After that, S covers up to 6, A up to 10, B up to 14, C up to
		// 20, and D anything beyond. Only the first four entries are read.
		int racePointTotal = racePlaces[0] + racePlaces[1] + racePlaces[2] + racePlaces[3] - 4;
		if (racePointTotal == 0) {return 0;}
		if (Mathf.Min (racePlaces) <= 1 && racePointTotal <= 2)
		{
			return 1;
		}
		if (racePointTotal <= 6)
		{
			return 2;
		}
		if (racePointTotal <= 10)
		{
			return 3;
		}
		if (racePointTotal <= 14)
		{
			return 4;
		}
		if (racePointTotal <= 20)
		{
			return 5;
		}
		return 6;
	}
}
