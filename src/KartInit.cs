/*
 * Builds one kart's physical, visual, audio, camera and input setup in a single pass when Init is
 * called. The kart and character IDs on the KartController choose a mesh, a set of dimensions and
 * a character prefab. Wheels, colliders and the rigidbody are sized from those dimensions. Spark,
 * exhaust and character objects are spawned and then parented under the kart model. Static
 * GameController and Client state decide the audio volume, clip planes, splitscreen viewport,
 * input scheme and starting item, so that state must be set before Init runs.
 */
using UnityEngine;

public class KartInit : MonoBehaviour {

	/// <summary>
	/// These three are filled in by Init from components on the same GameObject and stay null until
	/// Init has run.
	/// </summary>
	private KartParts kartParts;
	private KartController kc;
	private KartMovement movement;

	public GameObject driftSparkPrefab;
	public GameObject exhaustEffeckPrefab;
	/// <summary>
	/// Indexed by kartID % 9, characterID % 9 and an engine noise ID of 0 to 2. The sizes set here
	/// only apply until the inspector assigns its own arrays.
	/// </summary>
	public GameObject[] characterPrefabs = new GameObject[9];
	public Mesh[] kartModels = new Mesh[9];
	public AudioClip[] engineNoises = new AudioClip[3];

	/// <summary>
	/// Unity does not call a method named Init by itself, so another script has to invoke it once.
	/// It must be only once because the wheel collider radii below are multiplied, not assigned.
	/// </summary>
	public void Init() {
		kartParts = GetComponent<KartParts>();
		kc = GetComponent<KartController>();
		movement = GetComponent<KartMovement>();

		//Setup kart model
		Quaternion driftSparkRotation = driftSparkPrefab.transform.rotation;

		// Adds the kart's Euler angles to the prefab's angles one axis at a time. For example, a
		// prefab at (0,0,0) on a kart yawed 90 gives (0,90,0).
		driftSparkRotation.eulerAngles = new Vector3(driftSparkRotation.eulerAngles.x+transform.rotation.eulerAngles.x, driftSparkRotation.eulerAngles.y+transform.rotation.eulerAngles.y, driftSparkRotation.eulerAngles.z+transform.rotation.eulerAngles.z);

		//Default kart dimensions:
		Vector3 exhaustPositionOffset = new Vector3(2, -0.3f, 0.475f);
		Vector3 characterPositionOffset = new Vector3(0.4f, -0.3f, 0);
		Vector3 wheelPosition = new Vector3(-1.1f, -.5f, 0.9f);
		Vector3 wheelSize = new Vector3(1, 1, 1);
		Vector3 backWheelPosition = new Vector3(1.3f, -0.4f, 0.95f);
		Vector3 backWheelSize = new Vector3(2, 1.2f, 1.2f);
		Vector3 boxSize = new Vector3(4, 1, 2);
		float suspensionDistance = 0.45f;
		int normalEngineNoiseID = 0;
		float kartSpring = 1;

		// For example, kart ID 3 uses kartModels[3], and kart ID 12 uses kartModels[3] too.
		kartParts.kartModel.GetComponent<MeshFilter>().mesh = kartModels[kc.kartID%9];

		switch(kc.kartID) {
		case 1:
			wheelPosition = new Vector3(-.7f, -0.74f, 0.65f);
			wheelSize = new Vector3(0.81f, 0.9f, 0.9f);
			backWheelPosition = new Vector3(1.4f, -0.72f, 0.75f);
			backWheelSize = new Vector3(1f, 0.9f, 0.9f);

			exhaustPositionOffset = new Vector3(1.95f, -0.1f, 0.63f);
			characterPositionOffset = new Vector3(0.3f, -0.2f, -0.4f);
			boxSize = new Vector3(3.15f, 1.2f, 2f); //Length, Height, Width
			GetComponent<BoxCollider>().center = new Vector3(0.2f, 0, 0);
			// Indices 2 and 3 are the back wheels, since they are placed from backWheelPosition
			// below. Only their renderers are turned off, so their colliders still act.
			kartParts.wheels[2].GetComponent<Renderer>().enabled = false;
			kartParts.wheels[3].GetComponent<Renderer>().enabled = false;
			break;
		case 2:
			wheelPosition = new Vector3(-1.1f, -.5f, 1);
			wheelSize = new Vector3(1, 1.2f, 1.2f);
			backWheelPosition = new Vector3(1.3f, -.5f, 1);
			backWheelSize = new Vector3(1.4f, 1.2f, 1.2f);
			exhaustPositionOffset = new Vector3(2.05f, -0.685f, 0.75f);
			characterPositionOffset = new Vector3(-0.5f, -.2f, 0);
			boxSize = new Vector3(4, 1.2f, 2);
			GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
			break;
		case 3:
			wheelPosition = new Vector3(-1.1f, -.55f, 0.9f);
			wheelSize = new Vector3(1, 1.2f, 1.2f);
			backWheelPosition = new Vector3(1.3f, -.5f, 0.85f);
			backWheelSize = new Vector3(0.9f, 1.2f, 1.2f);
			exhaustPositionOffset = new Vector3(2.05f, -0.685f, 0.55f);
			characterPositionOffset = new Vector3(-0.5f, -.2f, 0);
			boxSize = new Vector3(4, 1.2f, 2.1f);
			GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
			suspensionDistance = 0.5f;
			normalEngineNoiseID = 1;
			break;
		case 4:
			wheelPosition = new Vector3(-1.4f, -.25f, 1.2f);
			wheelSize = new Vector3(1.6f, 1.9f, 1.9f);
			backWheelPosition = new Vector3(1.3f, -.5f, 0.9f);
			backWheelSize = new Vector3(1.6f, 1.6f, 1.6f);
			exhaustPositionOffset = new Vector3(0.38f, 0.9f, 0.95f);
			characterPositionOffset = new Vector3(0.5f, -.15f, 0);
			boxSize = new Vector3(4.3f, 1.4f, 2.5f);
			GetComponent<BoxCollider>().center = new Vector3(0, 0.1f, 0);
			normalEngineNoiseID = 1;
			kartParts.wheels[0].GetComponent<Renderer>().enabled = false;
			kartParts.wheels[1].GetComponent<Renderer>().enabled = false;
			kartSpring = 1.4f;
			break;
		case 5:
			wheelPosition = new Vector3(-0.46f, -.70f, 0.45f);
			wheelSize = new Vector3(0.55f, 0.75f, 0.75f);
			backWheelPosition = new Vector3(0.69f, -0.75f, 0.45f);
			backWheelSize = new Vector3(0.55f, 0.75f, 0.75f);
			exhaustPositionOffset = new Vector3(1f, -0.15f, 0.35f);
			characterPositionOffset = new Vector3(0.7f, 0f, 0);
			boxSize = new Vector3(2.1f, 1.1f, 1.2f);
			GetComponent<BoxCollider>().center = new Vector3(0.15f, -0.1f, 0);
			suspensionDistance = 0.4f;
			kartSpring = 1.1f;
			break;
		case 6:
			wheelPosition = new Vector3(-0.7f, -.5f, 0.85f);
			wheelSize = new Vector3(1.2f, 1.3f, 1.3f);
			backWheelPosition = new Vector3(1.4f, -.4f, 1);
			backWheelSize = new Vector3(1.8f, 1.6f, 1.6f);
			exhaustPositionOffset = new Vector3(.5f, 1.4f, 0.8f);
			characterPositionOffset = new Vector3(1.2f, -.2f, 0);
			boxSize = new Vector3(3.4f, 1f, 2);
			GetComponent<BoxCollider>().center = new Vector3(0.3f, 0, 0);
			suspensionDistance = 0.5f;
			normalEngineNoiseID = 1;
			break;
		case 7:
			wheelPosition = new Vector3(-.8f, -.75f, 0.95f);
			wheelSize = new Vector3(1.2f, 0.8f, 0.8f);
			backWheelPosition = new Vector3(0.8f, -.7f, 0.95f);
			backWheelSize = new Vector3(1.2f, 1f, 1f);
			exhaustPositionOffset = new Vector3(-0.1f, 1.2f, 0.7f);
			characterPositionOffset = new Vector3(0.9f, -0.3f, 0);
			boxSize = new Vector3(3.2f, 1.1f, 2.2f);
			GetComponent<BoxCollider>().center = new Vector3(0, -0.4f, 0);
			suspensionDistance = 0.4f;
			normalEngineNoiseID = 1;
			kartParts.wheels[2].GetComponent<Renderer>().enabled = false;
			kartParts.wheels[3].GetComponent<Renderer>().enabled = false;
			break;
		case 8:
			 wheelPosition = new Vector3(-1.5f, -.3f, 1);
			 wheelSize = new Vector3(1, 1.2f, 1.2f);
			 backWheelPosition = new Vector3(1.7f, -.3f, 1);
			 backWheelSize = new Vector3(1f, 1.2f, 1.2f);
			 exhaustPositionOffset = new Vector3(2.3f, -0.4f, 0.8f);
			 characterPositionOffset = new Vector3(0.4f, -.3f, 0);
			 boxSize = new Vector3(4.4f, 1f, 2.3f);
			 GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
			 normalEngineNoiseID = 2;
			 break;
		}

		//Setup wheel parameters, positions, etc
		kartParts.wheels[0].transform.localPosition = wheelPosition;
		// Wheel 1 mirrors wheel 0 across z, so the default (-1.1,-0.5,0.9) becomes
		// (-1.1,-0.5,-0.9). Wheel 3 mirrors wheel 2 the same way.
		kartParts.wheels[1].transform.localPosition = Vector3.Scale(wheelPosition, new Vector3(1, 1, -1));
		kartParts.wheels[2].transform.localPosition = backWheelPosition;
		kartParts.wheels[3].transform.localPosition = Vector3.Scale(backWheelPosition, new Vector3(1, 1, -1));

		kartParts.wheels[0].transform.localScale = wheelSize;
		kartParts.wheels[1].transform.localScale = wheelSize;
		kartParts.wheels[2].transform.localScale = backWheelSize;
		kartParts.wheels[3].transform.localScale = backWheelSize;

		// The colliders use the same positions as the visible wheels, so a wheel mesh sits on its
		// collider.
		kartParts.wheelColliders[0].transform.localPosition = wheelPosition;
		kartParts.wheelColliders[1].transform.localPosition = Vector3.Scale(wheelPosition, new Vector3(1, 1, -1));
		kartParts.wheelColliders[2].transform.localPosition = backWheelPosition;
		kartParts.wheelColliders[3].transform.localPosition = Vector3.Scale(backWheelPosition, new Vector3(1, 1, -1));

		// The prefab radius is scaled by the y size. With the default back wheel y of 1.2, a
		// radius of 0.5 becomes 0.6.
		kartParts.wheelColliders[0].radius *= wheelSize.y;
		kartParts.wheelColliders[1].radius *= wheelSize.y;
		kartParts.wheelColliders[2].radius *= backWheelSize.y;
		kartParts.wheelColliders[3].radius *= backWheelSize.y;

		kartParts.wheelColliders[0].suspensionDistance = suspensionDistance;
		kartParts.wheelColliders[1].suspensionDistance = suspensionDistance;
		kartParts.wheelColliders[2].suspensionDistance = suspensionDistance;
		kartParts.wheelColliders[3].suspensionDistance = suspensionDistance;

		GetComponent<BoxCollider>().size = boxSize;
		// The centre of mass sits below the origin by 95% of the box height. Height 1 gives y
		// -0.95, and kart 4's height of 1.4 gives -1.33.
		GetComponent<Rigidbody>().centerOfMass = new Vector3(0, -(boxSize.y*0.95f), 0);
		
		// Each spark is placed at a back wheel's world position lowered by that wheel's collider
		// radius. The parent set next is replaced by the kart model further down.
		kartParts.driftSparkObjs[0] = (GameObject)Object.Instantiate(driftSparkPrefab, kartParts.wheels[2].gameObject.transform.position - new Vector3(0, kartParts.wheelColliders[2].radius, 0), driftSparkRotation);
		kartParts.driftSparkObjs[1] = (GameObject)Object.Instantiate(driftSparkPrefab, kartParts.wheels[3].gameObject.transform.position - new Vector3(0, kartParts.wheelColliders[3].radius, 0), driftSparkRotation);
		kartParts.driftSparkObjs[0].transform.parent = kartParts.wheelColliders[2].transform;
		kartParts.driftSparkObjs[1].transform.parent = kartParts.wheelColliders[3].transform;

		// The same quaternion variable is reused for the exhaust rotation. It takes the kart's x,
		// the kart's y plus 90, and the spark z plus 180.
		driftSparkRotation.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y+90, driftSparkRotation.eulerAngles.z+180);
		kartParts.exhaustParticleEffect[0] = (GameObject)Object.Instantiate(exhaustEffeckPrefab, transform.position, driftSparkRotation);
		kartParts.exhaustParticleEffect[1] = (GameObject)Object.Instantiate(exhaustEffeckPrefab, transform.position, driftSparkRotation);
		kartParts.exhaustParticleEffect[0].transform.parent = transform;
		// The local offset is set after parenting so that it is measured in the kart's space. The
		// second exhaust uses the same offset with z negated.
		kartParts.exhaustParticleEffect[0].transform.localPosition = exhaustPositionOffset;
		kartParts.exhaustParticleEffect[1].transform.parent = transform;
		kartParts.exhaustParticleEffect[1].transform.localPosition = new Vector3(exhaustPositionOffset.x, exhaustPositionOffset.y, -exhaustPositionOffset.z);

