using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar of one of the player's stats (health, stamina): the main Slider on the same object.
/// </summary>
public abstract class StatsSlider : MonoBehaviour
{
    public Slider MainSlider { get; private set; }

    /// <summary>
    /// Caches the Slider before any Start runs. Overrides should call the base method.
    /// </summary>
    protected virtual void Awake()
    {
        MainSlider = GetComponent<Slider>();
    }

    protected virtual void Start()
    {
    }
}
