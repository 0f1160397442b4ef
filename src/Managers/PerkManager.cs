/*
 * Manages a player's perks by string id on top of the shared improvement base, using an injected
 * storage and factory. Load rebuilds each perk through the factory and passes it to the virtual
 * Add, so subclass overrides also apply to loaded perks. Remove and Upgrade look perks up by id;
 * Remove does nothing when the id is absent, and Upgrade logs an error.
 */
using System.Linq;
using Perks;
using Storages;
using UnityEngine;
using Zenject;

namespace Managers
{
    public class PerkManager : ImprovementManager<IPerk, PerkSettings, PerkData>
    {
        [Inject] private PerkStorage perkStorage;
        [Inject] private Factories.PerkFactory perkFactory;
        public PerkStorage PerkStorage => perkStorage;

        public PerkManager(PlayerStateBehaviour player) : base(player)
        {
        }

        public override void Add(IPerk perk)
        {
            // Null perks are ignored, so a factory result of null during Load adds nothing.
            if (perk == null) return;

            base.Add(perk);
        }

        public virtual void Remove(string id)
        {
            IPerk perk = Get(id);
            if (perk == null) return;

            // The perk is cancelled and disposed before it leaves the collection, so its effect is
            // taken off the player first.
            perk.Cancel();
            perk.Dispose();
            Improvements.Remove(perk);
        }

        public void Upgrade(string id)
        {
            IPerk perk = Get(id);
            if (perk == null)
            {
                Debug.LogError("Can't upgrade non existing perk " + id);
                return;
            }

            perk.Upgrade();
        }

        public virtual bool HasPerk(IPerk perk)
        {
            // Matches by id, not by instance, so a different object with the same id counts as
            // held.
            return Get(perk.SavableData.Id) != null;
        }

        public virtual IPerk Get(string id)
        {
            // Returns the first perk with this id, or null; base Add does not stop duplicate ids
            // here.
            return Improvements.FirstOrDefault(a => a.SavableData.Id == id);
        }

        public override void Load(PerkData[] savedData)
        {
            foreach (PerkData data in savedData)
            {
                var perk = perkFactory.Create(data);
                Add(perk);
            }
        }
    }
}
