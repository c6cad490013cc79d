/*
 * Each test drives the game the way a player would, by typing commands through Game.Do and
 * stepping frames or time with Engine, then checks scenes, saves, menus and singletons. xUnit
 * builds a new instance per test, so the constructor gives every test a fresh save directory and a
 * fresh game start. All tests share the static GameManager.control, the active scene and
 * Time.timeScale, which is why test parallelization is turned off for the assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, each typed into the example's host as a player would.
/// </summary>
public class JobTests
{
    public JobTests()
    {
        // A new random directory under the temp path for each test, set before Game.Start, so a
        // Save.ken written by one test is not there for the next; the continue test depends on
        // starting with no save.
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        Game.Start();
    }

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Unity's GameObject.Find returns null when nothing active has that name, which the
    /// Assert.Null checks below depend on.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name);

    [Fact]
    public void NewGameResetsProgressAndShowsTheLoad()
    {
        // Nonzero values, so the reset to (0, 100, 0, 0) checked at the end is visible.
        GameManager.control.keys = 3;
        GameManager.control.health = 5;
        GameManager.control.reputation = 7;
        GameManager.control.ammoInClip = 6;
        Slider bar = Find("Loading Bar").GetComponent<Slider>();
        List<float> shown = new List<float>();
        GameManager.control.New();
        // Samples the bar before each of at most 10 frames while the menu scene is still active;
        // the check below needs at least one sample strictly between 0 and 1, so loading must take
        // more than one frame.
        for (int i = 0; i < 10 && Scene == "MainMenu"; i++)
        {
            shown.Add(bar.value);
            Engine.Frame();
        }
        Assert.Equal("LEVEL 1", Scene);
        Assert.Contains(shown, v => v > 0 && v < 1);
        Assert.Equal(1, bar.value);
        Assert.Equal((0, 100, 0, 0), (GameManager.control.keys, GameManager.control.health, GameManager.control.reputation, GameManager.control.ammoInClip));
    }

    [Fact]
    public void SaveWritesTheSceneAndDropsDestroyedObjects()
    {
        Game.Do("new");
        // Destroyed before saving, so the save and GameManager.control.items each keep only one
        // item.
        Object.Destroy(Find("Item 1"));
        Game.Do("move Player 3 4");
        // Pausing first checks that saving leaves the game unpaused with timeScale back at 1.
        Game.Do("esc");
        Game.Do("save");
        ObjectList saved = JsonUtility.FromJson<ObjectList>(File.ReadAllText(Application.persistentDataPath + "/Save.ken"));
        Assert.Equal(3, saved.items.Single().posX);
        Assert.Single(GameManager.control.items);
        Assert.Equal((1, 1, 2, 1, 1, 1), (saved.enemies.Count, saved.bosses.Count, saved.doors.Count, saved.objects.Count, saved.destroyables.Count, saved.throwables.Count));
        Assert.Equal((3f, 4f, 100, "LEVEL 1"), (saved.player.playerX, saved.player.playerY, saved.player.health, saved.player.scene));
        Assert.False(PauseMenuManager.pauseMenuManager.IsPaused);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ContinueRestoresTheSavedGameOrStartsANewOne()
    {
        // With no save in the fresh directory, continue gives a new LEVEL 1 that still has its own
        // Item 1.
        Game.Do("continue");
        Assert.Equal("LEVEL 1", Scene);
        Assert.NotNull(Find("Item 1"));

        Enemy enemy = Find("Enemy").GetComponent<Enemy>();
        enemy.health = 40;
        enemy.dirX = -1;
        Find("Door B").GetComponent<Door>().locked = false;
        Game.Do("move Note 2 3");
        Game.Do("move Crate 7 7");
        Game.Do("save");
        // Moved after the save, so finding the Note at (2, 3) later proves it came from the save.
        Game.Do("move Note 0 0");
        // Exit leaves LEVEL 1 for LEVEL 2, so the next continue has to load LEVEL 1 again.
        Game.Do("exit");
        Game.Do("continue");

        Assert.Equal("LEVEL 1", Scene);
        Door open = Find("Door A").GetComponent<Door>();
        SpriteRenderer look = open.GetComponent<SpriteRenderer>();
        // A door restored as open has its dark overlay hidden, its collider off, and an "open"
        // sprite on the Background layer.
        Assert.False(open.dark.activeInHierarchy || open.GetComponent<Collider2D>().enabled);
        Assert.Equal(("Background", "open"), (look.sortingLayerName, look.sprite.name));
        Assert.False(Find("Door B").GetComponent<Door>().locked);
        Assert.Equal(new Vector3(2, 3, 0), Find("Note").transform.position);
        // The scene's own Item 1 and Enemy are gone; saved objects come back as "(Clone)" copies,
        // giving two items in all.
        Assert.Null(Find("Item 1"));
        Assert.Null(Find("Enemy"));
        Assert.Equal(2, Engine.objects.Count(o => o.GetComponent<Item>() != null));
        Enemy restored = Find("Enemy(Clone)").GetComponent<Enemy>();
        Assert.Equal((40, -1f), (restored.health, restored.dirX));
        // The boss was not changed, so its restored health is 500.
        Assert.Equal(500, Find("Boss(Clone)").GetComponent<Boss>().health);
        Assert.Equal(new Vector3(7, 7, 0), Find("Crate(Clone)").transform.position);
        Assert.NotNull(Find("Bottle(Clone)"));

        // A later load through exit is not restored from the save, so the scene's own Item 1 and
        // Enemy are back.
        Game.Do("exit");
        Assert.NotNull(Find("Item 1"));
        Assert.NotNull(Find("Enemy"));
    }

    [Fact]
    public void DeathSlowsTimeThenContinuesFromTheSave()
    {
        // Saving in LEVEL 1 and then exiting to LEVEL 2 makes the return to the save on death
        // visible.
        Game.Do("new");
        Game.Do("save");
        Game.Do("exit");
        int died = 0;
        GameManager.control.onDie.AddListener(() => died++);
        GameManager.control.StartCoroutine(GameManager.control.Die());
        // StartCoroutine runs Die up to its first yield at once, so onDie has fired once and time
        // is already slowed to 0.3.
        Assert.Equal((1, 0.3f), (died, Time.timeScale));
        // After 0.4 the scene is still LEVEL 2; after 0.3 more, LEVEL 1 is loaded and timeScale is
        // 1 again.
        Engine.Run(0.4f);
        Assert.Equal("LEVEL 2", Scene);
        Engine.Run(0.3f);
        Assert.Equal(("LEVEL 1", 1f), (Scene, Time.timeScale));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Game.Do("quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void OnlyThePlayerTakesTheLevelExit()
    {
        Game.Do("new");
        // An Enemy reaching the exit leaves the scene as it is.
        Game.Do("exit Enemy");
        Assert.Equal("LEVEL 1", Scene);
        Game.Do("exit");
        Assert.Equal("LEVEL 2", Scene);
    }

    [Fact]
    public void PauseMenuButtonsLoadScenesAndTheMenuSkipsItsIntro()
    {
        // Skip is false on the first start and becomes true once the menu is reached from the
        // pause menu.
        Assert.False(Camera.main.GetComponent<Animator>().GetBool("Skip"));
        Game.Do("new");
        Game.Do("level LEVEL 2");
        Assert.Equal("LEVEL 2", Scene);
        Game.Do("esc");
        // Locking and hiding the cursor checks that going to the main menu frees it and sets
        // timeScale back from 0.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        Game.Do("mainmenu");
        Assert.Equal(("MainMenu", 1f, CursorLockMode.None, true), (Scene, Time.timeScale, Cursor.lockState, Cursor.visible));
        Assert.True(Camera.main.GetComponent<Animator>().GetBool("Skip"));
    }

    [Fact]
    public void CancelPausesAndUnpausesKeepingAnOpenNote()
    {
        Game.Do("new");
        PauseMenuManager pause = PauseMenuManager.pauseMenuManager;
        GameObject hud = Find("HUD 0");
        // Element 5 of disableOnPause stands as the note in this test.
        GameObject note = pause.disableOnPause[5];
        Game.Do("esc");
        Assert.True(pause.IsPaused && pause.PauseMenu.activeInHierarchy);
        Assert.False(hud.activeInHierarchy);
        Assert.Equal(0, Time.timeScale);
        Game.Do("esc");
        Assert.True(hud.activeInHierarchy);
        Assert.False(note.activeInHierarchy || pause.PauseMenu.activeInHierarchy);
        Assert.Equal(1, Time.timeScale);

        // With a note open, pausing and unpausing keeps the note shown and time stopped at 0.
        note.SetActive(true);
        Game.Do("esc");
        Game.Do("esc");
        Assert.False(pause.IsPaused);
        Assert.True(note.activeInHierarchy);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void GraphicsMenuTogglesEffectsAndSetsBrightness()
    {
        GraphicsMenuManager graphics = Object.FindObjectOfType<GraphicsMenuManager>();
        Game.Do("graphics Dithering");
        Game.Do("graphics Vignette");
        Game.Do("graphics Bloom");
        // A second Bloom toggle turns it off again, so each command flips its effect.
        Game.Do("graphics Bloom");
        Assert.Equal((true, true, false), (graphics.profile.dithering.enabled, graphics.profile.vignette.enabled, graphics.profile.bloom.enabled));
        Assert.Equal(new[] { "DITHERING: True", "VIGNETTE: True", "BLOOM: False" }, graphics.text.Select(t => t.text));
        // An effect name with no entry changes no label.
        Game.Do("graphics Contrast");
        Assert.Equal(new[] { "DITHERING: True", "VIGNETTE: True", "BLOOM: False" }, graphics.text.Select(t => t.text));
        // Brightness b sets ambient light to the grey (b, b, b), here 0.5.
        Game.Do("brightness 0.5");
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), RenderSettings.ambientLight);
    }

    [Fact]
    public void HealthBarSitsAboveItsObjectAndFollowsHealth()
    {
        Game.Do("new");
        HealthBar health = Find("Enemy").GetComponent<HealthBar>();
        Transform bar = health.transform.GetChild(0);
        Assert.Equal(new Vector3(5, 2, 0), bar.position);
        // One frame after health is set to 50, the bar width is 0.5, checked to 3 decimals.
        health.healthDisplay = 50;
        Engine.Frame();
        Assert.Equal(0.5f, bar.GetComponent<SpriteRenderer>().size.x, 3);
    }

    [Fact]
    public void MusicPlaysATrackAndAnotherWhenItEnds()
    {
        AudioSource source = MusicManager.music.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        // After 5 seconds a track is playing, whether the first one or a later one.
        Engine.Run(5);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void PointerFollowsTheMouseThroughTheCamera()
    {
        // Mouse (700, 450) maps through the camera to world (5, 2.5) with z 1; x and y are rounded
        // to 3 decimals to absorb float error.
        Game.Do("mouse 700 450");
        Vector3 at = Find("Pointer").transform.position;
        Assert.Equal((5f, 2.5f, 1f), (System.MathF.Round(at.x, 3), System.MathF.Round(at.y, 3), at.z));
    }

    [Fact]
    public void OneGameManagerAndMusicManagerOutliveSceneLoads()
    {
        GameManager manager = GameManager.control;
        MusicManager music = MusicManager.music;
        // Two scene loads, after which the same single GameManager and MusicManager remain and
        // manager.player points at the current scene's Player.
        Game.Do("new");
        Game.Do("mainmenu");
        Assert.Same(manager, GameManager.control);
        Assert.Same(music, MusicManager.music);
        Assert.Single(Engine.objects, o => o.GetComponent<GameManager>() != null);
        Assert.Single(Engine.objects, o => o.GetComponent<MusicManager>() != null);
        Assert.Same(manager.player, Find("Player"));
    }
}
