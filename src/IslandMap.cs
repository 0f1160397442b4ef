/*
 * Map node for one island. Awake collects its child widgets by name: progress slider, win and
 * access lines, cross and lock markers, and an event container. SetMapEvent spawns an event prefab
 * under that container and records its kind as a MapEventStorage value. The ResourcesManager it
 * needs is injected by Zenject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class IslandMap : MonoBehaviour
{
    public Button IslandButton { get; private set; }
    public Image SelectedImage { get; private set; }
    public Transform SliderPanel { get; private set; }
    public Slider ProgressSlider { get; private set; }
    public Animator SliderAnimator;
    public ParticleSystem ProgressParticles;
    public MapEventStorage MapEvent;
    public Transform WinLineGray { get; private set; }
    public Transform WinLineRed { get; private set; }
    public Transform AccessLineGray { get; private set; }
    public Transform AccessLineRed { get; private set; }
    public InfoObjectMap Cross { get; private set; }
    public InfoObjectMap Lock { get; private set; }

    private Transform eventContainer;
    private Managers.ResourcesManager resourcesManager;


    [Inject]
    private void Init(Managers.ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;

    }


    /// <summary>
    /// Lookups that use ?. are optional and stay null if the child is missing. "Selected Image" and
    /// "Progress Particles" are required, because GetComponent on a null Find result throws.
    /// </summary>
    private void Awake()
    {
        IslandButton = GetComponent<Button>();
        SelectedImage = transform.Find("Selected Image").GetComponent<Image>();
        SliderPanel = transform.Find("Slider Panel");
        ProgressSlider = SliderPanel?.GetComponentInChildren<Slider>();
        // The serialized SliderAnimator and ProgressParticles values are replaced here by whatever
        // the lookups find.
        SliderAnimator = SliderPanel?.GetComponent<Animator>();
        ProgressParticles = transform.Find("Progress Particles").GetComponent<ParticleSystem>();
        WinLineGray = transform.Find("Win Lines")?.Find("Gray Line");
        WinLineRed = transform.Find("Win Lines")?.Find("Red Line");
        AccessLineGray = transform.Find("Access Lines")?.Find("Gray Line");
        AccessLineRed = transform.Find("Access Lines")?.Find("Red Line");
        Cross = transform.Find("Cross")?.GetComponent<InfoObjectMap>();
        Lock = transform.Find("Lock")?.GetComponent<InfoObjectMap>();
        eventContainer = transform.Find("Event Container");

    }

    /// <summary>
    /// name serves both as the MapEvents key, which must exist or the dictionary lookup throws, and
    /// as the enum name to parse.
    /// </summary>
    public void SetMapEvent(string name)
    {
        var newEvent = Instantiate(resourcesManager.MapEvents[name], eventContainer);
        // If name is not a MapEventStorage member, TryParse returns false and MapEvent gets the
        // enum's default value.
        Enum.TryParse(name, out MapEventStorage result);
        MapEvent = result;
    }
}
