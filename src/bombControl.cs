using UnityEngine;

public class bombControl : MonoBehaviour {

	public GameObject explosionPrefab;
	private float timer;
	private bool exploded;
	// Use this for initialization
	void Start () {
		// The fuse is random between 3 and 5 seconds.
		timer = Random.Range(3f,5f);
	}
	
	// Update is called once per frame
	void Update () {
		timer -= Time.deltaTime;
		if (timer <= 0)
			Explode ();
	}

	public void Explode()
	{
		// Destroy takes effect at the end of the frame, so a second hit or the fuse must not explode again.
		if (exploded) return;
		exploded = true;
		GameObject explode = GameObject.Instantiate (explosionPrefab, transform.position, Quaternion.identity) as GameObject;
		explode.GetComponent<explosionControl> ().explColor = new Color(1, 1, 0.7f, 1);
		// Requires an itemHolding on this object, whose owner is passed to the explosion.
		explode.GetComponent<explosionControl> ().owner = GetComponent<itemHolding> ().owner;
		Destroy (this.gameObject);
	}

	void OnCollisionEnter(Collision col)
	{
		// Only objects tagged Items or Kart set it off early.
		if (col.gameObject.tag == "Items" || col.gameObject.tag == "Kart")
			Explode ();
	}
}
