/*
 * Drives player classes in the forest's first room through the game's input actions and engine
 * steps. Each test calls PlayerPlay.ToForest with a class name, and most then place an enemy at a
 * given distance with EnemyAhead. The tests check state ids, stamina, health, projectiles, perks,
 * ultimates and effects. Some tests set stats, private fields or states directly to reach a case
 * quickly.
 */
using Effects.Concrete;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The player classes in the forest's first room, from the keys a player presses.</summary>
    public class PlayerCombatTests
    {
        [Fact]
        public void AClassWalksAndDashesSpendingStamina()
        {
            var player = PlayerPlay.ToForest("Rogue");
            var start = player.transform.position.x;
            // Walking right first, so the dash starts from the Walking state.
            PlayerPlay.Hold("Player/Right", 20);
            Assert.Equal("Walking", player.CurrentState.Value.Id);
            var stamina = player.StatsManagerPlayer.Stamina.Value;
            PlayerPlay.Hold("Player/Dash", 1);
            StandIn.Engine.Step();
            Assert.Equal("Dash", player.CurrentState.Value.Id);
            // The dash costs exactly one stamina and carries the player more than one unit right
            // of the start.
            Assert.Equal(stamina - 1, player.StatsManagerPlayer.Stamina.Value);
            Assert.True(player.transform.position.x > start + 1);
        }

        [Fact]
        public void AChargedSwingHurtsAnEnemyInFront()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var enemy = PlayerPlay.EnemyAhead(2.5f); // far enough that the boar's charge comes in as the swing is charged
            // Forty steps holding attack, then forty more for the swing to land before health is
            // compared with its maximum.
            PlayerPlay.Hold("Player/Attack", 40);
            StandIn.Engine.Step(40);
            Assert.True(enemy.StatsManager.Health.Value < enemy.StatsManager.Health.MaxValue.Value);
        }

        [Fact]
        public void AnArrowHurtsAnEnemy()
        {
            PlayerPlay.ToForest("Archer");
            // The attack action is pressed directly instead of through Hold, so it stays down
            // while the enemy is placed.
            var attack = ProjectContext.Instance.Container.Resolve<PlayerInput>().FindAction("Player/Attack");
            StandIn.Input.Press(attack);
            StandIn.Engine.Step(2); // the bow is drawn where the mouse points
            var enemy = PlayerPlay.EnemyAhead(3f);
            StandIn.Engine.Step(38);
            // Releasing the action shoots; sixty steps let the arrow reach the enemy.
            StandIn.Input.Release(attack);
            StandIn.Engine.Step(60);
            Assert.True(enemy.StatsManager.Health.Value < enemy.StatsManager.Health.MaxValue.Value);
        }

        /// <summary>The aim key held and let go, for the classes whose bow shoots another projectile than the arrow (the
        /// Warrior's jump, the Axeman's axe, the Rogue's knife, the Miner's mine): that projectile goes off and the class is back to idle.</summary>
        [Theory]
        [InlineData("Warrior", typeof(JumpProjectile))]
        [InlineData("Axeman", typeof(Projectiles.AxeProjectile.AxeProjectile))]
        [InlineData("Rogue", typeof(KnifeProjectile))]
        [InlineData("Miner", typeof(MineTrap))]
        public void ABowOfAnotherProjectileGoesOffAndTheClassIsBackToIdle(string playerClass, System.Type projectile)
        {
            var player = PlayerPlay.ToForest(playerClass);
            var shot = new System.Collections.Generic.List<Projectiles.Projectile>();
            // OnShoot collects every projectile the class fires during the hold.
            player.OnShoot.Subscribe(shot.Add);
            PlayerPlay.Hold("Player/Aim", 40);
            StandIn.Engine.Step(60);
            Assert.NotEmpty(shot); // the Rogue throws its knives while the key is held
            // Every fired projectile must be of the class's type.
            Assert.All(shot, p => Assert.IsType(projectile, p));
            Assert.Equal("Idle", player.CurrentState.Value.Id);
            Assert.True(StandIn.Engine.Exceptions.Count == 0, string.Join("\n", StandIn.Engine.Exceptions));
        }

        [Fact]
        public void TheRoguesSameEnemyPerkAddsItsStepOncePerKnife()
        {
            var player = PlayerPlay.ToForest("Rogue");
            var perks = ProjectContext.Instance.Container.Resolve<Factories.PerkFactory>();
            // The perk comes from the factory, with null as the second argument, and is added
            // before any knife is thrown.
            player.PerkManager.Add(perks.Create(typeof(RoguePerks.MoreDamagePerThrowSameEnemy), null));
            var hits = new System.Collections.Generic.List<float>();
            // The damage value is recorded before each hit, so the first two knives can be
            // compared.
            player.OnPreArrowHit.Subscribe(d => hits.Add(d.Value));
            PlayerPlay.EnemyAhead(3f);
            PlayerPlay.Hold("Player/Aim", 40);
            StandIn.Engine.Step(60);
            // At least two hits are needed for the second one to show the perk's step.
            Assert.True(hits.Count >= 2);
            Assert.Equal(hits[0] * 1.1f, hits[1], 3); // the second knife in the same enemy: the perk's step (10%) once
        }

        [Fact]
        public void TheRoguesPenetrationPerkTakenAwayLeavesNoCritDamageBehind()
        {
            var player = PlayerPlay.ToForest("Rogue");
            var perk = ProjectContext.Instance.Container.Resolve<Factories.PerkFactory>().Create(typeof(RoguePerks.CritDamageByPenetrationEnemy), null);
            player.PerkManager.Add(perk);
            // Removal goes through the perk's SavableData.Id.
            player.PerkManager.Remove(perk.SavableData.Id);
            // No modifier whose Id is the perk's type may remain in the crit multiplier's sum.
            Assert.DoesNotContain(player.StatsManagerPlayer.CritMultiplier.SumModifiers, m => m.Id == typeof(RoguePerks.CritDamageByPenetrationEnemy));
        }

        [Fact]
        public void AnArcherHitWhileAimingIsBackToIdleWhenTheAimIsLetGo()
        {
            var player = PlayerPlay.ToForest("Archer");
            var aim = ProjectContext.Instance.Container.Resolve<PlayerInput>().FindAction("Player/Aim");
            StandIn.Input.Press(aim);
            StandIn.Engine.Step(5);
            // The state is forced into the damage state five steps into the aim.
            player.ChangeState(player.DamageStateDefault); // a hit, as a trap gives it
            StandIn.Engine.Step(60);
            // The aim key is still held after the hit, so the Archer goes back to Aim. It reaches
            // Idle only after the release.
            Assert.Equal("Aim", player.CurrentState.Value.Id);
            StandIn.Input.Release(aim);
            StandIn.Engine.Step(5);
            Assert.Equal("Idle", player.CurrentState.Value.Id);
        }

        [Fact]
        public void AnUltimateGoesOffThenCoolsDown()
        {
            var player = PlayerPlay.ToForest("Knight");
            PlayerPlay.Hold("Player/Attack2", 5);
            // Five steps of Attack2 put the Knight in HummerUltimate, and sixty more end that
            // state.
            Assert.Equal("HummerUltimate", player.CurrentState.Value.Id);
            StandIn.Engine.Step(60);
            Assert.NotEqual("HummerUltimate", player.CurrentState.Value.Id);
            Assert.False(player.UltimateManager.IsAvailable); // its cooldown starts as it ends
        }

        [Fact]
        public void TheShieldUltimateSpendsItsStamina()
        {
            var player = PlayerPlay.ToForest("Shieldbearer");
            // The private cost field is set to 1 through reflection.
            typeof(WeaponUltimate).GetField("cost", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(player.UltimateManager.WeaponUltimate, 1); // as the ultimate's asset gives it
            var stamina = player.StatsManagerPlayer.Stamina.Value;
            PlayerPlay.Hold("Player/Attack2", 1);
            Assert.IsType<ShieldUltimateStatePlayer>(player.CurrentState.Value);
            // One step of Attack2 enters the shield ultimate state and lowers stamina below its
            // value before.
            Assert.True(player.StatsManagerPlayer.Stamina.Value < stamina);
        }

        [Fact]
        public void TheAxemansReboundThrowIsChargedThrownAndBackToIdle()
        {
            var player = PlayerPlay.ToForest("Axeman");
            // A long hold of Attack2 charges and throws. After five more steps the Axeman is Idle
            // with the ultimate unavailable.
            PlayerPlay.Hold("Player/Attack2", 90);
            StandIn.Engine.Step(5);
            Assert.Equal("Idle", player.CurrentState.Value.Id);
            Assert.False(player.UltimateManager.IsAvailable);
        }

        [Fact]
        public void ADashingPlayerTakesNoDamage()
        {
            var player = PlayerPlay.ToForest("Rogue");
            var health = player.StatsManagerPlayer.Health;
            PlayerPlay.Hold("Player/Dash", 1);
            StandIn.Engine.Step();
            var before = health.Value;
            // During the dash a change of -10 leaves health unchanged. Sixty steps later the same
            // change takes the full 10.
            health.ChangeAt(-10);
            Assert.Equal(before, health.Value);
            StandIn.Engine.Step(60);
            before = health.Value;
            health.ChangeAt(-10);
            Assert.Equal(before - 10, health.Value);
        }

        [Fact]
        public void NoDashWithoutStamina()
        {
            var player = PlayerPlay.ToForest("Rogue");
            var start = player.transform.position;
            // With stamina at zero the dash action changes neither the state nor the position.
            player.StatsManagerPlayer.Stamina.ChangeTo(0);
            PlayerPlay.Hold("Player/Dash", 1);
            StandIn.Engine.Step();
            Assert.NotEqual("Dash", player.CurrentState.Value.Id);
            Assert.Equal(start, player.transform.position);
        }

        [Fact]
        public void ABurningEnemyLosesHealthEverySecond()
        {
            var player = PlayerPlay.ToForest("Warrior");
            // The enemy is placed eight units away, out of the fight.
            var enemy = PlayerPlay.EnemyAhead(8f);
            var factory = ProjectContext.Instance.Container.Resolve<EffectFactory>();
            enemy.AddEffect(factory.Create(typeof(FireEffect), 1, 3, 0, 5, Rarity.None, player));
            var health = enemy.StatsManager.Health;
            StandIn.Engine.Step(65);
            // The asserts expect a loss of 3 by step 65 and 6 by step 125, so one loss of 3 per
            // interval.
            Assert.Equal(health.MaxValue.Value - 3, health.Value);
            StandIn.Engine.Step(60);
            Assert.Equal(health.MaxValue.Value - 6, health.Value);
        }

        [Fact]
        public void BleedingStacks()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var enemy = PlayerPlay.EnemyAhead(8f);
            var factory = ProjectContext.Instance.Container.Resolve<EffectFactory>();
            enemy.AddEffect(factory.Create(typeof(BleedingEffect), 1, 2, 0, 5, Rarity.None, player));
            // Two equal bleeding effects expect a loss of 4, twice one effect's 2, so the second
            // stacks instead of replacing the first.
            enemy.AddEffect(factory.Create(typeof(BleedingEffect), 1, 2, 0, 5, Rarity.None, player));
            StandIn.Engine.Step(65);
            Assert.Equal(enemy.StatsManager.Health.MaxValue.Value - 4, enemy.StatsManager.Health.Value);
        }

        [Fact]
        public void TheShieldBuffTakenAgainWhileItsShieldIsUpStillDropsTheShield()
        {
            var player = PlayerPlay.ToForest("Warrior");
            // Every enemy is turned off, so only the damage dealt here reaches the player.
            foreach (var enemy in Object.FindObjectsOfType<EnemyStateBehaviour>()) enemy.gameObject.SetActive(false);
            var buffs = ProjectContext.Instance.Container.Resolve<Factories.BuffFactory>();
            player.BuffManager.Add(buffs.Create(typeof(Buffs.DamageImmunityBuff)));
            // The hit after the buff raises DamageImmunity within two steps.
            player.DealDamage(new DamageData(10f, 0f, 1f, Color.white, player.transform.position + Vector3.right));
            StandIn.Engine.Step(2);
            Assert.True(player.DamageImmunity);
            player.BuffManager.Add(buffs.Create(typeof(Buffs.DamageImmunityBuff))); // a second one while the shield is up
            // Three seconds later the immunity is down, even though a second buff was added while
            // it was up.
            StandIn.Engine.Advance(3f);
            Assert.False(player.DamageImmunity);
        }

        [Fact]
        public void AShieldPutOnAgainAfterItWasTakenOffLastsItsWholeTime()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var enemy = PlayerPlay.EnemyAhead(8f);
            var factory = ProjectContext.Instance.Container.Resolve<EffectFactory>();
            enemy.AddEffect(factory.Create(typeof(ShieldEffect), 1, 1, 0, 5, Rarity.None, player));
            // Sixty steps before the first shield is taken off.
            StandIn.Engine.Step(120);
            enemy.EffectManager.RemoveEffect(typeof(ShieldEffect).FullName);
            var shield = factory.Create(typeof(ShieldEffect), 1, 1, 0, 5, Rarity.None, player);
            enemy.AddEffect(shield);
            StandIn.Engine.Step(240); // past the first shield's end, before the second's
            // Same checks identity. The entry must still be the second shield, so the first one's
            // timer did not remove it.
            Assert.Same(shield, enemy.EffectManager.EffectDict[typeof(ShieldEffect).FullName]);
        }

        [Fact]
        public void AHealEffectHealsThePlayer()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var health = player.StatsManagerPlayer.Health;
            // Health starts at 50, so the heal shows directly.
            health.ChangeTo(50);
            var factory = ProjectContext.Instance.Container.Resolve<EffectFactory>();
            player.AddEffect(factory.Create(typeof(HealEffect), 1, 20, 0, 0.1f, Rarity.None, player));
            // The heal lands at once, with no engine step, and takes 50 to 70.
            Assert.Equal(70, health.Value);
        }
    }
}
