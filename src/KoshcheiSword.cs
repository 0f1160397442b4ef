/*
 * Makes an actionable artifact whose effect depends on whether the player also holds LatexGloves.
 * With the gloves, a use press while the cooldown is empty spawns a VFX, refills the cooldown and
 * fires OnApplyed. The cooldown then drains each frame while the input is released, and its value
 * is mirrored into saved data. Without the gloves, Apply plays a cutscene that hides the UI. At
 * the end it restores the UI, sets the death state and raises OnDied.
 */
using System;
using System.Linq;
using Buffs;
using Custom;
using Custom.Values;
using UniRx;
using UnityEngine;
using Zenject;

public class KoshcheiSword : Buff<KoshcheiSword.Settings, KoshcheiSword.Data>, IActionableBuff, IImprovement<BuffData>
{
    /// <summary>
    /// Emits once per successful use, after the cooldown has been refilled.
    /// </summary>
    public UniRx.Subject<UniRx.Unit> OnApplyed { get; } = new UniRx.Subject<UniRx.Unit>();

    [Serializable]
    public class Settings: BuffSettings
    {
        public string VideoId;

        private static string[] videoID => StoryKeyStorage.VideoIDs;

        public float Cooldown = 20;
        public float Timer = 5;
        public bool IsAutoRechargable = true;
    }

    [Serializable]
    public class Data : BuffData
    {
        /// <summary>
        /// Remaining cooldown time, kept in saved data. It seeds the RechargableValue, and the
        /// subscription in Apply overwrites it on each change.
        /// </summary>
        public float Counter = 0;
    }

    private RechargableValue cooldown;

    private CutsceneManager cutsceneManager;
    private KoshcheiSwordArtifactVFX.Pool vfx;
    private InvulnerabilityVFX.Pool vfxPool;
    public KoshcheiSword(Settings improvementSettings, Data improvementData,
        CutsceneManager cutsceneManager, KoshcheiSwordArtifactVFX.Pool vfx) : base(improvementSettings, improvementData)
    {
        this.cutsceneManager = cutsceneManager;
        this.vfx = vfx;

        // Starts from the configured max and the saved remaining time. Each of the three
        // predicates accepts every value.
        cooldown = new RechargableValue(ImprovementSettings.Cooldown, ImprovementSavableData.Counter, x => true, x => true, x => true);
    }

    public RechargableValue Cooldown => cooldown;
    public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        // Looks for LatexGloves among the first buffs of the player's improvements. The check runs
        // once, when Apply is called.
        if (player.ArtifactManager.Improvements.Any(x => x.Buffs.First().GetType() == typeof(LatexGloves)))
        {
            // Skip(1) drops the first emission of UseItem, so only later input changes trigger a
            // use. The cooldown must be at zero or below.
            player.PlayerInputManager.UseItem.Skip(1).Where(x => x && cooldown.Value <= 0)
                .Subscribe(x =>
                {
                    cooldown.ChangeTo(cooldown.MaxValue.Value, false);
                    vfx.Spawn(player.transform.position, player.TargetManager.Direction.Value);

                    OnApplyed.OnNext(UniRx.Unit.Default);
                }).AddTo(disposable);

            // Counts the cooldown down by frame time, but only while the use input is not held.
            Observable.EveryUpdate().Where(_ => cooldown.Value > 0 && !player.PlayerInputManager.UseItem.Value).Subscribe(_ =>
            {
                cooldown.ChangeAt(-Time.deltaTime, false);
            }).AddTo(disposable);

            cooldown.ObservableValue.Subscribe(x =>
            {
                ImprovementSavableData.Counter = x;
            }).AddTo(disposable);
        }
        else
        {
            cutsceneManager.ShowCutscene(ImprovementSettings.VideoId, () =>
            {
                player.UiManager.gameObject.SetActive(false);
            }, () =>
            {
                player.UiManager.gameObject.SetActive(true);
                player.StateManager.SetDeathState();
                // The death is reported through OnDied with a DamageData that names the player as
                // its owner.
                player.OnDied.OnNext(new DamageData(9999, 0, 1, Color.black, player.transform.position, true, player,
                    null, StateReactionType.Default, default(Vector2), true, null, Models.DamageSource.ElectricityEffect));
            }, true);
        }
    }

    /// <summary>
    /// The Timer value fills the first format slot and Cooldown the second.
    /// </summary>
    public override string Description => string.Format(GetBuffName(), ImprovementSettings.Timer, ImprovementSettings.Cooldown);

    protected override void CountChanged()
    {
        
    }
}
