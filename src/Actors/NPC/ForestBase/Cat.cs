/*
 * Drives an interactive cat that shows a highlight when something enters its use trigger and hides
 * it again on exit. Zenject injects the audio manager through Init before Start runs. Start looks
 * up the UsableObject and Highlight on the same object and subscribes to their streams. Each
 * subscription is tied to this component's lifetime with AddTo.
 */
using System;
using Managers;
using Models;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Actors.NPC.ForestBase
{
    public class Cat : MonoBehaviour
    {
        /// <summary>
        /// Inspector-configured actions run each time the cat is used.
        /// </summary>
        [SerializeField] private UnityEvent StartEvent = new UnityEvent();
        private UsableObject usableObject;
        private Highlight highlight;
        private AudioManagerFmod audioManager;
        private StoryDialoguesController storyDialoguesController;
        
        [Inject]
        private void Init(AudioManagerFmod audioManager, StoryDialoguesController storyDialoguesController)
        {
            this.audioManager = audioManager;
            this.storyDialoguesController = storyDialoguesController;
        }
        
        private void Start()
        {
            usableObject = GetComponent<UsableObject>();
            highlight = GetComponent<Highlight>();
         
            usableObject
                .OnTriggered
                .Subscribe(player => { EnableInterface(true); })
                .AddTo(this);
            
            // Leaving the trigger both removes the highlight and plays the cat-out sound at the
            // cat's position, so the sound is heard on every exit, not on use.
            usableObject
                .OnTriggerExit
                .Subscribe(player =>
                {
                    EnableInterface(false);
                    audioManager.Play(new FmodAudioData("Actors/NPC/ForestBase/Cat/CatOut", transform, null, 0, true));
                })
                .AddTo(this);

            usableObject
                .OnUse
                .Subscribe(player =>
                {
                   StartEvent.Invoke();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Maps true to ShowHighlight and false to HideHighlight on the cached Highlight.
        /// </summary>
        private void EnableInterface(bool status)
        {
            if (status)
                highlight.ShowHighlight();
            else
                highlight.HideHighlight();
        }
    }
}
