/*
 * Scene object that opens the ultimate-upgrade window when acted on. When that window reports
 * completion, the object retires itself. It stops its NPC sound, raises UltimateUpgraded and
 * closes the window. It then marks the actioned object used, disables and hides the trigger, and
 * reports the ultimate-blacksmith POI key to the current player. Finally, it hides any button hint
 * on itself or its children. OnActed fires on every use, before the window opens.
 */
using Audio;
using Custom;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UI.General;
using UI.Windows;
using UnityEngine;
using Zenject;
using Managers;
using UniRx;

namespace Blessings
{
    public class UltimateUpgrader : MonoBehaviour, IActionable
    {
        [SerializeField] private ActionedObject actionedObject;
        [SerializeField] private TriggeredObject triggeredObject;
        [SerializeField] private SpriteRenderer blacksmithSpriteRenderer;
        [SerializeField] private NpcSounds sounds;

        private WindowPresenter<UpgradeUltimateWindow> upgradedWeapon;
        private UpgradeUltimateWindow upgradeWeaponWindow;
        private PlayersManager playersManager;

        [Inject]
        private void Init(WindowPresenter<UpgradeUltimateWindow> upgradedWeapon, UpgradeUltimateWindow window,
            PlayersManager playersManager)
        {
            this.upgradedWeapon = upgradedWeapon;
            upgradeWeaponWindow = window;
            this.playersManager = playersManager;
        }

        private void Awake()
        {
            // Subscribed in Awake, so this depends on Init having already supplied the injected
            // window.
            upgradeWeaponWindow.OnCompleted.Subscribe(_ =>
            {
                if (sounds != null)
                {
                    sounds.StopSound();
                }
                
                // Raised before the window closes and before the object is marked used.
                UltimateUpgraded.OnNext();
                upgradedWeapon.Close();
                actionedObject.SetUsed();
                triggeredObject.enabled = false;
                triggeredObject.Hide();
                // The POI key is sent as the enum member's name, produced by ToString.
                playersManager.Player.OnPoiApplyed.OnNext(POIKeyStorage.UltimateBlacksmith.ToString());
                var buttonHint = gameObject.GetComponentInChildren<ButtonHint>();

                if (buttonHint != null)
                {
                    buttonHint.SetVisible(false);
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Both subjects are created at field initialization, so other components can subscribe
        /// before Awake runs.
        /// </summary>
        public Subject<Unit> OnActed = new Subject<Unit>();

        [UnityEngine.Serialization.FormerlySerializedAs("OnWeaponUpgraded")] public Subject<Unit> UltimateUpgraded = new Subject<Unit>();

        public void Act(GameObject actor)
        {
            OnActed.OnNext();
            upgradedWeapon.Open();
        }
    }
}
