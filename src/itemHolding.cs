/*
 * Positions a held item. With rotateID 0 or higher it orbits its parent, and while inPlace it has
 * zero velocity and spins. Shells and bananas use trigger colliders while inPlace, and any item
 * falling below y -100 is destroyed.
 */
using UnityEngine;

public class itemHolding : MonoBehaviour
{
    public bool inPlace = true;
    public GameObject owner;
    public int rotateID = -1;
    public float rotateRadius = 4;
    public float rotateHeight = 1;
    float rot;

    void Start()
    {
        if (rotateID >= 0)
        {
            transform.localPosition = new Vector3(
                Mathf.Cos((Time.fixedTime * 4) + (rotateID * Mathf.PI * 0.667f)) * ((rotateRadius / 2) + 2),
                -(rotateHeight * 0.4f),
                Mathf.Sin((Time.fixedTime * 4) + (rotateID * Mathf.PI * 0.667f)) * ((rotateRadius / 2) + 2)
            );

            inPlace = true;
        }
    }

    void FixedUpdate()
    {
        if (inPlace) GetComponent<Rigidbody>().velocity = Vector3.zero;
        if (GetComponent<shell>() != null || gameObject.name == "item_bananaPrefab(Clone)" || gameObject.name == "item_bananaPrefab")
            GetComponent<Collider>().isTrigger = inPlace;
    }

    // Update is called once per frame
    void Update()
    {

        if (rotateID >= 0)
        {
            // Time.fixedTime gives orbiting items a shared phase, and rotateID*π*0.667 spaces IDs
            // 0, 1 and 2 about 120 degrees apart. The default rotateRadius 4 gives a radius of 4/2
            // + 2 = 4.
            transform.localPosition = new Vector3(
                Mathf.Cos((Time.fixedTime * 4) + (rotateID * Mathf.PI * 0.667f)) * ((rotateRadius / 2) + 2),
                -(rotateHeight * 0.4f),
                Mathf.Sin((Time.fixedTime * 4) + (rotateID * Mathf.PI * 0.667f)) * ((rotateRadius / 2) + 2)
            );

            inPlace = true;
        }

        if (transform.position.y < -100) Destroy(gameObject);

        if (inPlace)
        {
            // Non-shell items are tipped -90 degrees on X and spun around Z, while shells spin
            // around Y; both turn at 100 degrees per second.
            if (GetComponent<shell>() == null) transform.eulerAngles = new Vector3(-90, 0, rot);
            else transform.eulerAngles = new Vector3(0, rot, 0);
            rot += Time.deltaTime * 100;
        }
    }
}
