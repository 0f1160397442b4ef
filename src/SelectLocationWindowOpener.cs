/*
 * An interactable that either stops the trainer's training or opens the location-selection window.
 * Zenject injects the window presenter. In Start, entering the trigger while the trainer is
 * training shows the button hint with the stop-training text, and leaving it hides the hint and
 * sets the travel text. Act checks training first: if training is running it stops it and switches
 * the hint to travel, otherwise it opens the window.
 */
using Architecture;
using UI.General;
using UniRx;
using UnityEngine;
using Zenject;

public class SelectLocationWindowOpener : MonoBehaviour, IActionable
{
    [SerializeField] private ButtonHint buttonHint;

    [SerializeField] [Lean.Localization.LeanTranslationName] private string stopTrainingKey;

    [SerializeField] [Lean.Localization.LeanTranslationName] private string travelKey;

    private SelectLocationWindowPresenter windowPresenter;

    private TriggeredObject triggeredObject;

    [SerializeField] private Dealer Trainer;
    
    [Inject]
    private void Init(SelectLocationWindowPresenter windowPresenter)
    {
        this.windowPresenter = windowPresenter;
    }

    private void Start()
    {
        triggeredObject = GetComponent<TriggeredObject>();

        // Entering while no training is running leaves the hint unchanged.
        triggeredObject.OnTriggered.Where((_)=>Trainer.inTraining).Subscribe((player) =>
        {
            EnableInterface(true, LocalizationManager.GetText(stopTrainingKey));
        }).AddTo(this);

        triggeredObject.OnTriggerExit.Subscribe((player) =>
        {
            EnableInterface(false, LocalizationManager.GetText(travelKey));
        }).AddTo(this);
    }
    
    private void EnableInterface(bool status,string hintInfo)
    {
        buttonHint.SetVisible(status);
        buttonHint.SetHintInfo(hintInfo);
        buttonHint.SetVisible(status);
    }

    public void Act(GameObject actor)
    {
        if (Trainer.inTraining)
        {
            Trainer.StopTraining();
            // The hint stays visible but now shows the travel text, and returning here keeps the
            // window closed on this press.
            buttonHint.SetHintInfo(LocalizationManager.GetText(travelKey));
            return;
        }

        windowPresenter.Open();
    }
}
