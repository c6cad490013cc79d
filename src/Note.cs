/*
 * Holds a note's title, multi-line body, sprites and id, with no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class Note : MonoBehaviour
{
    public string title;
    [Multiline]
    public string body;
    public List<Sprite> sprites;
    public int id;
}
