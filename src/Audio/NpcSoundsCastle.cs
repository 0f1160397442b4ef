/*
 * Gives each castle NPC its sounds according to the serialized soundType. Start picks a looping
 * ambience key and wires one-shot sounds to the matching shop or upgrader events. It then plays
 * the loop at the house transform and keeps it in the inherited eventInstance. The trader, shaman
 * and alchemist react to any item taken from a shop slot under the house. The gunsmith and
 * blacksmith listen to the act and upgrade events of their upgrader component.
 */
using System.Linq;
using Assets.Scripts.Shop;
using Blessings;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Audio
{
    public class NpcSoundsCastle : NpcSounds
    {
        [SerializeField] private SoundType soundType;
        [SerializeField] private Transform house;
        private AudioManagerFmod audioManager;
        private LocationManager locationManager;


        [Inject]
        private void Init(AudioManagerFmod audioManager, LocationManager locationManager)
        {
            this.audioManager = audioManager;
            this.locationManager = locationManager;
        }

        public void Start()
        {
            var generationType = locationManager.CurrentGenerationType;

            string key;
            // BlackSmith shares the default branch, so any value not listed also gets the
            // blacksmith sounds.
            switch (soundType)
            {
                case SoundType.Alchemist:
                    key = "SFX/Castle_location/Alchemist/Alchemist_loop";
                    PlayOnSlotBought("Actors/NPC/CastleGeneration/CA_Alchemist/AlchemistAction",
                        "SFX/Castle_location/Alchemist/Alchemist_buy");
                    break;
                case SoundType.Shaman:
                    key = "SFX/Castle_location/Shaman/Shaman_loop";
                    PlayOnSlotBought("Actors/NPC/CastleGeneration/CA_Shaman/ShamanAction",
                        "SFX/Castle_location/Shaman/Shaman_buy");
                    break;
                case SoundType.Trader:
                    key = "SFX/Castle_location/Trader/Trader_loop";
                    PlayOnSlotBought("Actors/NPC/CastleGeneration/CA_Trader/TraderAction",
                        "SFX/Castle_location/Trader/Trader_buy");

                    break;
                case SoundType.GunSmith:
                    key = "SFX/Castle_Location/Gunsmith/Gunsmith_loop";
                    var uu = GetComponent<UltimateUpgrader>();
                    // Returning here skips the loop playback at the end of Start, so a gunsmith
                    // without an UltimateUpgrader plays no sound at all.
                    if (uu == null) return;


                    uu.OnActed.Subscribe(_ => audioManager.Play(new FmodAudioData(
                            "Actors/NPC/CastleGeneration/CA_Ultimater/UltimaterAction", transform)))
                        .AddTo(this);

                    uu.UltimateUpgraded.Subscribe(_ => audioManager.Play(
                            new FmodAudioData("SFX/Castle_location/Gunsmith/Gunsmith_buy", transform)))
                        .AddTo(this);

                    break;
                case SoundType.BlackSmith:
                default:
                    key = "SFX/Castle_location/Blacksmith/Blacksmith_loop";
                    var wu = GetComponent<WeaponUpgrader>();
                    // As with the gunsmith, a missing WeaponUpgrader leaves this NPC silent.
                    if (wu == null) return;

                    wu.OnActed.Subscribe(_ => audioManager.Play(new FmodAudioData(
                            "Actors/NPC/CastleGeneration/CA_Alchemist/AlchemistAction", transform)))
                        .AddTo(this);

                    wu.OnWeaponUpgraded.Subscribe(_ => audioManager.Play(
                            new FmodAudioData("SFX/Castle_location/Blacksmith/Blacksmith_upgrade",
                                transform)))
                        .AddTo(this);
                    break;
            }

            // Keeping the loop in eventInstance lets the base class pause it on disable and end it
            // in StopSound.
            eventInstance = audioManager.Play(new FmodAudioData(key, house));
        }

        private void PlayOnSlotBought(string audioKey, string itemKey)
        {
            // Slots are gathered once, when Start runs, so slots added under the house later are
            // not heard. Each take plays the NPC action at this transform and the item sound at
            // the transform the slot emits.
            var listen = Observable.Merge(house
                    .GetComponentsInChildren<ShopSlot>().Select(x => x.OnObjectTaken))
                .Subscribe(
                    x =>
                    {
                        audioManager.Play(new FmodAudioData(audioKey, transform));
                        audioManager.Play(new FmodAudioData(itemKey, x));
                    }).AddTo(this);
        }

        /// <summary>
        /// Serialized as its integer value, so a newly added component starts as BlackSmith (0).
        /// </summary>
        public enum SoundType
        {
            BlackSmith,
            Trader,
            Shaman,
            Alchemist,
            GunSmith,
        }
    }
}
