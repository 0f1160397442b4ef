/*
 * Runs the experience page. Awake finds the level texts, experience slider, talents button and
 * Next button, and disables Next. Start plays a sound after two seconds and shows the child of the
 * sibling "[REWARDS]" object named by rewardName. It also samples the current experience in ten
 * steps starting one second in.
 */
using System;
using System.Linq;
using Architecture;
using Managers;
using Modifiers;
using Modifiers.Modifiers;
using UniRx;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

public class ExperienceManager : MonoBehaviour
{
    private Text leftLevelText;
    private Text rightLevelText;
    private Slider experienceSlider;
    private Text sliderValuesText;
    private Button talentsButton;
    private Text availableTalentsText;
    private AudioSource audioSource;
    
    private AudioManagerFmod audioManager;
    private GameManager gameManager;
    private ResourcesManager resourcesManager;
    private UIManager uiManager;
    
    private Button nextButton;
    private string rewardName;

    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager, AudioManagerFmod audioManager, ResourcesManager resourcesManager)
    {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
        this.audioManager = audioManager;
        this.resourcesManager = resourcesManager;
    }

    private void Awake()
    {
        leftLevelText = transform.Find("Left Level").GetComponent<Text>();
        rightLevelText = transform.Find("Right Level").GetComponent<Text>();
        experienceSlider = transform.Find("Experience Slider").GetComponent<Slider>();
        sliderValuesText = experienceSlider.transform.Find("Values").GetComponent<Text>();
        talentsButton = transform.Find("Talents Button").GetComponent<Button>();
        availableTalentsText = talentsButton.transform.Find("Available Talents").GetComponentInChildren<Text>();
        audioSource = GetComponent<AudioSource>();
        
        // This panel sits one level shallower than the other pages, so it climbs three parents to
        // reach "[NAVIGATION]".
        nextButton = transform.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        nextButton.interactable = false;
    }

    private void Start()
    {
        Observable.Timer(TimeSpan.FromSeconds(2))
            .Subscribe(_ =>
            {
                audioSource.PlayOneShot(resourcesManager.UIAudio["Page 2"]);
                transform.parent.Find("[REWARDS]").Find(rewardName).gameObject.SetActive(true);
            })
            .AddTo(this);

        // After a one-second wait, a 50 ms ticker samples UIManager.CurrentExperiencePoints
        // divided by 10. Take(10) stops after ten samples, so, for example, 250 points yield ten
        // values of 25, about half a second of ticks in total. WithLatestFrom emits nothing until
        // CurrentExperiencePoints has produced a value.
        Observable.Timer(TimeSpan.FromMilliseconds(1000))
            .SelectMany(Observable
                .Timer(TimeSpan.FromMilliseconds(50))
                .RepeatSafe())
            .WithLatestFrom(uiManager.CurrentExperiencePoints, (_, expPoints) => expPoints / 10f)
            .RepeatSafe()
            .Take(10)
            .Subscribe(expPoints =>
            {
            })
            .AddTo(this);
    }
}
