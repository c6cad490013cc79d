/*
 * Registers with GameManager and, on save, records its sibling index and world pose.
 * ObjectLoader.LoadScene looks that index up among its own children, so the match holds only for
 * direct children of the loader in an unchanged order.
 */
using UnityEngine;

public class ObjectPos : MonoBehaviour
{
    /// <summary>
    /// One reused record; GameManager.Save clears lists.objects before each round, so it is added
    /// once.
    /// </summary>
    private ObjectData data = new ObjectData();
    public bool instantiated = false;

    void Start()
    {
        GameManager.control.objects.Add(this);
    }

    public void Save()
    {
        data.instantiated = instantiated;
        data.index = transform.GetSiblingIndex();
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        GameManager.control.lists.objects.Add(data);
    }
}
