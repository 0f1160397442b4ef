/*
 * Scene object that opens the weapon-upgrade window when acted on. When that window reports
 * completion, the object retires itself. It stops its NPC sound, raises OnWeaponUpgraded and
 * closes the window. It then marks the actioned object used, switches off its light, disables and
 * hides the trigger, and swaps the blacksmith sprite to the used sprite. Finally, it reports the
 * simple-blacksmith POI key to the player and hides any button hint. The flow matches
 * UltimateUpgrader apart from the light, the sprite swap and the key.
 */
using Audio;
using Custom;
using FunkyCode;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UI.General;
using UI.Windows;
using UnityEngine;
using Zenject;
using Managers;
using UniRx;

namespace Blessings
{
    public class WeaponUpgrader : MonoBehaviour, IActionable
    {
        [SerializeField] private Light2D lighter;
        [SerializeField] private ActionedObject actionedObject;
        [SerializeField] private TriggeredObject triggeredObject;
        [SerializeField] private SpriteRenderer blacksmithSpriteRenderer;
        [SerializeField] private Sprite usedSprite;
        [SerializeField] private NpcSounds sounds;

        private WindowPresenter<UpgradeWeaponWindow> upgradedWeapon;
        private UpgradeWeaponWindow upgradeWeaponWindow;
        private PlayersManager playersManager;

        [Inject]
        private void Init(WindowPresenter<UpgradeWeaponWindow> upgradedWeapon, UpgradeWeaponWindow window,
            PlayersManager playersManager)
        {
            this.upgradedWeapon = upgradedWeapon;
            upgradeWeaponWindow = window;
            this.playersManager = playersManager;
        }

        private void Awake()
        {
            upgradeWeaponWindow.OnCompleted.Subscribe(_ =>
            {
                // The sound field is optional; this null check lets the component work without
                // one.
                if (sounds != null)
                {
                    sounds.StopSound();
                }
                
                OnWeaponUpgraded.OnNext();
                upgradedWeapon.Close();
                actionedObject.SetUsed();
                lighter.enabled = false;
                triggeredObject.enabled = false;
                blacksmithSpriteRenderer.sprite = usedSprite;
                triggeredObject.Hide();
                playersManager.Player.OnPoiApplyed.OnNext(POIKeyStorage.SimpleBlacksmith.ToString());
                // GetComponentInChildren searches this object and its children. The hint is
                // optional, so a missing one is skipped.
                var buttonHint = gameObject.GetComponentInChildren<ButtonHint>();

                if (buttonHint != null)
                {
                    buttonHint.SetVisible(false);
                }
            }).AddTo(this);
        }

        public Subject<Unit> OnActed = new Subject<Unit>();

        public Subject<Unit> OnWeaponUpgraded = new Subject<Unit>();

        public void Act(GameObject actor)
        {
            OnActed.OnNext();
            upgradedWeapon.Open();
        }
    }
}
