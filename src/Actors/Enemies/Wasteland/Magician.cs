/*
 * Sets up the states of a wasteland enemy. ConfigureStates builds each AI state with its FMOD
 * event paths, durations and animator ids, then makes follow, damage, retreat and idle the
 * defaults. Values passed as lambdas are read from the fields each time a state evaluates them.
 * Plain values such as durations are copied once when ConfigureStates runs, so later inspector
 * edits change only the lambda-backed ones.
 */
using System.Collections.Generic;
using Actors.Enemies;
using Communicate;
using Cysharp.Threading.Tasks;
using Effects;
using Models;
using NavMeshPlus.Components;
using TypeReferences;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace Actors.Enemies.Wasteland
{
    public class Magician : EnemyStateBehaviour
    {
        /// <summary>
        /// PrepareState reads this through a lambda, so a change applies while the game runs.
        /// </summary>
        [field:SerializeField] public float PrepareDistance { get; private set; } = 2.5f;
        
        [SerializeField] private float durationComingState = 0.54f;
        
        [SerializeField] private float audioStepIdleState;
        
        [SerializeField] private float audioStepFollowState = 0.5f;
        [SerializeField] private float accelerationFollowState = 8;
        
        [SerializeField] private float accelerationRetreatState = 8;
        [SerializeField] private float durationPrepareState = 0.3f;

        private const string attackHoldStateId = "AttackHold";
        private const string attackHoldAnimationId = "Hold";
        [SerializeField] private float durationAttackHoldState = 1;
        [SerializeField] private float forceAttackState = 10;
        [SerializeField] private float durationAttackState = 0.32f;
        /// <summary>
        /// FormerlySerializedAs lets Unity load values that were saved under the listed field name.
        /// </summary>
        [FormerlySerializedAs("durationEscapeState")]
        [SerializeField] private float durationRetreatState = 2;
        [FormerlySerializedAs("audioStepEscapeState")]
        [SerializeField] private float audioStepRetreatState = 0.5f;
        [SerializeField] private float durationDamageState = 0.3f;
        
        [SerializeField] private float audioStepAfterDamageState = 0.5f;
        [SerializeField] private float stopDistanceComingState;
        /// <summary>
        /// Divides Speed for AfterDamageState; e.g. a speed of 4 with the default 2 gives 2.
        /// </summary>
        [SerializeField] private int speedOffsetAfterDamageState = 2;
        [SerializeField] private float durationAfterDamageState = 0.3f;

        /// <summary>
        /// Lists the Retreat id and the AttackHold state id for the base class.
        /// </summary>
        protected override List<string> uniqueKeys { get; } = new List<string>()
        {
            "Retreat",
            attackHoldStateId
        };

        #region States
        public ComingStateAI ComingState { get; private set; }

        public IdleStateAI IdleState { get; private set; }

        public FollowStateAI FollowState { get; private set; }
        
        public RetreatStateAI RetreatState { get; private set; }
        
        public PrepareStateAI PrepareState { get; private set; }

        public AdditionalStateAI AttackHoldState { get; private set; }
        
        public AttackStateAI AttackState { get; private set; }
        
        public DamageState DamageState { get; private set; }

        public RetreatStateAI AfterDamageState { get; private set; }

        public DeathStateAI DeathState { get; private set; }

        #endregion

        protected override bool canWaterInteraction => false;

        public override string GetVoiceSoundPath()
        {
            // Uses the same event path as the voice sound given to DamageState.
            return "Actors/Enemies/Magician/Damage";
        }

        public override void ConfigureStates()
        {
            ComingState = new ComingStateAI(this,
                new FmodAudioData("Actors/Enemies/Magician/Coming", transform, null, 0f, true, true),
                () => stopDistanceComingState,
                durationComingState, "Coming");

            // Idle gets no one-shot sound, only the IdleLoop event, which the follow, retreat and
            // after-damage states also loop.
            IdleState = new IdleStateAI(this,
                audioDataShot:null, 
                () => audioStepIdleState, 
                "Idle", new FmodAudioData("Actors/Enemies/Magician/IdleLoop", transform, null, 0f, true, true));


            FollowState = new FollowStateAI(this, stepAudioDataShot:null, 
                () => audioStepFollowState,
                () => accelerationFollowState,
                "Walking", audioDataLoop: new FmodAudioData("Actors/Enemies/Magician/IdleLoop", transform, null, 0f, true, true));

            // Receives the unreduced Speed value, unlike AfterDamageState, which divides it by
            // speedOffsetAfterDamageState.
            RetreatState = new RetreatStateAI(this, audioData:null, 
                () => audioStepRetreatState,
                () => StatsManager.Speed.Value, 
                () => durationRetreatState, 
                "Retreat", audioDataLoop: new FmodAudioData("Actors/Enemies/Magician/IdleLoop", transform, null, 0f, true, true));

            PrepareState = new PrepareStateAI(this,
                new FmodAudioData("Actors/Enemies/Magician/Prepare", transform, null, 0f, true, true),
                () => PrepareDistance, 
                durationPrepareState, "Prepare");
            
            // The hold state uses the AttackHold id and the Hold animation; its duration is copied
            // here.
            AttackHoldState = new AdditionalStateAI(this, new FmodAudioData("", transform, null, 0f, true, true), durationAttackHoldState,
                attackHoldStateId, null, attackHoldAnimationId);

            // The direction is the normalized vector from this enemy to the target, computed when
            // the state evaluates it. Target.Value is dereferenced there, so it must be set by
            // then.
            AttackState = new AttackStateAI(this, 
                new FmodAudioData("Actors/Enemies/Magician/Attack", transform, null, 0f, true, true),
                null,
                () => (Target.Value.transform.position - transform.position).normalized, forceAttackState, durationAttackState,
                "Attack", null, 11f, ForceMode2D.Impulse, 0f, false, true);

            DamageState = new DamageState(this, 
                new FmodAudioData("Actors/Enemies/Hitting", transform, null, 0f, true, true), 
                new FmodAudioData("Actors/Enemies/Magician/Damage", transform, null, 0f, true, true), 
                durationDamageState, "Damage");

            // A second retreat state with its own id, Retreat2, but the Retreat animator id, so it
            // plays the retreat animation at reduced speed.
            AfterDamageState = new RetreatStateAI(this, audioData:null, 
                () => audioStepAfterDamageState,
                () => StatsManager.Speed.Value / speedOffsetAfterDamageState, 
                () => durationAfterDamageState, 
                "Retreat2", animatorId: "Retreat", audioDataLoop: new FmodAudioData("Actors/Enemies/Magician/IdleLoop", transform, null, 0f, true, true));

            DeathState = new DeathStateAI(this,
                new FmodAudioData("Actors/Enemies/Magician/Death", transform, null, 0f, true, true),
                "Death");

            // Only these four states become defaults; the rest are reachable only through the
            // public properties.
            StateDefault = FollowState;
            DamageStateDefault = DamageState;
            RetreatStateDefault = RetreatState;
            IdleStateDefault = IdleState;
        }
    }
}
