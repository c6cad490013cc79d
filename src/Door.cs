using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A door under the ObjectLoader; saves its sibling index and flags for ObjectLoader to restore.
/// </summary>
public class Door : MonoBehaviour
{
    private DoorData data = new DoorData();
    public int id;
    public bool open;
    public GameObject dark;
    public List<Sprite> sprites;
    public bool locked;
    public bool disabled;
    public bool special;

    void Start()
    {
        GameManager.control.doors.Add(this);
    }

    public void Save()
    {
        data.id = id;
        data.index = transform.GetSiblingIndex();
        data.open = open;
        data.locked = locked;
        data.disabled = disabled;
        data.special = special;

        GameManager.control.lists.doors.Add(data);
    }
}
