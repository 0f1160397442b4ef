/*
 * Collects per-character gameplay statistics and defines the stat holders that resolve incoming
 * damage. StatisticManager keeps one Statistic per player runtime type name. Every handler wired
 * in its constructor writes into whichever Statistic CurrentStats points at when the event
 * arrives, then assigns the updated data back to the reactive property. Save and Load convert that
 * dictionary to StatisticData snapshots and back. StatsManager turns a DamageData into a
 * DamageResponseData through defence, crit, dodge and shield checks before touching Health, and
 * StatsManagerPlayer adds stamina, cost, reward and skill stats with its own save snapshot.
 */
using Buffs;
using Communicate;
using Custom;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using static Models.StatisticData;
using static Models.StatisticData.EnemiesData;

namespace Managers
{
	/// <summary>
	/// All constructor subscriptions are collected in disposable, so Dispose stops collecting
	/// statistics but leaves PlayersStatistics and CurrentStats as they are.
	/// </summary>
	public class StatisticManager : IDisposable
	{
		/// <summary>
		/// Null until the first player emission. After Reset or Load it is a Statistic that is not
		/// in PlayersStatistics, and the next player change replaces it with the dictionary entry.
		/// </summary>
		public Statistic CurrentStats;
		
		/// <summary>
		/// Keyed by GetType().ToString(), so two players of the same class share one entry while
		/// different classes, subclasses included, get separate ones.
		/// </summary>
		public Dictionary<string, Statistic> PlayersStatistics = new Dictionary<string, Statistic>();

		private PlayersManager playersManager;
		private CompositeDisposable disposable = new CompositeDisposable();

