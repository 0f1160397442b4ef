/*
 * A floor spike trap driven by a single Rx pipeline on its 2D trigger. An entry while idle starts
 * a cycle: the floor shows its prepare sprite and a sound plays. After spikesDelay the trap
 * collects Player and Enemy colliders in a one-unit box at its position, shows the spikes and
 * damages each target, shaking the camera for players. After another spikesDelay the spikes hide,
 * and after throttleTime the inProgress flag clears so the trap can fire again.
 */
using System;
using System.Linq;
using Managers;
using Models;
using ScrObj;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class FloorTrap : Trap
{
    [SerializeField]
    private float damage = 20f;
    
    [SerializeField]
    private float spikesDelay = 0.5f;
    
    [SerializeField]
    private float throttleTime = 2f;
    
    [SerializeField] 
    private SpriteRenderer floorRenderer;

    [SerializeField] 
    private Sprite floorDefaultSprite;
    
    [SerializeField] 
    private Sprite floorPrepareSprite;

    [SerializeField]
    private GameObject spikesObject;

    private AudioManagerFmod audioManager;

    /// <summary>
    /// Shake duration and amplitude sent to a hit player's camera-shake subject.
    /// </summary>
    private readonly (float shakeTime, float shakeAmplitude) cameraShakeParams = (3f, 0.2f);
    /// <summary>
    /// Set when a cycle starts and cleared only after the throttle delay; the first filter drops
    /// every trigger entry while it is set, so cycles never overlap.
    /// </summary>
    private bool inProgress;

    [Inject]
    private void Init(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }
    
    private void Start()
    {
        floorRenderer.sprite = floorDefaultSprite;

        gameObject.OnTriggerEnter2DAsObservable()
            .Where(_ => !inProgress)
            .Do(_ => inProgress = true)
            .Select(x => x.GetComponent<StateBehaviour>())
            .Do(_ =>
            {
                floorRenderer.sprite = floorPrepareSprite;
                audioManager.Play(new FmodAudioData("SFX/Traps/FloorTrapPrepare", transform, null, 0f, true, true));
            })
            .Delay(TimeSpan.FromSeconds(spikesDelay))
            .Select(_ =>
            {
                // Targets are whoever stands in the box when the spikes strike, not the collider
                // that started the cycle, so someone who has already stepped off takes no damage.
                return Physics2D
                    .OverlapBoxAll(transform.position, Vector2.one, 0, LayerMask.GetMask("Player", "Enemy"))
                    .Select(x => x.GetComponent<StateBehaviour>()).ToArray();
            })
            .Do(behaviours =>
            {
                floorRenderer.sprite = floorDefaultSprite;
                spikesObject.SetActive(true);
                audioManager.Play(new FmodAudioData("SFX/Traps/FloorTrapAttack", transform, null, 0f, true, true));
                if (behaviours.Length > 0)
                {
                    foreach (var stateBehaviour in behaviours)
                    {
                        // Each target in the box gets the same flat damage, tagged as coming from
                        // a trap, with this trap as its source.
                        stateBehaviour.DealDamage(new DamageData(damage,
                            0,
                            0,
                            ColorStorage.Effects.White,
                            transform.position,
                            true,
                            stateBehaviour,
                            this,
                            StateReactionType.Damage,
                            default(Vector2),
                            true,
                            this,
                            DamageSource.Trap));
                        
                        if(stateBehaviour is PlayerStateBehaviour playerBehaviour)
                            playerBehaviour.OnCameraShake.OnNext(cameraShakeParams);
                    }
                }
            })
            .Delay(TimeSpan.FromSeconds(spikesDelay))
            .Do(_ =>
            {
                spikesObject.SetActive(false);
                audioManager.Play(new FmodAudioData("SFX/Traps/FloorTrapPrepare", transform, null, 0f, true, true));
            })
            .Delay(TimeSpan.FromSeconds(throttleTime))
            .Subscribe(_ =>
            {
                inProgress = false;
                audioManager.Play(new FmodAudioData("SFX/Traps/FloorTrapPrepare", transform, null, 0f, true, true));
            })
            .AddTo(this);
    }
}
