/*
 * Steers a rocket along the AI waypoint graph and destroys it after 6.1 seconds. Each waypoint
 * trigger it reaches picks the next waypoint by order, preferring the main path or its current
 * branch, and sets headingTo; FixedUpdate drives velocity toward headingTo while Update turns the
 * model to face it.
 */
using UnityEngine;

public class ItemRocket : MonoBehaviour {

    public GameObject target;
    public Vector3 headingTo;
    private byte currentWaypointPath;
    public GameObject nextWaypoint;
    private float timeRemaining = 6.1f;
    private float speed = 1f;

    void Start()
    {
        // A class speed factor of 1.5 gives (1.5 + 1.5) / 1.5 = 2, so the top speed is 64 units
        // per second.
        speed = (GameController.GetClassSpeedFactor() + 1.5f) / 1.5f;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // The offset is clamped to length 1, so full speed holds until the rocket is within one
        // unit of headingTo and shrinks in proportion inside that. No velocity is set before a
        // waypoint is chosen.
        if (nextWaypoint != null) GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude((headingTo - transform.position), 1f) * 32f * speed;
    }

    void Update()
    {
        timeRemaining -= Time.deltaTime;
        if (timeRemaining <= 0)
        {
            Destroy(gameObject);
        }

        // The fixed 90-degree yaw is added to the look direction, and the slerp factor deltaTime*6
        // makes the turn gradual.
        transform.rotation = Quaternion.Slerp(
            transform.rotation,
            Quaternion.Euler(0,90,0) * Quaternion.LookRotation((headingTo - transform.position), Vector3.up), Time.deltaTime * 6);

        RaycastHit hit;
        // Casts backward along the velocity against layer mask 2048, including triggers, and
        // treats a hit on the next waypoint as if its trigger had been entered.
        if (Physics.Raycast(transform.position, -GetComponent<Rigidbody>().velocity, out hit, 100, 2048, QueryTriggerInteraction.Collide))
        {
            if (hit.collider.gameObject == nextWaypoint)
            {
                OnTriggerStay(hit.collider);
            }
        }
    }

    void OnTriggerStay(Collider col)
    {

        //This stuff mooches off of the AI
        if (col.tag == "AI Waypoint")
        {
            AIwaypointController w = col.GetComponent<AIwaypointController>();
            if (w.trackID != currentWaypointPath)
                currentWaypointPath = w.trackID;

            byte next = (byte)(w.order + 1);
            // Order wraps after the last waypoint: with numberOfWaypoints 20, a waypoint of order
            // 20 gives 21, which becomes 0.
            if (next > GameController.numberOfWaypoints) next = 0;

            GameObject[] possibleList = GameObject.FindGameObjectsWithTag("AI Waypoint");
            GameObject[] possibleWaysPoints = new GameObject[0];

            foreach (GameObject obj in possibleList)
            {
                if (obj.GetComponent<AIwaypointController>().order == next)
                {
                    System.Array.Resize(ref possibleWaysPoints, possibleWaysPoints.Length + 1);
                    possibleWaysPoints[possibleWaysPoints.Length - 1] = obj.gameObject;
                }
            }
            //First find main path waypoints
            if (possibleWaysPoints.Length == 1)
            {
                // A single candidate is taken directly and puts the rocket back on the main path.
                nextWaypoint = possibleWaysPoints[0];
                currentWaypointPath = 0;
            }
            else
            {
                bool found = false;
                if (currentWaypointPath == 0)
                {
                    foreach (GameObject poss in possibleWaysPoints)
                    {
                        if (poss.GetComponent<AIwaypointController>().trackID == 0)
                        {
                            nextWaypoint = poss;
                            found = true;
                        }
                    }
                    if (!found)
                        currentWaypointPath = (byte)Random.Range(1, possibleWaysPoints.Length + 1);
                }

                // Next the current branch is tried, then the main path as a fallback. When several
                // candidates match, the last one in the list wins. When none match, nextWaypoint
                // keeps its previous value.
                if (!found)
                {
                    foreach (GameObject poss in possibleWaysPoints)
                    {
                        if (poss.GetComponent<AIwaypointController>().trackID == currentWaypointPath)
                        {
                            nextWaypoint = poss;
                            found = true;
                        }
                    }
                }
                if (!found)
                {
                    foreach (GameObject poss in possibleWaysPoints)
                    {
                        if (poss.GetComponent<AIwaypointController>().trackID == 0)
                        {
                            nextWaypoint = poss;
                            found = true;
                        }
                    }
                }
            }

            headingTo = nextWaypoint.transform.position + new Vector3(0, 1.7f, 0);
        }
    }
}