		public StatisticManager(PlayersManager playersManager, LocationManager locationManager,
			Architecture.GameManager gameManager)
		{
			this.playersManager = playersManager;
			
			// Because onPlayer is not shared, each subscription below runs the Do step again. The
			// TryGetValue check keeps those later runs from passing an existing key to
			// Dictionary.Add, which would throw. Do sets CurrentStats before the SelectManyLatest
			// inner streams subscribe, so their handlers write into the new player's entry.
			var onPlayer = MyObservable.Just()
				.SelectManyLatest(_ => playersManager.OnPlayerChanged)
				.Select(_ => playersManager.Player)
				.Do(player =>
				{
					PlayersStatistics.TryGetValue(player.GetType().ToString(), out var statistic);

					if (statistic != null)
					{
						CurrentStats = statistic;
					}
					else
					{
						CurrentStats = new Statistic();
						PlayersStatistics.Add(player.GetType().ToString(), CurrentStats);
					}
				});

			// Only kills whose raw data names a target are counted. Each adds 1 kill under the
			// target's type name and damage source, and adds 1 to CriticalCount only when the kill
			// was critical.
			onPlayer
				.SelectManyLatest(x => x.OnKill)
				.Where(x => x.RawData?.Target != null)
				.Subscribe(x =>
				{
					var enemyData = new EnemyStatData.SourceStat()
					{
						CriticalCount = x.IsCritical ? 1 : 0,
						KilledCount = 1,
					};

					var enemy = x.RawData.Target.GetType().ToString();
					var enemies = CurrentStats.EnemiesStats.Value;
					enemies.Update(enemy, x.RawData.StatDamageSource, enemyData);
					// UniRx's ReactiveProperty skips notification when the new value equals the
					// current one. A new EnemiesData wrapping the updated Enemies collection is
					// therefore assigned instead of the instance it already holds.
					CurrentStats.EnemiesStats.Value = new EnemiesData()
					{
						Enemies = enemies.Enemies,
					};
					
				}).AddTo(disposable);

			// Item1 supplies the target and damage source, and Item2 marks a parry. Every block
			// adds 1 to BlockedCount, and a parry also adds 1 to ParryCount.
			onPlayer
				.SelectManyLatest(x => x.OnBlocked)
				.Where(x => x.Item1.Target != null)
				.Subscribe(x =>
				{
					int parryCount = x.Item2 ? 1 : 0;

					var enemyBlockData = new EnemyStatData.BlockStat()
					{
						BlockedCount = 1,
						ParryCount = parryCount
					};

					var enemy = x.Item1.Target.GetType().ToString();
					var enemies = CurrentStats.EnemiesStats.Value;
					enemies.Update(enemy, x.Item1.StatDamageSource, blockStat: enemyBlockData);
					CurrentStats.EnemiesStats.Value = new EnemiesData()
					{
						Enemies = enemies.Enemies,
					};

				}).AddTo(disposable);

			// Every death adds 1 to the current generation type's death count. Only when both
			// Owner and Target are set does the Target's type also get a player kill, filed under
			// DamageSource.None. Here the same instances are assigned back, unlike in the kill and
			// block handlers.
			onPlayer
				.SelectManyLatest(x => x.OnDied)
				.Subscribe(x =>
				{
					if (x.Owner != null && x.Target != null)
					{
						var enemy = x.Target.GetType().ToString();
						var enemies = CurrentStats.EnemiesStats.Value;
						enemies.Update(enemy, DamageSource.None, playerKillsCount: 1);
						CurrentStats.EnemiesStats.Value = enemies;
					}
					
					var location = CurrentStats.LocationStats.Value;
					location.Update(locationManager.CurrentGenerationType, deathCount: 1);
					CurrentStats.LocationStats.Value = location;
				}).AddTo(disposable);

			// CombineLatest waits until both the init signal and a player have arrived, and First
			// limits this to one call. The opening location therefore gets 1 entry, 1 room entry
			// and 1 new-room entry once per manager.
			gameManager.OnInited.CombineLatest(onPlayer, (unit, behaviour) => unit)
				.First().Subscribe(
					_ =>
					{
						CurrentStats.UpdateLocationStats(locationManager.CurrentGenerationType, locationManager.IsGeneration, 1, 1, 1);
					}).AddTo(disposable);
			
			// A new load adds no location entry and no room entry, only one new-room entry. The
			// room counts are kept only while IsGeneration is true.
			locationManager.OnNewLoad.Subscribe(_ =>
			{
				CurrentStats.UpdateLocationStats(locationManager.CurrentGenerationType, locationManager.IsGeneration, 0, 0, 1);
			}).AddTo(disposable);
			
			// A location change adds one room entry and no new-room entry, so EnterAllRoomCount
			// grows without EnterNewRoomCount.
			locationManager.OnLocationChanged.Subscribe(_ =>
			{
				CurrentStats.UpdateLocationStats(locationManager.CurrentGenerationType, locationManager.IsGeneration, 0, 1, 0);
			}).AddTo(disposable);
			
			// Each POI application adds 1 to ApplyCount under the key carried by the event itself.
			onPlayer
			.SelectManyLatest(x => x.OnPoiApplyed)
			.Subscribe(x =>
			{
				var poiData = new POIStatsData.POIStatData()
				{
					ApplyCount = 1,
				};
					
				var poi = CurrentStats.PoiStats.Value;
				poi.Update(x, poiData);
				CurrentStats.PoiStats.Value = poi;
			}).AddTo(disposable);

			// Potions are counted per buff, not per potion. A PositiveChangeValueBuff counts as a
			// positive take, a RandomChangeValueBuff counts as positive only when IsPositive, and
			// other buff types are not counted. For example, one positive buff of type A plus one
			// non-positive random buff of type B gives A take 1, positive 1 and B take 1, positive
			// 0. Any other artifact adds one take under its ResourceId.
			onPlayer
				.SelectManyLatest(x => x.ArtifactManager.OnArtifactUpdated)
				.Subscribe(x =>
				{
					switch (x)
					{
						case ArtifactPotion potion:
						{
							foreach (var buff in potion.Buffs)
							{
								if (buff is PositiveChangeValueBuff positiveBuff)
								{
									var stats = CurrentStats.PotionStats.Value;
									stats.Update(positiveBuff.ImprovementSavableData.PotionType.ToString(), new PotionsStatsData.PotionStatData(){TakeCount = 1, PositiveCount = 1});
									CurrentStats.PotionStats.Value = new PotionsStatsData()
									{
										Potions = stats.Potions
									};
								}
								if (buff is RandomChangeValueBuff randomBuff)
								{
									var stats = CurrentStats.PotionStats.Value;
									stats.Update(randomBuff.ImprovementSavableData.PotionType.ToString(),
										new PotionsStatsData.PotionStatData()
										{
											TakeCount = 1, 
											PositiveCount = randomBuff.IsPositive ? 1 : 0
										});
									CurrentStats.PotionStats.Value = new PotionsStatsData()
									{
										Potions = stats.Potions
									};
								}
							}

							break;
						}
						default:
						{
							var artifacts = CurrentStats.ArtifactsStats.Value;
							artifacts.Update(x.ResourceId, new ArtifactsStatsData.ArtifactStatData()
							{
								TakeCount = 1,
							});
							CurrentStats.ArtifactsStats.Value = artifacts;
							break;
						}
					}
				}).AddTo(disposable);
				
			// Each player emission waits one second before the weapon views are read. The Value of
			// each view is read once per emission, so a later change of PrimaryWeaponView.Value or
			// SecondaryWeaponView.Value is not followed until onPlayer emits again. Effects are
			// tagged true for the primary weapon and false for the secondary.
			var weaponListenings = onPlayer.Delay(TimeSpan.FromSeconds(1))
				.SelectManyLatest(x =>
					x.Inventory.PrimaryWeaponView.Value.Slot.EffectChanged.Select(effectType => (effectType, true)))
				.Merge(onPlayer.Delay(TimeSpan.FromSeconds(1)).SelectManyLatest(x=>
					x.Inventory.SecondaryWeaponView.Value.Slot.EffectChanged.Select(effectType => (effectType, false))));
			
			weaponListenings
				.Subscribe(x =>
				{
					var rune = CurrentStats.RunesStats.Value;
					// Keyed by the effect type's name. A true tag adds 1 to FirstSkillApplyCount
					// and a false tag adds 1 to SecondSkillApplyCount.
					rune.Update(x.effectType.ToString(), new RunesStatsData.RuneStatData()
					{
						FirstSkillApplyCount = x.Item2 ? 1 : 0,
						SecondSkillApplyCount = x.Item2 ? 0 : 1,
					});
					CurrentStats.RunesStats.Value = rune;
				}).AddTo(disposable);
		}

