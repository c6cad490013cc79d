/*
 * Places the object at the main camera's world point for the mouse position, with both screen
 * coordinates scaled by multiplier and a depth of 1.
 */
using UnityEngine;

public class MousePos : MonoBehaviour
{
    public float multiplier;

    void Start()
    {
        
    }

    void Update()
    {
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x * multiplier, Input.mousePosition.y * multiplier, 1));
    }
}
