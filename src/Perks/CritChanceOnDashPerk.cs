/*
 * Grants a crit chance bonus after a dash, lasting until the timeout passes or the next player
 * OnHit event, whichever comes first. Apply registers one Sum modifier on CritChance. One
 * subscription to dash presses sets the modifier to CalculateValue and marks the perk as working.
 * Another races a Timeout timer against player.OnHit and sets the modifier back to 0. Cancel
 * removes the modifier.
 */
using Models;
using System;
using UniRx;

namespace Perks
{
    public class CritChanceOnDashPerk : Perk<CritChanceOnDashPerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float CritChancePerLevel = 20f;
            public float Timeout = 2f;
        }

        private ModifiableValueData critChanceModifier;

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        public CritChanceOnDashPerk(Settings settings, PerkData data) : base(settings, data)
        {
            critChanceModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.StatsManagerPlayer.CritChance.AddModifier(data: critChanceModifier);

            // Only true emissions of Dash count as a dash.
            var dashStream = player.PlayerInputManager.Dash.Where(x => x);
            IObservable<bool> onHitStream = player.OnHit.SelectTo(false);

            dashStream.Subscribe(_ =>
            {
                critChanceModifier.Value = CalculateValue();

                isWorking = true;
                OnAnyChange.OnNext(this);
            })
                .AddTo(disposable);

            // Each dash starts a new race, and SelectManyLatest drops the previous one. First ends
            // a race at whichever comes first, the timer or the hit event.
            dashStream.SelectManyLatest(dash =>
                Observable.Merge(Observable.Timer(TimeSpan.FromSeconds(ImprovementSettings.Timeout)).SelectTo(dash),
                                 onHitStream).First())

                .Subscribe(_ =>
                {
                    critChanceModifier.Value = 0;

                    isWorking = false;
                    OnAnyChange.OnNext(this);
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // There is no base term here; level 1 gives 20 and level 3 gives 60.
            return ImprovementSettings.CritChancePerLevel * ImprovementSavableData.Level;
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.CritChance.DeleteModifier(critChanceModifier);
        }
    }
}
