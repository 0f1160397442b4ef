/*
 * Checks the stats' value arithmetic directly, without booting the game. Sum modifiers add before
 * multiply modifiers scale, and a modifier's later change or removal shows in the value. A value's
 * filter refuses modifiers it does not accept unless forced, and its range clamps the result. A
 * rechargeable value's changes are scaled by its own modifiers and clamped by its modifiable max.
 */
using Custom.Values;
using Models;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The stats' values: a base with sum and multiply modifiers, and a rechargeable value bounded by its max.</summary>
    public class ValuesTests
    {
        [Fact]
        public void ModifiersSumThenMultiplyAndFollowTheirChanges()
        {
            var damage = new ModifiableValue(10f);
            var bonus = new ModifiableValueData(typeof(ValuesTests), 5f, ModifiableValueData.ModifierType.Sum);
            var doubled = new ModifiableValueData(typeof(ValuesTests), 2f, ModifiableValueData.ModifierType.Multiply);

            damage.AddModifier(bonus);
            damage.AddModifier(doubled);
            // (10 + 5) × 2 = 30; multiplying first would give 25.
            Assert.Equal(30f, damage.Value);

            // Changing the data after adding it is followed: (10 + 0) × 2 = 20.
            bonus.Value = 0f;
            Assert.Equal(20f, damage.Value);

            // With only the zeroed bonus left, 10 + 0 = 10.
            damage.DeleteModifier(doubled);
            Assert.Equal(10f, damage.Value);
        }

        [Fact]
        public void ARefusedModifierChangesNothingUnlessForced()
        {
            // The filter accepts Sum modifiers only; the Vector2 is the range 0 to 6.
            var speed = new ModifiableValue(4f, data => data.Type == ModifiableValueData.ModifierType.Sum, new Vector2(0f, 6f));
            var slow = new ModifiableValueData(typeof(ValuesTests), 0.5f, ModifiableValueData.ModifierType.Multiply);
            var fast = new ModifiableValueData(typeof(ValuesTests), 10f, ModifiableValueData.ModifierType.Sum);

            // A refused Multiply returns false and leaves 4.
            Assert.False(speed.AddModifier(slow));
            Assert.Equal(4f, speed.Value);
            // Forcing skips the filter: 4 × 0.5 = 2.
            Assert.True(speed.AddModifier(slow, isForced: true));
            Assert.Equal(2f, speed.Value);
            // (4 + 10) × 0.5 = 7, clamped to the range's top, 6.
            speed.AddModifier(fast);
            Assert.Equal(6f, speed.Value);
        }

        [Fact]
        public void ARechargeableValueStaysWithinItsMaxAndFollowsItsModifiers()
        {
            // Max 100, current 100, with three predicates that accept everything.
            var health = new RechargableValue(100f, 100f, _ => true, _ => true, _ => true);
            var armour = new ModifiableValueData(typeof(ValuesTests), 0.5f, ModifiableValueData.ModifierType.Multiply);
            health.AddModifier(armour);

            // The armour halves the change: −40 becomes −20, so 100 − 20 = 80.
            health.ChangeAt(-40f);
            Assert.Equal(80f, health.Value);

            // Halving the max to 50 pulls the current 80 down to 50, which is now the max.
            health.MaxValue.AddModifier(new ModifiableValueData(typeof(ValuesTests), 0.5f, ModifiableValueData.ModifierType.Multiply));
            Assert.Equal(50f, health.Value);
            Assert.True(health.IsMaxValue);

            // A change far beyond the value is clamped at the minimum.
            health.ChangeAt(-1000f);
            Assert.True(health.IsMinValue);
        }
    }
}
