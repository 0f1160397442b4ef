/*
 * Turns the player into a steerable ram for a fixed time when the item button is pressed, then
 * restores them and starts a cooldown. Apply adds four streams to the shared disposable. The first
 * is a fixed-update steering loop that pushes the rigidbody only while isAction is set. The second
 * is the activation chain, which spawns the ram and despawns it BuffDuration seconds later. The
 * third counts the cooldown down each frame, and the fourth copies every cooldown change into the
 * savable Counter. EnablePlayer switches between normal and ram mode: activation calls it with
 * false and the delayed end calls it with true.
 */
using System;
using System.Collections.Generic;
using Custom.Values;
using Managers;
using Managers.Target;
using Models;
using Projectiles.Arrows;
using UniRx;
using UnityEngine;
using Zenject;

namespace Buffs
{
    public class BatteringRamBuff : Buff<BatteringRamBuff.Settings, BatteringRamBuff.Data>, IActionableBuff
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float Cooldown = 10;
            public float Damage = 50;
            public float BuffDuration = 15;
            public float AngularVelocity = 100;
            public float Speed = 10f;
            public bool IsAutoRechargable = true;
        }

        [Serializable]
        public class Data : BuffData
        {
            /// <summary>
            /// Remaining cooldown; kept equal to the cooldown value and used to seed it in the
            /// constructor.
            /// </summary>
            public float Counter = 0;
        }

        private RechargableValue cooldown;
        /// <summary>
        /// True only while the ram is active; it gates the steering loop and blocks a second
        /// activation.
        /// </summary>
        private bool isAction = false;
        private Vector2 direction;
        private Vector2 velocity;
        private readonly ModifiableValueData speedData;
        private PlayerBatteringRam.Pool ramPool;
        private PlayerBatteringRam ram;
        private PlayerTargetManager playerTargetManager;
        private AudioManagerFmod audioManager;
        private FMOD.Studio.EventInstance flySound;

        public RechargableValue Cooldown => cooldown;

        public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

        public override string Description => String.Format(GetBuffName(), ImprovementSettings.Damage);

        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

        /// <summary>
        /// Player child objects hidden during ram mode, filled in Apply from the names below.
        /// </summary>
        private readonly List<GameObject> playerViews = new List<GameObject>();
        private static readonly string[] gameObjectsName = new []{"AdaptiveGfx", "Shadow", "[UI]", "Pointer"};

        /// <summary>
        /// NameToLayer returns a layer index rather than a bitmask, which is the form
        /// gameObject.layer takes in EnablePlayer.
        /// </summary>
        private LayerMask batteringRamLayer = LayerMask.NameToLayer("BatteringRam");
        private LayerMask playerLayer = LayerMask.NameToLayer("Player");

        public BatteringRamBuff(Settings improvementSettings, Data improvementData, PlayerBatteringRam.Pool ramPool,
            AudioManagerFmod audioManager) 
            : base(improvementSettings, improvementData)
        {
            speedData = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Multiply);
            this.ramPool = ramPool;
            this.audioManager = audioManager;

            // Starts from the saved Counter, so a cooldown in progress carries over; the Cooldown
            // setting is the maximum that activation refills to.
            cooldown = new RechargableValue(ImprovementSettings.Cooldown,
                ImprovementSavableData.Counter,
                _ => true,
                _ => true,
                _ => true);
        }

        protected override void CountChanged()
        {
            // Для этого баффа, не нужен
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            foreach (var objectName in gameObjectsName)
            {
                // transform.Find returns null for a missing child, so each listed name must exist
                // under the player or this line throws.
                playerViews.Add(player.transform.Find(objectName).gameObject);
            }

            // Only a PlayerTargetManager is kept, and the activation and teardown write to this
            // field, so they rely on this cast having succeeded.
            if (player.TargetManager is PlayerTargetManager playerTarget)
            {
                playerTargetManager = playerTarget;
            }
            
            // Each fixed step eases direction toward the input. With keyboard and mouse the
            // smoothing time is 1 s and the force follows the normalized sum of aim and eased
            // direction. Other devices ease over 0.1 s toward the last stick direction. direction
            // starts at zero, and Unity normalizes a zero vector to zero, so the first gamepad
            // step adds no force.
            Observable.EveryFixedUpdate()
                .Where(_ => isAction)
                .Select(_ => player.PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.KeyboardAndMouse)
                .Subscribe(isKeyboardAndMouse =>
                {
                    if (isKeyboardAndMouse)
                    {
                        direction = Vector2.SmoothDamp(direction, player.TargetManager.Direction.Value, ref velocity, 1f);
                        player.Rigidbody.AddForce((player.TargetManager.Direction.Value + direction).normalized * ImprovementSettings.Speed);
                    }
                    else
                    {
                        direction = Vector2.SmoothDamp(direction, player.PlayerInputManager.LastDirection.Value, ref velocity, 0.1f);
                        player.Rigidbody.AddForce(direction.normalized * ImprovementSettings.Speed);
                    }
                })
                .AddTo(disposable);
            
            player.PlayerInputManager.UseItem
                .Where(x => x)
                .Where(_ => cooldown.Value <= 0 && !isAction && !player.UltimateManager.UltimateInProgress.Value)
                .Do(_ =>
                {
                    OnApplyed.OnNext(Unit.Default);
                    OnApplyed.OnNext(Unit.Default);
                    playerTargetManager.SmoothModifier = 0.25f;
                    playerTargetManager.IsNeedAimHelp = false;
                    // The cooldown is refilled at activation, not at the end. With the defaults
                    // (10 s cooldown, 15 s ram) it reaches zero before the ram ends, and only the
                    // isAction check blocks an early restart.
                    cooldown.ChangeTo(cooldown.MaxValue.Value);
                    ram = ramPool.Spawn(player.gameObject,
                        ImprovementSettings.Damage);
                    EnablePlayer(false);
                    // Registers the Multiply modifier with value 0 built in the constructor; the
                    // teardown removes the same instance.
                    player.StatsManagerPlayer.Speed.AddModifier(speedData, true);
                    audioManager.Play(new FmodAudioData(
                        "SFX/AOE/GiftSun/Activate",
                        player.transform
                    ));
                    flySound = audioManager.Play(new FmodAudioData(
                        "SFX/AOE/GiftSun/Loop",
                        player.transform
                    ));
                })
                .Delay(TimeSpan.FromSeconds(ImprovementSettings.BuffDuration))
                .Subscribe(x =>
                {
                    playerTargetManager.SmoothModifier = 0f;
                    playerTargetManager.IsNeedAimHelp = true;
                    ramPool.Despawn(ram);
                    EnablePlayer(true);
                    player.StatsManagerPlayer.Speed.DeleteModifier(speedData);
                    audioManager.Play(new FmodAudioData(
                        "SFX/AOE/GiftSun/Deactivate",
                        player.transform
                    ));
                    // Stops the looping sound with fade-out and releases the instance that Play
                    // returned at activation.
                    flySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    flySound.release();
                })
                .AddTo(disposable);
            
            // Counts the cooldown down by frame time while it is above zero.
            Observable.EveryUpdate()
                .Where(_ => cooldown.Value > 0)
                .Subscribe(_ => { cooldown.ChangeAt(-1 * Time.deltaTime); })
                .AddTo(disposable);

            cooldown.ObservableValue.Subscribe(x => { ImprovementSavableData.Counter = x; })
                .AddTo(disposable);
        }

        /// <summary>
        /// false enters ram mode: it hides the views, moves the player to the ram layer, grants
        /// damage immunity, sets isAction and force-notifies ActionableInProgress even when the
        /// value is unchanged. true reverses each of these.
        /// </summary>
        private void EnablePlayer(bool status)
        {
            playerViews.ForEach(x => x.SetActive(status));
            player.gameObject.layer = status ? playerLayer : batteringRamLayer;
            player.DamageImmunity = !status;
            isAction = !status;
            player.ArtifactManager.ActionableInProgress.SetValueAndForceNotify(!status);
        }
    }
}
