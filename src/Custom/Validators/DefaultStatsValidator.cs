/*
 * Implements IStatsValidator by permitting every stat change. The first six checks are virtual so
 * a subclass can restrict them. IsChangingDefenceAllowed and IsModifiersChangingAllowed are not
 * virtual, so a subclass cannot override them.
 */
using Models;

namespace Custom.Validators
{
    public class DefaultStatsValidator : IStatsValidator
    {
        public virtual bool IsChangingHealthAllowed(float data) => true;
        public virtual bool IsChangingMaxHealthAllowed(ModifiableValueData data) => true;
        public virtual bool IsChangingSpeedAllowed(ModifiableValueData data) => true;
        public virtual bool IsChangingDamageAllowed(ModifiableValueData data) => true;
        public virtual bool IsChangingCritDataAllowed(ModifiableValueData data) => true;
        public virtual bool IsChangingDodgePercentAllowed(ModifiableValueData data) => true;
        public bool IsChangingDefenceAllowed(ModifiableValueData data) => true;
        public bool IsModifiersChangingAllowed(ModifiableValueData data) => true;
    }
}
