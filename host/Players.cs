using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using FunkyCode;
using InputSamples.Drawing;
using KeyStorages;
using Models;
using ScrObj;
using ScrObj.PlayerEquipments.DamagingEquipments;
using ScrObj.PlayerEquipments.DamagingEquipments.RotationLogic;
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic;
using StandIn;
using States;
using UnityEngine;
using Zenject;
using static Host.Scenes;

namespace Host
{
    /// <summary>
    /// The player classes' prefabs and their stats, as the project's prefab and asset files hold them. Each class's root has
    /// its GameObjectContext and PlayerInstaller, its body, collider (on the Player layer), input and listeners, and the
    /// children that the code looks up by name or type: "Attack Point", the AudioContainer, "Pointer", "[UI]", a light, and
    /// PlayerArms with the hands and their views. Its stats choose what it holds at the start: a weapon or a bow weapon in the
    /// primary hand, a bow or a shield in the secondary one. The numbers that no file holds are guesses (README, "Guesses").
    /// </summary>
    public static class Players
    {
        /// <summary>Each class: its primary and secondary start equipment, its ultimate and the ultimate's logic where that is an
        /// abstract type (the game has one kind of each).</summary>
        private static readonly (Type player, Type primary, Type secondary, Type ultimate, Type logic)[] Classes =
        {
            (typeof(Warrior), typeof(Weapon), typeof(Bow), typeof(RotateUltimate), typeof(UsualRotation)),
            (typeof(Archer), typeof(BowWeapon), typeof(Bow), typeof(PowerShotUltimate), null),
            (typeof(Axeman), typeof(Weapon), typeof(Bow), typeof(ReboundThrowUltimate), typeof(ReboundThrow)),
            (typeof(Rogue), typeof(Weapon), typeof(Bow), typeof(KnifeThrowUltimate), null),
            (typeof(Miner), typeof(BowWeapon), typeof(Bow), typeof(QueueBowUltimate), null),
            (typeof(Knight), typeof(Weapon), typeof(Shield), typeof(HummerUltimate), null),
            (typeof(Wizard), typeof(Weapon), typeof(Shield), typeof(RotateUltimate), typeof(UsualRotation)),
            (typeof(Recruit), typeof(Weapon), typeof(Bow), typeof(AutoBowUltimate), null),
            (typeof(Shieldbearer), typeof(Weapon), typeof(Shield), typeof(ShieldUltimate), null),
        };

        /// <summary>Each kind of equipment: the view that shows it and the modifier slot it allows (the one its view makes).</summary>
        private static readonly Dictionary<Type, (Type view, ModifierSlotKeyStorage slot)> Kinds = new Dictionary<Type, (Type, ModifierSlotKeyStorage)>
        {
            [typeof(Weapon)] = (typeof(WeaponView), ModifierSlotKeyStorage.Attack),
            [typeof(BowWeapon)] = (typeof(BowWeaponView), ModifierSlotKeyStorage.AltShoot),
            [typeof(Bow)] = (typeof(BowView), ModifierSlotKeyStorage.Shoot),
            [typeof(Shield)] = (typeof(ShieldView), ModifierSlotKeyStorage.Block),
        };

        /// <summary>Makes every class's prefab into the players' settings (the first class is the default), the equipment and the
        /// material that Addressables loads, and the modifier slots' settings that the views and the ultimates' slots read.</summary>
        public static void Make(Player.PlayersSettings playersSettings, ModifiersSlotsSettings modifierSlotsSettings)
        {
            foreach (ModifierSlotKeyStorage key in Enum.GetValues(typeof(ModifierSlotKeyStorage)))
                modifierSlotsSettings.Settings[key] = new ModifierSettings { Key = key, Name = key.ToString(), color = Color.white, Coefficient = 1f };

            // The material that a damage state tints the player with (ResourcesManager.Materials), blank as a placeholder is.
            var addColor = (Material)Activator.CreateInstance(typeof(Material), true);
            addColor.name = "AddColor";
            AddressableCatalog.Register("materials", addColor);

            var equipment = Kinds.Keys.ToDictionary(kind => kind, NewEquipment);
            AddressableCatalog.Register("equipment", equipment.Values.Cast<object>().ToArray());
            var projectiles = Projectiles(equipment[typeof(Bow)]);
            foreach (var c in Classes)
            {
                var own = ClassEquipment(c.player, equipment);
                var player = Prefab(c.player, c.primary, own, projectiles, Stats(c.player, own[c.primary], own[c.secondary], Ultimate(c.ultimate, c.logic)));
                playersSettings.AvailablePlayers.Add(player);
                if (playersSettings.DefaultPlayer == null) playersSettings.ChangeDefaultPlayer(player);
            }
        }