		/// <summary>
		/// Subscriptions keep running. The new CurrentStats is not stored in PlayersStatistics, so
		/// Save omits it and the next player change swaps in a dictionary entry.
		/// </summary>
		public void Reset()
		{
			PlayersStatistics.Clear();
			CurrentStats = new Statistic();
		}

		public Dictionary<string, StatisticData> Save()
		{
			// Builds a new dictionary on every call, mapping each key to that Statistic's own Save
			// snapshot.
			return PlayersStatistics.ToDictionary(statistic => statistic.Key, statistic => statistic.Value.Save());
		}

		public void Load(Dictionary<string, StatisticData> data)
		{
			// Reset runs first, so null data leaves an empty dictionary, and loaded entries
			// replace existing ones instead of merging with them.
			Reset();
			if (data == null)
			{
				return;
			}

			foreach (var statisticData in data)
			{
				// Nested initializers such as EnemiesStats = { Value = ... } set Value on the
				// ReactiveProperty the field initializer already created, rather than replacing
				// the property. CurrentStats is not pointed at a loaded entry here; that happens
				// on the next player change whose type name matches a key.
				var statistic = new Statistic()
				{
					PlayerType = statisticData.Value.PlayerType,
					EnemiesStats = { Value = statisticData.Value.EnemiesStats },
					LocationStats = { Value = statisticData.Value.LocationStats },
					PoiStats = { Value = statisticData.Value.PoiStats },
					ArtifactsStats = { Value = statisticData.Value.ArtifactsStats },
					PotionStats = { Value = statisticData.Value.PotionsStats },
					RunesStats = { Value = statisticData.Value.RunesStats },
				};
				
				PlayersStatistics.Add(statisticData.Key, statistic);
			}
		}
		
		public void Dispose()
		{
			disposable?.Dispose();
		}

		/// <summary>
		/// Every category starts as an empty data object, so the handlers can call Update on a
		/// fresh Statistic without null checks.
		/// </summary>
		public class Statistic
		{
			// data only for save
			public string PlayerType;
			
