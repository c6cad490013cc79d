/*
 * A pickup that registers with GameManager on Start and writes its pose, id and name into the save
 * lists when saved. While a save is loading, it destroys itself instead of registering.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item : MonoBehaviour
{
    /// <summary>
    /// One reused record; each Save overwrites and re-adds it, and GameManager.Save clears
    /// lists.items first so it appears once.
    /// </summary>
    private ItemData data = new ItemData();
    public int id;
    public List<Sprite> sprites;
    public string itemName;
    public int sound;

    void Start()
    {
        if (GameManager.control.loading)
        {
            Destroy(gameObject);
        }
        else
        {
            GameManager.control.items.Add(this);
            // sprites needs at least one entry.
            GetComponent<SpriteRenderer>().sprite = sprites[0];
        }
    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.id = id;
        data.itemName = itemName;

        GameManager.control.lists.items.Add(data);
    }
}
