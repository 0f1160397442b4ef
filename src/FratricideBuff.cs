/*
 * Player buff that turns enemies against each other. A use while the cooldown is zero shows a
 * radius and lets it charge. After the charge time runs out and the use button is released, every
 * enemy collider in the radius gets a new attack layer and is pointed at its nearest fellow enemy
 * for a set duration. After that, a delayed step puts their layer, state and materials back. The
 * affected list and the saved attack layer are fields shared between the step that changes enemies
 * and the restore step. The cooldown ticks down every frame and is mirrored into saved data.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Buffs;
using Custom.Values;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

public class FratricideBuff : Buff<FratricideBuff.Settings, FratricideBuff.Data>, IActionableBuff
{
    [System.Serializable]
    public class Settings : BuffSettings
    {
        public float Cooldown = 20;
        public float ActionRadius = 2;
        public float Duration = 2;
        public Color RadiusColor = new Color(0,0,0,0.25f);
        public float ChargeTime = 0.5f;
        public bool IsAutoRechargable = true;
    }

    [System.Serializable]
    public class Data : BuffData
    {
        /// <summary>
        /// Remaining cooldown, kept in saved data; it seeds the cooldown at construction and is
        /// rewritten on every cooldown change.
        /// </summary>
        public float Counter = 0;
    }

    public RechargableValue Cooldown => cooldown;

    public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

    public override string Description => GetBuffName();
    public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

    private RechargableValue cooldown;

    private float chargeTime = 2f;

    private List<EnemyStateBehaviour> enemyStateBehaviours = new List<EnemyStateBehaviour>();
    private LayerMask defaultLayerMask;

    [Inject] private AOERadiusManager radiusManager;
    [Inject] private ExplosionVFX.Pool explosionPool;

    private AOEBuffsRadiusView buffRadius;
    private const string effectKey = "fx_magicPowder_status";
    public FratricideBuff(Settings improvementSettings, Data improvementData) :
        base(improvementSettings, improvementData)
    {
        // The cooldown resumes from the saved counter rather than starting empty.
        cooldown = new RechargableValue(ImprovementSettings.Cooldown,
                                        ImprovementSavableData.Counter,
                                        _ => true,
                                        _ => true,
                                        _ => true);
    }

    protected override void CountChanged()
    {
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        // Local countdown captured by the lambdas below; it is reset at the end of each use so the
        // next charge starts full.
        var chargeTime = ImprovementSettings.ChargeTime;
        // Zip pairs the nth charged frame with the nth release, so whichever arrives last triggers
        // the effect; with ChargeTime 0.5 and a release at 0.2 s, it fires at about 0.5 s. Take(1)
        // ends the charge stream after that first pair.
        var actionStream = Observable.Zip(
                                         Observable.EveryUpdate().Do(_ =>
                                                                     {
                                                                         chargeTime -= Time.deltaTime;
                                                                         // Feeds the remaining charge time to the radius
                                                                         // view.
                                                                         buffRadius.Counter = chargeTime;
                                                                     }).Where(x => chargeTime <= 0),
                                         player.PlayerInputManager.UseItem.Where(x => !x),
                                         (l, b) => true)
                                     .Take(1);

        // Only presses made while the cooldown is at zero start a charge; the cooldown is not
        // restarted until the effect fires.
        player.PlayerInputManager.UseItem.Where(x => x).Where(_ => cooldown.Value <= 0)
              .Do(_ =>
                  {
                      OnApplyed.OnNext(Unit.Default);
                      // The spawned view is kept in a field so the charge tick and the despawn
                      // below act on it.
                      buffRadius = radiusManager.SpawnRadius(player.transform, ImprovementSettings.ActionRadius,
                                                             ImprovementSettings.ChargeTime);
                  }).SelectMany(_ => actionStream)
              .Do(_ =>
                  {
                      player.AudioManagerFmod.Play(new FmodAudioData("SFX/AOE/MagicPowder/Activate", player.transform));
                      radiusManager.DespawnRadius(buffRadius);
                  }).Select(_ => Physics2D
                                 .OverlapCircleAll(player.transform.position, ImprovementSettings.ActionRadius,
                                                   LayerMask.GetMask("Enemy", "GhostEnemy"))
                                 .Select(x => x.GetComponent<EnemyStateBehaviour>()).ToList())
              .Do(enemies =>
                  {
                      // Stored so the delayed restore step undoes the changes on exactly these
                      // enemies.
                      enemyStateBehaviours = enemies;
                      cooldown.ChangeTo(cooldown.MaxValue.Value);
                      
                      explosionPool.Spawn(ExplosionVFX.Type.MagicPowder, player.transform.position, ImprovementSettings.ActionRadius);

                      if (enemies.Count > 0)
                      {
                          // The original attack layer is read from the first enemy only, and the
                          // restore step gives that one value back to every affected enemy.
                          defaultLayerMask = enemies.First().AttackLayer;
                          enemies.ForEach(enemy =>
                                          {
                                              // Giving enemies an attack layer of their own layers
                                              // lets them hit one another.
                                              enemy.SetAttackLayer((LayerMask)LayerMask.GetMask("Enemy", "GhostEnemy"));
                                              // Dead enemies keep their state and target, but they
                                              // still get the layer and material changes.
                                              if (enemy.CurrentState.Value.GetType() != typeof(DeathStateAI))
                                              {
                                                  enemy.StateMachine.SetState(enemy.DamageStateDefault);
                                                  // Looks for other enemies within 10 units, nearest
                                                  // first; if there are none, the target becomes null.
                                                  var allEnemies = Physics2D
                                                                  .OverlapCircleAll(enemy.transform.position, 10,
                                                                                    LayerMask.GetMask("Enemy", "GhostEnemy"))
                                                                  .Select(x => x.GetComponent<EnemyStateBehaviour>())
                                                                  .Where(x => x != enemy)
                                                                  .OrderBy(x => Vector3.Distance(enemy.transform.position,
                                                                                                 x.transform.position))
                                                                  .ToList();
                                                  enemy.Target.Value = allEnemies.FirstOrDefault()?.transform;
                                              }

                                              // The effect material is appended only when the
                                              // resources hold one under effectKey.
                                              player.ResourcesManager.Materials.TryGetValue(effectKey, out var effectMaterial);
                                              if (effectMaterial != null)
                                              {
                                                  enemy.SpriteRenderer.materials = enemy.SpriteRenderer.materials.Append(effectMaterial).ToArray();
                                              }
                                          });
                      }
                  }).Delay(System.TimeSpan.FromSeconds(ImprovementSettings.Duration))
              .Subscribe(_ =>
                         {
                             enemyStateBehaviours.ForEach(enemy =>
                                                          {
                                                              enemy.SetAttackLayer(defaultLayerMask);
                                                              if (enemy.CurrentState.Value.GetType() != typeof(DeathStateAI))
                                                              {
                                                                  enemy.StateMachine.SetState(enemy.IdleStateDefault);
                                                              }
                                                              
                                                              // Matches by name containing the key, because Unity
                                                              // names the per-renderer material copies after the
                                                              // source with an instance suffix.
                                                              enemy.SpriteRenderer.materials = enemy.SpriteRenderer.materials
                                                                  .Where(a => !a.name.Contains(effectKey))
                                                                  .ToArray();
                                                          });
                             // Resets the captured charge countdown for the next use.
                             chargeTime = ImprovementSettings.ChargeTime;
                         })
              .AddTo(disposable);


        // The cooldown ticks down only while it is positive, by each frame's elapsed time.
        Observable.EveryUpdate().Where(_ => cooldown.Value > 0).Subscribe(_ => cooldown.ChangeAt(-Time.deltaTime))
                  .AddTo(disposable);
        cooldown.ObservableValue.Subscribe(x => ImprovementSavableData.Counter = x)
                .AddTo(disposable);
    }
}
