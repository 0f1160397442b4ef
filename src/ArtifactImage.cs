/*
 * Artifact icon whose selection highlight, description popup, selectable and selection sound are
 * switched on or off together by SetActiveArtifact, plus a stack-count label. The label is bound
 * to Count in Start, and ReactiveProperty emits its current value on subscribe, so a Count set
 * before Start still shows.
 */
using UniRx;
using UI.PopUp.DescriptionPopUps;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactImage : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private float alpha = 135;
    public readonly ReactiveProperty<int> Count = new ReactiveProperty<int>(1);
    [SerializeField] private UISelectionImage uiSelectionImage;
    [SerializeField] private DescriptionPopUpOpenerItem descriptionPopUpOpenerItem;
    [SerializeField] private DescriptionSelectable descriptionSelectable;
    [SerializeField] private Custom.SelectionSounds selectionSound;

    public string Description;
    public string Name;
    private TMPro.TextMeshProUGUI text { get; set; }

    public DescriptionPopUpOpenerItem DescriptionPopUpOpenerItem => descriptionPopUpOpenerItem;
    public Image Image => image;
    public float Alpha => alpha;

    private void Awake()
    {
        text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
        // Every icon starts non-interactive until a caller enables it.
        SetActiveArtifact(false);
    }
    
    public void SetActiveArtifact(bool status)
    {
        uiSelectionImage.enabled = status;
        descriptionSelectable.SetInteractable(status);
        descriptionPopUpOpenerItem.Enabled = status;
        selectionSound.enabled = status;
    }

    private void Start()
    {
        Count.Subscribe(count =>
        {
            // A count of 1 or less hides the label, while 3 shows "x3".
            if (count > 1)
            {
                text.text = $"x{count}";
                return;
            }

            text.text = "";
        }).AddTo(this);
    }
}