		kartParts.character = (GameObject)Object.Instantiate(characterPrefabs[(kc.characterID)%9], transform.position, transform.rotation);
		kartParts.character.transform.parent = transform;
		kartParts.character.transform.localPosition = characterPositionOffset;
		// The components (0, 0.7071, 0, -0.7071) make a rotation of -90 degrees about the local y
		// axis.
		kartParts.character.transform.localRotation = new Quaternion(0, 0.7071f, 0, -0.7071f);

		// Only characters 7 and 6 change the near clip plane. It is divided by 3 for 7 and
		// multiplied by 1.5 for 6.
		if(kc.characterID == 7)
			kartParts.myCamera.nearClipPlane /= 3f;
		if(kc.characterID == 6)
			kartParts.myCamera.nearClipPlane *= 1.5f;

		// Setting Transform.parent keeps each object's world position, so the local offsets
		// applied earlier stay in place. From here on these objects move with the kart model.
		kartParts.wheels[0].transform.parent = kartParts.kartModel.transform;
		kartParts.wheels[1].transform.parent = kartParts.kartModel.transform;
		kartParts.wheels[2].transform.parent = kartParts.kartModel.transform;
		kartParts.wheels[3].transform.parent = kartParts.kartModel.transform;
		kartParts.driftSparkObjs[0].transform.parent = kartParts.kartModel.transform;
		kartParts.driftSparkObjs[1].transform.parent = kartParts.kartModel.transform;
		kartParts.exhaustParticleEffect[0].transform.parent = kartParts.kartModel.transform;
		kartParts.exhaustParticleEffect[1].transform.parent = kartParts.kartModel.transform;
		kartParts.character.transform.parent = kartParts.kartModel.transform;

		
		// The volume is sqrt(1/players) * 0.4, which gives 0.4 for one player and 0.2 for four.
		// Zero players is treated as one.
		GetComponent<AudioSource>().volume = Mathf.Sqrt(1f/Mathf.Max(GameController.humanPlayers, 1))*0.4f;
		GetComponent<AudioSource>().clip = engineNoises[normalEngineNoiseID];
		if(GetComponent<AudioSource>().enabled)
			GetComponent<AudioSource>().Play();


