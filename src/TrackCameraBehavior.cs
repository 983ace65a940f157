/*
 * Runs a race's opening sequence and its music from one camera. A timer moves the game from intro
 * to countdown to race start at fixed seconds, then the script switches between track, final-lap
 * and result music. Start recounts checkpoints and spawns the karts, and in mirror classes the
 * render callbacks flip the view horizontally. Once results are in, each racer's place is copied
 * into lastRacePosition, and a win or loss track is chosen from the first four slots' average
 * place.
 */
using UnityEngine;

public class TrackCameraBehavior : MonoBehaviour {

    public float timePassed = 0;
    private GameObject cameraFollow;
    private bool following;

    private bool activated = false;
    private int baseFrameCount;

    public AudioClip trackMusic;

    private float musicVolume = 1;
    private float musicDelay = 0;

    public AudioClip beforeCountdown;
    public AudioClip countdown;

    public AudioClip raceFinishMusicWin;
    public AudioClip raceFinishMusicLoss;


    public bool someoneOnFinalLap = false;
   

    #region Stuff
    bool playedBeforeCountdownSound = false;
    bool playingFastMusic = false;
    bool playingRaceResultsMusic = false;
    bool playedCountdown = false;
    bool startedMusic = false;
    bool startedRace = false;
    #endregion

    public bool mirrored = false;

    // Use this for initialization

    void Start () {

        musicVolume = 1;
        GameObject.FindObjectOfType<GameController>().RecountCheckpoints();


        GameController.GUIMode = GameController.GUIModes.RaceIntro;
        activated = true;
        // Lets Update start the source exactly 10 rendered frames after Start.
        baseFrameCount = Time.renderedFrameCount;
        SetCam(true);

        if ( GameController.GetClassIsMirror() ) {

            mirrored = true;

        }

        if (this.GetComponent<mute>() == null)
            this.gameObject.AddComponent(typeof(mute));

        
        // Karts are spawned here, so the Kart-tag searches in Update find them.
        GameObject.FindObjectOfType<startingPositionsController>().InitCars();

        if ( GameController.Anarchy ) {

            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Out of Bounds"))
                go.SetActive(false);

        }


    }

    void OnPreCull() {
        if (mirrored) {
            GetComponent<Camera>().ResetWorldToCameraMatrix();
            GetComponent<Camera>().ResetProjectionMatrix();
            // Both matrices are reset first so the x flip is applied to fresh matrices each frame
            // instead of compounding.
            GetComponent<Camera>().projectionMatrix = GetComponent<Camera>().projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
        }
    }

    void OnPreRender() {

        // Mirroring reverses triangle winding, so culling is inverted for this camera's render and
        // restored in OnPostRender.
        if (mirrored) GL.invertCulling = true;

    }

    void OnPostRender() {

        if (mirrored) GL.invertCulling = false;

    }
	
