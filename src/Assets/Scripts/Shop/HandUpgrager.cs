/*
 * Shop station that upgrades the player's primary or secondary weapon for score. Entering its
 * trigger caches the player and shows the current price. Act spends score and levels the chosen
 * weapon up, and leaving the trigger closes the UI. Act relies on a player having entered first,
 * because the score check reads the cached player.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Zenject;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Shop
{
	public class HandUpgrager : MonoBehaviour, IActionable
	{
		[SerializeField]
		private int minimalPrice;
		[SerializeField]
		private int pricePerLevel;
		[SerializeField]
		private bool isPrimary;
		[SerializeField]
		private HandUpgraderUi ui;

		private int price;
		private PlayerStateBehaviour player;
		private PlayerInventory playerInventory;

		[Inject]
		private void Init(PlayerInventory playerInventory)
		{
			this.playerInventory = playerInventory;
		}

		private void Start()
		{
			this
				.OnTriggerEnter2DAsObservable()
				.Select(g => g.GetComponent<PlayerStateBehaviour>())
				.Where(g => g)
				.Subscribe(g =>
				{
					player = g;
					CalculatePriceAndShowUi();
				})
				.AddTo(this);

			this
				.OnTriggerExit2DAsObservable()
				.Where(g => g.GetComponent<PlayerStateBehaviour>())
				.Subscribe(g =>
				{
					ui.Close();
				});
		}

		private void CalculatePriceAndShowUi()
		{
			var equipmentView = isPrimary ? playerInventory.PrimaryWeaponView.Value : playerInventory.SecondaryWeaponView.Value;

			if (equipmentView == null)
				return;

			// Price grows linearly with level: minimalPrice 50, pricePerLevel 20 and level 3 give
			// 110.
			price = minimalPrice + equipmentView.Level * pricePerLevel;

			ui.Show(equipmentView, price);
		}

		public void Act(GameObject actor)
		{
			if (!actor.TryGetComponent<PlayerStateBehaviour>(out _))
				return;

			TryUpgradeEquipment(isPrimary ? playerInventory.PrimaryWeaponView.Value : playerInventory.SecondaryWeaponView.Value);
		}

		private void TryUpgradeEquipment(PlayerEquipmentView equipmentView)
		{
			if (player.StatsManagerPlayer.Score.Value < price)
				return;

			player.StatsManagerPlayer.Score.Value -= price;

			if(equipmentView != null)
				equipmentView.LevelUp(true);

			// Recomputed so that the shown price matches the new level.
			CalculatePriceAndShowUi();
		}
	}
}
