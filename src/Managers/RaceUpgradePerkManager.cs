/*
 * PerkManager variant where adding a perk whose id is already held upgrades the existing perk
 * instead of storing a duplicate; Load also uses this Add.
 */
using Perks;
using UnityEngine;
using Zenject;

namespace Managers
{
    public class RaceUpgradePerkManager : PerkManager
    {
        public RaceUpgradePerkManager(PlayerStateBehaviour player) : base(player)
        {
        }
        
        public override void Add(IPerk perk)
        {
            if (perk == null) return;

            var perkTemp = Get(perk.SavableData.Id);
            if(perkTemp != null)
            {
                perkTemp.Upgrade();
                return;
            }
            
            base.Add(perk);
        }
    }
}
