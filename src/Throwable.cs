/*
 * A throwable object has no state beyond its id and placement. Outside a save restore, Start adds
 * it to GameManager.control.throwables; Save copies its id, position and rotation into its own
 * ThrowableData and appends it to GameManager.control.lists.throwables.
 */
using UnityEngine;

public class Throwable : MonoBehaviour
{
    private ThrowableData data = new ThrowableData();
    public int id;

    /// <summary>
    /// When restoring a save, scene throwables destroy themselves; EnvironmentLoader re-creates the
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
            GameManager.control.throwables.Add(this);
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

        GameManager.control.lists.throwables.Add(data);
    }
}
