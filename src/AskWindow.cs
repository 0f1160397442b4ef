/*
 * Shows a yes/no question dialog and reports the player's answer as OnYes and OnNo events. Open
 * puts keyboard or gamepad focus on the agreement button. Apply clicks whichever button currently
 * has focus. SetChooseButton replaces the localized button captions with fixed strings, and Close
 * turns localization back on so the next opening shows the default captions again.
 */
using TMPro;
using UI.Custom;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AskWindow : ProjectWindow
{
    public Subject<Unit> OnYes = new Subject<Unit>();
    public Subject<Unit> OnNo = new Subject<Unit>();

    [SerializeField]
    private TMP_Text askField;
    [SerializeField]
    private TMP_Text titleField;
    [SerializeField]
    private Button agreementButton;
    [SerializeField]
    private TMP_Text yesButtonText;
    [SerializeField]
    private TMP_Text noButtonText;

    protected override Models.FmodAudioData WindowCloseSound => new Models.FmodAudioData("UI/PauseWindow/PauseClose", transform);
    protected override Models.FmodAudioData WindowOpenSound => new Models.FmodAudioData("UI/PauseWindow/PauseOpen", transform);


    /// <summary>
    /// Focus on the agreement button lets Apply work right away, with no pointer click needed
    /// first.
    /// </summary>
    public override void Open()
    {
        base.Open();

        EventSystem.current.SetSelectedGameObject(agreementButton.gameObject);
    }

    public override void Close()
    {
        // Re-enabling the localizers drops any captions set through SetChooseButton, so those
        // captions only last until this close.
        base.Close();

        yesButtonText.transform.GetComponent<LeanLocalizedTextMeshPro>().enabled = true;
        noButtonText.transform.GetComponent<LeanLocalizedTextMeshPro>().enabled = true;
    }

    public void EnableYesButton(bool status)
    {
        agreementButton.interactable = status;
    }

    public void SetAsk(string ask)
    {
        askField.text = ask;
    }

    public void SetTitle(string title)
    {
        titleField.text = title;
    }

    /// <summary>
    /// The localizer components are turned off before the text is written, so they do not overwrite
    /// these captions.
    /// </summary>
    public void SetChooseButton(string yes, string no)
    {
        yesButtonText.transform.GetComponent<LeanLocalizedTextMeshPro>().enabled = false;
        yesButtonText.text = yes;

        noButtonText.transform.GetComponent<LeanLocalizedTextMeshPro>().enabled = false;
        noButtonText.text = no;
    }

    /// <summary>
    /// The early returns mean base.Apply only runs when a click will follow. onClick.Invoke calls
    /// the listeners directly, even when the button is not interactable.
    /// </summary>
    public override void Apply()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
            return;

        EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out var button);

        if (button == null)
            return;

        base.Apply();
        button.onClick.Invoke();
    }

    public void Agreement()
    {
        OnYes.OnNext(Unit.Default);
    }

    public void Refusal()
    {
        OnNo.OnNext(Unit.Default);
    }
}
