/*
 * Moves a thrown shell item and handles its hits. Start sets the look, health and trail for its
 * type. Update chooses headingTo: the target, when a line-of-sight ray reaches it, or else the
 * next waypoint. FixedUpdate steers the Rigidbody toward headingTo while the shell is not held
 * (itemHolding.inPlace is false). OnTriggerStay picks the next waypoint as the shell passes an "AI
 * Waypoint" trigger, and SetTarget chooses the kart in a given place. Collisions use up health and
 * destroy bananas and other shells.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(itemHolding))]
public class shell : MonoBehaviour {
	/// <summary>
	/// Enum order matches the indexes 0, 1, 2 that Start uses in shellColors and trails.
	/// </summary>
	public enum ShellTypes {Green, Red, Blue};
	public ShellTypes type;
	public Material[] shellColors = new Material[3];
	public GameObject shellDestructionParticles;
	public GameObject visualShell;
	public GameObject visualBlueShellDetail;
	public GameObject explosionPrefab;

	public GameObject target;
	/// <summary>
	/// Set in Update only when the sight ray hits the target; while true, waypoint triggers stop
	/// changing headingTo.
	/// </summary>
	bool closeToTarget = false;
	/// <summary>
	/// Stays null until SetTarget or a waypoint sets it; FixedUpdate then uses a zero offset.
	/// </summary>
	Vector3? headingTo = null;
	/// <summary>
	/// trackID of the branch being followed; 0 is the main path.
	/// </summary>
	byte currentWaypointPath = 0;
	public GameObject nextWaypoint = null;

	/// <summary>
	/// Number of bounces the shell survives before it breaks; Start overwrites it for each type.
	/// </summary>
	public int health = 1;

	/// <summary>
	/// Counts down in Update. Tracking and waypoint steering wait until it reaches 0.05, breaking
	/// waits until 0.02, and the owner's kart can damage the shell only once it is at or below 0.
	/// </summary>
	public float trackDelay = 0f;

	public AudioClip breakSound, bounceSound, blueshellSound, redshellSound;

	public Gradient[] trails = new Gradient[3];

	void Start () {
		switch(type) {
			case ShellTypes.Green:
				visualShell.GetComponent<Renderer>().material = shellColors[0];
				visualBlueShellDetail.GetComponent<Renderer>().enabled = false;
				// Integer Random.Range excludes the maximum, so a green shell gets 8 to 13
				// bounces.
				health = Random.Range(8, 14);
				if (GetComponent<TrailRenderer>() != null) 
				{
					GetComponent<TrailRenderer>().time = 0.2f;
					GetComponent<TrailRenderer>().colorGradient = trails[0];
				}
				break;
			case ShellTypes.Red:
				visualShell.GetComponent<Renderer>().material = shellColors[1];
				visualBlueShellDetail.GetComponent<Renderer>().enabled = false;
				health = 20;
				if (GetComponent<TrailRenderer>() != null) 
				{
					GetComponent<TrailRenderer>().time = 0.2f;
					GetComponent<TrailRenderer>().colorGradient = trails[1];
				}
				break;
			case ShellTypes.Blue:
				visualShell.GetComponent<Renderer>().material = shellColors[2];
				visualBlueShellDetail.GetComponent<Renderer>().enabled = true;
				// Blue shells beep every 0.5 s from spawn, while red shells start beeping only
				// once they begin tracking in Update.
				InvokeRepeating("_RepeatBlueShellSound", 0f, 0.5f);
				health = 1;
				GetComponent<TrailRenderer>().colorGradient = trails[2];
				gameObject.layer = 12;
				GetComponent<CapsuleCollider>().radius *= 1.5f;
				break;
		}

		// Only blue shells enable the detail renderer, so green and red shells lose that object.
		if(visualBlueShellDetail.GetComponent<Renderer>().enabled == false) Destroy(visualBlueShellDetail);
	}

	void FixedUpdate () {
		if(!GetComponent<itemHolding>().inPlace) {
			Vector3 rayOrigin = transform.position;
			// Casts along the distance covered in this physics step, against layer 8 (mask 256)
			// and including triggers, so anything crossed between steps is still handled as a
			// trigger hit.
			Vector3 rayDirection = GetComponent<Rigidbody>().velocity * Time.fixedDeltaTime;
			RaycastHit hitInfo;
			if(Physics.Raycast(rayOrigin, rayDirection, out hitInfo, GetComponent<Rigidbody>().velocity.magnitude * Time.fixedDeltaTime, 256, QueryTriggerInteraction.Collide)) {
			    OnTriggerEnter(hitInfo.collider);
			}

			Vector3 locationOffset = headingTo.HasValue ? headingTo.Value - transform.position : Vector3.zero;
			if(type == ShellTypes.Red) 
			{
				if(nextWaypoint != null || closeToTarget) 
				{
					if(trackDelay <= 0.05f && target != null)
					{ if(headingTo != null) 
						{
							// ClampMagnitude keeps full speed while the offset is at least 1 unit
							// and slows the shell inside that. Speed is at least 80, or 60 times
							// the class factor (a factor of 2 gives 120).
							GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude(locationOffset, 1) * Mathf.Max(80f, GameController.GetClassSpeedFactor() * 60f);
							// Removing upward velocity keeps the shell from climbing toward a
							// higher point.
							GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, Mathf.Clamp(GetComponent<Rigidbody>().velocity.y, float.NegativeInfinity, 0f), GetComponent<Rigidbody>().velocity.z);
						}
					}
				}
			}
			if(type == ShellTypes.Blue) {
				GetComponent<Rigidbody>().useGravity = false;

				float blueShellSpeed = Mathf.Max(160f, GameController.GetClassSpeedFactor() * 100f);
				
				if(nextWaypoint != null || (closeToTarget && target != null)) {
					GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude(locationOffset, 1) * blueShellSpeed;
				}
				// Aims to close the horizontal gap in a single step, capped at blue speed. With an
				// offset of 1 and a fixedDeltaTime of 0.02 this gives 50, under the 160 cap.
				// Vertical speed is held between the target's minus 2 and its own plus 4.
				if(closeToTarget) {
					GetComponent<Rigidbody>().velocity = new Vector3(
						Mathf.Clamp(locationOffset.x / Time.fixedDeltaTime, -blueShellSpeed, blueShellSpeed),
						Mathf.Clamp(GetComponent<Rigidbody>().velocity.y, target.GetComponent<Rigidbody>().velocity.y - 2f, GetComponent<Rigidbody>().velocity.y + 4f),
						Mathf.Clamp(locationOffset.z / Time.fixedDeltaTime, -blueShellSpeed, blueShellSpeed));
				}
			}
			else {
				// With no ground within 2 units below, green and red shells cannot rise while
				// airborne.
				if(!Physics.Raycast(transform.position, Vector3.down, 2f)) {
					GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, Mathf.Clamp(GetComponent<Rigidbody>().velocity.y, float.NegativeInfinity, 0f), GetComponent<Rigidbody>().velocity.z);
				}
			}
		}
	}

	void Update () {
		trackDelay -= Time.deltaTime;
		// Green shells never track a target.
		if(target != null && type != ShellTypes.Green && trackDelay <= 0.02f) 
		{
			// && binds tighter than ||, so blue shells react within 65 units and red shells within
			// 50.
			if(Vector3.Distance(transform.position, target.transform.position) <= 65f && type == ShellTypes.Blue || Vector3.Distance(transform.position, target.transform.position) <= 50f && type == ShellTypes.Red) {
				RaycastHit hit;//see if there is anything in the way of the shell and the target - if there is, see what it is...
				// Ignores layers 2, 8, 11 and 12. The ray is only 45 units long, so a target
				// farther away with nothing in between leaves the state unchanged.
				if(Physics.Raycast(transform.position, target.transform.position - transform.position, out hit, 45f, ~(1 << 2 | 1 << 8 | 1 << 11 | 1 << 12)))
				{
					if (hit.collider.gameObject == target) {   								//if it's the target, track it
						closeToTarget = true;
						headingTo = target.transform.position;
					}
					else {							//else, just go back to waypoint and reacquire the target later
						closeToTarget = false;
						if(nextWaypoint != null) {
							headingTo = nextWaypoint.transform.position;
							if(type == ShellTypes.Blue) {
								// Blue shells aim 8 units above waypoints.
								headingTo = nextWaypoint.transform.position + new Vector3(0f, 8f, 0f);
							}
						}
					}
				}
			}

			if(IsInvoking("_RepeatRedShellSound") == false && type == ShellTypes.Red) {
				InvokeRepeating("_RepeatRedShellSound", 0f, 0.5f);
			}
		}
		if(headingTo != null) Debug.DrawLine(transform.position, headingTo.Value);

		RaycastHit hitInfo;
		// Looks backward along layer 11 (mask 2048). If the shell has already passed nextWaypoint,
		// this reruns waypoint selection right away.
		if(Physics.Raycast(transform.position, -GetComponent<Rigidbody>().velocity, out hitInfo, 100f, 2048, QueryTriggerInteraction.Collide)) {  //look behind us - if the waypoint was just collided with, then immediately trigger determining the next one
			if(hitInfo.collider.gameObject == nextWaypoint) {
				OnTriggerStay(hitInfo.collider);
			}
		}
	}

	/// <summary>
	/// Place 0 means last place (totalPlayers). The owner is skipped, the last match wins, and
	/// target stays null if no kart matches.
	/// </summary>
	public void SetTarget(int hplace) {
		if(hplace == 0) hplace = GameController.totalPlayers;
		target = null;
		for(int i=0; i<GameController.totalPlayers; i++) 
		{
			if(GameController.racer[i].car.GetComponent<KartController>().place == (byte)hplace && GameController.racer[i].car != gameObject.GetComponent<itemHolding>().owner) 
			{
				target = GameController.racer[i].car;
			}
		}
		if(nextWaypoint != null) 
		{
			headingTo = nextWaypoint.transform.position;
		}
		if(type == ShellTypes.Blue) {
			headingTo = nextWaypoint.transform.position + new Vector3(0f, 8f, 0f);
		}
	}

	void OnCollisionEnter(Collision col) {
		if(col.contacts.Length < 1) return;
	 	// Damage counts only from contacts whose local height is above -0.25. The owner's kart
	 	// counts only after trackDelay reaches 0. A blue shell that has a target and a heading
	 	// takes no damage.
	 	if(transform.InverseTransformPoint(col.contacts[0].point).y > -0.25f) {//if we've been hit from the top no worries
			if(col.gameObject != GetComponent<itemHolding>().owner || trackDelay <= 0f) 
			{
				if(!(type == ShellTypes.Blue && target != null && headingTo != null))
				{
					if(GetComponent<itemHolding>().inPlace == false) health--;

					// Breaking also needs trackDelay at or below 0.02, so an early hit can leave
					// health at 0 or below without destroying the shell.
					if(health <= 0 && trackDelay <= 0.02f) {
						DestroyWithParticles();
					}
					if(health > 0) 
						Audio3D.Play3DSoundKartCameras(bounceSound, GetComponent<AudioSource>(), transform.position, 35f, 0.9f, Random.Range(0.8f, 1.2f));
				}
			}
		}
		// Bananas are matched by object name, placed or spawned, and the shell and the banana are
		// both destroyed.
		if(col.gameObject.name == "item_bananaPrefab(Clone)" || col.gameObject.name == "item_bananaPrefab") {
			DestroyWithParticles();
			Destroy(col.gameObject);
		}
	}

	void OnTriggerEnter (Collider col) {
		if(type == ShellTypes.Blue) return;

		// When two shells meet, the other one breaks with particles and this one is removed
		// without them.
		if(col.GetComponent<shell>()) { //if a red/blue shell flies into another red/blue shell
			col.GetComponent<shell>().DestroyWithParticles();
			Destroy(gameObject);
		}
		else if(col.gameObject.name == "item_bananaPrefab(Clone)" || col.gameObject.name == "item_bananaPrefab") {
			DestroyWithParticles();
			Destroy(col.gameObject);
		}
	}

	void OnTriggerStay(Collider col) {
		if(col.tag == "AI Waypoint") {
			AIwaypointController wpc = col.GetComponent<AIwaypointController>();
			
			if(wpc.trackID != currentWaypointPath) {
				currentWaypointPath = wpc.trackID;
			}

			byte currentOrder = wpc.order;
			// Orders wrap after numberOfWaypoints: with 30 waypoints, order 30 leads to 31, which
			// becomes 0.
			byte nextOrder = (byte)(currentOrder + 1);
			if(nextOrder > GameController.numberOfWaypoints) nextOrder = 0;

			GameObject[] allWaypoints = GameObject.FindGameObjectsWithTag("AI Waypoint");
			GameObject[] waypointCandidates = new GameObject[0];
			foreach(GameObject next in allWaypoints) {
				if(next.GetComponent<AIwaypointController>().order == nextOrder) {
					System.Array.Resize(ref waypointCandidates, waypointCandidates.Length+1);
					waypointCandidates[waypointCandidates.Length-1] = next.gameObject;					
				}
			}
			// A single candidate means the branches have merged, so the path resets to the main
			// one.
			if(waypointCandidates.Length == 1) {           //if there's no choice of waypoint, take the only one
				nextWaypoint = waypointCandidates[0];
				currentWaypointPath = 0;
			}
			else
			{
				bool gotWaypoint = false;
				if(currentWaypointPath == 0) {
					foreach(GameObject wpo in waypointCandidates) {
						if(wpo.GetComponent<AIwaypointController>().trackID == 0) {
							nextWaypoint = wpo;
							gotWaypoint = true;                                                            //if we're on track 0 and we've got the option to stay on track 0, do it
						}
					}
					// With no main-path option, a branch from 1 to the number of candidates is
					// picked at random (3 candidates give 1 to 3).
					if(!gotWaypoint) currentWaypointPath = (byte)Random.Range(1, waypointCandidates.Length+1);
				}
				if(!gotWaypoint) {
					foreach(GameObject wpo in waypointCandidates) {
						if(wpo.GetComponent<AIwaypointController>().trackID == currentWaypointPath) {              //else, try to stay on the same track as we were
							nextWaypoint = wpo;
							gotWaypoint = true;
						}
					}
				}
				// If no candidate matches, nextWaypoint keeps its old value.
				if(!gotWaypoint) {
					foreach(GameObject wpo in waypointCandidates) {
						if(wpo.GetComponent<AIwaypointController>().trackID == 0) {
							nextWaypoint = wpo;                                                            //else, just take anything
							gotWaypoint = true;
						}
					}
				}
			}
			// headingTo follows the waypoint only after the delay and while not tracking a target.
			if(waypointCandidates.Length > 0 && trackDelay <= 0.05f && (!closeToTarget)) {
				headingTo = nextWaypoint.transform.position;
				if(type == ShellTypes.Blue) {
					headingTo = nextWaypoint.transform.position + new Vector3(0f, 8f, 0f);
				}
			}
		}
	}


	public void DestroyWithParticles()
	{
		GameObject pop = Instantiate(shellDestructionParticles, transform.position, transform.rotation) as GameObject;
		pop.GetComponent<ParticleSystemRenderer>().material = visualShell.GetComponent<Renderer>().material;
		Destroy(gameObject);
		// Destroy takes effect at the end of the frame, so transform.position is still valid for
		// the sound.
		GameController.MasterGC.Play3DSoundKartCameras(breakSound, transform.position, 50f, 0.4f, Random.Range(0.8f, 1.2f));
	}

	public void Explode() {
		GameObject explode = Instantiate(explosionPrefab, transform.position, Quaternion.identity) as GameObject;
		// The explosion is tinted cyan, and its owner is the kart that held this shell.
		explode.GetComponent<explosionControl>().explColor = new Color(0f, 0.7f, 1f);
		explode.GetComponent<explosionControl>().owner = GetComponent<itemHolding>().owner;
		Destroy(gameObject);
	}

	void _RepeatBlueShellSound() {
		// The blue beep carries 140 units and the red beep carries 120 units.
		Audio3D.Play3DSoundKartCameras(blueshellSound, GetComponent<AudioSource>(), transform.position, 140f, 0.5f, 1f);
	}
	
	void _RepeatRedShellSound() {
		Audio3D.Play3DSoundKartCameras(redshellSound, GetComponent<AudioSource>(), transform.position, 120f, 0.4f, 1f);
	}
}
