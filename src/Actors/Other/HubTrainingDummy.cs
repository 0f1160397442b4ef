/*
 * Runs a hub training dummy that takes hits without dying and, during shield training, repeatedly
 * winds up and attacks its target. When ConfigureStates runs from Start, the state loop is Idle,
 * then Prepare, then Attack, then back to Idle. Leaving Idle is gated on having a target, on
 * TrainingDummyDialogue reporting shield training, and on a minimum idle time. Hits reported by
 * the dummy on a player are followed by a full heal, so training costs no health. DealDamage
 * reduces the dummy's health but always clears IsKilled.
 */
using System;
using System.Collections;
using DG.Tweening;
using Managers;
using Models;
using UniRx;
using UnityEngine;

namespace Actors.Other
{
    public class HubTrainingDummy : EnemyStateBehaviour
    {
        public IdleStateAI IdleState { get; private set; }
        public AttackStateAI AttackState { get; private set; }
        public DamageState DamageState { get; private set; }
        public PrepareStateAI PrepareState { get; private set; }

        [SerializeField] private float durationDamageState = 0.3f;
        [SerializeField] private float durationPrepareState = 0.8f;
        [SerializeField] private float durationIdleState = 1f;

        private TrainingDummyDialogue dummyDialogue;

        protected override void Awake()
        {
            base.Awake();
            dummyDialogue = GetComponent<TrainingDummyDialogue>();
        }

        protected override void Start()
        {
            base.Start();

            ConfigureStates();
        }

        public override void ConfigureStates()
        {
            // Whenever the dummy's OnHit reports a player as target, that player's health is set
            // straight back to its maximum.
            OnHit
                .Where(x => x.RawData.Target is PlayerStateBehaviour)
                .Select(x => x.RawData.Target as PlayerStateBehaviour)
                .Subscribe(x =>
                {
                    x.StatsManagerPlayer.Health.ChangeTo(x.StatsManagerPlayer.Health.MaxValue.Value, true);
                })
                .AddTo(this);

            // The attack takes its direction from the last direction recorded by the prepare
            // state.
            IdleState = new IdleStateAI(this, null, () => 0, "Idle", null, null, false);
            PrepareState = new PrepareStateAI(
                this,
                new FmodAudioData("Actors/Enemies/Dummy/Prepare", transform, null, 0, true),
                () => 1f,
                durationPrepareState,
                "Prepare",
                "Idle",
                false);

            AttackState = new AttackStateAI(
                this,
                new FmodAudioData("Actors/Enemies/Dummy/Attack", transform, null, 0, true),
                null,
                () => PrepareState.LastDirection,
                0f,
                0.5f,
                "Attack",
                null);

            DamageState = new DamageState(
                this,
                new FmodAudioData("Actors/Enemies/HittingDummy", transform, null, 0, true),
                null,
                durationDamageState,
                "Damage");

            StateDefault = IdleState;
            IdleStateDefault = IdleState;
            // startIdleTime is captured by the subscription and the Idle transition. It is reset
            // on each entry to Idle, so with durationIdleState 1 an attack starts at least 1 s
            // after returning to Idle.
            float startIdleTime = 0;

            CurrentState
                .Where(x => x == IdleState)
                .Subscribe(a =>
                {
                    startIdleTime = Time.time;
                })
                .AddTo(this);
            //Idle
            AddTransition(IdleState, PrepareState, () => Target.Value != null && dummyDialogue.InShieldTraining && Time.time > startIdleTime + durationIdleState);

            //Prepare
            AddTransition(PrepareState, AttackState, () => !PrepareState.IsPerforming);

            //Attack
            AddTransition(AttackState, IdleState, () => !AttackState.IsPerforming);

            //Damaged
            AddTransition(DamageState, IdleState, () => !DamageState.IsPerforming);

            StateMachine.SetState(IdleState);
        }

        protected override IEnumerator WaterHandling()
        {
            yield return null;
        }

        public override string GetVoiceSoundPath()
        {
            return "";
        }

        /// <summary>
        /// Health is reduced through StatsManager and the dummy enters DamageState. IsKilled is
        /// then forced to false, so the dummy never reports a kill. A player who dealt real damage
        /// receives the response on their own OnHit.
        /// </summary>
        public override DamageResponseData DealDamage(DamageData damageData)
        {
            DamageResponseData responseData = StatsManager.ReduceHealth(damageData);
            
            ChangeState(DamageState);
            
            responseData.IsKilled = false;

            if (damageData.Owner is PlayerStateBehaviour player && responseData.IsDamaged)
                player.OnHit.OnNext(responseData);

            return responseData;
        }

        /// <summary>
        /// Releases the inherited target subscription when the dummy is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            targetDisposable.Dispose();
        }
    }
}
