/*
 * Story element that is enabled only while the final boss is still alive and the cutscene for its
 * DialogueID is unshown; the value is fixed once, at injection.
 */
using UnityEngine;
using Zenject;

public class BeforeKillBoss : StoryElement
{
    [SerializeField] private string DialogueID;
    private static string[] dialogueID => StoryKeyStorage.DialoguesIDs;
    private bool enabled;
    public override bool Enabled => enabled;

    [Inject]
    private void Init(StoryDialoguesController dialoguesController)
    {
        enabled = !dialoguesController.FinalBossWasKilled && !dialoguesController.CutsceneWasShowed(DialogueID);
    }
}
