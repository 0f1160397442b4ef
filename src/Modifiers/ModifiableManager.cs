/*
 * Keeps a reactive list of IModifiable objects that mirrors the player inventory's active
 * equipment views. The list is seeded from ActiveEquipmentViews, and each OnEquipmentViewChanged
 * pair swaps one entry for another. Reset rebuilds both the list and the subscription, and Dispose
 * ends the subscription.
 */
using Modifiers;
using System;
using UniRx;

namespace Modifiers
{
    public class ModifiableManager : IDisposable
    {
        public ReactiveCollection<IModifiable> Modifiables { get; }

        private readonly PlayerInventory playerInventory;

        private CompositeDisposable disposable = new CompositeDisposable();

        public ModifiableManager(PlayerInventory playerInventory)
        {
            Modifiables = new ReactiveCollection<IModifiable>();
            this.playerInventory = playerInventory;

            playerInventory.ActiveEquipmentViews.ForEach(equipmentView => Modifiables.Add(equipmentView));

            playerInventory.OnEquipmentViewChanged.Subscribe(v =>
            {
                // Item1 is dropped and Item2 is added, so a swap keeps the count unchanged when
                // Item1 was present.
                Modifiables.Remove(v.Item1);
                Modifiables.Add(v.Item2);
            }).AddTo(disposable);
        }

        public void Reset()
        {
            // The old subscription is disposed first; otherwise two handlers would each add Item2,
            // giving duplicates.
            disposable?.Dispose();
            disposable = new CompositeDisposable();

            // This also drops entries that other code added directly to Modifiables.
            Modifiables.Clear();

            playerInventory.ActiveEquipmentViews.ForEach(equipmentView => Modifiables.Add(equipmentView));

            playerInventory.OnEquipmentViewChanged.Subscribe(v =>
            {
                Modifiables.Remove(v.Item1);
                Modifiables.Add(v.Item2);
            }).AddTo(disposable);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
