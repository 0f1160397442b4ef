/*
 * Manages talents keyed by their type string. Add upgrades an existing talent of the same type
 * instead of storing a second one. Load and SetTalents call the base Add directly, so saved
 * entries are applied as given and same-type entries are not merged. Save returns an empty array,
 * so talents add nothing to saved data through this manager.
 */
using System.Linq;
using Talents;
using UnityEngine;
using Zenject;

namespace Managers
{
    public class PlayerTalentManager : ImprovementManager<ITalent, TalentSettings, TalentData>
    {
        [Inject]
        private Factories.TalentFactory talentFactory;
        public PlayerTalentManager(PlayerStateBehaviour player) : base(player)
        {
        }

        public override void Add(ITalent talent)
        {
            if (talent == null) return;

            // For example, adding a talent whose type is already held upgrades the held one once,
            // and the new instance is neither stored nor applied.
            var talentTemp = Get(talent.SavableData.Type);
            if (talentTemp != null)
            {
                talentTemp.Upgrade();
                return;
            }

            base.Add(talent);
        }

        public void Remove(ITalent talent)
        {
            if (talent == null) return;

            // Takes the talent's effect off the player before dropping it; the talent is not
            // checked for membership first.
            talent.Cancel();
            talent.Dispose();
            Improvements.Remove(talent);
        }

        public void Upgrade(string type)
        {
            ITalent talent = Get(type);
            if (talent == null)
            {
                Debug.LogError("Can't upgrade non existing perk " + type);
                return;
            }

            talent.Upgrade();
        }

        public bool HasTalent(ITalent talent)
        {
            // Compares by type, so any talent of the same type counts as held.
            return Get(talent.SavableData.Type) != null;
        }

        public ITalent Get(string type)
        {
            return Improvements.FirstOrDefault(a => a.SavableData.Type == type);
        }

        public override TalentData[] Save()
        {
            return new TalentData[0];
        }

        public void SetTalents(TalentData[] savedData )
        {
            foreach (TalentData data in savedData)
            {
                var talent = talentFactory.Create(data);
                // Bypasses this class's Add, so saved talents are applied as separate entries even
                // when types repeat.
                base.Add(talent);
            }
        }
        
         public override void Load(TalentData[] savedData)
        {
            foreach (TalentData data in savedData)
            {
                var talent = talentFactory.Create(data);
                base.Add(talent);
            }
        }
    }
}
