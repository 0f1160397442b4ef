/*
 * Lets scene events start a story dialogue by ID: StartDialogue hands DialogueID to the story
 * controller, with this component's start and end UnityEvents as the callbacks.
 */
using Architecture;
using Managers;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class DialogueStarter : MonoBehaviour
{
    [SerializeField] private string DialogueID;
    private static string[] dialogueID => StoryKeyStorage.DialoguesIDs;
    private AudioManagerFmod audioManager;
    private StoryDialoguesController dialoguesController;

    /// <summary>
    /// Forwarded as the controller's last argument, true unless changed in the inspector.
    /// </summary>
    [SerializeField] private bool needSave = true;

    [Inject]
    private void Init(AudioManagerFmod audioManager, StoryDialoguesController dialoguesController)
    {
        this.audioManager = audioManager;
        this.dialoguesController = dialoguesController;
    }

    private FMOD.Studio.EventInstance environmentSound;

    public UnityEvent OnDialogueStart = new UnityEvent();
    public UnityEvent OnDialogueEnd = new UnityEvent();

    public void StartDialogue()
    {
        // Invoke is passed as a method group on the same event objects, so listeners added to
        // either event later still run.
        dialoguesController.ShowStoryDialogue(DialogueID, OnDialogueStart.Invoke, OnDialogueEnd.Invoke, needSave);
    }
}