			public ReactiveProperty<EnemiesData> EnemiesStats = new ReactiveProperty<EnemiesData>(new EnemiesData());
			public ReactiveProperty<LocationData> LocationStats = new ReactiveProperty<LocationData>(new LocationData());
			public ReactiveProperty<POIStatsData> PoiStats = new ReactiveProperty<POIStatsData>(new POIStatsData());
			public ReactiveProperty<ArtifactsStatsData> ArtifactsStats = new ReactiveProperty<ArtifactsStatsData>(new ArtifactsStatsData());
			public ReactiveProperty<PotionsStatsData> PotionStats = new ReactiveProperty<PotionsStatsData>(new PotionsStatsData());
			public ReactiveProperty<RunesStatsData> RunesStats = new ReactiveProperty<RunesStatsData>(new RunesStatsData());
			
			/// <summary>
			/// Sums DeathCount across all enemy entries, giving 0 when Enemies is empty.
			/// </summary>
			public int AllEnemiesDeath => EnemiesStats.Value.Enemies.Sum(x => x.Value.DeathCount);
			
			/// <summary>
			/// Enemies with no entry for damageSource contribute nothing. Two enemies with 3 and 2
			/// kills from that source plus a third without it give 5.
			/// </summary>
			public int AllEnemiesDeathBySource(DamageSource damageSource) => EnemiesStats.Value.Enemies.Select(x => x.Value)
				.Where(x => x.DeathSources.ContainsKey(damageSource)).Sum(x => x.DeathSources[damageSource].KilledCount);

			/// <summary>
			/// Room counts are recorded only when isGeneration is true; otherwise an empty
			/// RoomStatData is passed, while enterCount is always passed. A location change in a
			/// generated location passes 0, 1, 0, so EnterAllRoomCount rises by 1 and
			/// EnterNewRoomCount by 0.
			/// </summary>
			public void UpdateLocationStats(string generationType, bool isGeneration, int enterCount, int roomEnterCount, int roomNewEnterCount)
			{
				var location = LocationStats.Value;
				var roomStatData = new LocationData.LocationStatData.RoomStatData();

				if (isGeneration)
				{
					roomStatData = new LocationData.LocationStatData.RoomStatData()
					{
						EnterNewRoomCount = roomNewEnterCount,
						EnterAllRoomCount = roomEnterCount,
					};
				}
					
				location.Update(generationType, enterCount, roomStatData: roomStatData);
				LocationStats.Value = location;
			}

			public StatisticData Save()
			{
				// PlayerType is written as stored; within this manager it is set only through
				// Load.
				return new StatisticData(
				PlayerType, EnemiesStats.Value, LocationStats.Value, PoiStats.Value, ArtifactsStats.Value,
				PotionStats.Value, RunesStats.Value);
			}
		}
	}
}

namespace Managers
{
    /// <summary>
    /// Class responsible for storing and managing global player data.
    /// </summary>
    public class StatsManager
    {
        /// <summary>
        /// Optional injection, so damager may be null; it is passed into every DamageData that
        /// GetDamageData builds.
        /// </summary>
        [Zenject.InjectOptional]
        private ICommunicate damager;

        /// <summary>
        /// Stream, which is ticking, when health is reduced by this StatsManager
        /// </summary>
        public Subject<DamageResponseData> OnReduceHealth = new Subject<DamageResponseData>();
        /// <summary>
        /// Property of Max health
        /// </summary>
        public readonly Custom.Values.RechargableValue Health;
        /// <summary>
        /// Property of Max speed
        /// </summary>
        public readonly Custom.Values.ModifiableValue Speed;
        
        public int StartLevel;
        /// <summary>
        /// Property of level
        /// </summary>
        public readonly IntReactiveProperty Level = new IntReactiveProperty();
        /// <summary>
        /// Property of Damage
        /// </summary>
        public readonly Custom.Values.ModifiableValue Damage;
        /// <summary>
        /// Property of Dodge Percent
        /// </summary>
        public readonly Custom.Values.ModifiableValue DodgePercent;
        /// <summary>
        /// Property of Defence
        /// </summary>
        public readonly Custom.Values.ModifiableValue Defence;
        /// <summary>
        /// Property of Crit Multiplier
        /// </summary>
        public readonly Custom.Values.ModifiableValue CritMultiplier;
        /// <summary>
        /// Property of Crit Chance
        /// </summary>
        public readonly Custom.Values.ModifiableValue CritChance;
        /// <summary>
        /// Property of PrepareStateDuration
        /// </summary>
        public readonly Custom.Values.ModifiableValue PrepareStateDurationModifier;