	// Update is called once per frame
	void Update () {

        // Counts down before the activation check and never goes below 0.
        musicDelay = Mathf.Max(0, musicDelay - Time.deltaTime);

        if ( !activated )
        {
            return;
        }

        // Plays the clip already on the source; trackMusic is assigned only at 16 seconds.
        if (Time.renderedFrameCount == baseFrameCount + 10 && GameController.musicEnabled)
            gameObject.GetComponent<AudioSource>().Play();

        timePassed += Time.deltaTime;

        




        // The select button, or a touchscreen throttle above 0.3 on scheme 0, jumps the timer to 8
        // seconds, one second before the countdown stage.
        if (Input.GetAxis("Universal Select") > 0 ||  (
            (LKInput.ControlSchemes[ 0 ].GetThrottleAxis() > 0.3f) && LKInput.ControlSchemes[0].type == LKInput.ControlType.Touchscreen ) )
        {
            if (timePassed <= 8) timePassed = 8;
        }

         if ( timePassed > 9 )
        {
            if (GameController.GUIMode == GameController.GUIModes.RaceIntro) GameController.GUIMode = GameController.GUIModes.Countdown;

            // The countdown clip is set here but only played at 12 seconds.
            if (timePassed < 15) gameObject.GetComponent<AudioSource>().clip = countdown;

            gameObject.GetComponent<Animator>().enabled = false;
            // Lower depth makes other cameras draw over this one.
            GetComponent<Camera>().depth = -10;

            if ( GameObject.FindGameObjectsWithTag("Kart").Length > 0 ) { 
               
                // Retargets once every 250 frames, on frames where frameCount % 250 == 5, choosing
                // the kart nearest the camera.
                if ( Time.frameCount % 250 == 5 ) {
                    following = true;
                    GameObject[] potentialKarts = GameObject.FindGameObjectsWithTag("Kart");
                                        
                    float smallestDist = float.PositiveInfinity;
                    foreach ( GameObject go in potentialKarts ) {
                        
                        if ( Vector3.Distance( this.transform.position, go.transform.position ) < smallestDist ) {
                            cameraFollow = go;
                            if (GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>())
                                GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>().focalTransform = cameraFollow.transform;

                            smallestDist = Vector3.Distance(this.transform.position, go.transform.position);

                        }
                    }
                    // Integer Random.Range excludes its max, so the offset above the target's next
                    // waypoint is -5 to 5 on x and z and 4 to 11 on y.
                    this.gameObject.transform.position = cameraFollow.gameObject.GetComponent<KartMovement>().nextWaypoint.transform.position +
                        new Vector3( Random.Range(-5, 6), Random.Range(4, 12), Random.Range(-5, 6));
                }


                if ( following ) {

                    transform.LookAt(cameraFollow.transform.position);

                }

            }
        } 
        
        // At 9.2 seconds the camera is switched off and the countdown lead-in plays once.
        if ( timePassed > 9.2f && !playedBeforeCountdownSound )
        {
            SetCam(false);
            imageEffectsManager.UpdateAll();
            playedBeforeCountdownSound = true;
            this.GetComponent<AudioSource>().PlayOneShot(beforeCountdown);
        }

        // At 12 seconds every kart is activated; racing is only set at 15 seconds.
        if ( timePassed > 12 && !playedCountdown)
        {
            playedCountdown = true;
            this.GetComponent<AudioSource>().Play();
            GameObject[] karts = GameObject.FindGameObjectsWithTag("Kart");
            foreach (GameObject kart in karts)
                kart.GetComponent<KartController>().activated = true;
        } 
     
        if ( timePassed >= 15 && !startedRace)
        {
            GameController.GUIMode = GameController.GUIModes.InRace;
            startedRace = true;
            GameObject[] karts = GameObject.FindGameObjectsWithTag("Kart");
            foreach (GameObject kart in karts)
                kart.GetComponent<KartController>().racing = true;
        }

        // Music starts one second after the race, looping at musicVolume.
        if ( timePassed > 16 && !startedMusic )
        {
            gameObject.GetComponent<AudioSource>().clip = trackMusic;
            gameObject.GetComponent<AudioSource>().volume = musicVolume;
            startedMusic = true;
            gameObject.GetComponent<AudioSource>().loop = true;
            if (GameController.musicEnabled) {
                gameObject.GetComponent<AudioSource>().Play();
            }

            if ( CrappyAwfulMode.Engaged ) {
                // One mass for all karts from frameCount % 10: 0 gives 0.1, 8 gives 4, 9 gives 16,
                // and the other seven values give 1.
                int massRoll = Time.frameCount % 10;
                GameObject[] karts = GameObject.FindGameObjectsWithTag("Kart");
                for ( int i = 0; i < karts.Length; i++ ) {
                    if (massRoll == 0) karts[i].GetComponent<Rigidbody>().mass = 0.1f;
                    else if (massRoll == 8) karts[i].GetComponent<Rigidbody>().mass = 4.0f;
                    else if (massRoll == 9) karts[i].GetComponent<Rigidbody>().mass = 16.0f;
                    else karts[i].GetComponent<Rigidbody>().mass = 1f;

                }

            }

        }

        // On the first final-lap frame, this sets a 2-second delay and lowers the volume by 0.05
        // so the next block can spot the change.
        if (someoneOnFinalLap && !GameController.raceOver && !playingFastMusic)
        {
            playingFastMusic = true;
            musicDelay = 2.00f;
            gameObject.GetComponent<AudioSource>().volume -= 0.05f;
        }

        if ( someoneOnFinalLap && !GameController.raceOver && musicDelay <= 0.01f && !playingRaceResultsMusic) {

            
            
            // Volume differs from musicVolume only after that drop, so the track restarts once
            // when the delay ends; the volume is then restored and pitch eases toward 1.25.
            if (playingFastMusic && gameObject.GetComponent<AudioSource>().volume != musicVolume && GameController.musicEnabled)
                gameObject.GetComponent<AudioSource>().Play();

            gameObject.GetComponent<AudioSource>().volume = musicVolume;
            
            if ( !GameController.paused ) gameObject.GetComponent<AudioSource>().pitch = Mathf.Lerp(gameObject.GetComponent<AudioSource>().pitch, 1.25f, Time.deltaTime*0.4f);
        }

        // Without a final lap, pitch eases back to 1; pausing forces 0.7 every frame.
        if (!playingFastMusic && !GameController.paused) gameObject.GetComponent<AudioSource>().pitch = Mathf.Lerp(gameObject.GetComponent<AudioSource>().pitch, 1, Time.deltaTime * 2f);
        if (GameController.paused) gameObject.GetComponent<AudioSource>().pitch = 0.7f;

        // Repeats every frame once results are in; in Grand Prix, slot 0's place is stored at
        // currentRaceNumber - 1.
        if (GameController.raceOver || Mathf.Min(GameObject.FindGameObjectWithTag("GameController").GetComponent<GUIController>().timeFinished) >= 0.1f) {

            for (int i = 0; i < 8; i++) {

                //Update Grand Prix Points    
                GameController.racer[i].lastRacePosition = GameController.racer[i].place;
                if (GameController.GameMode == GameController.GameModes.GrandPrix && i == 0) {
                    GameController.grandPrixResults[GameController.currentRaceNumber - 1] = GameController.racer[i].place;
                }

            }
        }

        if (GameController.raceOver || Mathf.Min(GameObject.FindGameObjectWithTag("GameController").GetComponent<GUIController>().timeFinished) >= 2) {


            // AI slots count as 4th, e.g. humans placing 1 and 3 plus two AI give (1+3+4+4)/4 = 3.
            int placeSum = 0;
            for (int i = 0; i < 4; i++) {
                if (!GameController.racer[i].isAI)
                    placeSum += GameController.racer[i].lastRacePosition;
                else placeSum += 4;
            }

            gameObject.GetComponent<AudioSource>().pitch = 1;
            // The flag makes the result track start only once.
            if (!playingRaceResultsMusic) {
                playingRaceResultsMusic = true;

                gameObject.GetComponent<AudioSource>().Stop();
                gameObject.GetComponent<AudioSource>().volume = 0.85f;

                float averagePlace = (float)placeSum/4;

                // With 8 players the limit is min(5.33, 4) = 4, so an average of 3 gets the win
                // music; Time Trials always does.
                if ((averagePlace <= Mathf.Min(GameController.totalPlayers * 0.66666666667f, 4f)) || GameController.GameMode == GameController.GameModes.TimeTrials)
                    gameObject.GetComponent<AudioSource>().clip = raceFinishMusicWin;
                else
                    gameObject.GetComponent<AudioSource>().clip = raceFinishMusicLoss;

                gameObject.GetComponent<AudioSource>().loop = true;

                if (GameController.musicEnabled) gameObject.GetComponent<AudioSource>().Play();

            }

        }

	}

    /// <summary>
    /// Toggles only the Camera component, and Update keeps running.
    /// </summary>
    public void SetCam(bool e) {

        this.GetComponent<Camera>().enabled = e;

    }

   
}
