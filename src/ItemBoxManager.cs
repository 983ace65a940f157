/*
 * Spins every item box each frame from one shared list that is rebuilt lazily: UpdateBoxList only
 * raises a flag, and the next Update rescans the scene before rotating.
 */
using UnityEngine;

public class ItemBoxManager : MonoBehaviour
{
    itemBox[] _rotate;
    bool _update;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        gameObject.name = "Item Box Manager";

        FindObjectOfType<ItemBoxManager>().UpdateBoxList();
    }

    void Update()
    {
        if (_update) _UpdateBoxList();

        if (_rotate == null) return;

        RotateAll();
    }

    void RotateAll()
    {
        foreach (itemBox box in _rotate)
        {
            // Each box needs at least two objectsToRotate; the first turns about the box's random
            // axis and the second about world up, both at 100 degrees per second.
            box.objectsToRotate[0].transform.Rotate(box.randomRotation, 100 * Time.deltaTime);
            box.objectsToRotate[1].transform.Rotate(Vector3.up, 100 * Time.deltaTime);
        }
    }

    void _UpdateBoxList()
    {
        _rotate = FindObjectsOfType<itemBox>();

        _update = false;
    }

    public void UpdateBoxList()
    {
        _update = true;
    }
}