        private Custom.Validators.IStatsValidator validator;
        private EffectManager effectManager;

        /// <summary>
        /// Each value is bound to the validator's matching permission check. CritMultiplier,
        /// CritChance and PrepareStateDurationModifier get no validator, and
        /// PrepareStateDurationModifier starts at 1.
        /// </summary>
        public StatsManager(ScrObj.Stats stats, Custom.Validators.IStatsValidator validator, EffectManager effectManager)
        {
            this.effectManager = effectManager;
            this.validator = validator;
            Level.Value = stats.Level;

            Health = new Custom.Values.RechargableValue(stats.Health, stats.Health, validator.IsChangingMaxHealthAllowed, validator.IsChangingHealthAllowed, validator.IsModifiersChangingAllowed);
            Speed = new Custom.Values.ModifiableValue(stats.Speed, validator.IsChangingSpeedAllowed);
            Damage = new Custom.Values.ModifiableValue(stats.Damage, validator.IsChangingDamageAllowed);
            DodgePercent = new Custom.Values.ModifiableValue(stats.DodgeChance, validator.IsChangingDodgePercentAllowed, new Vector2(0, 100));
            Defence = new Custom.Values.ModifiableValue(stats.Defence, validator.IsChangingDefenceAllowed);
            CritMultiplier = new Custom.Values.ModifiableValue(stats.CritData.Multiplier);
            PrepareStateDurationModifier = new Custom.Values.ModifiableValue(1f, null, new Vector2(0, 100));
            CritChance = new Custom.Values.ModifiableValue(stats.CritData.Chance, null, new Vector2(0, 100));
        }

        /// <summary>
        /// Returns new initialized DamageData.
        /// </summary>
        public DamageData GetDamageData(Color color, Vector2 position, bool inInterrupt, IDamagable target = null, StateReactionType stateReactionType = StateReactionType.Default, Vector2 attackDirection = default, DamageSource damageSource = DamageSource.None)
        {
            // Damage, CritChance and CritMultiplier are read at call time as floats, so later
            // modifier changes do not alter DamageData already built.
            return new DamageData(
                Damage.Value, CritChance.Value, CritMultiplier.Value, color, position, inInterrupt, target, damager,
                stateReactionType, attackDirection, damageSource:damageSource);
        }

        /// <summary>
        /// Same as the full overload, with inInterrupt fixed to true.
        /// </summary>
        public DamageData GetDamageData(Color color, Vector2 position, IDamagable damagable, StateReactionType reactAnimationOverride = StateReactionType.Default, Vector2 hitDirection = default, DamageSource damageSource = DamageSource.None)
            => GetDamageData(color, position, true, damagable, reactAnimationOverride, hitDirection, damageSource);

        /// <summary>
        /// Method, that reduce health value and trigger the corresponding actions:
        /// Cancel, if the damage is too small,
        /// Dodge damage by DodgePercent,
        /// Reduce by some values,
        /// Make a crit.
        /// </summary>
        public virtual DamageResponseData ReduceHealth(DamageData damageData)
        {
            // Health drops only when the response reports IsDamaged, but OnReduceHealth fires on
            // every call, including dodged and shielded hits.
            var data = GetResponceData(damageData);
            if (data.IsDamaged)
            {
                Health.ChangeAt(-data.DamageAmount);
            }
            OnReduceHealth.OnNext(data);

            return data;
        }

