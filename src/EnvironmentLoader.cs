using System.Collections;
using UnityEngine;

/// <summary>
/// Re-creates the saved items, enemies, bosses, destroyables and throwables from GameManager's
/// prefab lists after a scene loads from a save.
/// </summary>
public class EnvironmentLoader : MonoBehaviour
{
    void Start()
    {
        GameManager.control.environmentLoader = this;
        if (GameManager.control.loading)
        {
            StartCoroutine(LoadEnvironment());
        }
    }

    IEnumerator LoadEnvironment()
    {
        // One frame lets every scene object run Start: scene-placed ones remove themselves and
        // ObjectLoader reads loading before it is cleared, so the next level change starts clean.
        yield return null;
        GameManager control = GameManager.control;
        control.loading = false;

        foreach (ItemData data in control.lists.items)
        {
            Instantiate(control.itemPrefabs[data.id], new Vector3(data.posX, data.posY, data.posZ), new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW));
        }

        foreach (EnemyData data in control.lists.enemies)
        {
            Enemy enemy = Instantiate(control.enemyPrefabs[data.id], new Vector3(data.posX, data.posY, data.posZ), new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW)).GetComponent<Enemy>();
            enemy.health = data.health;
            enemy.dirX = data.dirX;
        }

        foreach (BossData data in control.lists.bosses)
        {
            Boss boss = Instantiate(control.bossPrefabs[data.id], new Vector3(data.posX, data.posY, data.posZ), new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW)).GetComponent<Boss>();
            boss.health = data.health;
            boss.dirX = data.dirX;
        }

        foreach (DestroyableData data in control.lists.destroyables)
        {
            Destroyable destroyable = Instantiate(control.destroyablePrefabs[data.id], new Vector3(data.posX, data.posY, data.posZ), new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW)).GetComponent<Destroyable>();
            destroyable.health = data.health;
        }

        foreach (ThrowableData data in control.lists.throwables)
        {
            Instantiate(control.throwablePrefabs[data.id], new Vector3(data.posX, data.posY, data.posZ), new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW));
        }

        Debug.Log("Loaded Environment");
    }
}
