/*
 * Keeps the player's input rebindings in PlayerPrefs as JSON, loading them when enabled and saving
 * them when disabled.
 */
using Zenject;
using UnityEngine;
using UnityEngine.InputSystem;

public class RebindSaveLoad : MonoBehaviour
{
    [Inject] private Architecture.GameManager gameManager;

    public void OnEnable()
    {
        var rebinds = PlayerPrefs.GetString("rebinds");
        // A missing key reads as empty, so nothing is loaded on first run.
        if (!string.IsNullOrEmpty(rebinds))
            gameManager.PlayerInput.LoadBindingOverridesFromJson(rebinds);
    }

    public void OnDisable()
    {
        var rebinds = gameManager.PlayerInput.SaveBindingOverridesAsJson();
        PlayerPrefs.SetString("rebinds", rebinds);
    }
}
