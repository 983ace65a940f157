/*
 * Respawns an item box above this point when a once-a-second check finds it missing, unless the
 * mode is time trials without anarchy or items are off. It also makes sure a box manager exists.
 */
using UnityEngine;

public class itemBoxCreator : MonoBehaviour
{
    public GameObject itemBoxObj;
    private GameObject myBox;
    public float verticalOffset;
    private float itemBoxRestoreTimer = 3.95f; //Start quicker

    // Use this for initialization
    void Start ()
    {
        // A random first delay of 0 to 1 second offsets the checks of different creators.
        InvokeRepeating("_BoxCheck", Random.value, 1f);
        if (!FindObjectOfType<ItemBoxManager>()) Instantiate(new GameObject()).AddComponent<ItemBoxManager>();
    }

    void _BoxCheck()
    {
        if (!myBox)
        {
            if (GameController.GameMode != GameController.GameModes.TimeTrials || GameController.Anarchy)
            {
                if (GameController.ItemMode != GameController.ItemModes.None)
                {
                    // The timer starts at 3.95, so the first check reaches 4.95 and spawns at
                    // once. After that, a box reappears on the fourth check after it goes missing,
                    // roughly three to four seconds later.
                    itemBoxRestoreTimer += 1f;
                    if (itemBoxRestoreTimer >= 4f)
                    {
                        if (GameController.GameMode != GameController.GameModes.TimeTrials || GameController.Anarchy)
                        {
                            itemBoxRestoreTimer = 0;
                            GameObject newBox = Instantiate(itemBoxObj,
                                gameObject.transform.position + (new Vector3(0, 2, verticalOffset)),
                                Quaternion.identity) as GameObject;
                            newBox.transform.parent = transform;
                            myBox = newBox;
                        } 
                    }
                }
            }
        }
    }
}
