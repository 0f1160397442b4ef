/*
 * Shop slot that offers a rune from the factory, rolling one on Start and replacing it on each
 * reroll until purchased.
 */
using Lean.Localization;
using Modifiers.Runes;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Shop
{
	public class ShopSlotRune : ShopSlot
	{
		[SerializeField, LeanTranslationName] 
		private string actionHintLocalizedKey;

		public override Subject<Transform> OnObjectTaken { get; } = new Subject<Transform>();
		RuneView.Factory runeFactory;
		public RuneView Rune;
		[Inject]
		private void Init(RuneView.Factory runeFactory)
		{
			this.runeFactory = runeFactory;
		}

		public void Start()
		{
			Reroll();
		}

		public override void Reroll()
		{
			if (Purchased)
				return;

			if(Rune != null)
				Destroy(Rune.gameObject);

			Rune = runeFactory.Create();

			// Applying the rune reports the sale-modification point-of-interest key to the player,
			// then forwards the transform through OnObjectTaken.
			Rune.OnApplyed.Subscribe(x =>
			{
				playersManager.Player.OnPoiApplyed.OnNext(POIKeyStorage.ModificationOnSaleWasPaidTagKey.ToString());
				OnObjectTaken.OnNext(x);
			}).AddTo(this);
			// Parented without keeping world position, so it sits at its local offset inside the
			// slot; setting ShopObject then notifies the locker.
			Rune.transform.SetParent(transform, false);
			ShopObject.Value = Rune.GetComponent<ActionedObject>();

			Rune.ButtonHintWithName.Key = actionHintLocalizedKey;

			if (hideWhenEnemiesAround)
				hideWhenEnemiesAround.RefreshFrom(gameObject);
		}
	}
}
