/*
 * Toggles three post-processing effects on a shared profile and mirrors their states in three
 * labels, and sets the scene's ambient light from a slider. Start writes the initial labels, and
 * ChangeValue flips one effect by name and refreshes its label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using TMPro;

public class GraphicsMenuManager : MonoBehaviour
{
    public PostProcessingProfile profile;
    /// <summary>
    /// Indices are fixed as 0 dithering, 1 vignette and 2 bloom, so the list needs at least three
    /// entries.
    /// </summary>
    public List<TextMeshProUGUI> text = new List<TextMeshProUGUI>();

    void Start()
    {
        text[0].text = "DITHERING: " + profile.dithering.enabled;
        text[1].text = "VIGNETTE: " + profile.vignette.enabled;
        text[2].text = "BLOOM: " + profile.bloom.enabled;
    }
    
    /// <summary>
    /// Names are case-sensitive; any other string changes nothing.
    /// </summary>
    public void ChangeValue(string graphic) {
        if (graphic == "Dithering") {
            profile.dithering.enabled = !profile.dithering.enabled;
            text[0].text = "DITHERING: " + profile.dithering.enabled;
        } else if (graphic == "Vignette") {
            profile.vignette.enabled = !profile.vignette.enabled;
            text[1].text = "VIGNETTE: " + profile.vignette.enabled;
        } else if (graphic == "Bloom") {
            profile.bloom.enabled = !profile.bloom.enabled;
            text[2].text = "BLOOM: " + profile.bloom.enabled;
        }
    }

    public void ChangeBrightness(Slider slider) {
        // Ambient colour becomes a grey of the slider value, so 0.5 gives (0.5, 0.5, 0.5).
        RenderSettings.ambientIntensity = 0f;
        RenderSettings.ambientLight = new Color(slider.value, slider.value, slider.value);
        Debug.Log("Set ambient intensity to " + slider.value);
    }
}
