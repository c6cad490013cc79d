/*
 * A destroyable object keeps a health value. Outside a save restore, Start adds it to
 * GameManager.control.destroyables; Save copies its id, health, position and the four raw
 * quaternion components of its rotation into its own DestroyableData and appends that to
 * GameManager.control.lists.destroyables.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour
{
    private DestroyableData data = new DestroyableData();
    public int id;
    public int health;

    /// <summary>
    /// When restoring a save, scene destroyables destroy themselves; EnvironmentLoader re-creates the
    /// saved ones.
    /// </summary>
    void Start()
    {
        if (GameManager.control.loading)
        {
            Destroy(gameObject);
        }
        else
        {
            GameManager.control.destroyables.Add(this);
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
        data.health = health;

        GameManager.control.lists.destroyables.Add(data);
    }
}