        public virtual DamageResponseData GetResponceData(DamageData damageData)
        {
            // The crit effect is looked up by its "CritEffect" key, while the shield is checked by
            // its type.
            var hasCritEffect = effectManager.EffectDict.TryGetValue("CritEffect", out var effect);
            var hasShield = effectManager.Contains(typeof(   Effects.Concrete.ShieldEffect));

            // Total crit chance is the CritEffect base value plus the attacker's chance carried in
            // damageData.
            var critChance = hasCritEffect ? ((Effects.Concrete.CritEffect)effect).BaseData.Value : 0;
            critChance += damageData.CritChance;

            // Defence is a percentage of the incoming value. Value 50 with Defence 20 removes 10,
            // leaving 40, and Defence 100 or higher floors damage at 0.
            var defReduce = damageData.Value * Defence.Value / 100f;
            var damage = Mathf.Clamp(damageData.Value - defReduce, 0, float.PositiveInfinity);

            // Integer Random.Range yields 1 to 100, so chance 25 crits on 25 of 100 rolls, 100 or
            // more always crits, and 0 or less never does. The multiplier applies after defence,
            // so 40 with multiplier 2 becomes 80.
            var isCrit = UnityEngine.Random.Range(1, 101) <= critChance;
            damage = isCrit ? damage * damageData.CritMultiplier : damage;
            // Unblockable damage always passes. Blockable damage asks the validator about the raw
            // incoming value, not the reduced one.
            var possibleDamage = !damageData.IsBlockable || validator.IsChangingHealthAllowed(damageData.Value);

            // A dodge is possible only for white damage, and it uses its own roll independent of
            // the crit roll.
            var isDodge = UnityEngine.Random.Range(1, 101) <= DodgePercent.Value &&
                          damageData.Color == ColorStorage.Effects.White;
            // isDamage ignores the amount, so a shielded or dodged hit never counts while a
            // zero-amount hit can. isDamagable additionally needs a positive amount.
            var isDamage = possibleDamage && !hasShield && !isDodge;

            var isDamagable = isDamage && damage > 0;
			// A shield recolors the passed damage data, which is then placed in the response.
			if (hasShield)
				damageData.Color = ColorStorage.Effects.Eletricity.Ui;

			// Kill compares current Health with the final damage. Health 30 taking 40 is a kill,
			// and so is a 0-damage hit when Health is already 0 or less.
			var isKill = isDamage && Health.Value - damage <= 0;
            
            return new DamageResponseData(isDamage, isDamagable, isDodge, isCrit, isKill, damage, damageData);
        }
    }
}

namespace Managers
{
    /// <summary>
    /// Adds stamina, stamina costs, stun, reward, skill charge and score to the base stats, and
    /// saves only level, score, health and stamina.
    /// </summary>
    public class StatsManagerPlayer : StatsManager, System.IDisposable
    {
        /// <summary>
        /// Property of Stamina
        /// </summary>
        public readonly Custom.Values.AutoRechargableValue Stamina;
        /// <summary>
        /// Property of Stun force
        /// </summary>
        public readonly Custom.Values.ModifiableValue StunForce;
        /// <summary>
        /// Property of Stun duration
        /// </summary>
        public readonly Custom.Values.ModifiableValue StunDuration;
        /// <summary>
        /// Property of Attack stamina cost
        /// </summary>
        public readonly Custom.Values.ModifiableValue AttackStaminaCost;
        /// <summary>
        /// Property of Attack from shield stamina multiplier
        /// </summary>
        public readonly Custom.Values.ModifiableValue AttackFromShieldStaminaMultiplier;
        /// <summary>
        /// Property of Dash stamina cost
        /// </summary>
        public readonly Custom.Values.ModifiableValue DashStaminaCost;
        /// <summary>
        /// Property of Block stamina cost multiplier
        /// </summary>
        public readonly Custom.Values.ModifiableValue BlockStaminaCostMultiplier;
        /// <summary>
        /// Property of Defence breaking
        /// </summary>
        public readonly Custom.Values.ModifiableValue DefenceBreaking;
        /// <summary>
        /// Property of Reward multiplier
        /// </summary>
        public readonly Custom.Values.ModifiableValue RewardMultiplier;
        /// <summary>
        /// Radius of collected exp
        /// </summary>
        public readonly Custom.Values.ModifiableValue ExpMagnetRadius;
        public readonly Custom.Values.ModifiableValue KnownPotionChence;
        /// <summary>
        /// Property of Attack data stats
        /// </summary>
        public readonly AttackStats AttackStats;
        /// <summary>
        /// Property of Shoot stats
        /// </summary>
        public readonly ShootStats ShootStats;
        /// <summary>
        /// Property of First skill fully charge time
        /// </summary>
        public readonly Custom.Values.ModifiableValue FirstSkillMinCharge;
        /// <summary>
        /// Score stat
        /// </summary>
        public IntReactiveProperty Score { get; }

        private Architecture.GameManager gameManager;
        private Custom.Validators.IPlayerStatsValidator validator;
        private float staminaReduceTime;

