using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading bar that GameManager.GoToScene feeds while a scene loads.
/// </summary>
public class GameGuiManager : MonoBehaviour
{
    public Slider progressBar;

    void Start()
    {
        // Registers itself each scene, since the manager outlives scene loads.
        GameManager.control.guiManager = this;
    }

    public void UpdateProgress(float progress)
    {
        progressBar.value = progress;
    }
}
