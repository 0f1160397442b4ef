/*
 * Shows one artifact in a button with an optional souls price, and emits the artifact and its
 * current price when clicked. Awake finds the child images and text by name and builds the click
 * stream. Start binds SoulsAmount to the price label. SetArtifact swaps the shown artifact by
 * destroying the visual it spawned last time and creating a new one from the injected resources
 * manager's prefab table, so it needs Init to have run first.
 */
using System;
using Architecture;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ArtifactButton : MonoBehaviour
{
    public IObservable<(ArtifactOld, int soulsAmount)> OnClick;
    public Image SelectedImage;
    public Image BorderImage;
    public ArtifactOld ArtifactOld;
    public Text SoulsAmountText;
    public ReactiveProperty<int> SoulsAmount = new ReactiveProperty<int>();

    private Button button;
    private GameObject tempObj;
    private Managers.ResourcesManager resourcesManager;

    [Inject]
    private void Init(Managers.ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;
    }
    
    private void Awake()
    {
        SelectedImage = transform.Find("Selected Image").GetComponent<Image>();
        BorderImage = transform.Find("Border Image").GetComponent<Image>();
        button = transform.GetComponent<Button>();
        SoulsAmountText = transform.Find("Souls Amount Text")?.GetComponent<Text>();
        if (SoulsAmountText != null)
        {
            SoulsAmountText.text = "";
        }

        // ShareReplay(1) shares one button subscription and replays the last click's tuple to
        // anyone who subscribes after it.
        OnClick = button.OnClickAsObservable().Select(_ =>
        {
            // The tuple is read at click time, so a later SetArtifact call changes what the next
            // click emits.
            return (ArtifactOld, SoulsAmount.Value);
        }).ShareReplay(1);
    }

    private void Start()
    {
        SoulsAmount.Where(_ => SoulsAmountText != null).Select(x =>
        {
            // A price of zero or less hides the label, while 3 becomes "3 $ouls".
            if (x <= 0)
            {
                return "";
            }
            
            return $"{x} $ouls";
        }).Subscribe(x =>
        {
            SoulsAmountText.text = x;
        }).AddTo(this);
    }

    public void SetArtifact(ArtifactOld artifactOld, int soulsAmount)
    {
        ArtifactOld = artifactOld;
        // The border is reset to the common color first, so passing a null artifact leaves a
        // common border.
        BorderImage.color = Rarity.Common.GetImageColor();
        SoulsAmount.Value = soulsAmount;
       
        // The old visual is removed before the null check, so clearing the button leaves it empty.
        if (tempObj != null)
        {
            Destroy(tempObj);
        }

        if (artifactOld == null)
        {
            return;
        }
        
        BorderImage.color = artifactOld.Rarity.GetImageColor();
        tempObj = Instantiate(resourcesManager.ArtifactsUI[artifactOld.ItemId], transform);
        // The new visual is created as the last child and then moved one place back, so it sits
        // behind the child that was last before it was added.
        tempObj.transform.SetSiblingIndex(transform.childCount - 2);
    }
}
