/*
 * Places pooled grass sprites at child points, only while this object is on screen. When the
 * player's virtual camera is first enabled, it picks a random number of point-and-setting pairs,
 * keeps them for the object's lifetime and activates itself. After that, visibility events spawn
 * the grass from the pool when the object comes into view and return it when it leaves,
 * registering each piece with the sprite animation manager while it is out. isVisible and isShown
 * keep spawning and despawning paired.
 */
using System.Collections.Generic;
using System.Linq;
using Custom;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace Helpers
{
    public class GrassGenerator : MonoBehaviour
    {
        /// <summary>
        /// Candidate spawn positions; FindPoints can refill this list from the children.
        /// </summary>
        [SerializeField] private List<Transform> grassPoints = new List<Transform>();
        [SerializeField] private List<GrassSettings> grassSettings = new List<GrassSettings>();
        /// <summary>
        /// x is the minimum count and y the maximum, before y is clamped to the number of points.
        /// </summary>
        [SerializeField] private Vector2Int minMaxSpawnCount;

        [System.Serializable]
        public class GrassSettings
        {
            public Sprite[] RandomSpriteAnimationSprites;
            public int SpriteCount;
        }
        
        /// <summary>
        /// The chosen point and setting pairs, built once and reused on every show.
        /// </summary>
        private List<System.Tuple<Transform, GrassSettings>> grassSpawnSettings =
            new List<System.Tuple<Transform, GrassSettings>>();
        
        /// <summary>
        /// Slot i holds the grass spawned for pair i while shown, and null otherwise.
        /// </summary>
        private PoolableGrass[] spawnedGrass;
        
        
        private PoolableGrass.Pool grassPool;
        
        private CameraManager cameraManager;
        private Managers.PlayersManager playersManager;
        
        private bool isVisible;
        private bool isShown;


        [Inject]
        private void Init(PoolableGrass.Pool grassPool, Managers.PlayersManager playersManager)
        {
            this.grassPool = grassPool;
            this.playersManager = playersManager;
        }
        

        private void Start()
        {
            // Stays inactive until the spawn pairs exist, so visibility callbacks cannot fire
            // before spawnedGrass is allocated.
            gameObject.SetActive(false);
            
            // Only the first enable of the camera matters, because FirstOrDefault completes the
            // subscription after it.
            playersManager.Player.CameraManager.VirtualCamera.Value
                .OnEnableAsObservable()
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    
                    int maxCount = Mathf.Clamp(minMaxSpawnCount.y, 0, grassPoints.Count);
                    // Integer Random.Range excludes its upper bound: with minMaxSpawnCount (2, 5)
                    // and 3 points, maxCount is 3 and count is always 2.
                    int count = Random.Range(minMaxSpawnCount.x, maxCount);
            
                    while (count > 0)
                    {
                        count--;

                        Transform point = grassPoints.GetRandomElement();
                        GrassSettings setting = grassSettings.GetRandomElement();
                        grassSpawnSettings.Add(new System.Tuple<Transform, GrassSettings>(point, setting));
                    }
                    
                    // Sized to match the pairs, so ShowGrass can fill it index by index.
                    spawnedGrass = new PoolableGrass[grassSpawnSettings.Count];

                    // Unity's null check also covers a destroyed object, which skips activation in
                    // that case.
                    if (gameObject != null)
                    {
                        gameObject.SetActive(true);
                    }
                })
                .AddTo(this);
            
            
            // Becoming invisible is reported two frames late, and Switch drops that pending report
            // if the object becomes visible again first, so a brief flicker off screen does not
            // despawn and respawn the grass.
            transform
                .OnBecameVisibleAsObservable()
                .SelectTo(true)
                .Merge(transform
                    .OnBecameInvisibleAsObservable()
                    .SelectTo(false))
                .Select(visible => visible
                    ? Observable.Return(true)
                    : Observable.Return(false).DelayFrame(2))
                .Switch()
                .Subscribe(isVisible =>
                {
                    // Acts only on changes: hide on a visible-to-hidden change and show on a
                    // hidden-to-visible one.
                    if (this.isVisible && !isVisible)
                    {
                        HideGrass();
                    }

                    if (!this.isVisible & isVisible)
                    {
                        ShowGrass();
                    }

                    this.isVisible = isVisible;
                })
                .AddTo(this);
        }

        private void ShowGrass()
        {
            isShown = true;
            
            for (int i = 0; i < grassSpawnSettings.Count; i++)
            {
                System.Tuple<Transform, GrassSettings> settings = grassSpawnSettings[i];
                
                var grass = grassPool.Spawn(settings.Item1.position, settings.Item2);
                spawnedGrass[i] = grass;
                // Registered under the grass instance itself, which HideGrass uses as the key to
                // remove it.
                RandomSpriteAnimationManager.Instance.AnimatedSprites.Add(grass, grass.RandomSpriteAnimation);
            }
        }

        private void HideGrass()
        {
            // Guards against despawning twice, or before any show.
            if (!isShown) return;
            isShown = false;
            
            for (int i = 0; i < spawnedGrass.Length; i++)
            {
                PoolableGrass grass = spawnedGrass[i];

                if (grass == null)
                {
                    return;
                }
                
                RandomSpriteAnimationManager.Instance.AnimatedSprites.Remove(grass);
                grassPool.Despawn(grass);

                // Clearing the slot marks it empty for the next hide.
                spawnedGrass[i] = null;
            }
        }

        public void FindPoints()
        {
            grassPoints?.Clear();
            // GetComponentsInChildren also returns this object's own transform, so that becomes a
            // spawn point too.
            grassPoints = transform.GetComponentsInChildren<Transform>().ToList();
        }
    }
}
