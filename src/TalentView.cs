/*
 * Shows one talent's name, icon, level slider and "current/max" text, and forwards UI selection
 * events. Selection by the event system raises OnSelectView, then pushes this talent's settings
 * into the subject passed to SetSettings and shows the select ornament; deselection raises
 * OnDeselectView and hides it. SetChoice shows or hides the chosen ornament and text.
 */
using Talents;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TalentView : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public Subject<Unit> OnDeselectView = new Subject<Unit>();
    public Subject<Unit> OnSelectView = new Subject<Unit>();

    [SerializeField]
    private TMP_Text title;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private TMP_Text talentLevel;
    [SerializeField]
    private Image selectOrnament;
    [SerializeField]
    private Image chooseOrnament;
    [SerializeField]
    private TMP_Text chooseText;

    private Subject<TalentSettings> onSelectTalent;
    private bool chosen;

    public TalentSettings Settings { get; private set; }
    public TalentLine Line { get; set; }
    public string TalentName { get; private set; }

    public void SetSettings(string name, TalentSettings settings, int currentLevel, Subject<TalentSettings> onSelect)
    {
        title.text = name;
        icon.sprite = settings.Icon;
        icon.preserveAspect = true;
        // The maximum is set before the value so the slider does not clamp the level to an older
        // maximum; level 3 of 5 gives a slider at 3 and the text "3/5".
        slider.maxValue = settings.MaxLevel;
        slider.value = currentLevel;
        talentLevel.text = string.Format("{0}/{1}", currentLevel, settings.MaxLevel);
        Settings = settings;
        onSelectTalent = onSelect;
        TalentName = name;
    }

    public void SetChoice(bool status)
    {
        chosen = status;

        // Both markers are first shown, then hidden again when status is false, so they end up
        // matching status.
        MarkChoose(true);

        if (!status)
            MarkChoose(false);

    }

    public void Select()
    {
        // onSelectTalent stays null until SetSettings has run.
        onSelectTalent.OnNext(Settings);
        selectOrnament.enabled = true;
    }

    public void Deselect()
    {
        selectOrnament.enabled = false;
    }

    private void MarkChoose(bool status)
    {
        chooseOrnament.enabled = status;
        chooseText.gameObject.SetActive(status);
    }

    public void OnSelect(BaseEventData eventData)
    {
        OnSelectView.OnNext(Unit.Default);

        Select();
    }


    public void OnDeselect(BaseEventData eventData)
    {
        OnDeselectView.OnNext(Unit.Default);

        Deselect();
    }
}