        private static PlayerStateBehaviour Prefab(Type type, Type primaryKind, Dictionary<Type, PlayerEquipment> equipment,
            Dictionary<string, Component> projectiles, PlayerStats stats)
        {
            var root = Engine.Prefab(type.Name, typeof(GameObjectContext), typeof(Player.PlayerInstaller), type, typeof(Rigidbody2D),
                typeof(CapsuleCollider2D), typeof(AudioListener), typeof(StudioListener), typeof(PlayerInputManager), typeof(PointerInputManager),
                typeof(StateManager));
            var player = (PlayerStateBehaviour)root.GetComponent(type);
            root.GetComponent<Rigidbody2D>().drag = 10f; // a guess: the body stops soon after the walk's force stops
            AsAsset(() =>
            {
                root.layer = LayerMask.NameToLayer("Player");
                root.tag = "Player";
                var installer = root.GetComponent<Player.PlayerInstaller>();
                Set(installer, "stats", stats);
                Set(installer, "layer", (LayerMask)LayerMask.GetMask("Enemy"));
                foreach (var projectile in projectiles) Set(installer, projectile.Key, projectile.Value);

                Child(root, "AdaptiveGfx", typeof(Animator));
                Set(player, "palleteRenderer", Child(root, "AdaptiveGfx/Body", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
                var attackPoint = Child(root, "Attack Point", typeof(CapsuleCollider2D));
                attackPoint.GetComponent<CapsuleCollider2D>().isTrigger = true;
                attackPoint.SetActive(false);
                Set(player, "<AttackPoint>k__BackingField", attackPoint.transform);
                Child(root, "AudioContainer", typeof(AudioContainer));
                Set(player, "pointer", Child(root, "Pointer", typeof(LookingDirectionView)));
                Child(root, "[UI]");
                Child(root, "Light", typeof(Light2D));

                // The hands and their views, each view hidden until its hand shows it.
                var arms = Child(root, "Arms", typeof(Player.PlayerArms)).GetComponent<Player.PlayerArms>();
                var primary = Child(arms.gameObject, "Primary Hand", typeof(PrimaryHandView)).GetComponent<PrimaryHandView>();
                var secondary = Child(arms.gameObject, "Secondary Hand", typeof(SecondaryHandView)).GetComponent<SecondaryHandView>();
                var bow = View(secondary, equipment[typeof(Bow)], primary, secondary);
                var shield = View(secondary, equipment[typeof(Shield)], primary, secondary);
                Set(secondary, "equipmentViews", new[] { bow, shield });
                var view = View(primary, equipment[primaryKind], primary, secondary);
                Set(primary, "equipmentViews", new[] { view });
                Set(arms, "bowView", bow);
                Set(arms, "shieldView", shield);
                if (view is WeaponView weapon)
                {
                    Set(weapon, "bowView", bow);
                    Set(arms, "weaponView", weapon);
                    WeaponAnimation(weapon);
                }
                ClassData(player, ((Bow)equipment[typeof(Bow)]).ShootLogic);
            });
            return Engine.Load(player);
        }

        /// <summary>A class's equipment: the global assets, but a bow of its own (named after the class) where its states shoot
        /// through the bow's logic another projectile than the arrow: the Warrior's jump, the Axeman's axe, the Rogue's knife, the
        /// Miner's mine, each with the logic that its projectile fits.</summary>
        private static Dictionary<Type, PlayerEquipment> ClassEquipment(Type player, Dictionary<Type, PlayerEquipment> equipment)
        {
            var logic = player == typeof(Warrior) ? Logic<JumpProjectileLogic>()
                : player == typeof(Axeman) ? Logic<ThrowAxe>(("distance", 4f), ("duration", 0.5f))
                : player == typeof(Rogue) ? Logic<ThrowKnife>(("interval", 3f), ("maxKnifeCount", 3), ("flyTime", 1f))
                : player == typeof(Miner) ? Logic<MineLogic>(("interval", 3f), ("maxMineCount", 3), ("diameter", 2f), ("explosionTime", 3f))
                : (ShootLogic)null;
            if (logic == null) return equipment;
            var bow = NewEquipment(typeof(Bow));
            bow.name = player.Name + "Bow";
            Set(bow, "shootLogic", logic);
            AddressableCatalog.Register("equipment", bow);
            return new Dictionary<Type, PlayerEquipment>(equipment) { [typeof(Bow)] = bow };
        }

        /// <summary>A class's own numbers and assets that a blank placeholder leaves at zero or can't make (an abstract type): the
        /// Warrior's jump, the Axeman's axe throw, the Rogue's charged attacks and knives (its bow's logic), the Miner's mines (its
        /// bow's logic).</summary>
        private static void ClassData(PlayerStateBehaviour player, ShootLogic bowLogic)
        {
            switch (player)
            {
                case Warrior _:
                    Set(player, "minJumpDistance", 1f);
                    Set(player, "maxJumpDistance", 4f);
                    break;
                case Axeman _:
                    Set(player, "throwUltimate", Ultimate(typeof(ThrowUltimate), typeof(SingleThrow)));
                    break;
                case Rogue _:
                    Set(player, "chargedAttackCooldownInterval", 3f);
                    Set(player, "chargedAttackMaxCount", 2);
                    Set(player, "throwKnifeLogic", bowLogic);
                    break;
                case Miner _:
                    Set(player, "mineLogic", bowLogic);
                    break;
            }
        }

        /// <summary>The projectiles' prefabs that the player installer pools, by its field: each a trigger body with its graphics
        /// as the first child (the code turns GetChild(0)) and an AudioContainer; the spinning weapon with its swoosh's clips, the
        /// thrown axe with its bow and throw, the mine with its radius.</summary>
        private static Dictionary<string, Component> Projectiles(PlayerEquipment bow)
        {
            var prefabs = new Dictionary<string, Component>();
            foreach (var (field, type) in new[] { ("playerArrowPrefab", typeof(Projectiles.Arrows.PlayerArrow)),
                         ("axeProjectilePrefab", typeof(Projectiles.AxeProjectile.AxeProjectile)), ("reboundAxeProjectile", typeof(Projectiles.AxeProjectile.ReboundAxeProjectile)),
                         ("rotatedProjectilePrefab", typeof(Projectiles.RotatedProjectile.RotatedProjectile)), ("mineTrap", typeof(MineTrap)),
                         ("knifeProjectile", typeof(KnifeProjectile)), ("jumpProjectile", typeof(JumpProjectile)) })
            {
                var go = Engine.Prefab(type.Name, type, typeof(Rigidbody2D), typeof(CircleCollider2D));
                AsAsset(() =>
                {
                    go.GetComponent<CircleCollider2D>().isTrigger = true;
                    var gfx = Child(go, "GFX", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    Child(go, "AudioContainer", typeof(AudioContainer));
                    var projectile = go.GetComponent(type);
                    Set(projectile, "<Gfx>k__BackingField", gfx);
                    if (projectile is Projectiles.RotatedProjectile.RotatedProjectile || projectile is Projectiles.AxeProjectile.AxeProjectile ||
                        projectile is Projectiles.AxeProjectile.ReboundAxeProjectile)
                        Set(projectile, "image", gfx);
                    if (projectile is Projectiles.RotatedProjectile.RotatedProjectile)
                    {
                        var swoosh = Child(go, "Swoosh", typeof(Animator));
                        swoosh.GetComponent<Animator>().runtimeAnimatorController = Controller("Swoosh", new[] { "StartSpin", "EndSpin" });
                        swoosh.SetActive(false);
                        Set(projectile, "swooshAnimator", swoosh.GetComponent<Animator>());
                    }
                    if (projectile is Projectiles.AxeProjectile.AxeProjectile)
                    {
                        Set(projectile, "weapon", bow);
                        Set(projectile, "throwSettings", Ultimate(typeof(ThrowUltimate), typeof(SingleThrow)));
                    }
                    if (projectile is MineTrap)
                    {
                        var radius = Child(go, "Radius", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
                        radius.isTrigger = true;
                        Set(projectile, "radiusCollider", radius);
                    }
                });
                prefabs[field] = Engine.Load(go).GetComponent(type);
            }
            return prefabs;
        }

        /// <summary>A scene pool's prefab dressed with what its code reads: the flying text's RectTransform; the auto-bow's and the
        /// power shot's arrows' body, graphics ("GFX", the first child) and AudioContainer, the power shot's trigger; the coin and
        /// experience loot's magnet (FollowedLoot); the iron trap's parts; the effect spark's spheres.</summary>
        public static void DressPooled(GameObject prefab)
        {
            AsAsset(() =>
            {
                if (prefab.GetComponent<FlyingNotificationText>() != null) prefab.AddComponent<RectTransform>();
                var powerShot = prefab.GetComponent<Projectiles.Arrows.PowerShotArrow>();
                if (prefab.GetComponent<AutoBowArrow>() != null || powerShot != null)
                {
                    prefab.AddComponent<Rigidbody2D>();
                    Child(prefab, "GFX", typeof(SpriteRenderer));
                    Child(prefab, "AudioContainer", typeof(AudioContainer));
                }
                if (powerShot != null)
                {
                    var collider = Child(prefab, "Collider", typeof(CircleCollider2D));
                    collider.GetComponent<CircleCollider2D>().isTrigger = true;
                    Set(powerShot, "collider", collider);
                }
                if (prefab.GetComponent<ScoreLoot>() != null || prefab.GetComponent<Projectiles.ExpLoot>() != null) prefab.AddComponent<FollowedLoot>();
                if (prefab.GetComponent<IronTrap>() != null) IronTrap(prefab.GetComponent<IronTrap>());
                if (prefab.GetComponent<TotemFire>() != null) // the fire totem's shot: a trigger body of radius 0.5 with its sound
                {
                    prefab.AddComponent<Rigidbody2D>();
                    prefab.AddComponent<AudioSource>();
                    prefab.AddComponent<CircleCollider2D>().isTrigger = true;
                }
                if (prefab.GetComponent<Effects.EffectSpark>() != null) EffectSpheres(prefab.GetComponent<Effects.EffectSpark>());
            });
        }

        /// <summary>The iron trap: a 1 x 1 trigger that slams what steps on it, its graphics ("GFX", the first child, with its animator,
        /// sorting group and twinkle) and its taker, a 1 x 1 trigger child (HighlightedTrap) that a player with TakeTrapBuff acts on,
        /// showing the trap's hint of the action key.</summary>
        private static void IronTrap(IronTrap trap)
        {
            Trigger(trap.gameObject, 1f);
            var gfx = Child(trap.gameObject, "GFX", typeof(SpriteRenderer), typeof(Animator), typeof(UnityEngine.Rendering.SortingGroup), typeof(TwinklingSpriteEffect));
            Set(trap, "gfxTransform", gfx.transform);
            var taker = Child(trap.gameObject, "Taker", typeof(IronTrapTaker), typeof(HighlightedTrap));
            Trigger(taker, 1f);
            Set(taker.GetComponent<IronTrapTaker>(), "trigger", taker.GetComponent<HighlightedTrap>());
            Set(taker.GetComponent<IronTrapTaker>(), "trap", trap);
            Set(taker.GetComponent<IronTrapTaker>(), "gfx", gfx.GetComponent<SpriteRenderer>());
            Set(trap, "trapTaker", taker.GetComponent<IronTrapTaker>());
            var hint = Child(trap.gameObject, "Hint", typeof(TrapButtonHint)).GetComponent<TrapButtonHint>();
            Set(hint, "selectedInputAction", "Player/Action");
            Set(trap, "hint", hint);
            Set(taker.GetComponent<IronTrapTaker>(), "buttonHint", hint);
        }

        /// <summary>The effect spark's spheres: for each effect that spawns one (burning, curse, knockback, bleeding, slowdown) a child
        /// sphere, saved inactive, with its body and trigger.</summary>
        private static void EffectSpheres(Effects.EffectSpark spark)
        {
            var settings = (System.Collections.IList)Activator.CreateInstance(spark.GetType().GetField("particleSystems", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
            Set(spark, "particleSystems", settings);
            var setting = settings.GetType().GetGenericArguments()[0];
            foreach (var effect in new[] { typeof(Effects.Concrete.FireEffect), typeof(Effects.Concrete.CurseEffect), typeof(Effects.Concrete.KnockbackEffect),
                         typeof(Effects.Concrete.BleedingEffect), typeof(Effects.Concrete.SlowdownEffect) })
            {
                var sphere = Child(spark.gameObject, effect.Name + " Sphere", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Effects.EffectSphere));
                sphere.GetComponent<CircleCollider2D>().isTrigger = true;
                Set(sphere.GetComponent<Effects.EffectSphere>(), "effectSpark", spark);
                sphere.SetActive(false);
                var entry = Activator.CreateInstance(setting, true);
                Set(entry, "EffectType", new TypeReferences.TypeReference(effect));
                Set(entry, "EffectSphere", sphere.GetComponent<Effects.EffectSphere>());
                settings.Add(entry);
            }
        }

        /// <summary>The effects' settings as its editor OnValidate fills them: one data of each effect's own kind, with its defaults.</summary>
        public static void Effects(EffectsSettings settings) =>
            typeof(EffectsSettings).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, null);

        private static T Logic<T>(params (string field, object value)[] values) where T : ScriptableObject
        {
            var logic = ScriptableObject.CreateInstance<T>();
            foreach (var (field, value) in values) Set(logic, field, value);
            return Engine.Load(logic);
        }

        /// <summary>A hand's view of the equipment given, hidden, holding that equipment (the start equipment asks each view's
        /// equipment for a modifier slot); a bow's or a bow weapon's with its hands and the scaling that turns it.</summary>
        private static PlayerEquipmentView View(HandView hand, PlayerEquipment equipment, PrimaryHandView primary, SecondaryHandView secondary)
        {
            var kind = equipment.GetType();
            var go = Child(hand.gameObject, kind.Name, Kinds[kind].view, typeof(SpriteRenderer));
            go.SetActive(false);
            var view = (PlayerEquipmentView)go.GetComponent(Kinds[kind].view);
            Set(view, "frontImage", go.GetComponent<SpriteRenderer>());
            Set(view, "equipment", equipment);
            if (kind == typeof(Bow) || kind == typeof(BowWeapon))
            {
                Set(view, "directionalScaling", go.AddComponent<DirectionalScaling>());
                Set(view, "primaryHandView", primary);
                Set(view, "secondaryHandView", secondary);
            }
            return view;
        }

        /// <summary>A weapon's animation and its trail, the trail with the clips it reads.</summary>
        private static void WeaponAnimation(WeaponView weapon)
        {
            var animation = Child(weapon.gameObject, "Animation", typeof(WeaponAnimation), typeof(Animator)).GetComponent<WeaponAnimation>();
            var trail = Child(animation.gameObject, "Trail", typeof(WeaponTrailView), typeof(Animator), typeof(SpriteRenderer));
            var trailView = trail.GetComponent<WeaponTrailView>();
            trail.GetComponent<Animator>().runtimeAnimatorController = Controller("Trail", Enum.GetNames(typeof(AttackDirection)).Select(d => "Show" + d));
            Set(trailView, "animator", trail.GetComponent<Animator>());
            Set(trailView, "image", trail.GetComponent<SpriteRenderer>());
            Set(animation, "animator", animation.GetComponent<Animator>());
            Set(animation, "weaponView", weapon);
            Set(animation, "weaponTrailView", trailView);
            weapon.Animation = animation;
        }

        /// <summary>A start equipment asset of the kind given (the global Weapon, BowWeapon, Bow or Shield), named after it: its
        /// damage or defence, the slot it allows, a bow's shot, a weapon's animation with the clips that WeaponAnimation reads.</summary>
        private static PlayerEquipment NewEquipment(Type kind)
        {
            var asset = (PlayerEquipment)ScriptableObject.CreateInstance(kind);
            asset.name = kind.Name;
            Set(asset, kind == typeof(Shield) ? "defence" : "damage", kind == typeof(Shield) ? 5f : 10f);
            Set(asset, "allowedSlots", new[] { Kinds[kind].slot });
            if (asset is DamagingEquipment) Set(asset, "minChargeSeconds", 0.1f); // a charge shorter than this is no shot (a guess)
            if (kind == typeof(Bow) || kind == typeof(BowWeapon))
                Set(asset, "shootLogic", Engine.Load(ScriptableObject.CreateInstance<SingleShoot>()));
            if (kind == typeof(Weapon))
            {
                Set(asset, "animatorController", Controller(kind.Name, new[] { "Prepare", "PrepareFirstTime", "Attack", "Return", "ReturnFromPrepare", "Thrust", "ThrustClose" }));
                Set(asset, "maxChargeAttackForce", 2f);
            }
            return Engine.Load(asset);
        }

        /// <summary>A class's stats: health, stamina, speed and damage, the start equipment (the secondary first, so that the
        /// primary one is shown), its ultimate, one colour palette.</summary>
        private static PlayerStats Stats(Type player, PlayerEquipment primary, PlayerEquipment secondary, WeaponUltimate ultimate)
        {
            var stats = ScriptableObject.CreateInstance<PlayerStats>();
            stats.name = player.Name + "Stats";
            foreach (var (field, value) in new (string, object)[] { ("Level", 1), ("Health", 100f), ("Speed", 3f), ("Damage", 10f), ("CritData", new CritData(2f, 5)) })
                Set(stats, $"<{field}>k__BackingField", value);
            stats.MaxStamina = 3f;
            stats.StaminaRechargeCount = 1f;
            stats.StaminaDelayTime = 1f;
            stats.AttackStaminaCost = stats.DashStaminaCost = stats.AttackFromShieldStaminaMultiplier = stats.BlockStaminaCostMultiplier = 1f;
            stats.StunForce = stats.StunDuration = 1f;
            stats.ShootData = new ShootData { shootStaminaCost = 1f };
            stats.StartEquipments = new[] { secondary, primary };
            stats.EquipmentData = new PlayerEquipmentData { Ultimate = ultimate };

            var palette = new ColorData.ColorPallete();
            palette.ColorSettingses.Add(new ReplaceColorSettings());
            stats.ColorData = new ColorData();
            stats.ColorData.ColorPalletes.Add(palette);
            return Engine.Load(stats);
        }

        private static WeaponUltimate Ultimate(Type type, Type logic)
        {
            var ultimate = (WeaponUltimate)ScriptableObject.CreateInstance(type);
            ultimate.name = type.Name;
            // Its upgrades' default values with the ultimate's own, as its OnValidate in the editor saves them.
            typeof(WeaponUltimate).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ultimate, null);
            if (logic != null) Set(ultimate, type == typeof(RotateUltimate) ? "rotationLogic" : "throwLogic", Engine.Load(ScriptableObject.CreateInstance(logic)));
            foreach (var upgrade in ultimate.DefaultDatas) // an upgrade's additional value (the damage that a spin or an auto-bow adds): one, 0
            {
                Set(upgrade, "defaultValues", new List<float> { 0f });
                Set(upgrade, "inrementsPerLevel", new List<float> { 0f });
            }
            if (type == typeof(ThrowUltimate) || type == typeof(ReboundThrowUltimate))
            {
                Set(ultimate, "rotationSpeed", 2f); // the thrown axe turns once in 1 / rotationSpeed seconds
                Set(ultimate, "movementDuration", 0.5f);
            }
            return Engine.Load(ultimate);
        }

        private static RuntimeAnimatorController Controller(string name, IEnumerable<string> clips) => new RuntimeAnimatorController
        {
            name = name,
            animationClips = clips.Select(c => new AnimationClip { name = c, length = 0.3f }).ToArray()
        };

        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components) { layer = parent.layer };
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
