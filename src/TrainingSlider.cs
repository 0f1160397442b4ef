/*
 * Training progress slider that reacts whenever its value reaches the maximum. It turns green and
 * plays the "Training Slider" animation, then plays a UI click sound half a second later. Reset
 * zeroes the value, restores a white fill and hides the object; Awake calls it, so the slider
 * starts hidden.
 */
using DG.Tweening;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TrainingSlider : MonoBehaviour
{
    public Slider MainSlider { get; private set; }

    private Animator animator;
    private AudioSource audioSource;
    private ResourcesManager resourcesManager;

    private Image fillImage;

    [Inject]
    private void Init(ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;
    }

    private void Awake()
    {
        MainSlider = GetComponent<Slider>();
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();

        fillImage = transform.Find("Fill Area").Find("Fill").GetComponent<Image>();

        Reset();
    }

    private void Start()
    {
        // The same filtered stream is subscribed twice below, once for the color and animation and
        // once, delayed by 500 ms, for the sound.
        var maxReachedEvent = MainSlider.ObserveEveryValueChanged(x => x.value).Where(x => x >= MainSlider.maxValue);
        maxReachedEvent.Subscribe(_ =>
        {
            fillImage.color = ColorStorage.UI.GreenTrainingSlider;
            animator.Play(Animator.StringToHash("Training Slider"));
        }).AddTo(this);

        maxReachedEvent.Delay(System.TimeSpan.FromMilliseconds(500)).Subscribe(_ =>
        {
            audioSource.PlayOneShot(resourcesManager.UIAudio["Special Click 03"]);
        }).AddTo(this);
    }

    public void Reset()
    {
        // Guards calls made before Awake has cached the slider.
        if (MainSlider == null)
        {
            return;
        }

        MainSlider.value = 0f;

        fillImage.color = Color.white;

        gameObject.SetActive(false);
    }
}
