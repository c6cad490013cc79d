/*
 * Spawns a bar sprite offset above the object, parents it, and each frame sets its width to
 * healthDisplay times sizeMultiplier, so 50 × 0.02 gives 1 unit.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public float healthDisplay;
    
    public GameObject healthPrefab;
    public float sizeMultiplier = 1f;
    public Vector3 offset = new Vector3(0f, 2f, 0f);
    private GameObject bar;
    private SpriteRenderer sprite;

    void Awake()
    {
        bar = Instantiate(healthPrefab, transform.position + offset, Quaternion.identity);
        sprite = bar.GetComponent<SpriteRenderer>();
        bar.transform.SetParent(transform);
    }

    void Update()
    {
        Vector3 size = sprite.size;
        size.x = healthDisplay * sizeMultiplier;

        sprite.size = size;
    }
}
