/*
 * Plays a one-shot FMOD greeting when the player first enters this NPC's seen trigger, and a
 * farewell when the player first leaves it. Both subscriptions use seenCollider, which the base
 * class builds in Awake, so they depend on Awake running before Start. Each stream takes only its
 * first matching event and is disposed along with this component.
 */
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Audio
{
    public class GorunichSounds : NpcSounds
    {
        private AudioManagerFmod audioManager;

        [Inject]
        private void Init(AudioManagerFmod audioManager)
        {
            this.audioManager = audioManager;
        }

        public void Start()
        {
            seenCollider.OnTriggerEnter2DAsObservable().Where(x =>
                    x.GetComponent<PlayerStateBehaviour>() != null)
                .First()
                .Subscribe(_ =>
                    audioManager.Play(new FmodAudioData(
                        "Actors/NPC/WastelandBase/Gorynich/ActIn",
                        transform)))
                .AddTo(this);

            seenCollider.OnTriggerExit2DAsObservable().Where(x =>
                    x.GetComponent<PlayerStateBehaviour>() != null)
                .First()
                .Subscribe(_ =>
                    audioManager.Play(new FmodAudioData(
                        "Actors/NPC/WastelandBase/Gorynich/ActOut", transform)))
                .AddTo(this);
        }
    }
}
