/*
 * Keeps one persistent manager that carries player state between scenes and stores it as JSON
 * under the persistent data path. Save walks the registered scene objects and drops destroyed
 * entries. Each remaining object appends its own record to the shared ObjectList, the player
 * fields are copied in, and the file is written. Load reads that file back into the same
 * ObjectList, restores the player fields, sets the loading flag and starts an async scene load.
 * Items and the ObjectLoader check that flag and those lists in their Start. Die slows time,
 * waits, then calls Load, which starts a new game when no save file exists.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;
using System;
using System.IO;

/// <summary>
/// Player snapshot held in ObjectList.player; scene holds the active scene name that Load returns
/// to, and position is split into three floats.
/// </summary>
[Serializable]
public class PlayerData
{
    public int reputation;
    public int health;
    public float playerX;
    public float playerY;
    public float playerZ;
    public int keys;
    public int specialKeys;
    public int ammo;
    public int ammoInClip;
    public int healAmmo;
    public bool hasCandle;
    public bool hasMedkit;
    public bool hasBat;
    public int gun;
    public int bossesKilled;
    public string scene;
}

/// <summary>
/// Rotation is kept as the four raw quaternion components rather than angles, and id and itemName
/// are copied straight from the Item.
/// </summary>
[Serializable]
public class ItemData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int id;
    public string itemName;
}

[Serializable]
public class EnemyData
{
    public float dirX;

    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int health;
    public int id;
}

[Serializable]
public class BossData
{
    public float dirX;

    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int health;
    public int id;
}

/// <summary>
/// ObjectLoader.LoadScene treats index as a child index under its own transform, so it must match
/// that hierarchy's order.
/// </summary>
[Serializable]
public class DoorData
{
    public int id;
    public int index;
    public bool open;
    public bool locked;
    public bool disabled;
    public bool special;
}

[Serializable]
public class DestroyableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int id;
    public int health;
}

[Serializable]
public class ThrowableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int id;
}

/// <summary>
/// index is the sibling index taken in ObjectPos.Save; on load, records with instantiated set to
/// true are not repositioned.
/// </summary>
[Serializable]
public class ObjectData
{
    public int index;

    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public bool instantiated;
}

/// <summary>
/// Root of the save file, with one list per record type plus the player snapshot; Save calls Clear
/// on every list, so none may be null.
/// </summary>
[Serializable]
public class ObjectList
{
    public List<EnemyData> enemies;
    public List<BossData> bosses;
    public List<ItemData> items;
    public List<DoorData> doors;
    public List<DestroyableData> destroyables;
    public List<ThrowableData> throwables;
    public List<ObjectData> objects;

    public PlayerData player;
}

public class GameManager : MonoBehaviour
{
    [Header("References")]
    public static GameManager control;
    public GameObject player;
    /// <summary>
    /// New resets this to -1; Save and Load copy it as is.
    /// </summary>
    public int gun = -1;

    public GameGuiManager guiManager;
    public EnvironmentLoader environmentLoader;
    public ObjectLoader objectLoader;
    public bool skipMenuAnimation = false;

    [Header("Other")]
    public UnityEvent onDie;

    [Header("Player Data")]
    public float brightness;
    public Vector3 playerPos;
    public int reputation;
    public int health;
    public int ammo;
    public int ammoInClip;
    public int healAmmo;
    public bool hasCandle;
    public bool hasMedkit;
    public bool hasBat;
    public int keys;
    public int specialKeys;
    public int bossesKilled;
    public string currentScene;
    /// <summary>
    /// Working save buffer: Save clears and refills its lists, and Load replaces the whole object
    /// with the one read from file.
    /// </summary>
    public ObjectList lists;

    [Header("Prefabs")]
    public List<GameObject> itemPrefabs;
    public List<GameObject> enemyPrefabs;
    public List<GameObject> bossPrefabs;
    public List<GameObject> destroyablePrefabs;
    public List<GameObject> throwablePrefabs;
  
    [Header("Save Data")]
    public List<Enemy> enemies;
    public List<Item> items;
    public List<Boss> bosses;
    public List<Door> doors;
    public List<Destroyable> destroyables;
    public List<ObjectPos> objects;
    public List<Throwable> throwables;

    [Header("Scene Load Data")]
    public bool loading;

    /// <summary>
    /// The first instance survives scene loads, and any later copy, such as one in a reloaded
    /// scene, destroys itself.
    /// </summary>
    void Awake()
    {
        if (control == null)
        {
            control = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Resets every player field to starting values; loading goes false so items placed in the next
    /// scene register instead of destroying themselves.
    /// </summary>
    public void New()
    {
        skipMenuAnimation = true;
        loading = false;
        bossesKilled = 0;
        reputation = 0;
        health = 100;
        keys = 0;
        specialKeys = 0;
        ammo = 0;
        ammoInClip = 0;
        healAmmo = 0;
        hasCandle = false;
        gun = -1;
        hasMedkit = false;
        hasBat = false;
        playerPos = new Vector3(0, 0, 0);
        // The scene name must match a scene in the build settings or the async load fails.
        StartCoroutine(GoToScene("LEVEL 1"));
    }

    public void Save()
    {
        // Captured so the save records which scene Load should reopen.
        currentScene = SceneManager.GetActiveScene().name;

        // ITEMS
        lists.items.Clear();
        // A destroyed Unity object compares equal to null, so its entry is removed and i is
        // stepped back; with [A, null, B], removing at i=1 shifts B into slot 1 and the loop
        // revisits it.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                // Item.Save appends its record to lists.items, which was just cleared, so each
                // live item appears once.
                items[i].Save();
            }
            else
            {
                items.Remove(items[i]);
                i--;
            }
        }
        Debug.Log("Saved Item Data");

        // ENEMIES
        lists.enemies.Clear();
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null)
            {
                enemies[i].Save();
            }
            else
            {
                enemies.Remove(enemies[i]);
                i--;
            }
        }
        Debug.Log("Saved Enemy Data");

        // BOSSES
        lists.bosses.Clear();
        for (int i = 0; i < bosses.Count; i++)
        {
            if (bosses[i] != null)
            {
                bosses[i].Save();
            }
            else
            {
                bosses.Remove(bosses[i]);
                i--;
            }
        }
        Debug.Log("Saved Boss Data");

        // DOORS
        lists.doors.Clear();
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i] != null)
            {
                doors[i].Save();
            }
            else
            {
                doors.Remove(doors[i]);
                i--;
            }
        }
        Debug.Log("Saved Door Data");

        // Throwables
        lists.throwables.Clear();
        for (int i = 0; i < throwables.Count; i++)
        {
            if (throwables[i] != null)
            {
                throwables[i].Save();
            }
            else
            {
                throwables.Remove(throwables[i]);
                i--;
            }
        }
        Debug.Log("Saved Throwable Data");

        // OTHER OBJECTS
        lists.objects.Clear();
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {   
                objects[i].Save();
            }
            else
            {
                objects.Remove(objects[i]);
                i--;
            }
        }
        Debug.Log("Saved Miscellaneous Object Data");

        // DESTROYABLES
        lists.destroyables.Clear();
        for (int i = 0; i < destroyables.Count; i++)
        {
            if (destroyables[i] != null)
            {
                destroyables[i].Save();
            }
            else
            {
                destroyables.Remove(destroyables[i]);
                i--;
            }
        }
        Debug.Log("Saved Destroyable Data");

        // PLAYER DATA
        lists.player.reputation = reputation;
        lists.player.bossesKilled = bossesKilled;
        lists.player.health = health;
        // Position comes from the live player transform rather than playerPos, so player must be
        // assigned before saving.
        lists.player.playerX = player.transform.position.x;
        lists.player.playerY = player.transform.position.y;
        lists.player.playerZ = player.transform.position.z;
        lists.player.ammo = ammo;
        lists.player.ammoInClip = ammoInClip;
        lists.player.healAmmo = healAmmo;
        lists.player.hasCandle = hasCandle;
        lists.player.hasMedkit = hasMedkit;
        lists.player.hasBat = hasBat;
        lists.player.gun = gun;
        lists.player.keys = keys;
        lists.player.scene = currentScene;
        lists.player.specialKeys = specialKeys;

        Debug.Log("Saved Player Data");

        // CREATE THE SAVE FILE
        string path = Application.persistentDataPath + "/Save.ken";

        // SAVE THE FILE
        File.WriteAllText(path, JsonUtility.ToJson(lists));

        Debug.Log("Finished Saving Data");
    }

    public void Load()
    {
        // The path must match the one Save writes to.
        if (File.Exists(Application.persistentDataPath + "/Save.ken"))
        {
            // Set before the scene load starts, so Item and ObjectLoader Start calls in the new
            // scene see it.
            loading = true;
            skipMenuAnimation = true;

            string json = File.ReadAllText(Application.persistentDataPath + "/Save.ken");

            // Replaces lists wholesale; the next Save clears and refills this object.
            ObjectList data = JsonUtility.FromJson<ObjectList>(json);
            lists = data;

            reputation = data.player.reputation;
            bossesKilled = data.player.bossesKilled;
            health = data.player.health;
            keys = data.player.keys;
            specialKeys = data.player.specialKeys;
            ammo = data.player.ammo;
            ammoInClip = data.player.ammoInClip;
            healAmmo = data.player.healAmmo;
            hasCandle = data.player.hasCandle;
            gun = data.player.gun;
            hasMedkit = data.player.hasMedkit;
            hasBat = data.player.hasBat;
            // Stored for use after the scene loads; Save itself never reads playerPos.
            playerPos = new Vector3(data.player.playerX, data.player.playerY, data.player.playerZ);

            Debug.Log("Loaded last saved game");

            StartCoroutine(GoToScene(data.player.scene));
        }
        else
        {
            // With no save file, loading falls through to a fresh game.
            New();
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Restores timeScale to 1 so a slowdown from Die or a pause does not carry into the next
    /// scene.
    /// </summary>
    public IEnumerator GoToScene(string scene)
    {
        currentScene = scene;
        skipMenuAnimation = true;
        Time.timeScale = 1.0f;

        // Load new scene
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);

        // Without a guiManager the coroutine does not wait, and the log below runs right after the
        // load starts.
        if (guiManager != null)
        {
            while (!async.isDone)
            {
                // Unity reports async progress up to 0.9 before activation, so dividing by 0.9
                // maps it to 0..1; 0.45 gives 0.5, 0.9 gives 1.0, and the clamp caps the rest.
                float progress = Mathf.Clamp01(async.progress / 0.9f);
                guiManager.UpdateProgress(progress);
                yield return null;
            }
        }

        Debug.Log("Going to scene: " + scene);
    }

    /// <summary>
    /// skipMenuAnimation is only ever set true in this file, so once any scene change has happened,
    /// scene 0 always tells the main camera's Animator to skip; that camera needs an Animator.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (level == 0)
        {
            if (skipMenuAnimation)
            {
                Camera.main.GetComponent<Animator>().SetBool("Skip", true);
            }
        }
    }

    /// <summary>
    /// Invokes onDie listeners, runs at 0.3 speed for half a real second unaffected by timeScale,
    /// then reloads the last save.
    /// </summary>
    public IEnumerator Die()
    {
        onDie.Invoke();

        Time.timeScale = 0.3f;
        yield return new WaitForSecondsRealtime(0.5f);
        Load();
    }
}
