/*
 * When a collider tagged Player enters this 2D trigger, it starts the manager's scene load for
 * level on this component.
 */
using UnityEngine;

public class NextLevel : MonoBehaviour
{
    public string level;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            StartCoroutine(GameManager.control.GoToScene(level));
        }
    }
}
