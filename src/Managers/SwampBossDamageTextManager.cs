/*
 * Shows damage and miss text at the transform of the hit target's GameObject rather than the
 * owner's, skipping reports without a target object.
 */
#region

using Enemies.Bosses.SwampBoss;
using UniRx;

#endregion

namespace Managers {
    public class SwampBossDamageTextManager : DamageTextManager {
        private SwampBossHead swampBossHead;
        private SmawpBossTail swampBossTail;

        public SwampBossDamageTextManager(StatsManager statsManager, StateBehaviour stateBehaviour,
            DamageText.Pool pool,
            SwampBossHead swampBossHead, SmawpBossTail swampBossTail)
            : base(statsManager, stateBehaviour, pool) {
            this.swampBossHead = swampBossHead;
            this.swampBossTail = swampBossTail;
        }

        /// <summary>
        /// Replaces the base subscription rather than extending it, so only target-positioned text
        /// is shown.
        /// </summary>
        public override void Initialize() {
            statsManager.OnReduceHealth
                .Where(data => data.IsDamaged || data.IsDodged)
                .Where(data => data.RawData?.Target?.GameObject != null)
                .Subscribe(data => { ShowText(data, data.RawData.Target.GameObject.transform); })
                .AddTo(disposable);
        }
    }
}
