/*
 * Applies a timed fear status to the object it enters. It adds a multiply modifier of −1 to the
 * target's speed and starts a looping sound. On a player it also sets the fear post-process preset
 * and places a status icon. After BaseData.LifeTime, which the constructor forces to 3 seconds, a
 * timer calls OnExit, which undoes each of these. OnExit relies on statsManager being set in
 * OnEnter, so OnEnter must run first.
 */
using System;
using Communicate;
using Effects.Base;
using Managers;
using UniRx;
using UnityEngine;
using Extensions;
using Models;

namespace Effects.Concrete
{
    public class FearPlayerEffect : Effect
    {
        public class Data : Effect.Data
        {
            public void SetLifeTime(float value) => LifeTime = value;
        }

        private ModifiableValueData modifiableValueData;
        private StatsManager statsManager;
        private ResourcesManager resourcesManager;
        private AudioManagerFmod audioManager;
        private FMOD.Studio.EventInstance loopAudio;
        private UnityEngine.GameObject statusIcon;

        private const float LifeTime = 3;
        private const float FearVignette = 1;

        public FearPlayerEffect(Data data, ICommunicate owner, ResourcesManager resourcesManager, AudioManagerFmod audioManager)
            : base(data, owner)
        {
            // A single modifier instance is kept so OnExit can delete exactly the one that OnEnter
            // added.
            modifiableValueData = new ModifiableValueData(GetType(), -1, ModifiableValueData.ModifierType.Multiply);
            
            this.resourcesManager = resourcesManager;
            this.audioManager = audioManager;
                
            // This overrides any lifetime that came with the data, so the timer in OnEnter always
            // uses this constant.
            data.SetLifeTime(LifeTime);
        }

        public override void OnEnter(ICommunicate target)
        {
            base.OnEnter(target);

            var behaviour = target.GameObject.GetComponent<StateBehaviour>();
            statsManager = behaviour.StatsManager;
            
            statsManager.Speed.AddModifier(modifiableValueData);
            loopAudio = audioManager.Play(new FmodAudioData("SFX/FearLoop", behaviour.transform));
            
            resourcesManager.Effects.TryGetValue(nameof(FearPlayerEffect), out var effectPrefab);

            if (ApplyedObject is PlayerStateBehaviour playerStateBehaviour)
            {
                playerStateBehaviour.PostProcessManager.SetFearPreset(FearVignette);
            }

            // If the effect is disposed before the timer fires, DoOnCancel still stops and
            // releases the looping sound. In that case OnExit is not called by this sequence.
            Observable.Timer(TimeSpan.FromSeconds(BaseData.LifeTime))
                .First()
                .DoOnCancel(() =>
                {
                    loopAudio.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    loopAudio.release();
                })
                .Subscribe(_ => OnExit())
                .AddTo(Disposable);

            if (effectPrefab != null)
            {
                // The icon is placed at the target's "Status Point" child and parented to the
                // target, so it moves with it until OnExit destroys it.
                var playerPos = target.GameObject.transform.Find("Status Point").position;
                statusIcon = UnityEngine.Object.Instantiate(effectPrefab, playerPos, Quaternion.identity, target.GameObject.transform);
            }
        }

        public override void OnExit()
        {
            if (statusIcon != null)
            {
                UnityEngine.Object.Destroy(statusIcon);
            }
            
            if (ApplyedObject is PlayerStateBehaviour playerStateBehaviour)
            {
                // Sets the fear preset back to 0.001 rather than the FearVignette strength of 1
                // used on entry.
                playerStateBehaviour.PostProcessManager.SetFearPreset(.001f);
            }
            
            loopAudio.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            loopAudio.release();
            statsManager.Speed.DeleteModifier(modifiableValueData);
        }
    }
}
