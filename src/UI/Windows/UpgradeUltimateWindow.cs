/*
 * Offers a few random ultimate upgrades in exchange for score. Refresh rebuilds the elements from
 * the player's ultimate upgrades, and it runs on open and whenever the score changes. Confirming
 * buys the upgrade on the selected element at a price that grows with ultimate level, then levels
 * up the ultimate and fires OnCompleted.
 */
using System.Collections.Generic;
using System.Linq;
using UI.Elements;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace UI.Windows
{
    public class UpgradeUltimateWindow : Window
    {
        [SerializeField] private UpgradeUltimateElement elementPrefab;
        [SerializeField] private Transform container;

        /// <summary>
        /// Number of elements built per refresh. Slots beyond the available upgrades are still
        /// created but not initialised.
        /// </summary>
        [SerializeField] private int elementsCount = 2;
        
        public Subject<Unit> OnCompleted = new Subject<Unit>();

        private List<UpgradeUltimateElement> elements = new List<UpgradeUltimateElement>();
        private GameObject selectedButton;

        private PlayerStateBehaviour player;
        private IInstantiator instantiator;

        private const int minimalCost = 100;
        private const int costPerLevel = 100;

        [Inject]
        public void Init(Managers.PlayersManager playersManager, IInstantiator instantiator)
        {
            // The player is captured once, at injection, and Awake subscribes to this player's
            // score.
            player = playersManager.Player;
            this.instantiator = instantiator;
        }

        public override void Awake()
        {
            base.Awake();

            player.StatsManagerPlayer.Score.Subscribe(_ => Refresh())
                .AddTo(this);
        }

        public override void Apply()
        {
            base.Apply();

            TryUpgradeUltimate();
        }

        public override void Open()
        {
            base.Open();
            Refresh();
        }

        private void Refresh()
        {
            foreach (var ultimateUpgrade in elements)
            {
                Destroy(ultimateUpgrade.gameObject);
            }

            elements.Clear();

            var upgrades = new List<WeaponUltimate.UltimateUpgradeData>(player.UltimateManager.UltimateUpgrades);
            // Picks come from a separate list of copies, and each pick is removed from it, so no
            // two elements offer the same upgrade.
            var randomUpgrades = new List<WeaponUltimate.UltimateUpgradeData>(player.UltimateManager.UltimateUpgrades)
                .Select(x => x.Copy(1)).ToList();

            for (int i = 0; i < elementsCount; i++)
            {
                var upgradeUltimate = instantiator.InstantiatePrefabForComponent<UpgradeUltimateElement>(elementPrefab, container);
                elements.Add(upgradeUltimate);

                // Once no copy is below its max level, the remaining elements are left without
                // Init.
                if (randomUpgrades.Count(x => x.Level < x.MaxLevel) == 0)
                    continue;

                var randomUpgrade = randomUpgrades.Where(x => x.Level < x.MaxLevel).GetRandomElement();
                randomUpgrades.Remove(randomUpgrade);
                upgradeUltimate.Init(player, upgrades, player.UltimateManager.WeaponUltimate.Icon, new List<WeaponUltimate.UltimateUpgradeData> { randomUpgrade }, GetCost()); ;
            }

            // Selection goes to the first element's SelectionImage; TryUpgradeUltimate later looks
            // up the element on the selected object's parent.
            EventSystem.current.SetSelectedGameObject(elements.First().SelectionImage.gameObject);
        }

        private void TryUpgradeUltimate()
        {
            if (EventSystem.current.currentSelectedGameObject == null)
                return;

            var element = EventSystem.current.currentSelectedGameObject.transform.parent.GetComponent<UpgradeUltimateElement>();
            var cost = GetCost();

            if (element == null || element.UpgradeDatas == null || !element.UpgradeDatas.Any())
                return;

            // Nothing is charged when the score is below the price. Otherwise the price is
            // deducted before the level-up, and that score change triggers Refresh through the
            // subscription made in Awake.
            if (player.StatsManagerPlayer.Score.Value < cost)
                return;

            player.StatsManagerPlayer.Score.Value -= cost;
            player.UltimateManager.LevelUp(element.UpgradeDatas);
            OnCompleted.OnNext(Unit.Default);
        }

        private int GetCost()
        {
            // The price is minimalCost plus costPerLevel for each level above 1: level 1 costs
            // 100, and level 3 costs 100 + 2 × 100 = 300.
            return minimalCost + (player.UltimateManager.Level - 1) * costPerLevel;
        }
    }
} 
