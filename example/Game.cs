// Console host: builds the game's scenes on the stand-in engine, runs the frame loop and turns each
// typed line into a player's action or a menu click.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Printed by Do when a line names no known command or when running the command throws.
    /// </summary>
    public const string Usage = "usage: new | continue | quit | esc | save | mainmenu | level NAME | graphics NAME | brightness V"
        + " | mouse X Y | exit [NAME] | move NAME X Y | die | wait S | look";

    /// <summary>
    /// These prefabs are made by Engine.Prefab, so they stay out of Engine.objects. As a result no
    /// scene load destroys them and their behaviours get no engine messages. Scenes hold copies of
    /// them made by Place.
    /// </summary>
    static GameObject itemPrefab, enemyPrefab, bossPrefab, destroyablePrefab, throwablePrefab;
    static PostProcessingProfile profile;
    /// <summary>
    /// Every door gets this one list of three sprites (closed, ajar, open), so all doors share it.
    /// </summary>
    static List<Sprite> doorSprites;

    public static void Main()
    {
        Start();
        string line;
        // The loop ends at end of input, or once Engine.quit is set, as Application.Quit does.
        while (!Engine.quit && (line = System.Console.ReadLine()) != null)
        {
            Do(line);
        }
    }

    /// <summary>
    /// Makes the prefabs, registers the scenes in build order and starts the main menu.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        profile = new PostProcessingProfile();
        doorSprites = new List<Sprite> { new Sprite { name = "closed" }, new Sprite { name = "ajar" }, new Sprite { name = "open" } };
        GameObject bar = Engine.Prefab("Health Bar");
        bar.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "bar" };
        itemPrefab = Prefab<Item>("Item");
        // Values set on a prefab reach every copy, because Instantiate copies public fields, so
        // each placed item is a Key.
        itemPrefab.GetComponent<Item>().itemName = "Key";
        itemPrefab.GetComponent<Item>().sprites.Add(new Sprite { name = "key" });
        enemyPrefab = Prefab<Enemy>("Enemy");
        enemyPrefab.GetComponent<Enemy>().health = 100;
        HealthBar healthBar = enemyPrefab.AddComponent<HealthBar>();
        healthBar.healthPrefab = bar;
        healthBar.healthDisplay = 100;
        healthBar.sizeMultiplier = 0.01f;
        bossPrefab = Prefab<Boss>("Boss");
        bossPrefab.GetComponent<Boss>().health = 500;
        destroyablePrefab = Prefab<Destroyable>("Crate");
        destroyablePrefab.GetComponent<Destroyable>().health = 10;
        throwablePrefab = Prefab<Throwable>("Bottle");
        // Registration order is the build index: MainMenu is 0, LEVEL 1 is 1 and LEVEL 2 is 2.
        // Each level's exit leads to the other level, and only LEVEL 1 is full.
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("LEVEL 1", () => Level("LEVEL 2", true));
        Engine.AddScene("LEVEL 2", () => Level("LEVEL 1", false));
        // Load builds scene 0 at once, and this Frame sends Start, so the menu is live before any
        // input.
        Engine.Load(0);
        Engine.Frame();
    }

    static GameObject Prefab<T>(string name) where T : Component
    {
        GameObject prefab = Engine.Prefab(name);
        prefab.AddComponent<T>();
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<Collider2D>();
        return prefab;
    }

    /// <summary>
    /// Components are added in the order given. During a scene build their Awake waits until the
    /// whole scene exists; otherwise each one wakes as soon as it is added.
    /// </summary>
    static GameObject Make(string name, float x, float y, params System.Type[] components)
    {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y, 0);
        foreach (System.Type type in components)
        {
            o.AddComponent(type);
        }
        return o;
    }

    static void Place(GameObject prefab, string name, float x, float y)
    {
        // Instantiate appends (Clone) to the name, so the name is replaced to let GameObject.Find
        // reach the copy.
        Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity).name = name;
    }

    static void Scenery()
    {
        Make("Camera", 0, 0, typeof(Camera), typeof(Animator)).tag = "MainCamera";
        GameGuiManager loading = Make("Loading Bar", 0, -4, typeof(Slider), typeof(GameGuiManager)).GetComponent<GameGuiManager>();
        loading.progressBar = loading.GetComponent<Slider>();
    }

    static void MainMenu()
    {
        Scenery();
        GameManager manager = Make("GameManager", 0, 0, typeof(GameManager)).GetComponent<GameManager>();
        manager.player = Make("Player", 0, 0, typeof(Collider2D));
        manager.player.tag = "Player";
        // Under the GameManager, the player shares its Kept and Doomed state through the parent
        // chain, and it moves when the manager moves.
        manager.player.transform.SetParent(manager.transform);
        // There is one prefab per list, so 0 is the only id that EnvironmentLoader can look up.
        manager.itemPrefabs.Add(itemPrefab);
        manager.enemyPrefabs.Add(enemyPrefab);
        manager.bossPrefabs.Add(bossPrefab);
        manager.destroyablePrefabs.Add(destroyablePrefab);
        manager.throwablePrefabs.Add(throwablePrefab);
        MusicManager music = Make("Music", 0, 0, typeof(AudioSource), typeof(MusicManager)).GetComponent<MusicManager>();
        // Lengths are seconds of real time, as AudioSource.isPlaying counts them. At 0.02 s a
        // frame, Track 1 plays for 150 frames.
        music.tracks.Add(new AudioClip { name = "Track 1", length = 3 });
        music.tracks.Add(new AudioClip { name = "Track 2", length = 4 });
        GraphicsMenuManager graphics = Make("Graphics Menu", 3, 0, typeof(GraphicsMenuManager)).GetComponent<GraphicsMenuManager>();
        graphics.profile = profile;
        for (int i = 0; i < 3; i++)
        {
            graphics.text.Add(Make("Label " + i, 3, i, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }
        Make("Brightness", 3, 3, typeof(Slider));
        Make("Pointer", 0, 0, typeof(MousePos)).GetComponent<MousePos>().multiplier = 1;
    }

    /// <summary>
    /// A level: the full one has a second door, a second item, a boss, a destroyable and a throwable.
    /// </summary>
    static void Level(string next, bool full)
    {
        Scenery();
        // Door.Save stores each door's sibling index under this loader. In the full level Door A
        // is 0, Door B is 1 and the note is 2; otherwise the note is 1.
        Transform loader = Make("Object Loader", 0, 0, typeof(ObjectLoader)).transform;
        Door(loader, "Door A", -2).open = true;
        if (full)
        {
            Door(loader, "Door B", -4).locked = true;
        }
        Make("Note", 1, 1, typeof(Note), typeof(ObjectPos)).transform.SetParent(loader);
        Make("Environment Loader", 0, 0, typeof(EnvironmentLoader));
        Place(itemPrefab, "Item 1", 2, 0);
        Place(enemyPrefab, "Enemy", 5, 0);
        if (full)
        {
            Place(itemPrefab, "Item 2", 3, 0);
            Place(bossPrefab, "Boss", 8, 0);
            Place(destroyablePrefab, "Crate", 4, 1);
            Place(throwablePrefab, "Bottle", 6, 1);
        }
        Make("Exit", 10, 0, typeof(NextLevel)).GetComponent<NextLevel>().level = next;
        PauseMenuManager pause = Make("Pause Menu Manager", 0, 0, typeof(PauseMenuManager)).GetComponent<PauseMenuManager>();
        pause.PauseMenu = Make("Pause Menu", 0, 0);
        pause.PauseMenu.SetActive(false);
        // For i from 0 to 4 this makes HUD 0 to HUD 4, and i = 5 makes Note View, the only one
        // that starts inactive.
        for (int i = 0; i < 6; i++)
        {
            pause.disableOnPause.Add(Make(i < 5 ? "HUD " + i : "Note View", 0, 0));
        }
        pause.disableOnPause[5].SetActive(false);
    }

    static Door Door(Transform loader, string name, float x)
    {
        Door door = Make(name, x, 0, typeof(Door), typeof(SpriteRenderer), typeof(Collider2D)).GetComponent<Door>();
        door.transform.SetParent(loader);
        door.dark = Make(name + " Dark", x, 0);
        door.dark.transform.SetParent(door.transform);
        door.sprites = doorSprites;
        // This is set before the caller sets the door's flags, so every door starts on the closed
        // sprite.
        door.GetComponent<SpriteRenderer>().sprite = doorSprites[0];
        return door;
    }

    /// <summary>
    /// Runs one typed command, then a second's worth of frames; a bad line prints the usage.
    /// </summary>
    public static void Do(string line)
    {
        // rest rejoins every word after the first, so "level LEVEL 2" gives "LEVEL 2". An empty
        // line matches no case.
        string[] words = line.Trim().Split(' ');
        string rest = string.Join(" ", words.Skip(1));
        PauseMenuManager pause = PauseMenuManager.pauseMenuManager;
        // This is null when no active object has a GraphicsMenuManager, and the graphics and
        // brightness commands then throw.
        GraphicsMenuManager graphics = Object.FindObjectOfType<GraphicsMenuManager>();
        // Any exception from the calls below, such as a missing word, a bad number or a null
        // object, prints the usage and skips the frame run.
        try
        {
            switch (words[0])
            {
                case "new": GameManager.control.New(); break;
                case "continue": GameManager.control.Load(); break;
                case "quit": GameManager.control.Quit(); break;
                // The press lasts only through the next frame, which the Run after the switch
                // supplies.
                case "esc": Engine.Press("Cancel"); break;
                case "save": Here(pause).Save(); break;
                case "mainmenu": Here(pause).MainMenu(); break;
                case "level": Here(pause).GoToScene(rest); break;
                case "graphics": graphics.ChangeValue(rest); break;
                case "brightness":
                    Slider slider = GameObject.Find("Brightness").GetComponent<Slider>();
                    slider.value = Number(words[1]);
                    graphics.ChangeBrightness(slider);
                    break;
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); break;
                // Sends OnTriggerEnter2D to the Exit's behaviours with the named object's
                // collider, or the player's collider when no name is given.
                case "exit": Engine.Trigger(GameObject.Find("Exit"), GameObject.Find(words.Length > 1 ? rest : "Player").GetComponent<Collider2D>()); break;
                // The name is every word between the command and the last two, so "move Item 1 3
                // 0" moves Item 1 to (3, 0).
                case "move": GameObject.Find(string.Join(" ", words[1..^2])).transform.position = new Vector3(Number(words[^2]), Number(words[^1]), 0); break;
                case "die": GameManager.control.StartCoroutine(GameManager.control.Die()); break;
                // The extra second after the switch still follows, so "wait 2" advances 3 seconds,
                // which is 150 frames.
                case "wait": Engine.Run(Number(words[1])); break;
                case "look": Look(); break;
                default: throw new System.ArgumentException();
            }
        }
        catch (System.Exception)
        {
            System.Console.WriteLine(Usage);
            return;
        }
        // At the 0.02 s step this is 50 frames.
        Engine.Run(1);
    }

    /// <summary>
    /// An Object counts as false when it is null or destroyed, so a stale pause manager throws here
    /// and the usage is printed.
    /// </summary>
    static T Here<T>(T o) where T : Object => o ? o : throw new System.ArgumentException();

    /// <summary>
    /// Invariant culture is used so that 0.5 parses the same in any locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Look()
    {
        foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
        {
            string shows = o.name + " " + o.transform.position;
            foreach (Component c in o.GetComponents<Component>())
            {
                // Arms are tried in order and the first match wins; a SpriteRenderer without a
                // sprite adds nothing.
                shows += c switch
                {
                    Door d => $" open={d.open} locked={d.locked} disabled={d.disabled} special={d.special}",
                    SpriteRenderer r when r.sprite != null => $" sprite={r.sprite.name} layer={r.sortingLayerName} width={r.size.x:0.##}",
                    Collider2D collider => $" collider={collider.enabled}",
                    Enemy e => $" health={e.health} dirX={e.dirX}",
                    Boss b => $" health={b.health} dirX={b.dirX}",
                    Destroyable d => $" health={d.health}",
                    HealthBar h => $" healthDisplay={h.healthDisplay}",
                    TextMeshProUGUI t => $" \"{t.text}\"",
                    _ => ""
                };
            }
            System.Console.WriteLine(shows);
        }
        AudioSource music = MusicManager.music ? MusicManager.music.GetComponent<AudioSource>() : null;
        System.Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, ambient light {RenderSettings.ambientLight}, track "
            + (music != null && music.isPlaying ? music.clip.name : "none") + ", paused " + (PauseMenuManager.pauseMenuManager && PauseMenuManager.pauseMenuManager.IsPaused)
            + ", timeScale " + Time.timeScale);
    }
}
