/*
 * Applies upgrade-tree purchases to the player's talent list. Buying pays Exp for a talent's next
 * level and adds a new level-1 instance of that talent. Removing cancels, disposes and drops a
 * single talent, and Reset does this for all of them. Talents are created from setting names
 * through the factory and matched against owned ones by equality or by type.
 */
using System;
using Player;
using Talents;
using UnityEngine;
using Zenject;
using Factories;
using System.Linq;

namespace Managers
{
    public class UpgradeTreeManager
    {
        [Inject] private PlayerStateBehaviour state;
        [Inject] private TalentFactory talentFactory;

        [Inject] private Architecture.GameManager gameManager;

        public void Upgrade(TalentSettings settings)
        {
            if (CanUpgrade(settings) == false)
                return;
            // The price is read from the talent's current level before the new instance is added.
            gameManager.Exp.Value -= settings.GetPrice(GetLevel(settings));
            // Type.GetType resolves the name only if it is assembly-qualified or found in this or
            // a core assembly; otherwise it returns null.
            AddAbility(System.Type.GetType(settings.Name));
        }

        public void RemoveAbility(TalentSettings settings)
        {
            ITalent removeAbility = talentFactory.Create(System.Type.GetType(settings.Name), 1);
            // The owned talent is found by Equals against a fresh level-1 instance, so matching
            // depends on the talent's Equals.
            ITalent ability = state.PlayerTalentManager.Improvements.FirstOrDefault(improvement => improvement.Equals(removeAbility));
            if (ability != null)
            {
                ability.Cancel();
                ability.Dispose();
                state.PlayerTalentManager.Remove(ability);
            }
        }

        public void Reset()
        {
            // Each talent is cancelled and disposed before the list is emptied.
            state.PlayerTalentManager.Improvements.ForEach(improvement =>
            {
                improvement.Cancel();
                improvement.Dispose();
            });
            state.PlayerTalentManager.Improvements.Clear();
        }

        public bool CanUpgrade(TalentSettings settings) => gameManager.Exp.Value >= settings.GetPrice(GetLevel(settings));

        private void AddAbility(Type talentKey)
        {
            var talent = talentFactory.Create(talentKey, 1);

            state.PlayerTalentManager.Add(talent);
        }

        private int GetLevel(TalentSettings settings)
        {
            // The temporary instance is created only to read its type key.
            ITalent talent = talentFactory.Create(settings.Name, 1);
            ITalent ownerTalent = state.PlayerTalentManager.Get(talent.SavableData.Type);

            // An unowned talent counts as level 0, so its price is the level-0 price.
            if (!state.PlayerTalentManager.HasTalent(talent))
            {
                return 0;
            }

            return ownerTalent.GetTalentData().Level;
        }
    }
}
