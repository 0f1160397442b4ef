/*
 * Drives an aim reticle in one of two modes, chosen by the auto-aim setting. With auto-aim on, the
 * reticle follows the target manager's current target and shows only while the player aims at a
 * non-null target. It is tinted by whether a shot's stamina cost can be paid, and it re-tracks the
 * target every frame. With auto-aim off, it follows the pointer plus a vertical offset and hides
 * the system cursor while it is shown. Both modes refresh the bow charge fill, and disabling the
 * object clears the red fill.
 */
using System;
using Custom;
using InputSamples.Drawing;
using Managers;
using Managers.Target;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public class PlayerTargetView : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer renderer;
        [SerializeField] private Target haveStamina;
        [SerializeField] private Target notHaveStamina;
        [SerializeField] private Target canPerfect;
        [SerializeField] private Image fillImageYellow;
        [SerializeField] private Image fillImageRed;
        /// <summary>
        /// World-space vertical shift added to the pointer position, in manual-aim mode only.
        /// </summary>
        [SerializeField] private float yGFXOffset;

        [Serializable]
        private struct Target
        {
            public Sprite targetSprite;
            public Color targetColor;
        }

        [Inject]
        private void Init(
            TargetManager targetManager,
            PlayerStateBehaviour player,
            PlayerInventory playerInventory,
            ScrObj.PlayerStats playerStats,
            DeviceManager deviceManager,
            MouseCursorManager mouseCursorManager)
        {
            ((IObservable<Transform>)targetManager.Target)
                .Where(_ => SettingsManager.Instance.IsAutoAim.Value)
                .Do(target =>
                {
                    // Runs before the null filter, so losing the target (null) hides the reticle
                    // instead of being dropped silently.
                    gameObject.SetActive(IsTriggered(target, player));
                })
                .Where(target => target != null)
                .Do(target =>
                {
                    transform.position = target.position;
                })
                .CombineLatest(transform.UpdateAsObservable(), (target, _) => target)
                .Do(_ =>
                {
                    SetTargetView(player.IsChangingStaminaAllowed(player.StatsManagerPlayer.ShootStats.ShootStaminaCost.Value) ? haveStamina : notHaveStamina);
                } )
                .Do((target) =>
                {
                    transform.position = target.position;
                    Filling(player, playerInventory);
                })
                .Subscribe()
                .AddTo(this);

            Observable.EveryUpdate()
                .Where(_ => SettingsManager.Instance.IsAutoAim.Value && mouseCursorManager.Enabled)
                .Subscribe(_ =>
                {
                    // Applies only while auto-aim and the cursor manager are both on; the system
                    // cursor is hidden when a gamepad is the current device.
                    Cursor.visible = deviceManager.InputDevice.Value is not Gamepad;
                })
                .AddTo(this);

            Observable.EveryUpdate()
                .Where(_ => !SettingsManager.Instance.IsAutoAim.Value)
                .Subscribe(x =>
                {
                    var isTriggered = IsTriggered(player);
                    gameObject.SetActive(isTriggered);
                    if (mouseCursorManager.Enabled)
                    {
                        // The system cursor stays hidden while the reticle is shown, so only one
                        // pointer is visible; with a gamepad it stays hidden either way.
                        Cursor.visible = !isTriggered && deviceManager.InputDevice.Value is not Gamepad;
                    }
                    transform.position = player.PlayerInputManager.PointerPosition.Value;
                    var position = transform.position;
                    position.y += yGFXOffset;
                    transform.position = position;
                    Filling( player, playerInventory);
                })
                .AddTo(this);

            this.gameObject.OnDisableAsObservable().Subscribe(_ =>
            {
                fillImageRed.fillAmount = 0;
            }).AddTo(this);
        }

        /// <summary>
        /// The fill is the charge divided by the bow's max charge time: 0.6 s of a 1.2 s max gives
        /// 0.5. A bow with no charge leaves the images unchanged. When both bows are charging, the
        /// secondary is checked last and wins.
        /// </summary>
        private void Filling(PlayerStateBehaviour player, PlayerInventory playerInventory)
        {
            if (playerInventory.PrimaryWeaponView.Value is BowWeaponView primaryBow &&
                primaryBow.AttackCharge.Value > 0)
            {
                fillImageRed.fillAmount = (primaryBow.AttackCharge.Value) / (primaryBow.Bow.MaxChargeSeconds);
                fillImageYellow.gameObject.SetActive(player.IsCanPerfectShoot() && primaryBow.AttackCharge.Value > 0);
            }

            if (playerInventory.SecondaryWeaponView.Value is BowView bow &&
                bow.AttackCharge.Value > 0)
            {
                fillImageRed.fillAmount = (bow.AttackCharge.Value) / (bow.Bow.MaxChargeSeconds);
                fillImageYellow.gameObject.SetActive(player.IsCanPerfectShoot() && bow.AttackCharge.Value > 0);
            }
        }

        private void SetTargetView(Target target)
        {
            renderer.sprite = target.targetSprite;
            renderer.color = target.targetColor;
        }

        private bool IsTriggered(Transform target, PlayerStateBehaviour player)
        {
            return target != null && player.IsAiming();
        }

        private bool IsTriggered(PlayerStateBehaviour player)
        {
            return player.IsAiming();
        }
    }
}
