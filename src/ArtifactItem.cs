/*
 * Wraps a pickup that holds an Artifact: its nested Factory chooses the settings, builds the
 * Artifact through Artifact.Factory and fills in the name and description text. Rarity is rolled
 * against ItemRarityEx thresholds, drawing only from artifacts whose ids are in the started or
 * unlocked key sets. When a player acts on the item, the player receives the artifact and the item
 * is destroyed. The exception is an actionable artifact taken while the player already holds one:
 * the two are swapped and the item stays in the world holding the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Managers;
using Models;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class ArtifactItem : MonoBehaviour, IActionable
{
	#region Factory

	/// <summary>
	/// Three creation paths. CreateUnique draws from a private pool that shrinks with each call,
	/// Create() draws from all resources and may repeat, and Create(settings) uses the settings it
	/// is given.
	/// </summary>
	public class Factory : PlaceholderFactory<ArtifactItem>
	{
		private ResourcesManager resources;
		private UnlockManager unlockManager;
		/// <summary>
		/// Copied once in the constructor and consumed only by CreateUnique, so unique draws never
		/// repeat for the lifetime of this factory.
		/// </summary>
		private List<ArtifactSettings> artifactSettingsList;

		public Factory(ResourcesManager resources, UnlockManager unlockManager)
		{
			this.resources = resources;
			this.unlockManager = unlockManager;
			artifactSettingsList = resources.Artifacts.Values.ToList();
		}

		public ArtifactItem CreateUnique()
		{
			var artifactItem = base.Create();
			// When the rolled rarity has no available entry, falls back to any available artifact
			// still left in the pool.
			var artifact = GetArtifactByRarity(artifactSettingsList)
				?? artifactSettingsList.Where(x => unlockManager.UnlockedData.StartedArtifactsKeys.Contains(x.Id)
					|| unlockManager.UnlockedData.UnlockedArtifactsKeys.Contains(x.Id)).GetRandomElement();
			artifactItem.artifactSettings = artifact;
			artifactItem.CreateArtifact(artifact);
			artifactItem.SetDescription();

			// Removed so that later CreateUnique calls on this factory cannot return the same
			// settings.
			artifactSettingsList.Remove(artifact);

			return artifactItem;
		}

		public override ArtifactItem Create()
		{
			var artifactItem = base.Create();
			// Uses the full resource set rather than the pool, so repeated Create calls can return
			// the same artifact.
			var artifact = GetArtifactByRarity(resources.Artifacts.Values);
			artifactItem.artifactSettings = artifact;
			artifactItem.CreateArtifact(artifact);
			artifactItem.SetDescription();

			return artifactItem;
		}

		/// <summary>
		/// Rolls one value in [0,1] and tests it against cumulative thresholds. Below 0.05 gives
		/// Epic, below 0.2 Rare, below 0.25 Active, below 0.5 Common, and anything else picks from
		/// all available artifacts. For example, a roll of 0.22 skips Epic and Rare and lands on
		/// Active.
		/// </summary>
		private ArtifactSettings GetArtifactByRarity(IEnumerable<ArtifactSettings> artifacts)
		{
			var rand = Random.value;

			// Started ids are added first, then unlocked ids; an id in both sets is added twice
			// and so has double weight in the random pick.
			var availbleArtifactSettings = new List<ArtifactSettings>();
			availbleArtifactSettings.AddRange(artifacts.Where(x => unlockManager.UnlockedData.StartedArtifactsKeys.Contains(x.Id)));
			availbleArtifactSettings.AddRange(artifacts.Where(x => unlockManager.UnlockedData.UnlockedArtifactsKeys.Contains(x.Id)));

			if (rand < ItemRarityEx.EpicChance)
			{
				// DefaultIfEmpty leaves a single null in the sequence when no artifact of this
				// rarity is available, which is the case the ?? fallback in CreateUnique catches.
				return availbleArtifactSettings.Where(x => x.Rarity == ItemRarity.Epic).DefaultIfEmpty().GetRandomElement();
			}
			if (rand < ItemRarityEx.RareChance)
			{
				return availbleArtifactSettings.Where(x => x.Rarity == ItemRarity.Rare).DefaultIfEmpty().GetRandomElement();
			}
			if (rand < ItemRarityEx.ActiveChance)
			{
				return availbleArtifactSettings.Where(x => x.Rarity == ItemRarity.Active).DefaultIfEmpty().GetRandomElement();
			}

			// A roll of 0.6 fails every threshold and draws from the whole available list
			// regardless of rarity.
			return rand < ItemRarityEx.CommonChance
				? availbleArtifactSettings.Where(x => x.Rarity == ItemRarity.Common).DefaultIfEmpty().GetRandomElement()
				: availbleArtifactSettings.GetRandomElement();
		}

		public ArtifactItem Create(ArtifactSettings artifactSettings)
		{
			var artifactItem = base.Create();
			artifactItem.artifactSettings = artifactSettings;
			artifactItem.CreateArtifact(artifactSettings);
			artifactItem.SetDescription();

			return artifactItem;
		}
	}

	#endregion

	public enum ItemRarity
	{
		Common = 0,
		Rare = 1,
		Epic = 2,
		Active = 3,
	}

	[SerializeField] private ArtifactSettings artifactSettings;
	[SerializeField] protected ArtifactItemUI artifactItemUI;
	[SerializeField] private SpriteRenderer spriteRenderer;
	[SerializeField] private ButtonHintWithName buttonHint;

	[SerializeField] private SpriteRenderer outline;

	protected Artifact.Factory artifactFactory;
	protected Artifact artifact;
	private ArtifactKeyStorage resourceId;
	private ResourcesManager resourcesManager;

	protected AudioManagerFmod audioManager;

	private string name;

	private bool isFirstDescriptionSetted;

	public Subject<Transform> OnActed = new Subject<Transform>();

	public Subject<Transform> OnActedOrReplace = new Subject<Transform>();
	public Artifact Artifact => artifact;
	public ButtonHintWithName ButtonHintWithName => buttonHint;

	[Inject]
	private void Init(Artifact.Factory artifactFactory, ResourcesManager resourcesManager, AudioManagerFmod audioManager)
	{
		this.artifactFactory = artifactFactory;
		this.resourcesManager = resourcesManager;
		this.audioManager = audioManager;
	}

	/// <summary>
	/// Builds from the serialized settings so that items placed in a scene have an artifact.
	/// Factory-made items are rebuilt afterwards with the chosen settings.
	/// </summary>
	protected virtual void Awake()
	{
		CreateArtifact(artifactSettings);
	}

	private void Start()
	{
		// After 0.1 s, fills in the text only if no caller has already done so; the factory paths
		// call SetDescription themselves.
		Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
		{
			if (!isFirstDescriptionSetted)
				SetDescription();
		}).AddTo(this);
	}

	public virtual void SetDescription()
	{
		isFirstDescriptionSetted = true;
		artifactItemUI.SetName(LocalizationManager.GetText(artifactSettings.Name));

		var description = "";

		// Joins every buff description, each followed by a space, into one line.
		foreach (var buff in artifact.Buffs)
		{
			description += $"{buff.Description} ";
		}

		artifactItemUI.SetDescription(description);
	}

	public virtual void CreateArtifact(ArtifactSettings artifactSettings)
	{
		artifact = artifactFactory.Create(artifactSettings);
		spriteRenderer.sprite = artifactSettings.Sprite;
		if (outline == null)
			return;

		// Appends the outline's material to the sprite's existing materials, then tints the
		// outline with the rarity color.
		var materials = spriteRenderer.materials.ToList();
		materials.Add(outline.material);
		spriteRenderer.materials = materials.ToArray();
		outline.sprite = artifactSettings.Sprite;
		outline.color = artifactSettings.Rarity.GetColor();
	}

	public virtual void Act(GameObject actor)
	{
		var player = actor.GetComponent<PlayerStateBehaviour>();
		if (player == null)
			return;

		PlayTakeSound();

		// Swap case: the player takes this actionable artifact, and the item takes over the
		// player's current one. The item is not destroyed, so OnActed is not raised.
		if (artifact.Buffs.Any(b => b is IActionableBuff) && player.ArtifactManager.Actionable.Value != null)
		{
			var deletedArtifact = (Artifact)player.ArtifactManager.Actionable.Value;
			player.AddArtifact(artifact);
			// Rebuilt from the displaced artifact's improvement settings and saved data, so its
			// progress carries over to the item.
			artifact = artifactFactory.Create(deletedArtifact.ImprovementSettings, deletedArtifact.SavableData);
			spriteRenderer.sprite = resourcesManager.Artifacts[deletedArtifact.ResourceId].Sprite;
			artifactSettings = resourcesManager.Artifacts[deletedArtifact.ResourceId];
			if (outline != null)
			{
				outline.sprite = resourcesManager.Artifacts[deletedArtifact.ResourceId].Sprite;
				outline.color = artifactSettings.Rarity.GetColor();
			}
			
			OnActedOrReplace.OnNext(transform);
			SetDescription();
		}
		else
		{
			// Normal pickup: both subjects fire before the object is destroyed.
			player.AddArtifact(artifact);
			OnActedOrReplace.OnNext(transform);
			OnActed.OnNext(transform);
			Destroy(gameObject);
		}
	}

	public virtual void PlayTakeSound()
	{
		audioManager.Play(new FmodAudioData("SFX/ItemTake/Item/ItemTake", this.transform));
	}

	public void SetSettings(ArtifactSettings settings)
	{
		artifactSettings = settings;
	}
}

/// <summary>
/// The chance constants are cumulative upper bounds checked in Epic, Rare, Active, Common order.
/// The effective odds are 5%, 15%, 5% and 25%, with the other 50% left to any rarity.
/// </summary>
public static class ItemRarityEx
{
	public const float CommonChance = 0.5f;
	public const float RareChance = 0.2f;
	public const float EpicChance = 0.05f;
	public const float ActiveChance = 0.25f;

	/// <summary>
	/// Returns the ColorStorage color for each rarity and white for any value outside the enum.
	/// </summary>
	public static Color GetColor(this ArtifactItem.ItemRarity rarity)
	{
		switch (rarity)
		{
			case ArtifactItem.ItemRarity.Common:
				return ColorStorage.Rarity.Common;
			case ArtifactItem.ItemRarity.Rare:
				return ColorStorage.Rarity.Rare;
			case ArtifactItem.ItemRarity.Epic:
				return ColorStorage.Rarity.Epic;
			case ArtifactItem.ItemRarity.Active:
				return ColorStorage.Rarity.Active;
			default:
				return Color.white;
		}
	}
}
