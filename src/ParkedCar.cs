/*
 * Depending on quality, either replaces this spawner with a random car model tinted from a shared
 * palette, or simply removes the spawner.
 */
using UnityEngine;

public class ParkedCar : MonoBehaviour
{
	static Material[] carmats;
    public GameObject[] models = new GameObject[3];
    public Gradient colors = new Gradient();

    // Use this for initialization
    void Start()
    {
        // Random.Range(0,100) gives 0..99, so at quality 3 (threshold 42) a car appears 43% of the
        // time, and at quality 0 only 1%.
        if (Random.Range(0,100) > (QualitySettings.GetQualityLevel() * 14))
        {
            Destroy(this.gameObject);
            return;
        }
        GameObject car = Instantiate(models[Random.Range(0, models.Length)], transform.position, transform.rotation) as GameObject;
        car.transform.parent = transform.parent;
        // The eight-colour palette is static: it is built once from the first spawned car's
        // material and then reused by every later spawner.
        if (carmats == null)
        {
        	carmats = new Material[8];
	        for (int i = 0; i < carmats.Length; i++)
	        {
	        	Material copyMat = car.GetComponent<MeshRenderer>().materials[0];
	        	copyMat.color = colors.Evaluate(Random.Range(0f,1f)); 
	        	carmats[i] = new Material(copyMat);
	        }
        }
        car.GetComponent<MeshRenderer>().materials[0].color = carmats[Random.Range(0, carmats.Length)].color;
        Destroy(this.gameObject);
    }
}
