/*
 * Heals the player slowly while no enemy is near and health is at or below a share of max health
 * that grows with stack count. A 0.1-second poll of nearby enemy colliders sets inFight. A
 * per-frame stream reads inFight to toggle the VFX, pause or resume a looping heal sound, and add
 * health. All subscriptions, along with the sound and VFX cleanup, are tied to the base
 * disposable.
 */
using System;
using System.Linq;
using Communicate;
using UniRx;
using UnityEngine;

#nullable enable

namespace Buffs
{
    public class ReprieveBuff : Buff<ReprieveBuff.Settings, BuffData>
    {
        [Serializable]
        public new class Settings : BuffSettings
        {
            public float HealPerCount = 0.2f;
            public float HealSpeed = 5f;
        }
        
        private readonly RestoringVFX.Pool restoringPool;
        
        private FMOD.Studio.EventInstance healSound;

        public ReprieveBuff(Settings settings, BuffData data, RestoringVFX.Pool restoringPool) : base(settings, data)
        {
            this.restoringPool = restoringPool;
        }

        /// <summary>
        /// Shows the per-stack share as a percent, e.g. 0.2 becomes 20.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.HealPerCount * 100);

        protected override void CountChanged()
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // Starts true, so no healing happens until the first poll, 0.1 s after Apply.
            bool inFight = true;
            float healValue = 0;
            RestoringVFX vfx = restoringPool.Spawn(player.transform);

            healSound = player.AudioManagerFmod.Play(new Models.FmodAudioData("SFX/AOE/ValerianHeal/Loop", player.transform, null, 0f, true, true));
            // Starts paused; the update stream resumes it only while healing.
            healSound.setPaused(true);

            // The cleanup captures this local copy, so it stops and releases the instance created
            // by this Apply even if the field is later reassigned.
            var sound = healSound;
            Disposable.Create(() =>
            {
                sound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                sound.release();
                restoringPool.Despawn(vfx);
            }).AddTo(disposable);
            
            // Counts enemies within a radius of 5 on the Enemy and GhostEnemy layers.
            Observable.Interval(TimeSpan.FromSeconds(0.1f))
                .Select(_ => Physics2D.OverlapCircleAll(
                    player.transform.position,
                    5f,
                    LayerMask.GetMask("Enemy", "GhostEnemy"))
                    .Select(collider => collider.GetComponent<EnemyStateBehaviour>())
                    .ToArray())
                .Subscribe(x =>
                {
                    inFight = x.Length != 0;
                    if (inFight)
                    { 
                        healValue = 0;

                        healSound.setPaused(true);
                    }
                })
                .AddTo(disposable);

            Observable.EveryUpdate()
                .Select(_ =>
                {
                    var maxHealthValue = player.StatsManagerPlayer.Health.MaxValue.Value;
                    var currentHealthValue = player.StatsManagerPlayer.Health.Value;
                    // The threshold is max health times HealPerCount times Count. For example, 100
                    // * 0.2 * 2 = 40, so healing runs at 40 health or less.
                    var visibleVFX = !inFight && currentHealthValue <= maxHealthValue * CalculateValue();
                    vfx.Show(visibleVFX);

                    return visibleVFX;
                })
                .Do(x =>
                {
                    healSound.setPaused(!x);
                })
                .Where(x => x)
                .Subscribe(_ =>
                {
                    // HealSpeed is per second; at 5 and 60 fps, each frame adds about 0.083.
                    float delta = ImprovementSettings.HealSpeed * Time.deltaTime;
                    player.StatsManagerPlayer.Health.ChangeAt(delta, true);
                    healValue += delta;
                })
                .AddTo(disposable);
        }

        private float CalculateValue() => ImprovementSettings.HealPerCount * ImprovementSavableData.Count;
    }
}
