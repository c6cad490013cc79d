/*
 * An enemy keeps its health and horizontal direction. Outside a save restore, Start adds it to
 * GameManager.control.enemies; Save copies id, health, dirX, position and rotation into its own
 * EnemyData and appends it to GameManager.control.lists.enemies, from which EnvironmentLoader
 * rebuilds enemies with the prefab at index id.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    private EnemyData data = new EnemyData();
    public int id;
    public int health;
    public float dirX;

    /// <summary>
    /// When restoring a save, scene enemies destroy themselves; EnvironmentLoader re-creates the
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
            GameManager.control.enemies.Add(this);
        }
    }

    public void Save()
    {
        data.dirX = dirX;
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.health = health;
        data.id = id;

        GameManager.control.lists.enemies.Add(data);
    }
}
