/*
 * Keeps a shield value on a target, drains it by reported health reductions and shows an outline
 * while it lasts. OnEnter clamps the value to the target's max health and shows the outline: the
 * player gets a dedicated camera and raw image, while other targets get a sprite material
 * appended. It then subscribes to drain the value on each health reduction and to re-clamp it when
 * the value or max health changes. When the value reaches zero the effect removes itself, and
 * OnExit disposes the subscriptions and undoes the visuals.
 */
using System;
using Communicate;
using Custom;
using Effects.Base;
using Extensions;
using Lean.Localization;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;
namespace Effects.Concrete {
    public class ShieldEffect : Effect {
        private StateBehaviour stateBehaviour;
        private bool isPlayer;
        private GameObject playerOutlineCamera;
        private GameObject outlineRawImage;
        private Data data;
        private AudioManagerFmod audioManager;
        public Data ShieldData => data;
        
        /// <summary>
        /// Holds both OnEnter subscriptions, so disposing it in OnExit ends them with the effect.
        /// </summary>
        private CompositeDisposable disposables = new();
        public ShieldEffect(Data data, ICommunicate owner, AudioManagerFmod audioManager) : base(data, owner) {
            this.data = data;
            this.audioManager = audioManager;
            DiContainer diContainer = DIContainerProvider.GetSceneContainer(this);
            // The camera and the raw image are both resolved by the id "ShieldEffect" and are only
            // toggled when the target is the player.
            playerOutlineCamera = diContainer.ResolveId<Camera>("ShieldEffect").gameObject;
            outlineRawImage = diContainer.ResolveId<RawImage>("ShieldEffect").gameObject;
        }

        public override void OnEnter(ICommunicate target) {
            isPlayer = ((IDamagable)target).GameObject.TryGetComponent<PlayerStateBehaviour>(out _);
            stateBehaviour = ((IDamagable)target).GameObject.GetComponent<StateBehaviour>();
            string effectKey = isPlayer ? "PlayerOutlineMaterial" : "EnemyOutlineMaterial";
            // Clamping comes first, so a shield larger than max health starts capped: 150 against
            // 100 max health becomes 100.
            ClampValueWithinMaxHealth();
            if (isPlayer) {
                playerOutlineCamera.SetActive(true);
                outlineRawImage.SetActive(true);
            }
            
            // The subscriptions below are made only when the outline material is found; without it
            // the value is never drained or re-clamped.
            if (stateBehaviour.ResourcesManager.Materials.TryGetValue(effectKey, out Material outlineMaterial)) {
                if(isPlayer == false)
                    stateBehaviour.SpriteRenderer.materials = stateBehaviour.SpriteRenderer.materials.Append(outlineMaterial).ToArray();
                else
                    outlineMaterial.SetFloat("_OutlineThickness", 1 + Screen.width / 1280);
                
                SetColor(outlineMaterial);
                stateBehaviour.StatsManager.OnReduceHealth
                    .Subscribe((damageData) => {
                        // Each reported reduction lowers the shield by its DamageAmount. A 30
                        // shield hit for 45 drops to −15, which ends the effect.
                        data.Value -= damageData.DamageAmount;
                        if (data.Value <= 0f) {
                            audioManager.Play(new FmodAudioData("SFX/BarrierDestroy", stateBehaviour.transform));
                            if(isPlayer == false) {
                                stateBehaviour.SpriteRenderer.materials = stateBehaviour.SpriteRenderer.materials.Where(x => 
                                    x.name.Contains(effectKey) == false).ToArray();
                            }
                            // The enemy outline is filtered out here and again in OnExit; the
                            // second pass matches by name and finds nothing left to remove.
                            RemoveNow(BaseData.Type);
                        }else
                            audioManager.Play(new FmodAudioData("SFX/BarrierBlock", stateBehaviour.transform));
                    }).AddTo(disposables);
                // Re-clamps whenever the value changes (polled each frame) or max health changes,
                // so a lower max health also lowers the shield.
                Observable.EveryUpdate().Select(_ => data.Value).DistinctUntilChanged()
                    .Merge(stateBehaviour.StatsManager.Health.MaxValue.ObservableValue)
                    .Subscribe(_ => {
                        ClampValueWithinMaxHealth();
                    })
                    .AddTo(disposables);
                 
            }

        }

        public override void OnExit() {
            stateBehaviour.AudioContainer.hitAudioSource.pitch = 1;
            disposables.Dispose();
            if (isPlayer == false)
                stateBehaviour.SpriteRenderer.materials = stateBehaviour.SpriteRenderer.materials.Where(x => 
                    x.name.Contains("EnemyOutlineMaterial") == false).ToArray();
            if (isPlayer) {
                playerOutlineCamera.SetActive(false);
                outlineRawImage.SetActive(false);
            }
        }

        private void ClampValueWithinMaxHealth() {
            data.Value = Mathf.Min(data.Value, stateBehaviour.StatsManager.Health.MaxValue.Value);
        }

        private void SetColor(Material material) {
            ColorStorage.Effects.EffectColors color = ColorStorage.Effects.Eletricity;
            material.SetColor("_OutlineColor", color.Ui);
        }

        private string GetText(string text) => LeanLocalization.GetTranslationText(text);

        [Serializable]
        public class Data : Effect.Data {
            public float Value;
        }
    }
}
