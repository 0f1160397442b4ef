using System;
using System.Collections.Generic;
using Architecture;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

namespace Actors.Enemies.Bosses
{
    /// <summary>The boss's line as the battle starts (StartBattleTrigger): one random phrase of those whose localization key
    /// holds <see cref="phrasesKey"/>, in a dialogue bubble over the boss that follows it, for phraseDuration seconds.</summary>
    public class BossDialogueStarter : MonoBehaviour
    {
        [SerializeField] private string phrasesKey;
        [SerializeField] private Vector3 offset;
        [SerializeField] private float phraseDuration = 4f;

        private DialogueController dialogueController;
        private PlayersManager playersManager;

        [Inject]
        private void Init(DialogueController dialogueController, PlayersManager playersManager)
        {
            this.dialogueController = dialogueController;
            this.playersManager = playersManager;
        }

        public void StartDialoguePhrase()
        {
            var phrases = new Queue<Phrase>();
            phrases.Enqueue(new Phrase(
                () => LocalizationManager.GetText(LocalizationManager.GetKeys(phrasesKey).GetRandomElement()),
                Observable.Timer(TimeSpan.FromSeconds(phraseDuration)).SelectTo(true)));

            dialogueController.StartDialogue(phrases, transform.position + offset, playersManager.Player, () => { });
            // Parenting to the boss makes the bubble follow it.
            dialogueController.SetParent(transform);
        }
    }
}
