/*
 * Per-scene component that registers itself with GameManager and, while a save is loading, applies
 * saved state to its own children by child index. Door records set the open, locked, disabled and
 * special flags, and open doors are also switched visually. Object records move fixed children
 * back to their saved pose.
 */
using UnityEngine;

public class ObjectLoader : MonoBehaviour
{
    void Start()
    {
        GameManager.control.objectLoader = this;
        if (GameManager.control.loading)
        {
            LoadScene();
        }
    }

    public void LoadScene()
    {
        bool run = true;

        // Doors
        for (int i = 0; i < GameManager.control.lists.doors.Count; i++)
        {
            DoorData data = GameManager.control.lists.doors[i];

            if (!run)
            {
                Debug.LogError("ERROR WHEN LOADING DOOR DATA");
            }
            run = false;

            // data.index must be a valid child index, or GetChild throws and the remaining records
            // are not applied.
            GameObject door = transform.GetChild(data.index).gameObject;

            door.GetComponent<Door>().open = data.open;

            // An open door hides its dark object, disables all its colliders, moves to the
            // Background sorting layer and shows sprites[2], so it needs at least three sprites.
            if (door.GetComponent<Door>().open == true)
            {
                door.GetComponent<Door>().dark.SetActive(false);

                foreach (Collider2D collider in door.GetComponents<Collider2D>())
                {
                    collider.enabled = false;
                }

                door.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                door.GetComponent<SpriteRenderer>().sprite = door.GetComponent<Door>().sprites[2];
            }

            // These flags are applied whether or not the door is open.
            door.GetComponent<Door>().locked = data.locked;
            door.GetComponent<Door>().disabled = data.disabled;
            door.GetComponent<Door>().special = data.special;

            run = true;
        }
        
        Debug.Log("Loaded Doors");

        // OTHER OBJECTS (notes, 1 time pickups, etc.)
        for (int i = 0; i < GameManager.control.lists.objects.Count; i++)
        {
            ObjectData data = GameManager.control.lists.objects[i];

            if (!run)
            {
                Debug.LogError("ERROR WHEN LOADING OBJECT DATA");
            }
            run = false;

            // Records marked instantiated are skipped; only the others are matched to a child by
            // index.
            if (data.instantiated == false)
            {
                GameObject child = transform.GetChild(data.index).gameObject;

                child.transform.position = new Vector3(data.posX, data.posY, data.posZ);
                // Rebuilt from the four raw components that ObjectPos.Save stores.
                child.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            }

            run = true;
        }

        Debug.Log("Loaded Other Objects");
    }
}
