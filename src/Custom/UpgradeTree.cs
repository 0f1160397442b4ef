/*
 * Acts as an interaction target: Act opens the upgrade tree, and when the tree's presenter reports
 * a close, a dealer voice line plays at this object's position. The closeSoundEnabled flag makes
 * the line play once per opening through Act, and not on closes that Act did not start.
 */
using Managers;
using Models;
using System;
using UI.Upgrades;
using UniRx;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class UpgradeTree : MonoBehaviour, IActionable
    {
        private AudioManagerFmod audioManager;
        UpgradeTreePresenter upgradeTreePresenter;

        /// <summary>
        /// Set by Act and cleared by the first close event that follows it.
        /// </summary>
        bool closeSoundEnabled;

        [Inject]
        private void Init(UpgradeTreePresenter upgradeTreePresenter, AudioManagerFmod audioManager)
        {
            this.upgradeTreePresenter = upgradeTreePresenter;
            this.audioManager = audioManager;
        }

        private void Start()
        {
            // The subscription is tied to this component's lifetime by AddTo(this).
            upgradeTreePresenter.OnClose.Subscribe(_ => {
                
                if (closeSoundEnabled)
                {
                    closeSoundEnabled = false;
                    audioManager.Play(new FmodAudioData("Actors/NPC/Voice/DealerActionOut", transform));
                }
            }).AddTo(this);
        }

        public void Act(GameObject actor)
        {
            closeSoundEnabled = true;
            var player = actor.GetComponent<PlayerStateBehaviour>(); 

            upgradeTreePresenter.Open();
        }
    }
}
