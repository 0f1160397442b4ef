using System;
using Projectiles;
using UnityEngine;
using Zenject;

/// <summary>
/// The bow's aim-and-shoot state under the name the Archer, Knight, Wizard, Rogue and Recruit classes give it: the
/// <see cref="BowAttackStatePlayer"/> (charges while held, shoots on exit when <c>isCanChangeState</c> allows), with
/// <see cref="OnShoot"/> for every projectile it shoots.
/// </summary>
public class ShootStatePlayer : BowAttackStatePlayer
{
    public IObservable<Projectile> OnShoot => OnAltShoot;

    public ShootStatePlayer(PlayerStateBehaviour context, IFactory<Vector2, Projectile> arrowPool,
        Func<float> moveSpeedGetter, Func<bool> isCanChangeState, Func<float> getPerfectTimerDuration,
        Func<float> getMaxChargeTimerDuration, Func<float> getPerfectDamageMultiplier,
        string animationName = "Shoot", string runAnimationName = "AimWalking", string idleAnimationName = "AimIdle")
        : base(context, arrowPool, moveSpeedGetter, isCanChangeState, getPerfectTimerDuration,
            getMaxChargeTimerDuration, getPerfectDamageMultiplier, animationName, runAnimationName, idleAnimationName)
    {
    }
}
