/*
 * Tracks the player's talent progression in one serializable TalentManagerData: the unlocked
 * talent data, the tree level, and per-character presets of talent type names. Save returns that
 * object and Load replaces it. Exp from the game manager pays for unlocking a line of talents and
 * for upgrading a single talent. GetTalent builds a new talent object from the stored data through
 * the factory on every call. ItitManager fills the settings-to-talent map and copies levels from
 * any unlocked data.
 */
using Factories;
using Models;
using Player;
using Storages;
using System;
using System.Collections.Generic;
using System.Linq;
using Talents;
using UniRx;
using UnityEngine;
using Zenject;

namespace Managers
{
    public class TalentManager
    {
        private TalentStorage talents;
        private PlayersSettings settings;

        private TalentFactory talentFactory;
        private PlayersManager playersManager;

        [Inject] private Architecture.GameManager gameManager;

        public int Level => TalentData.Level;
        /// <summary>
        /// This is the number of lines, rounded up; for example, 7 talents at 3 per line gives
        /// ceil(7/3) = 3.
        /// </summary>
        public int MaxLevel => Mathf.CeilToInt((float)AllTalents.Count / talentsInLine);
        public TalentManagerData TalentData { get; private set; }

        private int talentsInLine = 3;

        public TalentManager(TalentStorage talents, PlayersSettings settings,
            TalentFactory talentFactory, PlayersManager playersManager)
        {
            this.talents = talents;
            this.settings = settings;
            this.talentFactory = talentFactory;
            this.playersManager = playersManager;
            // Field initializers run before the constructor body, so talentsInLine is already 3
            // when GetNewData reads it.
            TalentData = GetNewData();
        }

        public Subject<int> OnUnlockLine = new Subject<int>();

        public Subject<ITalent> OnTalentUpgrade = new Subject<ITalent>();

        public Subject<Unit> OnWindowClose = new Subject<Unit>();

        public Dictionary<TalentSettings, ITalent> AllTalents = new Dictionary<TalentSettings, ITalent>();

        public void ItitManager()
        {
            // The map is built only when it is empty; later calls leave the existing entries as
            // they are.
            if (AllTalents.Count == 0)
            {
                foreach (TalentSettings settings in talents.EditorSettings)
                {
                    ITalent talent = talentFactory.Create(settings.Name, 0);
                    ITalent oldTalent = GetTalent(settings.Name);
                    if (oldTalent != null)
                    {
                        // Each talent is created at level 0 and then takes its level from the
                        // unlocked data, if that talent is unlocked.
                        talent.GetTalentData().Level = oldTalent.GetTalentData().Level;
                    }
                    AllTalents.Add(settings, talent);
                }
            }
        }

        public bool Unlock(
            List<TalentSettings> settings, int cost, int level)
        {
            // Nothing changes unless the whole cost can be paid. Each listed setting must be a key
            // in AllTalents, or the indexer throws.
            if (gameManager.Exp.Value >= cost)
            {
                foreach (var settingsItem in settings)
                {
                    TalentData.UnlockedTalents.Add(AllTalents[settingsItem].GetTalentData());
                }
                gameManager.Exp.Value -= cost;
                // The tree level is set to the given value, not incremented.
                TalentData.Level = level;

                return true;
            }
            return false;
        }

        public bool Upgrade(TalentSettings settings)
        {
            ITalent talent = GetTalent(settings.Name);
            // The price depends on the current level. GetTalent returns null for a talent that is
            // not unlocked, so the talent must be unlocked first.
            int priceLevel = talent.GetTalentData().Level;
            int price = settings.GetPrice(priceLevel);
            if (gameManager.Exp.Value >= price)
            {
                GetTalent(settings.Name).Upgrade();
                gameManager.Exp.Value -= price;

                return true;
            }
            return false;
        }

        public void Load(TalentManagerData data)
        {
            // A null save falls back to fresh default data.
            TalentData = data ?? GetNewData();
        }

        public TalentManagerData Save()
        {
            // Returns the live object, so later changes show up in it.
            return TalentData;
        }

        public bool HasTalent(string type)
        {
            return GetTalent(type) != null;
        }

        public ITalent GetTalent(string type)
        {
            // Matches the first unlocked entry with this type name; the result is null if none
            // matches.
            TalentData data = TalentData.UnlockedTalents.FirstOrDefault(a => a.Type == type);
            if (data != null)
            {
                return talentFactory.Create(data);
            }
            return null;
        }

        public void SavePreset(Type playerType, string[] preset)
        {
            TalentData.CharactersPresets[playerType] = preset;
        }

        public TalentData[] GetPlayerTalentDatas(Type playerType)
        {
            List<TalentData> talentDatas = new List<TalentData>();
            // The player type must have a preset, or the dictionary throws. Every name in the
            // preset must be unlocked, or GetTalent returns null.
            foreach (string talentData in TalentData.CharactersPresets[playerType])
            {
                talentDatas.Add(GetTalent(talentData).GetTalentData());
            }

            return talentDatas.ToArray();
        }

        private TalentManagerData GetNewData()
        {
            var all = new List<TalentData>();
            // The first talentsInLine editor settings are unlocked at level 0, so at least three
            // settings must exist.
            for (int i = 0; i < talentsInLine; i++)
            {
                ITalent talent = talentFactory.Create(talents.EditorSettings[i].Name, 0);
                all.Add(talent.GetTalentData());
            }

            List<string> selectedTalents = new List<string>();
            // all.Count is 3 and the step is 3, so the loop runs once with i = 0. Each preset
            // therefore holds only the first setting's name.
            for (int i = 0; i < all.Count; i += talentsInLine)
            {
                selectedTalents.Add(talents.EditorSettings[i].Name);
            }

            var presets = new Dictionary<Type, string[]>();
            foreach (var player in settings.AvailablePlayers)
            {
                // Presets are keyed by the runtime type of each available player; two players of
                // the same type would make Add throw.
                presets.Add((player).GetType(), selectedTalents.ToArray());
            }

            return new TalentManagerData(all, presets, 1);
        }
    }

    [Serializable]
    public class TalentManagerData
    {
        public TalentManagerData(List<TalentData> data,
            Dictionary<Type, string[]> presets, int level)
        {
            UnlockedTalents = data;
            CharactersPresets = presets;
            Level = level;
        }

        public List<TalentData> UnlockedTalents;
        public Dictionary<Type, string[]> CharactersPresets;
        public int Level;
    }
}