		//Camera far clipping plane
		kartParts.myCamera.farClipPlane = (1500f/Mathf.Max(GameController.humanPlayers, 1))+500;
		if(Application.isMobilePlatform) kartParts.myCamera.GetComponent<Camera>().farClipPlane = 500;
		if(QualitySettings.GetQualityLevel() < 2)
			 kartParts.myCamera.farClipPlane *= 0.65f;

		//Camera viewports (Splitscreen)
		if(!movement.AIControlled && !movement.networkRemote) {
			if(GameController.humanPlayers == 1) kartParts.myCamera.rect = new Rect(0, 0, 1, 1);

			// The ifs are chained without else, so a later match would overwrite an earlier rect.
			// Each condition checks the player count first, which keeps localPlayerIDs from being
			// read past the count. With 3 players the first player gets the top half, and the
			// others get the bottom-left and bottom-right quarters.
			if(GameController.humanPlayers == 2 || (GameController.humanPlayers == 3 && kc.playerID == Client.localPlayerIDs[0])) {
				kartParts.myCamera.rect = new Rect(0, 0.5f, 1, 0.5f);
			} if(GameController.humanPlayers == 4 && kc.playerID == Client.localPlayerIDs[0]) {
				kartParts.myCamera.rect = new Rect(0, 0.5f, 0.5f, 0.5f);
			} if(GameController.humanPlayers == 2 && kc.playerID == Client.localPlayerIDs[1]) {
				kartParts.myCamera.rect = new Rect(0, 0, 1, 0.5f);
			} if(GameController.humanPlayers == 3 && kc.playerID == Client.localPlayerIDs[1]) {
				kartParts.myCamera.rect = new Rect(0, 0, 0.5f, 0.5f);
			} if(GameController.humanPlayers == 4 && kc.playerID == Client.localPlayerIDs[1]) {
				kartParts.myCamera.rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
			} if(GameController.humanPlayers == 3 && kc.playerID == Client.localPlayerIDs[2]) {
				kartParts.myCamera.rect = new Rect(0.5f, 0, 0.5f, 0.5f);
			} if(GameController.humanPlayers == 4 && kc.playerID == Client.localPlayerIDs[2]) {
				kartParts.myCamera.rect = new Rect(0, 0, 0.5f, 0.5f);
			} if(GameController.humanPlayers == 4 && kc.playerID == Client.localPlayerIDs[3]) {
				kartParts.myCamera.rect = new Rect(0.5f, 0, 0.5f, 0.5f);
			}

		} else {
			GetComponent<KartEffects>().audioActive = false;
		}

