/*
 * Drives every registered RandomSpriteAnimation by calling its Tick from this single Update. The
 * manager is a lazily created singleton kept across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

/// This script updates all animated objects without need to have per frame update in each script
public class RandomSpriteAnimationManager : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Keyed by the component itself. RandomSpriteAnimation adds its entry in OnEnable and removes
    /// it in OnDisable unless it is outer-initialised.
    /// </summary>
    public Dictionary<object, RandomSpriteAnimation> AnimatedSprites = new Dictionary<object, RandomSpriteAnimation>();

    #endregion

    #region Singleton

    private static RandomSpriteAnimationManager instance;
    /// <summary>
    /// The first access creates its own GameObject and marks it DontDestroyOnLoad. A manager placed
    /// in a scene is not used, since instance is only set here.
    /// </summary>
    public static RandomSpriteAnimationManager Instance { get { if (instance == null) { var singleton = new GameObject("RandomSpriteAnimationManager"); DontDestroyOnLoad(singleton); instance = singleton.AddComponent<RandomSpriteAnimationManager>(); } return instance; } }

    #endregion
    #region MonoBehaviour Events

    private void Update()
    {
        foreach (var value in AnimatedSprites.Values)
        {
            value.Tick();
        }
    }

    #endregion
}
