/*
 * An item box that picks a random spin axis on start and registers with the box manager, which
 * does the rotating. DestroyWithParticles spawns destructionParticles in the box's place, destroys
 * the box and asks the manager to rescan.
 */
using UnityEngine;

public class itemBox : MonoBehaviour {

    public GameObject destructionParticles;

    //Randomized rotation
    [System.NonSerialized]
    public Vector3 randomRotation = new Vector3();

    public GameObject[] objectsToRotate = new GameObject[2];
    // Use this for initialization
    void Start () {
        randomRotation = new Vector3(Random.Range(-1f,1f),Random.Range(-1f, 1f),Random.Range(-1f, 1f));
        if (FindObjectOfType<ItemBoxManager>())
        FindObjectOfType<ItemBoxManager>().UpdateBoxList();
    }

    public void DestroyWithParticles()
    {
        Instantiate(destructionParticles, transform.position, transform.rotation);
        Destroy(this.gameObject);
        FindObjectOfType<ItemBoxManager>().UpdateBoxList();
    }
}