		//Assign input methods
		switch(GameController.racer[kc.playerID].controlScheme) {
		case 0:
			movement.inputMethod = LKInput.ControlType.Keyboard1;
			break;
		case 1:
			movement.inputMethod = LKInput.ControlType.Keyboard2;
			break;
		case 2:
			movement.inputMethod = LKInput.ControlType.Joystick1;
			break;
		case 3:
			movement.inputMethod = LKInput.ControlType.Joystick2;
			break;
		case 4:
			movement.inputMethod = LKInput.ControlType.Joystick3;
			break;
		case 5:
			movement.inputMethod = LKInput.ControlType.Joystick4;
			break;
		}

		// Only time trials with Anarchy off preset the item. Item 17 is assigned here before the
		// race starts.
		if(GameController.GameMode == GameController.GameModes.TimeTrials && !GameController.Anarchy) //Time trials & not anarchy
			GetComponent<KartItems>().myItem = 17;

		//Wheel suspension tweaks
		JointSpring suspensionSpring = kartParts.wheelColliders[0].suspensionSpring;
		suspensionSpring.spring = kartSpring*GetComponent<Rigidbody>().mass*(kc.kartID != 5? 120 : 90);
		suspensionSpring.damper = suspensionSpring.spring/(kc.kartID != 5? 8 : 4);
		for(int i = 0; i < 4; i++) {
			kartParts.wheelColliders[i].suspensionSpring = suspensionSpring;
			// Each wheel's mass is a quarter of the body mass but never below 25. A body mass of
			// 200 gives 50, and a body mass of 60 gives 25.
			kartParts.wheelColliders[i].mass = Mathf.Max(25, GetComponent<Rigidbody>().mass/4);
		}
	}
}
