/*
 * A stone in the forge-ignition quest. At injection it takes its head and ground sprites from the
 * current IgniteForgeQuest data. A fire effect swaps in the active sprite, turns on its light and
 * uses the stone for the last player who hit it. It implements the damage interfaces so attacks
 * reach it. Every hit returns the same response and plays a block sound, or a single fire-start
 * sound once the stone is burning. Awake and Start are empty overrides, so the base class setup
 * does not run.
 */
using Communicate;
using Effects.Concrete;
using FMODUnity;
using Managers;
using Models;
using Quests;
using UniRx;
using UnityEngine;
using Zenject;

public class QuestableStone : QuestableObject, ICommunicate, IDamagable
{
    [SerializeField] SpriteRenderer StoneSprite;
    [SerializeField] SpriteRenderer GroundSprite;
    [SerializeField] FunkyCode.Light2D light;
    bool isBurn;
    bool isSoundPlayed;
    Quests.QuestManager questManager;
    AudioManagerFmod audioManagerFmod;
    protected override bool isNeedSeenSound => false;
    Sprite activatedStoneSprite;

    [Inject]
    void Init(Quests.QuestManager questManager, AudioManagerFmod audioManagerFmod)
    {
        // The light starts off whether or not quest data is present.
        light.enabled = false;
        this.audioManagerFmod = audioManagerFmod;
        if (questManager != null && questManager.CurrentQuest.Value is IgniteForgeQuest igniteForgeQuest)
        {
            var questData = igniteForgeQuest.GetUniqueData();
            if (questData != null)
            {
                StoneSprite.sprite = questData.HeadSprite;
                GroundSprite.sprite = questData.GroundSprite;
                activatedStoneSprite = questData.ActiveHeadSprite;
            }
        }
    }
    public void AddEffect(Effects.Base.Effect effect)
    {
        // Without quest data, activatedStoneSprite stays null and the stone can never ignite.
        // isBurn makes ignition happen once.
        if (effect is FireEffect && activatedStoneSprite != null && !isBurn)
        {
            isBurn = true;
            // player.Value is set only when a player damages the stone, so it is null if that has
            // not happened.
            Use(player.Value);
            audioManagerFmod.Play(new FmodAudioData("SFX/Fire", transform));
            StoneSprite.sprite = activatedStoneSprite;
            light.enabled = true;
        }
    }
    public DamageResponseData DealDamage(DamageData damageData)
    {
        // The response is the same for every hit, whatever the damage.
        var response = new DamageResponseData(false, true, false, false, false, 0, damageData);
        if (damageData.Owner is PlayerStateBehaviour player)
        {
            player.OnHit.OnNext(response);
            this.player.Value = player;
        }
        // Once the fire-start sound has played, later hits are silent.
        if (isSoundPlayed)
            return response;
        // isBurn is read one frame later, so a fire effect applied in the same frame as the hit
        // picks the fire-start sound.
        Observable.TimerFrame(1)
            .First()
            .Subscribe(_ =>
            {
                var path = isBurn ? "SFX/FireStart" : "SFX/ShieldBlock";
                audioManager.Play(new FmodAudioData(path, transform));
                // Only the fire-start sound sets the latch, so block sounds repeat on every hit
                // before ignition.
                if (isBurn)
                    isSoundPlayed = true;
            }).AddTo(this);
        return response;
    }

    /// <summary>
    /// Left empty on purpose: it replaces the base class Awake.
    /// </summary>
    protected override void Awake()
    {
    }

    protected override void Start()
    {
    }

    public SpriteRenderer SpriteRenderer { get; }
    public IBehaviorManager GetBehaviorManager() => null;
    public StatsManager GetStats() => null;
    public bool IsStunned => false;
    public void RemoveEffect(string effectId)
    {
    }
    public GameObject GameObject => gameObject;
    public bool IsTargetable => false;
    public bool IsDamagable => true;
    public bool Equals(ICommunicate other) => ReferenceEquals(this, other);
}
