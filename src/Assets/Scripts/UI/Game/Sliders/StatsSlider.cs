using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Полоса характеристики игрока (здоровье, выносливость): основной Slider на том же объекте.
/// </summary>
public abstract class StatsSlider : MonoBehaviour
{
    public Slider MainSlider { get; private set; }

    protected virtual void Awake()
    {
        MainSlider = GetComponent<Slider>();
    }

    protected virtual void Start()
    {
    }
}
