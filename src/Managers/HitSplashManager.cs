/*
 * Spawns a hit splash effect whenever the stats manager reports health loss flagged as damage. The
 * splash is placed near the owner's position. The constructor wires the subscription, but the pool
 * arrives later through the injected Init method, so injection must finish before the first damage
 * event. Dispose ends the subscription.
 */
using UniRx;
using UnityEngine;
using Zenject;

namespace Managers
{
    public class HitSplashManager : System.IDisposable
    {
        private CompositeDisposable disposable;
        private HitSplash.Pool splashPool;

        [Inject]
        private void Init(HitSplash.Pool splashPool)
        {
            this.splashPool = splashPool;
        }

        public HitSplashManager(StatsManager statsManager, StateBehaviour stateBehaviour)
        {
            disposable = new CompositeDisposable();

            statsManager.OnReduceHealth
                .Where(data => data.IsDamaged)
                .Subscribe(data =>
                {
                    ShowSplash(data.RawData, (Vector2)stateBehaviour.transform.position);
                }).AddTo(disposable);
        }

        private void ShowSplash(DamageData damageData, Vector2 position)
        {
            // Moves the splash 0.2 units back along the attack direction; a direction of (3,4)
            // normalizes to (0.6,0.8), so the splash lands at position minus (0.12,0.16).
            splashPool.Spawn(position - damageData.AttackDirection.normalized * 0.2f);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
