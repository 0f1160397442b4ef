/*
 * Instant heal: the lifetime is forced to 0.01 seconds. On entry it raises the owner's health by
 * the data value, tints the owner's sprite, plays a heal sound and spawns a floating "+N" text; on
 * exit the tint goes back to white.
 */
using Communicate;
using Managers;
using Models;
using UnityEngine;

namespace Effects.Concrete
{
    public class HealEffect : Base.Effect
    {
        private StateBehaviour stateBehaviour;
        private DamageText.Pool damageTextPool;
        private const float LifeTime = 0.01f;

        public HealEffect(Data data, ICommunicate owner , DamageText.Pool damageTextPool) : base(data, owner)
        {
            Owner = owner;
            this.damageTextPool = damageTextPool;
            // Overwrites the lifetime on the passed data object, so any configured lifetime is
            // replaced.
            data.SetLifeTime(LifeTime);
        }

        public override void OnEnter(ICommunicate target)
        {
            stateBehaviour = Owner.GameObject.GetComponent<StateBehaviour>();
            stateBehaviour.StatsManager.Health.ChangeAt(BaseData.Value, true);
            stateBehaviour.SpriteRenderer.color = ColorStorage.Effects.KnockBack.Ui;
            
            stateBehaviour.AudioManagerFmod.Play(new Models.FmodAudioData("SFX/Heal", stateBehaviour.transform));

            // The text shows the value truncated to an int (12.7 shows +12) and moves along the
            // direction from the target toward the owner.
            damageTextPool.Spawn(new DamageText.Settings(Owner.GameObject.transform.position.ResetZAxis(),
                string.Format("+{0}", (int)BaseData.Value),
                (Owner.GameObject.transform.position.ResetZAxis() - target.GameObject.transform.position.ResetZAxis()).normalized,
                ColorStorage.Effects.KnockBack.Ui));
        }

        public override void OnExit()
        {
            stateBehaviour.SpriteRenderer.color = Color.white;
        }

        [System.Serializable]
        public class Data : Base.Effect.Data
        {
            public void SetLifeTime(float value)
            {
                LifeTime = value;
            }
        }
    }
}
