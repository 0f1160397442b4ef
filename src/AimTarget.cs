/*
 * Acts as an enemy that takes hits but never reports a kill. It has only an idle state and a
 * damage state, and it returns to idle once damage stops performing. Start runs the base setup and
 * then builds the states. DealDamage lowers health, forces the damage state and tells the
 * attacking player about the hit.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class AimTarget : EnemyStateBehaviour
{
    [SerializeField]
    private float durationDamageState = 0.30f;

    public IdleStateAI IdleState { get; private set; }
    public DamageState DamageState { get; private set; }

    public override string GetVoiceSoundPath()
    {
        return "";
    }

    protected override void Start()
    {
        base.Start();
        ConfigureStates();
    }

    public override void ConfigureStates()
    {
        IdleState = new IdleStateAI(this, null, () => 0f, "Idle");

        // The lambda reads DamageState when the transition is checked, not when the lambda is
        // created, so it can be defined before DamageState is assigned.
        Func<bool> IsNotDamaging() => () => !DamageState.IsPerforming;

        StateDefault = IdleState;
        IdleStateDefault = IdleState;

        DamageState = new DamageState(this, new FmodAudioData("Actors/Players/Hitting", transform), new FmodAudioData("Actors/Players/Hitting", transform), durationDamageState, "Damage");
        AddTransition(DamageState, IdleState, IsNotDamaging());

        StateMachine.SetState(IdleState);
    }

    protected override IEnumerator WaterHandling()
    {
        yield return null;
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        var result = StatsManager.ReduceHealth(damageData);

        ChangeState(DamageState);
        result.IsKilled = false;

        var player = damageData.Owner as PlayerStateBehaviour;

        if (player is not null && result.IsDamaged)
            player.OnHit.OnNext(result);

        return result;
    }
}
