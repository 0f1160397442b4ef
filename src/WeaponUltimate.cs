/*
 * A base asset for weapon ultimates. Its editor data lives in DefaultDatas, which holds the Damage
 * and Cooldown upgrade entries plus subclass-specific ones that OnValidate keeps in line with
 * UniqueDefaultDatas. At runtime Init must run first to store the UltimateManager, because
 * GetValue and GetMultipleValue read upgrade entries from it by Id, and Damage, Cooldown and
 * subclass properties go through them. Timer subscriptions made by subclasses go into disposables,
 * which Dispose clears.
 */
using Architecture;
using Custom.Values;
using Lean.Localization;
using Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public abstract class WeaponUltimate : ScriptableObject, IDisposable
{
    /// <summary>
    /// Starts with the two keys every ultimate shares, and Reseting rebuilds exactly this pair.
    /// </summary>
    [field: SerializeField] public List<UltimateUpgradeData> DefaultDatas { get; private set; } = new()
    {
        new UltimateUpgradeData(DamageId),
        new UltimateUpgradeData(CooldownId)
    };
    public virtual List<UltimateUpgradeData> UniqueDefaultDatas { get; } = new();

    [System.Serializable]
    public class UltimateUpgradeData
    {
        [field: SerializeField, Header("Уникальный ID, вместо типа")] public string Id { get; private set; }
        [SerializeField, LeanTranslationName] string info;
        [SerializeField] float defaultValue;
        [SerializeField] float incrementPerLevel;
        [field: SerializeField] public bool UseAdditional { get; private set; }
        [field: SerializeField] public List<string> Ids { get; private set; }
        [SerializeField] List<float> defaultValues;
        [SerializeField] List<float> inrementsPerLevel;
        [field: SerializeField] public int MaxLevel { get; private set; } = 5;

        /// <summary>
        /// Not serialized and set only by the constructor, so Copy is how an entry with a higher
        /// level is produced.
        /// </summary>
        public int Level { get; }
        public float Value()
        {
            // Rises linearly with level: default 1 and increment 1 give 4 at level 3.
            return defaultValue + incrementPerLevel * Level;
        }
        public float Value(int id)
        {
            // The index selects a position in the parallel defaultValues and inrementsPerLevel
            // lists, so both lists must be non-null and long enough for that index.
            return defaultValues[id] + inrementsPerLevel[id] * Level;
        }

        public string Info => LeanLocalization.GetTranslationText(info);

        public int AdditionalValuesCount => defaultValues.Count;

        public UltimateUpgradeData(
            string id,
            int level = default,
            string info = "",
            float defaultValue = 1,
            float incrementPerLevel = 1,
            int maxLevel = 5,
            bool useAdditoinal = false,
            List<string> ids = null,
            List<float> defaultValues = null,
            List<float> inrementsPerLevel = null
            )
        {
            Id = id;
            Level = level;
            this.info = info;
            this.defaultValue = defaultValue;
            this.incrementPerLevel = incrementPerLevel;
            Ids = ids;
            this.defaultValues = defaultValues;
            this.inrementsPerLevel = inrementsPerLevel;
            MaxLevel = maxLevel;
            UseAdditional = useAdditoinal;
        }

        /// <summary>
        /// Returns a new entry raised by additionalLevel; the Ids and value lists it holds are the
        /// same list instances, not copies.
        /// </summary>
        public UltimateUpgradeData Copy(int additionalLevel) => new UltimateUpgradeData(Id, Level + additionalLevel, info, defaultValue, incrementPerLevel, MaxLevel, UseAdditional, Ids, defaultValues, inrementsPerLevel);
    }

    [SerializeField] protected float dpn;
    [SerializeField] protected Sprite icon;
    [SerializeField, LeanTranslationName] protected string nameLocalizationKey;
    [SerializeField] protected float dpo = 0.1f;
    [SerializeField, LeanTranslationName] protected string descriptionLocalizationKey;
    [SerializeField] protected int cost;
    [SerializeField] protected bool autoRecharge;
    protected UltimateManager ultimateManager;
    protected const string DamageId = "Damage";
    protected const string CooldownId = "Cooldown";
    protected CompositeDisposable disposables = new CompositeDisposable();

    public Sprite Icon => icon;
    public virtual string Description => LocalizationManager.GetText(descriptionLocalizationKey);
    /// <summary>
    /// Returns -1 as the base default for ultimates that do not override it.
    /// </summary>
    public virtual float DescriptionValue(int level) => -1;
    public virtual string GetRawDescription() => Description;
    public string Name => LocalizationManager.GetText(nameLocalizationKey);
    public int Cost => cost;
    public virtual float Damage => GetValue(DamageId);
    public virtual float Cooldown => GetValue(CooldownId);
    public bool AutoRecharge => autoRecharge;
    private const int DefaultKeysCount = 2;

    public virtual void Init(PlayerStateBehaviour player, UltimateManager ultimateManager)
    {
        this.ultimateManager = ultimateManager;
    }

    /// <summary>
    /// Level 1 yields dpn and each later level adds dpo; for example, dpn 5 with dpo 0.1 gives 5.2
    /// at level 3.
    /// </summary>
    public virtual float GetValueForLevel(int level) => dpn + dpo * (level - 1);

    public virtual void Dispose()
    {
        disposables.Clear();
    }
    public float GetValue(string id)
    {
        // First throws if no entry has this Id, and ultimateManager is null until Init has run.
        return ultimateManager.UltimateUpgrades.First(x => x.Id == id).Value();
    }
    public float GetMultipleValue(string id, int index)
    {
        return ultimateManager.UltimateUpgrades.First(x => x.Id == id).Value(index);
    }

    public void Reseting()
    {
        // Drops any unique entries, which OnValidate adds back on the next validation.
        DefaultDatas.Clear();
        DefaultDatas.Add(new UltimateUpgradeData(DamageId));
        DefaultDatas.Add(new UltimateUpgradeData(CooldownId));
    }

    private void OnValidate()
    {
        // Runs in the editor when the asset changes. First it appends each unique entry whose Id
        // is missing from DefaultDatas.
        foreach (var uniquedata in UniqueDefaultDatas)
        {
            if (!DefaultDatas.Select(x => x.Id).Contains(uniquedata.Id))
            {
                DefaultDatas.Add(uniquedata);
            }
        }
        // Then it walks backwards from the last entry, stopping above index DefaultKeysCount, and
        // removes entries whose Id is no longer among the unique Ids. Going backwards keeps the
        // unvisited indices stable after each removal.
        for (int i = DefaultDatas.Count - 1; i > DefaultKeysCount; i--)
        {
            var data = DefaultDatas[i];
            if (!UniqueDefaultDatas.Select(x => x.Id).Contains(data.Id))
            {
                DefaultDatas.Remove(data);
            }
        }
    }
}
