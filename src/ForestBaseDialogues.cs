/*
 * Shows the cat's farewell line whenever a collider carrying one of triggerTypes enters this
 * object's 2D trigger while the component is enabled. The entering collider's PlayerStateBehaviour
 * becomes the dialogue's listener, and the line is anchored at the cat's position. It runs again
 * on every qualifying entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Custom;
using UniRx;
using UniRx.Triggers;
using TypeReferences;
using UnityEngine;
using Zenject;

public class ForestBaseDialogues : MonoBehaviour
{
    [SerializeField] private Transform cat;
    /// <summary>
    /// Defaults to PlayerStateBehaviour; a collider qualifies when it has a component of any listed
    /// type.
    /// </summary>
    [SerializeField] private TypeReference[] triggerTypes = new[]
        { new TypeReference(typeof(PlayerStateBehaviour)) };
    
    [SerializeField] private string firstDialogueId;
    [SerializeField] private string secondDialogueId;
    [SerializeField] private string cutsceneId;
    [SerializeField] private string firstDialogueAfterKillBossId;
    [SerializeField] private GameObject UI;
    private string FarewellKey = "Cat/Farewell";
    private bool needFarewell = true;
    private static string[] video => StoryKeyStorage.VideoIDs;
    private static string[] dialogues => StoryKeyStorage.DialoguesIDs;
    
    private CutsceneManager cutsceneManager;
    private StoryDialoguesController dialoguesController;
    private TransitionsFade transitionsFade;
    private DialogueController dialogueController;

    [Inject]
    private void Init
    (
        CutsceneManager cutsceneManager,
        StoryDialoguesController dialoguesController,
        TransitionsFade transitionsFade,
        DialogueController dialogueController
    )
    {
        this.cutsceneManager = cutsceneManager;
        this.dialoguesController = dialoguesController;
        this.transitionsFade = transitionsFade;
        this.dialogueController = dialogueController;
    }

    private void Awake()
    {
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(x => x.GetComponent<PlayerStateBehaviour>())
            .Subscribe(player =>
            {
                DialogueSequenceBeforeKillBoss();
                DialogueSequenceAfterKillBoss();
                Farewell(player);
            }).AddTo(this);
    }

    private void Farewell(PlayerStateBehaviour playerStateBehaviour)
    {
        // The completion callback does nothing, so the farewell has no follow-up.
        dialogueController.StartDialogue(
            CreateDialogue(), 
            cat.position, 
            playerStateBehaviour,
            () => {}
        );
    }

    /// <summary>
    /// The same one-phrase queue FinalStoryTrigger builds: a random localized line under
    /// FarewellKey, with a timer that emits true once after six seconds as the button signal.
    /// </summary>
    private Queue<Phrase> CreateDialogue()
    {
        var result = new Queue<Phrase>();
        var button = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        var phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizationManager.GetKeys(FarewellKey).GetRandomElement()),
            button);
        result.Enqueue(phrase);
        return result;
    }

    private void DialogueSequenceBeforeKillBoss()
    {
    }

    private void DialogueSequenceAfterKillBoss()
    {
    }
    
    private bool IsTriggeredBy(Collider2D collider)
    {
        // enabled is this MonoBehaviour's own flag, so disabling the component silences the
        // trigger without removing the subscription.
        return enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }
}
