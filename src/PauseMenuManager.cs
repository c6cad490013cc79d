using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the pause menu and remembers whether a note was showing when paused.
/// </summary>
public class PauseMenuManager : MonoBehaviour
{
    public static PauseMenuManager pauseMenuManager; // a reference to itself
    private float PauseDelay; // checks when selected, so we don't open and close it immediately
    public GameObject PauseMenu; // the pause menu object
    public bool IsPaused = false; // is this game paused?
    private bool noteOpen = false;

    public List<GameObject> disableOnPause = new List<GameObject>(); // a list of objects to disable when paused 


    void Awake() // runs when the game launches
    {
        pauseMenuManager = this; // set reference to itself
        PauseDelay = Time.time; // updates the delay
    }

    public void Pause() // opens the pause menu
    {
        PauseMenu.SetActive(true); // enable the pause menu ui

        // Slot 5 of disableOnPause is the note view, so the list needs at least six entries.
        if (disableOnPause[5].activeInHierarchy)
        {
            noteOpen = true;
            Debug.Log("Paused While Note is Open");
        }

        for (int i = 0; i < disableOnPause.Count; i++) 
        {
            disableOnPause[i].SetActive(false); // loop through the game objects to disable when paused
        }

        Debug.Log("Player has paused the game"); // debug log

        IsPaused = true; // game is paused
        Time.timeScale = 0f; // freeze time
    }

    public void UnPause() // closes the pause menu
    {
        Time.timeScale = 1f; // unfreeze time
        IsPaused = false; // game is no longer paused
        PauseMenu.SetActive(false); // close the pause menu ui

        // With no note open everything is re-enabled and the note view is hidden again; otherwise
        // the note stays up and time stays frozen.
        if (!noteOpen)
        {
            for (int i = 0; i < disableOnPause.Count; i++)
            {
                disableOnPause[i].SetActive(true); // loop through the game objects to enable them again
            }
            disableOnPause[5].SetActive(false);
        }
        else
        {
            Debug.Log("UnPaused While Note is Open");
            disableOnPause[5].SetActive(true);
            // Time stays frozen while the note is read after unpausing.
            Time.timeScale = 0f;
        }

        noteOpen = false;

        Debug.Log("Player has unpaused the game"); // debug log
    }

    public void MainMenu() // goes back to the menu
    {
        Time.timeScale = 1f; // make sure that time is no longer frozen
        Cursor.lockState = CursorLockMode.None; // unlock the mouse from the game
        Cursor.visible = true; // make the mouse visible again

        StartCoroutine(GameManager.control.GoToScene("MainMenu")); // go to the main menu
    }

    void Update()
    {
        if (!IsPaused) // game not paused
        {
            // A 0.01 second gap after the last toggle keeps one press from pausing right after an
            // unpause.
            if (Input.GetButtonDown("Cancel") && Time.time > (PauseDelay + 0.01f)) // checks to see if player cancelled, and can pause
            {
                PauseDelay = Time.time;
                Pause();
            }
        }
        else if (IsPaused)
        {
            if (Input.GetButtonDown("Cancel")) //checks to see if player cancelled, and can unpause
            {
                PauseDelay = Time.time;
                UnPause();
            }
        }
    }

    public void Save() // saves the game
    {
        Debug.Log("Started save from Pause Menu.");
        GameManager.control.Save(); // saves the game
        // Saving also closes the menu and restores the time scale.
        UnPause(); // unpauses the game
    }

    public void GoToScene(string scene) // goes to a scene
    {
        StartCoroutine(GameManager.control.GoToScene(scene));
    }
}
