/// <summary>
/// Groups fixed string keys into nested classes so callers use a named constant instead of
/// repeating the literal. Every member is a const, so its value is copied into the calling code at
/// compile time and a change takes effect only when callers are rebuilt. The keys are plain strings
/// and the code does no checking, so each value has to match its target exactly, including case and
/// spaces. Names and values do not always agree: BowUltimate holds "AutoBowShoot",
/// ShotgunBowUltimate holds "ShotgunBowShoot", and isFirstPrepare is the only lowercase member
/// name. The Training value HandFury starts with a space that is part of the key, and several
/// Training values contain inner spaces. Numbered members such as Attack2 to Attack4 are separate
/// keys with their own strings, not indexes into a base name, so adding a variant means adding a
/// new constant with its full text.
/// </summary>
public sealed class AnimatorKeyStorage
{
    public sealed class Name
    {
        public const string Coming = "Coming";
        public const string Coming2 = "Coming2";
        public const string Idle = "Idle";
        public const string Idle2 = "Idle2";
        public const string Idle3 = "Idle3";
        public const string Dash = "Dash";
        public const string Dash2 = "Dash2";
        public const string Attack = "Attack";
        public const string Attack2 = "Attack2";
        public const string Attack3 = "Attack3";
        public const string Attack4 = "Attack4";
        public const string Death = "Death";
        public const string Death2 = "Death2";
        public const string Damage = "Damage";
        public const string Damage2 = "Damage2";
        public const string DamageEffect = "DamageEffect";
        public const string Parry = "Parry";
        public const string Prepare = "Prepare";
        public const string Prepare2 = "Prepare2";
        public const string Prepare3 = "Prepare3";
        public const string Prepare4 = "Prepare4";
        public const string Walking = "Walking";
        public const string Walking2 = "Walking2";
        public const string Walking3 = "Walking3";
        public const string Walking4 = "Walking4";
        public const string Retreat = "Retreat";
        public const string Retreat2 = "Retreat2";
        public const string Stun = "Stun";
        public const string Additional = "Additional";
        public const string Additional2 = "Additional2";
        public const string Additional3 = "Additional3";
        public const string Additional4 = "Additional4";
        public const string Shoot = "Shoot";
        public const string Aim = "Aim";
        public const string Return = "Return";
        public const string Shield = "Shield";
        public const string Stop = "Stop";
        public const string BowUltimate = "AutoBowShoot";
        public const string PowerShot = "PowerShot";
        public const string QueueUltimate = "QueueUltimate";
        public const string ShieldIdle = "ShieldIdle";
        public const string ShieldWalking = "ShieldWalking";
        public const string AimIdle = "AimIdle";
        public const string AimWalking = "AimWalking";
        public const string ShotgunBowUltimate = "ShotgunBowShoot";
        public const string HummerUltimate = "HummerUltimate";
        public const string PrepareSkill = "PrepareSkill";
        public const string AttackSkill = "AttackSkill";
        public const string Thrust = "Thrust";
    }

    public sealed class Parameter
    {
        public const string MoveY = "moveY";
        public const string MoveX = "moveX";
        public const string IsSameDirection = "isSameDirection";
        public const string HasTarget = "hasTarget";
        public const string isFirstPrepare = "isFirstPrepare";
        public const string AttackDirection = "attackDirection";
        public const string DirectionY = "directionY";
        public const string DirectionX = "directionX";
    }

    public sealed class Training
    {
        public const string LeftHandMove = "Left Hand Move";
        public const string LeftHandSwipe = "Left Hand Swipe";
        public const string HandFury = " Hand Fury";
        public const string RightHandSwipe = "Right Hand Swipe";
        public const string RightHandHoldSwipe = "Right Hand Hold Swipe";
        public const string RightHandTap = "Right Hand Tap";
        public const string TrainingSlider = "Training Slider";
    }

    public sealed class ProgressMap
    {
        public const string ScaleAndShake = "ScaleAndShake";
        public const string ScaleAndShake2 = "ScaleAndShake2";
        public const string ScaleAndShakeFurySlider = "ScaleAndShakeFurySlider";
    }
}
