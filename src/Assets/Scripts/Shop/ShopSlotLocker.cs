/*
 * Locks a shop slot's item behind a score price until the player buys it. It watches the slot's
 * ShopObject to collect the item's info, highlight, hint and equipment views, and it disables the
 * item so it cannot be taken freely. While a player stands in its trigger it shows the UI and
 * price, and releasing the action input then attempts the purchase. A successful purchase enables
 * and hands over the item, deducts score, marks the slot purchased and destroys the locker.
 */
using System;
using Architecture;
using Managers;
using Modifiers.Runes;
using UI.General;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Shop
{
	public class ShopSlotLocker : MonoBehaviour
	{
		[SerializeField] 
		private GameObject ui;
		[SerializeField] 
		private ShopSlotPrice priceText;
		[SerializeField] 
		private ShopSlot shopSlot;
		private int price = 100;

		[SerializeField] 
		private int pricePerLevel = 100;
		[Header("Только для EquipmentView")]
		[SerializeField]
		private bool isRaisePricePerLevel;

		private int finalPrice;
		private ActionedObject shopItem;
		private DescribedObject itemInfo;
		private LyingEquipmentView lyingEquipmentView;
		private HighlightedObject itemHighlight;
		private ButtonHint buttonHint;
		private PlayerStateBehaviour player;
		private PlayerInputManager playerInputManager;
		private GameManager gameManager;
		private IDisposable tryToBuyDisposable;

		public int Price => price;

		[Inject]
		private void Init(PlayersManager playersManager, GameManager gameManager)
		{
			this.gameManager = gameManager;
			playerInputManager = playersManager.Player.PlayerInputManager;
		}

		private void Start()
		{
			// Only a player not already touching another usable object claims this locker, and it
			// then becomes the player's touched object.
			this
				.OnTriggerStay2DAsObservable()
				.Select(g => g.GetComponent<PlayerStateBehaviour>())
				.Where(p => p != null)
				.Where(p => p.TouchedUsableObject == null)
				.Where(_ => gameObject.activeInHierarchy)
				.Subscribe(p =>
				{
					player = p;
					p.TouchedUsableObject = itemHighlight;
					ui.SetActive(true);

					UpdatePrice();

					if (itemHighlight)
						itemHighlight.Show();
					if (lyingEquipmentView != null)
						lyingEquipmentView.SetUi(p);
					if (itemInfo)
						itemInfo.Show();
					if (buttonHint != null)
						buttonHint.SetVisible(true);
				})
				.AddTo(this);

			this
				.OnTriggerExit2DAsObservable()
				.Select(g => g.GetComponent<PlayerStateBehaviour>())
				.Where(p => p != null)
				.Subscribe(p =>
				{
					p.TouchedUsableObject = null;
					player = null;
					ui.SetActive(false);

					if (itemHighlight)
						itemHighlight.Hide();
					if (itemInfo)
						itemInfo.Hide();
					if (buttonHint != null)
						buttonHint.SetVisible(false);
				})
				.AddTo(this);

			shopSlot
				.ShopObject
				.Where(o => o != null)
				.Subscribe(_ =>
				{
					shopItem = shopSlot.ShopObject.Value;
					itemInfo = shopItem.GetComponent<DescribedObject>();
					itemHighlight = shopItem.GetComponent<HighlightedObject>();
					buttonHint = shopItem.GetComponentInChildren<ButtonHint>()?.GetComponent<ButtonHint>();
					lyingEquipmentView = shopItem.GetComponentInChildren<LyingEquipmentView>();
					shopItem.enabled = false;
					shopSlot.SetPrice(priceText);
				})
				.AddTo(this);

			// Fires when the action input is released (value false), and only while a player is
			// inside the trigger.
			playerInputManager
				.Action
				.Where(x => x == false)
				.Where(p => player != null)
				.Subscribe(p => TryToBuy())
				.AddTo(this);
		}

		private void UpdatePrice()
		{
			// With isRaisePricePerLevel, price 100, pricePerLevel 100 and level 3 give 300;
			// otherwise difficulty 2 gives 100 + 100 = 200. Stage and scene surcharges are added
			// afterwards.
			finalPrice = isRaisePricePerLevel
				? price + (shopSlot.ShopObject.Value.GetComponent<PlayerEquipmentView>().Level - 1) * pricePerLevel
				: price + price * (gameManager.Difficulty.Value - 1);

			// The stage surcharge applies when the stage name contains the character 2.
			if (gameManager.GameStage.ToString().Contains("2"))
				finalPrice += gameManager.PriceAdditionalForStage;

			finalPrice += gameManager.PriceAdditionalForScene;
			
			priceText.UpdatePrice(finalPrice.ToString(), player.StatsManagerPlayer.Score.Value >= finalPrice);
		}

		private void TryToBuy()
		{
			if (player.StatsManagerPlayer.Score.Value < finalPrice)
				return;

			// Drops an earlier pending rune subscription before a new attempt, so only one Buy
			// waits on OnApplyed.
			tryToBuyDisposable?.Dispose();

			// A rune is applied first and is paid for only once its OnApplyed fires.
			if (shopItem.GetComponent<RuneView>() != null)
			{
				var rune = shopItem.GetComponent<RuneView>();

				rune.Act(player.gameObject);

				tryToBuyDisposable = rune
					.OnApplyed
					.Subscribe(_ => Buy());

				return;
			}

			Buy();
		}

		private void Buy()
		{
			shopItem.enabled = true;
			player.TouchedUsableObject = null;

			priceText.gameObject.SetActive(false);

			if (shopItem.GetComponent<LyingEquipmentView>() == null)
				shopItem.Act(player.gameObject, false);

			if (shopItem.GetComponent<ArtifactItem>() != null)
			{
				var artifactHitBox = shopItem.GetComponent<ArtifactItem>().GetComponent<BoxCollider2D>();

				var slotHitBox = GetComponent<BoxCollider2D>();

				artifactHitBox.offset = slotHitBox.offset * 1.5f;
				artifactHitBox.size = slotHitBox.size;
			}

			shopItem.SetPlayer(player);

			player.StatsManagerPlayer.Score.Value -= finalPrice;
			// Purchased stops the slot's Reroll from replacing the item, and destroying the locker
			// ends its AddTo subscriptions.
			shopSlot.Purchased = true;
			Destroy(gameObject);
		}
	}
}
