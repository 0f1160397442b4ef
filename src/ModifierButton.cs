/*
 * Button for a modifier that shows its effect and state prefabs, a rarity-colored border and an
 * optional souls price. OnClick emits the current ModifierData and SoulsAmount on each click, and
 * Start keeps the price text in step with SoulsAmount. SetModifier replaces the spawned prefabs,
 * so it needs the injected ResourcesManager.
 */
using System;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ModifierButton : MonoBehaviour
{
    public IObservable<(ModifierData modifier, int soulsAmount)> OnClick;
    public Image SelectedImage;
    public Image BorderImage;
    public Text SoulsAmountText;
    public ModifierData ModifierData { get; private set; }
    public ReactiveProperty<int> SoulsAmount = new ReactiveProperty<int>();

    private Button button;
    private GameObject stateObj;
    private GameObject effectObj;
    private ResourcesManager resourcesManager;

    [Zenject.Inject]
    private void Init(ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;
    }

    private void Awake()
    {
        SelectedImage = transform.Find("Selected Image").GetComponent<Image>();
        BorderImage = transform.Find("Border Image").GetComponent<Image>();
        button = transform.GetComponent<Button>();

        // The price text child is optional; without it the Start subscription skips every update.
        SoulsAmountText = transform.Find("Souls Amount Text")?.GetComponent<Text>();
        if (SoulsAmountText != null)
        {
            SoulsAmountText.text = string.Empty;
        }

        // Select reads the values at click time, so data set after Awake is what gets emitted;
        // ShareReplay shares one subscription and replays past emissions to later subscribers.
        OnClick = button.OnClickAsObservable().Select(_ => (ModifierData, SoulsAmount.Value)).ShareReplay();
    }

    private void Start()
    {
        SoulsAmount.Where(_ => SoulsAmountText != null).Subscribe(x =>
        {
            // Example: a SoulsAmount of 40 shows "40 $ouls".
            SoulsAmountText.text = $"{x} $ouls";
        }).AddTo(this);
    }

    /// <summary>
    /// The default of -1 leaves the current price alone; any value of 0 or more replaces it.
    /// </summary>
    public void SetModifier(ModifierData modifierData, int soulsAmount = -1)
    {
        ModifierData = modifierData;
        // The border resets to the Common color and keeps it when modifierData is null.
        BorderImage.color = Rarity.Common.GetImageColor();

        if (soulsAmount > -1)
        {
            SoulsAmount.Value = soulsAmount;
        }


        // Earlier prefabs are destroyed first, so a null modifier leaves the button empty.
        if (stateObj != null)
        {
            Destroy(stateObj);
        }

        if (effectObj != null)
        {
            Destroy(effectObj);
        }


        if (modifierData == null)
        {
            return;
        }

        effectObj = Instantiate(resourcesManager.EffectModifiers[modifierData.EffectId], transform);
        // Moving the new child to childCount - 2 places it just under the previous last child;
        // with 5 children after instantiation it lands at index 3, and the earlier last child
        // stays on top.
        effectObj.transform.SetSiblingIndex(transform.childCount - 2);

        stateObj = Instantiate(resourcesManager.StateModifiers[modifierData.StateId], transform);
        stateObj.transform.SetSiblingIndex(transform.childCount - 2);

        BorderImage.color = ((Rarity) modifierData.Rarity).GetImageColor();
    }
}