		private CompositeDisposable disposable = new CompositeDisposable();
        /// <summary>
        /// Class responsible for storing and managing global player data.
        /// </summary>
        /// <param name="playerStats">Stats object, which is stores in save file</param>
        /// <param name="statsValidator">Validator, which allowed to do some actions with StatsManager</param>
        public StatsManagerPlayer(ScrObj.PlayerStats playerStats, Custom.Validators.IPlayerStatsValidator statsValidator, EffectManager effectManager, Architecture.GameManager gameManager) : base(playerStats, statsValidator, effectManager)
        {
            // This validator field is separate from the base class's private one; both hold the
            // same statsValidator.
            validator = statsValidator;

            StunForce = new Custom.Values.ModifiableValue(playerStats.StunForce);
            StunDuration = new Custom.Values.ModifiableValue(playerStats.StunDuration);
            AttackStaminaCost = new Custom.Values.ModifiableValue(playerStats.AttackStaminaCost);
            AttackFromShieldStaminaMultiplier = new Custom.Values.ModifiableValue(playerStats.AttackFromShieldStaminaMultiplier);
            DashStaminaCost = new Custom.Values.ModifiableValue(playerStats.DashStaminaCost);
            BlockStaminaCostMultiplier = new Custom.Values.ModifiableValue(playerStats.BlockStaminaCostMultiplier);
            DefenceBreaking = new Custom.Values.ModifiableValue(playerStats.DefenceBreaking);
            AttackStats = new AttackStats(playerStats.AttackData);
            ShootStats = new ShootStats(playerStats.ShootData);
            // RewardMultiplier and ExpMagnetRadius start at 1, and KnownPotionChence starts at 0.
            RewardMultiplier = new Custom.Values.ModifiableValue(1);
            ExpMagnetRadius = new Custom.Values.ModifiableValue(1);
            KnownPotionChence = new Custom.Values.ModifiableValue(0);

            // Matches only items whose exact runtime type is Weapon, not subclasses. With no such
            // item, FirstSkillMinCharge stays null.
            if (playerStats.StartEquipments.Any(x => x.GetType() == typeof(Weapon)))
            {
                var weapon = playerStats.StartEquipments.First(x => x.GetType() == typeof(Weapon)) as Weapon;
                if (weapon != null)
                {
                    FirstSkillMinCharge = new Custom.Values.ModifiableValue(weapon.MinChargeSeconds, null,
                        new Vector2(0, float.MaxValue));
                }
            }

            // Adds a Multiply modifier of 30 to Speed, tagged with this object's runtime type.
            Speed.AddModifier(new Models.ModifiableValueData(GetType(), 30, Models.ModifiableValueData.ModifierType.Multiply), false);
            Score = new IntReactiveProperty();
            this.gameManager = gameManager;
            
            // Stamina starts full, with both current and maximum set to MaxStamina.
            Stamina = new Custom.Values.AutoRechargableValue(playerStats.MaxStamina, playerStats.MaxStamina,
                statsValidator.IsChangingMaxStaminaAllowed, statsValidator.IsChangingStaminaAllowed,
                statsValidator.IsModifiersChangingAllowed, statsValidator.IsChangingStaminaRechargeSpeedAllowed,
                statsValidator.IsChangingStaminaRechargeCountAllowed, statsValidator.IsRechargeStaminaAllowed,
                playerStats.StaminaRechargeCount, playerStats.StaminaDelayTime);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }

        /// <summary>
        /// Method, which return StatsManagerPlayer as SaveData
        /// </summary>
        public Models.Memento.PlayerStatsData Save() => new Models.Memento.PlayerStatsData(Level.Value, Score.Value, Health.Value, Stamina.Value);

        /// <summary>
        /// Method fo loading data to StatsManagerPlayer
        /// </summary>
        /// <param name="data">StatsManagerPlayer instance as SaveData</param>
        public void Load(Models.Memento.PlayerStatsData data)
        {
            // A null save leaves every value as the constructor set it.
            if (data == null)
            {
                return;
            }

            Level.Value = data.Level;
            Score.Value = data.Score;
            Health.ChangeTo(data.Health);
            Stamina.ChangeTo(data.Stamina);
        }
    }
}
