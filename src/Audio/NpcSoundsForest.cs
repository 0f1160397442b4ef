/*
 * Plays FMOD sounds for a forest NPC, chosen by the soundType set in the inspector. Start picks a
 * looping ambience key and a first-sight key for that type, hooks up sounds driven by events, then
 * starts the loop and arms the first-sight trigger. Trader, Shaman and Alchemist hear purchases
 * through ShopSlot children of the house transform. GunSmith and the default branch listen to an
 * UltimateUpgrader or WeaponUpgrader on this GameObject. Every subscription is tied to this
 * component with AddTo, so it ends when the component is destroyed.
 */
using System;
using System.Linq;
using Assets.Scripts.Shop;
using Blessings;
using FMODUnity;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Audio
{
    public class NpcSoundsForest : NpcSounds
    {
        /// <summary>
        /// Picks which branch of Start runs; BlackSmith has no case of its own and takes the
        /// default branch.
        /// </summary>
        public enum SoundType
        {
            BlackSmith,
            Trader,
            Shaman,
            Alchemist,
            GunSmith
        }
        
        [SerializeField] private SoundType soundType;
        /// <summary>
        /// Parent searched for ShopSlot components in PlayOnSlotBought and the transform the loop
        /// sound is attached to; Start's local string of the same name hides it, which is why Start
        /// writes this.house.
        /// </summary>
        [SerializeField] private Transform house;

        private AudioManagerFmod audioManager;
        private LocationManager locationManager;
        
        /// <summary>
        /// Zenject method injection; Start dereferences audioManager, so this must have run first.
        /// </summary>
        [Inject]
        private void Init(AudioManagerFmod audioManager, LocationManager locationManager)
        {
            this.audioManager = audioManager;
            this.locationManager = locationManager;
        }

        public void Start()
        {
            var tempPlace = locationManager.CurrentGenerationType;
            string house;
            string seenAudio;
            // Every branch that reaches the end must assign both house and seenAudio, because both
            // are read after the switch.
            switch (soundType)
            {
                case SoundType.Alchemist:
                    house = "SFX/Forest_location/Alchemist/Alchemist_loop";
                    seenAudio = "Actors/NPC/ForestGeneration/FO_Alchemist/AlchemistSeen";
                    var alchemistOnActionAudio = "Actors/NPC/ForestGeneration/FO_Alchemist/AlchemistAction";
                    
                    // Slot purchases are subscribed before the loop starts; the action voice plays
                    // at the NPC and the buy sound at the taken object.
                    PlayOnSlotBought(alchemistOnActionAudio, "SFX/Forest_location/Alchemist/Alchemist_buy");

                    break;
                case SoundType.Shaman:
                    house = "SFX/Forest_location/Shaman/Shaman_loop";
                    seenAudio = "Actors/NPC/ForestGeneration/FO_Shaman/ShamanSeen";
                    var shamanOnActionAudio = "Actors/NPC/ForestGeneration/FO_Shaman/ShamanAction";
                    
                    PlayOnSlotBought(shamanOnActionAudio, "SFX/Forest_location/Shaman/Shaman_buy");

                    break;
                case SoundType.Trader:
                    house = "SFX/Forest_location/Trader/Trader_loop";
                    seenAudio = "Actors/NPC/ForestGeneration/FO_Trader/TraderSeen";
                    var traderOnActionAudio = "Actors/NPC/ForestGeneration/FO_Trader/TraderAction";
                    
                    PlayOnSlotBought(traderOnActionAudio, "SFX/Forest_location/Trader/Trader_buy");

                    break;
                case SoundType.GunSmith:
                    house = "SFX/Forest_location/Gunsmith/Gunsmith_loop";
                    seenAudio = "Actors/NPC/ForestGeneration/FO_Ultimater/UltimaterSeen";
                    
                    var ultimateUpgrader = GetComponent<UltimateUpgrader>();
                    // Without an UltimateUpgrader the method returns here, so this NPC gets
                    // neither the loop nor the first-sight sound.
                    if (ultimateUpgrader == null) return;

                    // The action voice and the purchase effect are separate streams, so an act
                    // that does not upgrade still speaks.
                    ultimateUpgrader
                        .OnActed
                        .Subscribe(_ =>
                        {
                            var audioData = new FmodAudioData("Actors/NPC/ForestGeneration/FO_Ultimater/UltimaterAction", transform);
                            audioManager.Play(audioData);
                        })
                        .AddTo(this);

                    ultimateUpgrader
                        .UltimateUpgraded
                        .Subscribe(_ =>
                        {
                            var audioData = new FmodAudioData("SFX/Forest_location/Gunsmith/Gunsmith_buy", transform);
                            audioManager.Play(audioData);
                        })
                    .AddTo(this);
                    
                    break;
                default:
                    house = "SFX/Forest_location/Blacksmith/Blacksmith_loop";
                    seenAudio = "Actors/NPC/ForestGeneration/FO_Blacksmith/BlacksmithSeen";
                    
                    var weaponUpgrader = GetComponent<WeaponUpgrader>();

                    // Same early exit as the GunSmith branch: no WeaponUpgrader means no loop and
                    // no first-sight trigger.
                    if (weaponUpgrader == null)
                    {
                        return;
                    }

                    weaponUpgrader
                        .OnActed
                        .Subscribe(_ =>
                        {
                            var audioData = new FmodAudioData("Actors/NPC/ForestGeneration/FO_Blacksmith/BlacksmithAction", transform);
                            audioManager.Play(audioData);
                        })
                        .AddTo(this);

                    weaponUpgrader
                        .OnWeaponUpgraded
                        .Subscribe(_ =>
                        {
                            var audioData = new FmodAudioData("SFX/Forest_location/Blacksmith/Blacksmith_upgrade", transform);
                            audioManager.Play(audioData);
                        })
                        .AddTo(this);
                    break;
            }

            // The loop is positioned at the house, not at the NPC, and the instance Play returns
            // is kept in the inherited eventInstance.
            eventInstance = audioManager.Play(new FmodAudioData(house, this.house));

            // Armed last, so it is skipped whenever a branch returned early.
            PlayOnSeen(seenAudio);
        }

        private void PlayOnSeen(string audioKey)
        {
            // Uses the inherited seenCollider. Only entering colliders whose GameObject has a
            // PlayerStateBehaviour pass, and First completes the stream after the first match, so
            // the line plays once per NPC lifetime.
            seenCollider.OnTriggerEnter2DAsObservable()
                .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
                .First()
                .Subscribe(_ => audioManager.Play(new FmodAudioData(audioKey, transform)))
                .AddTo(this);
        }

        /// <summary>
        /// Here house is the Transform field. GetComponentsInChildren with default arguments skips
        /// inactive objects, so slots that are inactive at this call are never heard. All
        /// OnObjectTaken streams are merged into one; with no slots nothing ever plays.
        /// </summary>
        private void PlayOnSlotBought(string audioKey, string itemKey)
        {
            var shopSlots = house.GetComponentsInChildren<ShopSlot>();

            var observables = shopSlots.Select(x => x.OnObjectTaken).ToArray();
            observables
                .Merge()
                .Subscribe(x =>
                {
                    audioManager.Play(new FmodAudioData(audioKey, transform));
                    // x is the Transform the slot emitted, so the item sound comes from where the
                    // object was taken.
                    audioManager.Play(new FmodAudioData(itemKey, x));
                })
                .AddTo(this);
        }
    }
}
