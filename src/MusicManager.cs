/*
 * Persistent singleton that plays random tracks one after another. ChooseSong picks and plays a
 * clip, and Song waits for that clip's length in real time before calling ChooseSong again,
 * without end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{   
    public static MusicManager music;

    private AudioSource audioSource;
    public List<AudioClip> tracks = new List<AudioClip>();

    void Awake()
    {
        // A duplicate destroys itself and returns before looking up an AudioSource.
        if (music == null)
        {
            music = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (music != this)
        {
            Destroy(gameObject);
            return;
        }

        audioSource = gameObject.GetComponent<AudioSource>();
        
        
    }

    void Start()
    {
        // With no tracks, nothing plays and the loop never starts.
        if (tracks.Count > 0)
        {
            ChooseSong();
        }
    }

    void Update()
    {
        
    }

    void ChooseSong()
    {
        //pick a random track
        audioSource.clip = tracks[Random.Range(0, tracks.Count)];

        //play track
        audioSource.Play();

        //prepare next track
        StartCoroutine(Song());
    }

    /// <summary>
    /// The real-time wait keeps timeScale changes from stretching it; since Random.Range picks from
    /// the full list, the same track can repeat.
    /// </summary>
    IEnumerator Song()
    {
        //the amount of time this song lasts
        yield return new WaitForSecondsRealtime(audioSource.clip.length);

        ChooseSong();
    }
}
