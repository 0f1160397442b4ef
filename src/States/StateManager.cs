/*
 * Puts a character into short-lived reaction states (stop, knockback, stun, damage, fake death)
 * and later returns it to normal behaviour. Each reaction builds a fresh state, asks the state
 * behaviour to switch to it, pauses the behaviour tree and starts a coroutine. After the duration,
 * if the character is still in that state, enemies leaving an attack, prepare or damage state may
 * retreat first; otherwise the tree is resumed or the default state restored. SetDeathState
 * switches a player to the death state with no timed return.
 */
using System.Collections;
using System.Collections.Generic;
using Communicate;
using States;
using States.General;
using UniRx;
using UnityEngine;

namespace States
{
    public sealed class StateManager : MonoBehaviour, IBehaviorManager
    {
        /// <summary>
        /// Maps a state type to the animation name passed when building that state; Start fills the
        /// stun entry.
        /// </summary>
        public readonly Dictionary<System.Type, string> StateAnimations = new Dictionary<System.Type, string>();

        private StateBehaviour stateBehaviour;
        private CompositeDisposable disposable = new CompositeDisposable();

        private void Start()
        {
            stateBehaviour = GetComponent<StateBehaviour>();
            StateAnimations[typeof(StunState)] = "Damage";
        }
        
        public void Stop(float duration)
        {
            // Only enemy behaviours can be stopped; for any other behaviour the call does nothing.
            if (stateBehaviour is EnemyStateBehaviour enemyStateBehaviour)
            {
                var idleState = new IdleStateAI(enemyStateBehaviour, null, () => 0, "Stop", null, "Idle");
            
                // When the switch is refused, nothing else is changed and no timer starts.
                if (!stateBehaviour.ChangeState(idleState)) return;
                
                // Read after the switch, so it is the machine's record of the state that was left.
                var previousState = stateBehaviour.StateMachine.previousState.Value;
                
                stateBehaviour.TrySetActiveTree(false);
                ChangeStateWithDelay(duration, idleState, previousState);
            }
        }

        public void Knockback(float duration)
        {
            var knockbackState = new KnockbackState(stateBehaviour, "Stop");
                
            if (!stateBehaviour.ChangeState(knockbackState)) return;
                
            var previousState = stateBehaviour.StateMachine.previousState.Value;
                
            stateBehaviour.TrySetActiveTree(false);
            ChangeStateWithDelay(duration, knockbackState, previousState);
        }
        
        public void Stun(Transform owner, float stunForce, float stunDuration, Models.FmodAudioData[] audio, float defenceBreaking)
        {
            // The push direction is the 2D unit vector from the owner to this object, computed
            // when the state reads it.
            var stunState = new StunState(stateBehaviour, audio, () => stunForce, () => ((Vector2)(transform.position - owner.position)).normalized, () => stunDuration, () => defenceBreaking, "Stun", StateAnimations[typeof(StunState)]);
                
            if (!stateBehaviour.ChangeState(stunState)) return;
            
            var previousState = stateBehaviour.StateMachine.previousState.Value;
                
            stateBehaviour.TrySetActiveTree(false);
            ChangeStateWithDelay(stunDuration, stunState, previousState);
        }

        public void Damage(Models.FmodAudioData audio, float duration, Color? damageColor = null, bool needRetreat = true)
        {
            // Compares exact types, so only these two death states block damage.
            if (stateBehaviour.CurrentState?.Value?.GetType() == typeof(DeathStateAI) || stateBehaviour.CurrentState?.Value?.GetType() == typeof(DeathStatePlayer))
                return;

            var damageState = new DamageState(stateBehaviour, audio, null, duration, "DamageEffect", damageColor, stateBehaviour.DamageStateDefault.AnimatorId);
                
            if (!stateBehaviour.ChangeState(damageState)) return;
            
            var previousState = stateBehaviour.StateMachine.previousState.Value;
                
            stateBehaviour.TrySetActiveTree(false);
            ChangeStateWithDelay(duration, damageState, previousState, needRetreat);
        }

        public void FakeDeath(float duration, System.Action OnEndFakeDeath = null)
        {
            // Drops the end callback of any earlier fake death so only the latest one fires.
            this.disposable.Clear();
            if (stateBehaviour is PlayerStateBehaviour player)
            {
                var fakeDeathState = new FakeDeathState("FakeDeath", player, "Death");
                fakeDeathState.OnExitState.Subscribe(_ =>
                {
                    OnEndFakeDeath?.Invoke();
                }).AddTo(this.disposable);
                
                // Taken before the switch, unlike the other reactions, and the later call passes
                // no retreat.
                var previousState = stateBehaviour.CurrentState?.Value;

                if (!stateBehaviour.ChangeState(fakeDeathState)) return;
                
                ChangeStateWithDelay(duration, fakeDeathState, previousState, false);
            }
        }
        
        public void SetDeathState()
        {
            if (stateBehaviour is PlayerStateBehaviour player)
            {
                var deathState = new DeathStatePlayer(player, "Death");
                stateBehaviour.ChangeState(deathState);
            }
        }

        private void ChangeStateWithDelay(float duration, State damageState, State previousState, bool needRetreat = true)
        {
            // An inactive object cannot start coroutines, so no timed return is scheduled and the
            // state stays until something else changes it.
            if (!gameObject.activeInHierarchy) return;
            
            StartCoroutine(SetNewState(duration, damageState, previousState, needRetreat));
        }

        private IEnumerator SetNewState(float duration, State newState, State previousState, bool needRetreat)
        {
            yield return new WaitForSeconds(duration);

            // If another change happened during the wait, that state is left alone and only the
            // tree is resumed.
            if (stateBehaviour.CurrentState?.Value == newState)
            {
                State futureState = null;
                // Retreat applies only when the previous state was one of these three exact types
                // and the caller allowed it; a non-enemy behaviour gives null here and falls
                // through to the normal return.
                if ((previousState.GetType() == typeof(PrepareStateAI) || previousState.GetType() == typeof(AttackStateAI) ||
                     previousState.GetType() == typeof(DamageState)) && needRetreat)
                {
                    futureState = (stateBehaviour as EnemyStateBehaviour)?.RetreatStateDefault;
                }

                if (futureState == null)
                {
                    if (stateBehaviour.BehaviorTree != null)
                        stateBehaviour.TrySetActiveTree(true);
                    else 
                    {
                        // Without a behaviour tree nothing else would pick a state, so the default
                        // state is entered directly.
                        stateBehaviour.ChangeState(stateBehaviour.StateDefault);
                    }
                }
                else
                {
                    stateBehaviour.TrySetActiveTree(false);
                    stateBehaviour.ChangeState(futureState);
                    // Waits frame by frame while the retreat state, matched by Id, is current and
                    // still performing, then gives control back to the tree.
                    while (stateBehaviour.StateMachine.currentState.Value.Id == futureState.Id && futureState.IsPerforming)
                    {
                        yield return null;
                    }
                    stateBehaviour.TrySetActiveTree(true);
                }
            }
            else
            {
                if (stateBehaviour.BehaviorTree != null)
                    stateBehaviour.TrySetActiveTree(true);
            }
        }
    }
}
