/*
 * Revives the player when damage leaves health at zero or below, unless an unused ReviveTalent is
 * present. After reviving, it raises OnLastChanceRevived, plays the activation sound and consumes
 * one copy of the artifact that carries this buff.
 */
using System;
using System.Linq;


using Effects;

using Effects.Base;

using Models;

using ScrObj;

using Talents;

using UniRx;

using UnityEngine;

namespace Buffs
{
    public class LastChanceBuff : Buff<LastChanceBuff.Settings, BuffData>
    {
        GlobalEventManager eventManager;

        public LastChanceBuff(Settings settings, BuffData data, GlobalEventManager eventManager) : base(settings, data)
        {
            this.eventManager = eventManager;
        }

        public override string Description => GetBuffName();

        protected override void CountChanged()
        {

        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.AfterDamage
             .Where(x => player.StatsManagerPlayer.Health.Value <= 0f)
             .Subscribe(_ =>
             {
                 var revive = player.PlayerTalentManager.Improvements.FirstOrDefault(revive => revive is ReviveTalent) as ReviveTalent;
                 // The buff acts if the ReviveTalent is missing or already used; an unused talent
                 // takes precedence over it.
                 if (revive == null || revive.ImprovementSavableData.WasUsed)
                 {
                     player.Revive(ImprovementSettings.HealPercent, ImprovementSettings.BuffSprite);
                     eventManager.OnLastChanceRevived.OnNext(Unit.Default);

                     // Picks the first artifact whose buffs include a LastChanceBuff.
                     var artifact = player.ArtifactManager.Improvements.First(x => x.Buffs.Any(d => d is LastChanceBuff));
                     player.AudioManagerFmod.Play(new FmodAudioData("SFX/AOE/LifeWater/Activate", player.transform));

                     // With one stack left, the artifact goes through ArtifactManager.Remove. With
                     // more stacks, Count drops by one and the matching entry is taken straight
                     // out of the Improvements list.
                     if (ImprovementSavableData.Count == 1)
                     {
                         player.ArtifactManager.Remove(artifact);
                     }
                     else
                     {
                         ImprovementSavableData.Count -= 1;
                         player.ArtifactManager.Improvements.Remove(artifact);
                     }
                 }
             })
             .AddTo(disposable);
        }

        [Serializable]
        public class Settings : BuffSettings
        {
            public Sprite BuffSprite;
            public float HealPercent = 1;
        }
    }
}
