/*
 * Drives which arm and hand objects the player shows. SwitchArms pushes a request into a stream
 * that swaps in the change-arms pose and blocks further switches until a timer of the request's
 * duration calls Reset. Separate subscriptions keep the weapon, shield and bow hands in step with
 * the player's state and with which equipment views are enabled. All subscriptions end with this
 * component through AddTo.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Player {
    public class PlayerArms : MonoBehaviour {
        [SerializeField] private Transform defaultArms;
        [SerializeField] private Transform changeArms;
        [SerializeField] private Transform hands;
        [SerializeField] private Transform weaponHand;
        [SerializeField] private Transform bowHand;
        [SerializeField] private Transform shieldHand;
        [SerializeField] private SpriteRenderer changeArmsSpriteRenderer;
        [SerializeField] private Sprite defaultChangeArmsSprite;
        [SerializeField] private Sprite returnChangeArmsSprite;
        [SerializeField] private WeaponView weaponView;
        [SerializeField] private BowView bowView;
        [SerializeField] private ShieldView shieldView;
        [Inject] private PlayerStateBehaviour player;
        
        /// <summary>
        /// True while a switch pose is showing. Only forced requests get through while it is set,
        /// and Reset clears it.
        /// </summary>
        [HideInInspector] public bool SwitchIsBlocked = false;
        private Subject<SwitchArmsData> switchArmsStream = new Subject<SwitchArmsData>();
        private Sprite currentSprite;
        
        private void Start() {
            // SelectManyLatest drops the pending timer whenever a new request is accepted, so
            // Reset runs Duration seconds after the latest accepted switch rather than the first.
            this.switchArmsStream
                .Where(x => !SwitchIsBlocked || x.IsForced)
                .Do(x => {
                    defaultArms.gameObject.SetActive(false);
                    changeArms.gameObject.SetActive(true);
                    // The hands object stays visible only for a return-state switch, which also
                    // chooses the return sprite.
                    hands.gameObject.SetActive(x.IsReturnState);
                    changeArmsSpriteRenderer.sprite = x.IsReturnState ? returnChangeArmsSprite : defaultChangeArmsSprite;
                    SwitchIsBlocked = true;
                })
                .SelectManyLatest(x => Observable.Timer(TimeSpan.FromSeconds(x.Duration)).First())
                .Subscribe(_ => { Reset(); })
                .AddTo(this);

            HandsShowing();
        }

        private void HandsShowing()
        {
            var availableStates = new[] { typeof(IdleStatePlayer), typeof(MovementStatePlayer),
                typeof(DashStatePlayer), typeof(DamageState)
            };  
            
            // Recomputes on every equipment view change and every state change. The weapon hand
            // shows only in idle, movement, dash or damage state, and only while the weapon view
            // itself is hidden.
            player.Inventory.OnEquipmentViewChanged.Select(_ => player.CurrentState.Value)
                .Merge(player.CurrentState)
                .Select(x => availableStates.Contains(x.GetType()) && !weaponView.gameObject.activeSelf)
                .StartWith(weaponView.gameObject.activeSelf)
                .Subscribe(x => weaponHand.gameObject.SetActive(x))
                .AddTo(this);
            
            // The shield hand follows the shield view being enabled, and showing it hides the bow
            // hand.
            shieldView.OnEnableAsObservable().SelectTo(true)
                .Merge(shieldView.OnDisableAsObservable().SelectTo(false))
                .StartWith(shieldView.gameObject.activeSelf)
                .Subscribe(x =>
                {
                    shieldHand.gameObject.SetActive(x);
                    if (x)
                        bowHand.gameObject.SetActive(false);
                }).AddTo(this);
            
            // The bow hand is the inverse of the bow view and is suppressed while the shield view
            // is active; showing it hides the shield hand.
            bowView.OnEnableAsObservable().SelectTo(false)
                .Merge(bowView.OnDisableAsObservable().SelectTo(true))
                .StartWith(!bowView.gameObject.activeSelf)
                .Select(x => x && !shieldView.gameObject.activeSelf)
                .Subscribe(x =>
                {
                    bowHand.gameObject.SetActive(x);
                    if (x)
                        shieldHand.gameObject.SetActive(false);
                }).AddTo(this);
        }

        /// <summary>
        /// Restores the default pose and reopens switching. The timer calls it, but it is public,
        /// so a caller can end a switch early.
        /// </summary>
        public void Reset() {
            defaultArms.gameObject.SetActive(true);
            changeArms.gameObject.SetActive(false);
            hands.gameObject.SetActive(true);
            SwitchIsBlocked = false;
        }
            

        public void SwitchArms(SwitchArmsData data)
        {
            switchArmsStream.OnNext(data);
        }

        public struct SwitchArmsData
        {
            /// <summary>
            /// Seconds before the pose resets, passed to TimeSpan.FromSeconds.
            /// </summary>
            public readonly float Duration;
            public readonly bool IsReturnState;
            public readonly bool IsForced;

            public SwitchArmsData(float duration, bool isReturnState = false, bool isForced = false)
            {
                Duration = duration;
                IsReturnState = isReturnState;
                IsForced = isForced;
            }
        }
    }
}
