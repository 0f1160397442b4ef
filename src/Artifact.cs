/*
 * Turns artifact data into an improvement that carries buffs built by the buff factory. Apply adds
 * those buffs to the player's buff manager, Cancel removes them by type, and Dispose disposes
 * them. The nested Factory builds artifacts through the DI container in three ways: from stored
 * data, from catalogue settings whose buff types are looked up in buff storage and stamped with
 * the current world time, or at random from the resources manager's catalogue. Equality and
 * hashing go through the Buffs list.
 */
using Buffs;
using Custom;
using Zenject;
using Factories;
using System.Linq;
using TypeReferences;
using System;
using System.Collections.Generic;
using Managers;
using Models.Memento;
using Storages;
using Utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Artifact : Player.Improvement<ArtifactSettings, ArtifactData>, IEquatable<Artifact>, IArtifact
{
	public List<IBuff> Buffs { get; protected set; }
	public long CreationTime { get; private set; }
	public ArtifactItem.ItemRarity Rarity { get; private set; }
	public string ResourceId { get; private set; }

	public Artifact(ArtifactSettings settings, ArtifactData data, BuffFactory buffFactory) : base(settings, data)
	{
		CreationTime = data.CreationTime;
		ResourceId = data.Id;
		Rarity = data.Rarity;
		Buffs = data.Buffs.Select(buffFactory.Create).ToList();
		
		// Writes the runtime type name back into the data, so that an artifact built as
		// ArtifactPotion records that subclass rather than Artifact.
		data.Type = GetType().ToString();

		// Init runs last, after the buffs and properties are set, so subclass overrides can rely
		// on them.
		Init();
	}

	protected virtual void Init(){}

    public bool Equals(Artifact artifact)
    {
        if (artifact is null)
            return false;

        if (ReferenceEquals(this, artifact))
            return true;
        
        // After the reference check, artifacts of different subclasses compare unequal even when
        // their buffs match.
        if (GetType() != artifact.GetType())
            return false;
        
        return Buffs.Equals(artifact.Buffs);
    }

    public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);
		
		Buffs.ForEach(buff => player.BuffManager.Add(buff));
	}
	
	public ArtifactData SavableData => ImprovementSavableData;

	public override void Cancel()
	{
		// Buffs are removed from the player's buff manager by their type rather than by instance.
		Buffs.ForEach(buff => player.BuffManager.Remove(buff.GetType()));
	}

	public override void Dispose()
	{
		Buffs.ForEach(buff => buff.Dispose());
	}

	public class Factory : PlaceholderFactory<IEnumerable<Buff<BuffSettings, BuffData>>, Rarity, bool, string, Artifact>
	{
		private readonly BuffFactory buffFactory;
		private readonly ResourcesManager resourcesManager;
		private readonly BuffStorage buffStorage;
		private readonly DiContainer container;
		private List<Artifact> uniqueArtifacts;


		public Factory(BuffFactory buffFactory, ResourcesManager resourcesManager, DiContainer container,
			BuffStorage buffStorage)
		{
			this.buffFactory = buffFactory;
			this.resourcesManager = resourcesManager;
			this.container = container;
			this.buffStorage = buffStorage;
		}

		public Artifact Create()
		{
			// The integer Random.Range excludes its upper bound, so the index runs from 0 to
			// Count-1 over the catalogue values.
			var random = Random.Range(0, resourcesManager.Artifacts.Count);

			var artifactSettings = resourcesManager.Artifacts.Values.ToArray()[random];

			return Create(artifactSettings);
		}

		public Artifact[] Create(int count, bool unique = false,
			bool actionable = true, bool passive = true, IArtifact[] exclude = null)
		{
			var artifacts = new List<Artifact>();
			var settings = resourcesManager.Artifacts.Values.ToList();

			if (exclude == null) exclude = new IArtifact[0];

			// When both kinds are disallowed and the exclusion list is as long as the catalogue,
			// an empty array is returned straight away.
			if (!actionable && !passive && exclude.Length == settings.Count)
			{
				return artifacts.ToArray();
			}
			
			// Each excluded artifact is matched to the catalogue entry whose first buff type
			// equals the type of the artifact's first buff, and that entry is dropped from the
			// pool.
			foreach (var excludeArtifact in exclude)
			{
				var artifact = resourcesManager.Artifacts.Values.First(s => s.Buffs.First().Type ==excludeArtifact.Buffs.First().GetType());
				if (artifact == null) continue;
				if (settings.Contains(artifact)) settings.Remove(artifact);
			}

			// With passive false only action artifacts remain, and with actionable false only
			// non-action ones remain, so setting both to false leaves the pool empty.
			if (!passive)
			{
				settings = settings.Where(x => x.IsAction).ToList();
			}

			if (!actionable)
			{
				settings = settings.Where(x => !x.IsAction).ToList();
			}

			// Without unique, the same settings can be drawn more than once. With unique, each
			// drawn entry leaves the pool, so drawing 3 from a pool of 5 gives three different
			// settings.
			for (var i = 0; i < count; i++)
			{
				var index = Random.Range(0, settings.Count);
				var setting = settings[index];
				var artifact = Create(setting);
				artifacts.Add(artifact);
				if (unique) settings.Remove(setting);
			}

			return artifacts.ToArray();
		}

		public Artifact Create(ArtifactSettings artifactSettings, ArtifactData artifactData)
		{
			var artifact = container.Instantiate<Artifact>(new object[]{artifactSettings,artifactData});
			return artifact;
		}

		public Artifact Create(ArtifactData artifactData)
		{
			var artifact = container.Instantiate<Artifact>(new object[]{new ArtifactSettings(),artifactData});
			return artifact;
		}

		public Artifact Create(Models.ArtifactSettings artifactSettings)
		{
			// Null entries and entries without a type are skipped before buff data is looked up.
			// CreatePotion does not do this filtering.
			var buffsData = artifactSettings.Buffs.Where(x => x?.Type != null).Select(buff => buff.Type)
				.Select(buffStorage.GetData).ToList();

			var settings = new ArtifactSettings();
			var timespan = General.WorldTime();
			// The current world time becomes the artifact's CreationTime, and rarity, action flag
			// and id are copied from the catalogue settings.
			var data = new ArtifactData(buffsData, timespan, artifactSettings.Rarity, artifactSettings.IsAction, artifactSettings.Id) ;
			var artifact = container.Instantiate<Artifact>(new object[] {settings, data});
			return artifact;
		}

		public Artifact CreatePotion(Models.ArtifactSettings artifactSettings)
		{
			var buffsData = artifactSettings.Buffs.Select(buff => buff.Type).Select(buffStorage.GetData).ToList();
			
			var settings = new ArtifactSettings();
			var timespan = General.WorldTime();
			var data = new ArtifactData(buffsData, timespan, artifactSettings.Rarity, artifactSettings.IsAction, artifactSettings.Id) ;
			// Built the same way as Create, except that the container instantiates the
			// ArtifactPotion subclass.
			var artifact = container.Instantiate<ArtifactPotion>(new object[] {settings, data});
			return artifact;
		}
		
		public Artifact CreatePotion(ArtifactData artifactData)
		{
			var artifact = container.Instantiate<ArtifactPotion>(new object[]{new ArtifactSettings(),artifactData});
			return artifact;
		}
	}

	public override int GetHashCode()
	{
		return (Buffs).GetHashCode();
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as Artifact);
	}
	
	public static bool operator ==(Artifact lhs, Artifact rhs)
	{
		if (lhs is null)
		{
			if (rhs is null)
				return true;

			// Only the left side is null.
			return false;
		}
		// Equals handles case of null on right side.
		return lhs.Equals(rhs);
	}

	public static bool operator !=(Artifact lhs, Artifact rhs) => !(lhs == rhs);

}
