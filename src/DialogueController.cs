using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Shows an NPC's dialogue over its head: a dialogue bubble from the pool types each phrase in turn; once a phrase is
/// written and its trigger says true, the next one follows; after the last, the bubble goes back to the pool and the
/// caller's onEnd runs. A new dialogue ends the one still showing (its onEnd runs too).
/// </summary>
public class DialogueController : IDisposable
{
    private DialogueUI.Pool dialogueUIPool;
    private readonly SerialDisposable phraseSubscription = new SerialDisposable();
    private DialogueUI dialogueUI;
    private Action onDialogueEnd;

    public bool InDialogue => dialogueUI != null;

    [Inject]
    private void Init(DialogueUI.Pool dialogueUIPool)
    {
        this.dialogueUIPool = dialogueUIPool;
    }

    /// <param name="player">The player spoken to; the lines here don't depend on their input device.</param>
    public void StartDialogue(Queue<Phrase> phrases, Vector3 position, PlayerStateBehaviour player, Action onEnd)
    {
        // A dialogue still showing ends first, and its onEnd runs before the new one starts.
        EndDialogue();
        dialogueUI = dialogueUIPool.Spawn(position);
        onDialogueEnd = onEnd;
        ShowNext(phrases);
    }

    /// <summary>The bubble follows the speaker from now on.</summary>
    public void SetParent(Transform parent)
    {
        if (dialogueUI != null)
            dialogueUI.transform.SetParent(parent, true);
    }

    private void ShowNext(Queue<Phrase> phrases)
    {
        // The bubble is null once the dialogue has ended, so a trigger that fires late ends
        // nothing new.
        if (phrases.Count == 0 || dialogueUI == null)
        {
            EndDialogue();
            return;
        }

        var phrase = phrases.Dequeue();
        // The wait checks this bubble even if the field later points to another one.
        var ui = dialogueUI;
        ui.SetPhrase(phrase.PhraseKey);
        phrase.OnEnter?.Invoke();

        // The wait lasts until the bubble finishes writing or is gone. Then the first true from
        // the phrase's trigger moves on. Setting SerialDisposable drops the wait for the previous
        // phrase.
        phraseSubscription.Disposable = Observable.EveryUpdate()
            .Where(_ => ui == null || !ui.IsWriting)
            .First()
            .SelectMany(_ => phrase.Trigger)
            .Where(isDone => isDone)
            .First()
            .Subscribe(_ => ShowNext(phrases));
    }

    private void EndDialogue()
    {
        // Stops any pending phrase wait before the bubble goes away.
        phraseSubscription.Disposable = Disposable.Empty;

        if (dialogueUI != null)
        {
            // The text tween is killed before despawn, so it does not keep writing on a pooled
            // bubble.
            dialogueUI.TextTween?.Kill();
            dialogueUIPool.Despawn(dialogueUI);
        }
        dialogueUI = null;

        // Clearing the callback before invoking it means one that starts a new dialogue cannot run
        // it twice.
        var onEnd = onDialogueEnd;
        onDialogueEnd = null;
        onEnd?.Invoke();
    }

    public void Dispose()
    {
        phraseSubscription.Dispose();
    }
}
