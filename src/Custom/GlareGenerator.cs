/*
 * Spawns a pooled glare at this object's position while its renderer is visible and despawns it
 * when it becomes invisible. Outside the swamp boss location, the object is deactivated until the
 * player's virtual camera is next enabled. isShown pairs each spawn with one despawn.
 */
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class GlareGenerator : MonoBehaviour
    {
        private PoolableGlare spawnedGlare;
        private PoolableGlare.Pool glarePool = default;
        private PlayersManager playersManager = default;
        private LocationManager locationManager = default;
        private bool isVisible = false;
        private bool isShown = false;
        
        [Inject]
        private void Init(PoolableGlare.Pool glarePool, PlayersManager playersManager, LocationManager locationManager)
        {
            this.glarePool = glarePool;
            this.playersManager = playersManager;
            this.locationManager = locationManager;
        }

        private void Start()
        {
            if (locationManager.CurrentGenerationType != "SwampBossLocation")
            {
                gameObject.SetActive(false);
                // FirstOrDefault takes only the next OnEnable of the camera, and the null check
                // covers this object being destroyed before that happens.
                playersManager.Player.CameraManager.VirtualCamera.Value.OnEnableAsObservable().FirstOrDefault().Subscribe(_ =>
                {
                    if (gameObject != null)
                    {
                        gameObject.SetActive(true);
                    }
                }).AddTo(this);
            }

            Observable.Merge(
                    transform.OnBecameVisibleAsObservable().SelectTo(true),
                    transform.OnBecameInvisibleAsObservable().SelectTo(false))
                .Select(visible => visible
                    ? Observable.Return(true)
                    : Observable.Return(false).DelayFrame(2))
                .Switch()
                .Subscribe(isVisible =>
                {
                    if (this.isVisible && !isVisible)
                    {
                        HideGlare();
                    }

                    if (!this.isVisible & isVisible)
                    {
                        ShowGlare();
                    }

                    this.isVisible = isVisible;
                }).AddTo(this);
        }

        private void ShowGlare()
        {
            if (isShown)
            {
                return;
            }

            isShown = true;
            spawnedGlare = glarePool.Spawn(transform.position);
        }

        private void HideGlare()
        {
            if (!isShown)
            {
                return;
            }

            isShown = false;
            glarePool.Despawn(spawnedGlare);
        }
    }
}
