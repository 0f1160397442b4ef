/*
 * When applied, spawns a pooled fireball axle attached to the player. The axle's ball count is
 * resized whenever the stack count changes, and Cancel returns it to the pool. The settings object
 * is handed to the pool, so the axle reads its cooldown, speeds and radii from it.
 */
using System;
using Player;
using Zenject;

namespace Buffs
{
    public class SpiritGuardian : Buff<SpiritGuardian.Settings, SpiritGuardian.Data>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float Cooldown = 30f;
            public float RotateSpeed = 5f;
            public float FlySpeed = 5f;
            public float SplashRadius = 3f;
            public float SearchRadius = 5f;
            public float SearchInterval = 5f;
        }

        [Serializable]
        public class Data : BuffData
        {
            public bool NeedSound = true;
        }

        private FireBallAxle axle;

        private FireBallAxle.Pool fireBallPool;

        public override string Description => string.Format(GetBuffName(), ImprovementSettings.Cooldown);

        public SpiritGuardian(Settings settings, Data data, FireBallAxle.Pool fireBallPool) : base(settings, data)
        {
            this.fireBallPool = fireBallPool;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            SpawnAxle(player);
            // After the first spawn the flag is stored as false, so later applications from the
            // same data spawn silently.
            ImprovementSavableData.NeedSound = false;
        }

        private void SpawnAxle(PlayerStateBehaviour player)
        {
            axle = fireBallPool.Spawn(ImprovementSettings, player.gameObject, ImprovementSavableData.NeedSound);
        }

        protected override void CountChanged()
        {
            // Depends on Apply having spawned the axle first.
            axle.UpdateBalls(ImprovementSavableData.Count);
        }

        public override void Cancel()
        {
            base.Cancel();
            fireBallPool.Despawn(axle);
        }
    }
}
