/*
 * Shows the hub dealer's tent, showcase and dealer animation for the current talent level, and
 * cross-fades to new visuals when a talent line unlocks. Start reads the level and calls Init,
 * which sets the visuals and creates three reactive properties holding the current sprites and
 * animation key. SetUpgrade writes new values into those properties. Each property's subscriber
 * then fades its renderer out over one second while raising a light, swaps the sprite or
 * animation, and fades back in while dimming the light. Init has to run before the subscriptions
 * because it creates the properties.
 */
using System;
using System.Linq;
using DG.Tweening;
using FunkyCode;
using Models;
using UnityEngine;
using UniRx;
using Managers;
using UnityEngine.UI;
using Zenject;

namespace Hub
{
    public class DealerPlaceUpgrade : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer tent;
        [SerializeField] private SpriteRenderer showCase;
        [SerializeField] private Animator dealer;
        [SerializeField] private SpriteRenderer dealerGFX;
        [SerializeField] private DealerLevel[] Levels;

        [SerializeField] private Light2D tentLight;
        [SerializeField] private Light2D showCaseLight;
        [SerializeField] private Light2D dealerLight;

        [Inject] private TalentManager talentManager;
        [Inject] private AudioManagerFmod audioManager;
        
        private ReactiveProperty<Sprite> reactiveTentSprite;
        private ReactiveProperty<Sprite> reactiveShowCaseSprite;
        private ReactiveProperty<string> reactiveDealerLevel;

        private int dealerLevel;
        
        private void Start()
        {
            // The level is read once here; later changes arrive only through OnUnlockLine.
            dealerLevel = talentManager.Level;
            Init(dealerLevel);

            // Each OnUnlockLine value is used as a level to look up in Levels.
            talentManager.OnUnlockLine
                .Subscribe(SetUpgrade)
                .AddTo(this);
            
            // Skip(1) drops the current value the property replays on subscribe, so only a later,
            // different sprite animates.
            reactiveTentSprite.Skip(1)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    // The light goes from its alpha to 1 while the tent fades from 1 to 0 over one
                    // second. The sprite is then swapped and both reverse over another second, so
                    // a swap takes two seconds in total.
                    DOTween.ToAlpha(() => tentLight.color, a => tentLight.color = a, 1, 1);
                    tent.DOFade(0, 1).From(1)
                        .OnComplete(()=>
                        { 
                            tent.sprite = x;
                            
                            DOTween.ToAlpha(() => tentLight.color, a => tentLight.color = a, 0, 1);
                            tent.DOFade(1, 1).From(0);
                        });
                })
                .AddTo(this);
            
            reactiveShowCaseSprite.Skip(1)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    DOTween.ToAlpha(() => showCaseLight.color, a => showCaseLight.color = a, 1, 1);
                    showCase.DOFade(0, 1).From(1)
                        .OnComplete(()=>
                        { 
                            showCase.sprite = x;
                            
                            DOTween.ToAlpha(() => showCaseLight.color, a => showCaseLight.color = a, 0, 1);
                            showCase.DOFade(1, 1).From(0);
                        });
                })
                .AddTo(this);
            
            reactiveDealerLevel.Skip(1)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    DOTween.ToAlpha(() => dealerLight.color, a => dealerLight.color = a, 1, 1);
                    dealerGFX.DOFade(0, 1).From(1)
                        .OnComplete(()=>
                        { 
                            // Plays the animator state named by the key while the dealer sprite is
                            // hidden.
                            dealer.Play(x);
                            
                            DOTween.ToAlpha(() => dealerLight.color, a => dealerLight.color = a, 0, 1);
                            dealerGFX.DOFade(1, 1).From(0);

                        });
                })
                .AddTo(this);
        }

        private void SetUpgrade(int level)
        {
            // First throws InvalidOperationException when no DealerLevel has this level.
            var currentLevelData = Levels.First(x => x.Level == level);
            
            reactiveTentSprite.Value = currentLevelData.TentSprite;
            reactiveShowCaseSprite.Value = currentLevelData.ShowCaseSprite;
            reactiveDealerLevel.Value = currentLevelData.AnimationKey;
            
            // The sound plays on every unlock, even when no sprite or animation key changed.
            audioManager.Play(new FmodAudioData("UI/Quests/SideQuestCompleted", transform, null, 0, true, true));
        }

        private void Init(int level)
        {
            var currentLevelData = Levels.First(x => x.Level == level);
            
            tent.sprite = currentLevelData.TentSprite;
            showCase.sprite = currentLevelData.ShowCaseSprite;
            dealer.Play(currentLevelData.AnimationKey);

            reactiveTentSprite = new ReactiveProperty<Sprite>(currentLevelData.TentSprite);
            reactiveShowCaseSprite = new ReactiveProperty<Sprite>(currentLevelData.ShowCaseSprite);
            reactiveDealerLevel = new ReactiveProperty<string>(currentLevelData.AnimationKey);
            
            // The lights start fully transparent, so they show only while a swap is in progress.
            tentLight.color.a = 0;
            showCaseLight.color.a = 0;
            dealerLight.color.a = 0;
        }
    }

    /// <summary>
    /// One inspector entry per level. Level is matched against the talent level, and AnimationKey
    /// names an animator state to play.
    /// </summary>
    [Serializable]
    public class DealerLevel
    {
        public int Level;
        public String AnimationKey;
        public Sprite ShowCaseSprite;
        public Sprite TentSprite;

        private String[] animations =
        {
            "1_Level",
            "2_Level",
            "3_Level"
        };
    }
}
