/*
 * In Awake, fires its inspector event only when the final boss is killed, the true ending is not
 * yet shown, and StoryDialoguesController has recorded the dialogue DialogueID. The injected
 * controller is read in Awake, so injection has to happen before Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class StoryItemCreater : MonoBehaviour
{
    [SerializeField] private UnityEvent StartEvent = new UnityEvent();

    [SerializeField] private string DialogueID;
    private static string[] dialogueID => StoryKeyStorage.DialoguesIDs;
    private StoryDialoguesController dialogueController;

    [Inject]
    private void Init(StoryDialoguesController dialogueController)
    {
        this.dialogueController = dialogueController;
    }

    private void Awake()
    {
        if (!dialogueController.TrueEndingWasShowed && dialogueController.FinalBossWasKilled && dialogueController.CutsceneWasShowed(DialogueID))
        {
            StartEvent.Invoke();
        }

    }
}
