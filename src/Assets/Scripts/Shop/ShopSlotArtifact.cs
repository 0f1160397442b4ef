/*
 * Shop slot that offers a unique artifact, rolling one on Start and replacing it on each reroll
 * until the slot is purchased.
 */
using Lean.Localization;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Shop
{
	public class ShopSlotArtifact : ShopSlot
	{
		[SerializeField, LeanTranslationName]
		private string actionHintLocalizedKey;

		public override Subject<Transform> OnObjectTaken { get; } = new Subject<Transform>();

		private ArtifactItem.Factory itemFactory;

		public ArtifactItem Artifact { get; private set; }

		[Inject]
		private void Init(ArtifactItem.Factory itemFactory)
		{
			this.itemFactory = itemFactory;
		}

		public void Start()
		{
			Reroll();
		}

		public override void Reroll()
		{
			if (Purchased)
				return;

			if(Artifact != null)
				Destroy(Artifact.gameObject);

			Artifact = itemFactory.CreateUnique();

			// Taking the artifact reports the paid-artifact point-of-interest key to the player,
			// then forwards the transform through OnObjectTaken.
			Artifact.OnActed.Subscribe(x =>
			{
				playersManager.Player.OnPoiApplyed.OnNext(POIKeyStorage.ArtifactWasPaidTagKey.ToString());
				OnObjectTaken.OnNext(x);
			}).AddTo(this);

			Artifact.transform.SetParent(transform, false);
			// Setting ShopObject notifies observers, such as a locker, that a new item is on
			// offer.
			ShopObject.Value = Artifact.GetComponent<ActionedObject>();

			Artifact.ButtonHintWithName.Key = actionHintLocalizedKey;

			if (hideWhenEnemiesAround)
				hideWhenEnemiesAround.RefreshFrom(gameObject);
		}
	}
}
