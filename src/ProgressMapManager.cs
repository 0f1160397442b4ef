/*
 * Holds the progress map's shared state: island buttons and navigation transforms keyed by name,
 * the selected island, an info panel, and the difficulty text and its animator. Init only stores
 * the injected managers; the dictionaries start empty and SelectedIsland starts null.
 */
using System.Collections.Generic;
using Architecture;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

public class ProgressMapManager : MonoBehaviour 
{
    /// <summary>
    /// The readonly fields fix the dictionary references, but other code can still add or remove
    /// entries.
    /// </summary>
    public readonly Dictionary<string, Button> IslandDict = new Dictionary<string, Button>();
    public readonly Dictionary<string, Transform> NavigationDict = new Dictionary<string, Transform>();
    
    public InfoPanel InfoPanel;

    public readonly ReactiveProperty<string> SelectedIsland = new ReactiveProperty<string>();
    
    private GameManager gameManager;
    private UIManager uiManager;
    private ParticleSystem difficultyParticles;
    private ResourcesManager resourcesManager;
    
    private AudioSource audioSource;
    
    private List<string> mapEvents;
    private bool animationHasDone;

    /// <summary>
    /// Public read, private write: only this class can assign the difficulty text and animator.
    /// </summary>
    public Text DifficultyValueText { get; private set; }
    public Animator DifficultyValueTextAnimator { get; private set; }

    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager, ResourcesManager resourcesManager)
    {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
        this.resourcesManager = resourcesManager;
    }
}
