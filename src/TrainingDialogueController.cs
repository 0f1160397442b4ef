/*
 * Runs NPC training dialogues. Each Start*TrainingDialogue method fills a shared phrase queue with
 * timed lines and with task lines whose text shows live per-action counters. SubscribeDialogue
 * then wires a Subject so that each emission dequeues the next phrase into a pooled DialogueUI and
 * waits for that phrase's trigger to report done. SubscribeDialogue must run before StartDialogue,
 * because StartDialogue sends the first pulse into the hot Subject. All dialogue subscriptions
 * share one CompositeDisposable, so starting a training or stopping it cancels the running
 * dialogue, which despawns its UI and runs the stored end callback.
 */
using System;
using System.Collections.Generic;
using Architecture;
using DG.Tweening;
using JetBrains.Annotations;
using Managers;
using Modifiers;
using Models;
using ScrObj;
using TelraRix;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;
using Object = UnityEngine.Object;

public class TrainingDialogueController
{
    /// <summary>
    /// True once StartDialogue has run for the current storage object, because StartDialogue sets
    /// IsFirstDialogueEnd; false if storageData is null.
    /// </summary>
    public bool IsFirstDialogue => storageData != null && storageData.IsFirstDialogueEnd;

    /// <summary>
    /// Set true by StartDialogue and set false by each dialogue's end callback, which runs when
    /// that dialogue's subscription is cancelled.
    /// </summary>
    public bool InDialogue;
    /// <summary>
    /// Only ever assigned false here: by the end phrase's OnEnter in four of the courses and by
    /// every training end callback.
    /// </summary>
    public bool InShieldTraining;

    /// <summary>
    /// Holds the single prompt phrase of the dummy dialogue, consumed by the subscription that
    /// StartDummyDialogue creates.
    /// </summary>
    private Queue<Phrase> tryHitDummy = new Queue<Phrase>();
    /// <summary>
    /// Shared by all five training starters; each appends five phrases (six for the shield bearer),
    /// and StopTrainingDialogue is what empties it.
    /// </summary>
    private Queue<Phrase> training = new Queue<Phrase>();
    /// <summary>
    /// Pulses that advance the training queue; StartDummyDialogue also listens to it, so its prompt
    /// ends as soon as training pulses.
    /// </summary>
    private Subject<Unit> trainingSubject = new Subject<Unit>();
    private DialogueUI.Pool dialogueUIPool;
    private Subject<Unit> tryHitDummySubject = new Subject<Unit>();
    private DialogueUI tryHitDummyDialogueUI;
    private DialogueUI trainingDialogueUI;
    private Transform npcTransform;
    /// <summary>
    /// One slot shared by both dialogues: StartDialogue overwrites it, and the cancel handler in
    /// SubscribeDialogue invokes whatever is stored at the moment of cancellation.
    /// </summary>
    private Action onDialogueEnd;
    /// <summary>
    /// Starts as a fresh instance so the dummy prompt is allowed before any Load; Load replaces it
    /// and never leaves it null.
    /// </summary>
    private DialogueStorageData storageData = new DialogueStorageData();
    /// <summary>
    /// Holds every dialogue subscription; Clear disposes them, which fires each one's DoOnCancel
    /// cleanup.
    /// </summary>
    private CompositeDisposable disposable = new CompositeDisposable();

    /// <summary>
    /// Seconds each timer-driven phrase stays up; Observable.Timer is cold, so each phrase gets its
    /// own 4-second count starting when its trigger is subscribed.
    /// </summary>
    private const float firstDialogDuration = 4;
    
    /// <summary>
    /// Regular actions must be done 2 times and ultimates (next constant) 1 time before a task
    /// phrase completes; the Where filters stop counters at these caps.
    /// </summary>
    private const int maxTrainingActionsCount = 2;
    private const int maxTrainingUltimatesCount = 1;
    
    private GameManager gameManager;
    private AudioManagerFmod audioManager;
    /// <summary>
    /// Position used for the phase-change voice line in SubscribeDialogue; set by each training
    /// starter.
    /// </summary>
    private Transform lastTransform;
    
    #region Phrases Keys
    private const string TryTrainingPhraseKey = "Dialogue/Training/Phrase1";
    private const string ShowMeWhatYouGotPhraseKey = "Dialogue/Training/Phrase2";
    private const string WhatElseYouGotPhraseKey = "Dialogue/Training/Phrase3";
    private const string YouCanStunAfterBlockKey = "Dialogue/Training/Phrase4";
    private const string HitKey = "Dialogue/Training/Hit";
    private const string StrongHitKey = "Dialogue/Training/StrongHit";
    private const string DashKey = "Dialogue/Training/Dash";
    private const string ShootKey = "Dialogue/Training/Shoot";
    private const string PowerShootKey = "Dialogue/Training/PowerShoot";
    private const string RecruitUltKey = "Dialogue/Training/RecruitUltimate";
    private const string SetTrapKey = "Dialogue/Training/SetTrap";
    private const string JumpKey = "Dialogue/Training/JumpAbility";
    private const string RotateUltKey = "Dialogue/Training/RotateUltimate";
    private const string BlockKey = "Dialogue/Training/Block";
    private const string BlockHitKey = "Dialogue/Training/BlockHit";
    private const string BlockUltKey = "Dialogue/Training/BlockUlt";
    private const string PierceHitKey = "Dialogue/Training/PierceHit";
    private const string DaggerThrowKey = "Dialogue/Training/DaggerThrow";
    private const string DaggerUltimateKey = "Dialogue/Training/DaggerUltimate";
    private const string MouseKey = "Buttons/Mouse";
    private const string EndKey = "Dialogue/Training/End";
    private const string DirectionKey = "Dialogue/Training/ShootDirection";
    private const string DirectionDaggerKey = "Dialogue/Training/DaggerThrowDirection";
    #endregion

    private HintsSettings hintsSettings;
    private DeviceManager deviceManager;
    private PlayerInput playerInput;

    /// <summary>
    /// Zenject calls this after construction to supply the pool, managers, hint settings and input
    /// objects that every Start method depends on.
    /// </summary>
    [Inject]
    private void Init(DialogueUI.Pool dialogueUIPool, GameManager gameManager, AudioManagerFmod audioManager, HintsSettings hintsSettings, DeviceManager deviceManager, PlayerInput playerInput)
    {
        this.dialogueUIPool = dialogueUIPool;
        this.gameManager = gameManager;
        this.audioManager = audioManager;
        this.hintsSettings = hintsSettings;
        this.deviceManager = deviceManager;
        this.playerInput = playerInput;
    }

    #region RecruitTraining

    /// <summary>
    /// Builds the recruit course: timed intro, hit/charged-hit/dash task, timed line,
    /// shoot/ultimate task, timed end line; then shows it at the NPC. Nothing subscribes to the
    /// observables below until SubscribeDialogue reaches the phrase that uses them.
    /// </summary>
    public void StartRecruitTrainingDialogue(Transform transform, PlayerStateBehaviour player, Action onEnd = null)
    {
        audioManager.Play(new FmodAudioData("Actors/NPC/Voice/TrainingStart", transform));
        lastTransform = transform;
        // Emits true once after 4 seconds; shared by the three timed phrases, each of which
        // subscribes separately and so gets its own countdown.
        var timer = Observable.Timer(System.TimeSpan.FromSeconds(firstDialogDuration))
            .SelectTo(true);
        var onDash = player.CurrentState.Where(x => x.GetType() == typeof(DashStatePlayer))
            .SelectTo(Unit.Default);
        // A plain hit and a charged hit are told apart by whether the weapon's AttackCharge is at
        // max when the attack state is entered.
        var onHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                   !player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        var onChargedHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                          player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        // Counts emissions of the two projectile-hit triggers rather than button presses.
        var onShoot = player.TriggersCollection.OnProjectileHit.Merge(player.TriggersCollection.OnAltProjectileHit)
            .SelectTo(Unit.Default);
        // Counts each true value from the Attack2 input stream.
        var onUltimateAttack = player.PlayerInputManager.Attack2.Where(x => x)
            .SelectTo(Unit.Default);

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(ShowMeWhatYouGotPhraseKey), timer));
        training.Enqueue(HitAndDashHandle());

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(WhatElseYouGotPhraseKey), timer));
        training.Enqueue(ShootAndUltimateHandle());
        // OnEnter runs when this phrase is dequeued, before its timer starts.
        training.Enqueue(new Phrase(() => LocalizationManager.GetText(EndKey), timer, () => { InShieldTraining = false; }));

        // Stops the dummy prompt's text animation and blanks it before the training UI appears.
        if (tryHitDummyDialogueUI != null)
        {
            tryHitDummyDialogueUI.TextTween.Kill();
            tryHitDummyDialogueUI.UpdatePhrase("");
        }
        
        // Disposes any running dialogue, including the dummy prompt, whose cancel handler then
        // despawns its UI and runs its own end callback; this must happen before StartDialogue
        // replaces onDialogueEnd.
        disposable.Clear();

        // Takes a DialogueUI from the pool at the NPC position; the cancel handler in
        // SubscribeDialogue returns it.
        trainingDialogueUI = dialogueUIPool.Spawn(transform.position);

        // Subscribing first matters: the Subject is hot, so the pulse sent by StartDialogue would
        // be lost with no listener.
        SubscribeDialogue(trainingSubject, training, player, trainingDialogueUI);
        StartDialogue(trainingSubject, transform, () =>
        {
            InDialogue = false;
            InShieldTraining = false;
            onEnd?.Invoke();
        });

        EventManager.SendTrainingStarted();

        // The counters are captured by both the text closure and the trigger, so the displayed
        // numbers and the completion check read the same variables.
        Phrase HitAndDashHandle()
        {
            var hitCount = 0;
            var chargedCount = 0;
            var dashCount = 0;

            // Evaluated on each redraw, so button names follow the current device and counts
            // follow the captured counters.
            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(HitKey, GetButton(playerInput.Player.Attack), hitCount, maxTrainingActionsCount),
                ConstructOnePhraseKey(StrongHitKey, GetButton(playerInput.Player.Attack), chargedCount, maxTrainingActionsCount),
                ConstructOnePhraseKey(DashKey, GetButton(playerInput.Player.Dash), dashCount, maxTrainingActionsCount));

            // StartWith(0) makes every source emit once, so CombineLatest yields an initial false
            // and the text is drawn at 0. Example: hits 2, charged 1, dashes 2 gives false; one
            // more charged hit gives (2,2,2) and the phrase completes. Extra actions past 2 are
            // filtered out.
            var isTriggered = Observable.CombineLatest(
                onHit.Where(a => hitCount < maxTrainingActionsCount).Select(a => ++hitCount).StartWith(0),
                onChargedHit.Where(a => chargedCount < maxTrainingActionsCount).Select(a => ++chargedCount).StartWith(0),
                onDash.Where(a => dashCount < maxTrainingActionsCount).Select(a => ++dashCount).StartWith(0),
                (hit, chargedHit, dash) => hit >= maxTrainingActionsCount && chargedHit >= maxTrainingActionsCount && dash >= maxTrainingActionsCount);
            return new Phrase(phraseDescription, isTriggered);
        }

        Phrase ShootAndUltimateHandle()
        {
            var shootCount = 0;
            var ultCount = 0;

            // The task text is prefixed with the aiming line from GetDirectionString.
            Func<string> phraseDescription = () => string.Concat(GetDirectionString(), ConstructPhraseDescription(
                ConstructOnePhraseKey(ShootKey, GetButton(playerInput.Player.Aim), shootCount, maxTrainingActionsCount),
                ConstructOnePhraseKey(RecruitUltKey, GetButton(playerInput.Player.Attack2), ultCount, maxTrainingUltimatesCount)));

            // Completes at 2 shots and 1 ultimate press: (2,0) is false, (2,1) is true.
            var isTriggered = Observable.CombineLatest(
                onShoot.Where(a => shootCount < maxTrainingActionsCount).Select(a => ++shootCount).StartWith(0),
                onUltimateAttack.Where(a => ultCount < maxTrainingUltimatesCount).Select(a => ++ultCount).StartWith(0),
                (shoot, special) => shoot >= maxTrainingActionsCount && special >= maxTrainingUltimatesCount);
            return new Phrase(phraseDescription, isTriggered);
        }
    }
    #endregion

    #region MinerTraining

    /// <summary>
    /// Miner course: same phrase pattern as the recruit, with a shoot/dash task first and a
    /// trap/power-shot task second.
    /// </summary>
    public void StartMinerTrainingDialogue(Transform transform, Miner player, Action onEnd = null)
    {
        audioManager.Play(new FmodAudioData("Actors/NPC/Voice/TrainingStart", transform));
        lastTransform = transform;
        var timer = Observable.Timer(System.TimeSpan.FromSeconds(firstDialogDuration))
            .SelectTo(true);
        var onDash = player.CurrentState.Where(x => x.GetType() == typeof(DashStatePlayer))
            .SelectTo(Unit.Default);
        var onShoot = player.TriggersCollection.OnProjectileHit.Merge(player.TriggersCollection.OnAltProjectileHit)
            .SelectTo(Unit.Default);
        // A trap counts each time the player enters MineStatePlayer.
        var onMines = player.CurrentState.Where(x => x.GetType() == typeof(MineStatePlayer))
            .SelectTo(Unit.Default);
        var onUltimateAttack = player.PlayerInputManager.Attack2.Where(x => x)
            .SelectTo(Unit.Default);

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(ShowMeWhatYouGotPhraseKey), timer));
        training.Enqueue(ShootAndDashHandle());

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(WhatElseYouGotPhraseKey), timer));
        training.Enqueue(SetTrapAndPowerShootHandle());
        training.Enqueue(new Phrase(() => LocalizationManager.GetText(EndKey), timer, () => { InShieldTraining = false; }));

        if (tryHitDummyDialogueUI != null)
        {
            tryHitDummyDialogueUI.TextTween.Kill();
            tryHitDummyDialogueUI.UpdatePhrase("");
        }
        
        disposable.Clear();

        trainingDialogueUI = dialogueUIPool.Spawn(transform.position);
        
        SubscribeDialogue(trainingSubject, training, player, trainingDialogueUI);
        StartDialogue(trainingSubject, transform, () => 
        {
            InDialogue = false;
            InShieldTraining = false;
            onEnd?.Invoke();
        });

        EventManager.SendTrainingStarted();

        Phrase ShootAndDashHandle()
        {
            var shootCount = 0;
            var dashCount = 0;
            // The shoot button depends on device (Attack on keyboard and mouse, Aim otherwise) and
            // is resolved once when the phrase is built, while the Dash button is resolved on
            // every redraw.
            var shoot = GetButton(deviceManager.IsKeyboardAndMouse() ? playerInput.Player.Attack : playerInput.Player.Aim);
            
            Func<string> phraseDescription = () =>  string.Concat(GetDirectionString(), ConstructPhraseDescription(
                ConstructOnePhraseKey(ShootKey, shoot, shootCount, maxTrainingActionsCount),
                ConstructOnePhraseKey(DashKey, GetButton(playerInput.Player.Dash), dashCount, maxTrainingActionsCount)));

            var isTriggered = Observable.CombineLatest(
                onShoot.Where(a => shootCount < maxTrainingActionsCount).Select(a => ++shootCount).StartWith(0),
                onDash.Where(a => dashCount < maxTrainingActionsCount).Select(a => ++dashCount).StartWith(0),
                (shots, dash) => shots >= maxTrainingActionsCount && dash >= maxTrainingActionsCount);
            return new Phrase(phraseDescription, isTriggered);
        }
        
        Phrase SetTrapAndPowerShootHandle()
        {
            var trapCount = 0;
            var powerShootCount = 0;
            // Mirror of the shoot choice: Aim on keyboard and mouse, Attack otherwise, also fixed
            // at build time.
            var setTrap = GetButton(deviceManager.IsKeyboardAndMouse() ? playerInput.Player.Aim : playerInput.Player.Attack);

            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(SetTrapKey, setTrap, trapCount, maxTrainingActionsCount),
                ConstructOnePhraseKey(PowerShootKey, GetButton(playerInput.Player.Attack2), powerShootCount,
                    maxTrainingUltimatesCount));

            // Power shots are counted from Attack2 presses; completes at 2 traps and 1 press.
            var isTriggered = Observable.CombineLatest(
                onMines.Where(a => trapCount < maxTrainingActionsCount).Select(a => ++trapCount).StartWith(0),
                onUltimateAttack.Where(a => powerShootCount < maxTrainingUltimatesCount).Select(a => ++powerShootCount)
                    .StartWith(0),
                (shoot, special) =>
                    shoot >= maxTrainingActionsCount && special >= maxTrainingUltimatesCount);
            return new Phrase(phraseDescription, isTriggered);
        }
    }
    #endregion

    #region WarriorTraining

    /// <summary>
    /// Warrior course: hit/charged-hit/dash task, then a jump/rotating-ultimate task, with the same
    /// timers and end phrase.
    /// </summary>
    public void StartWarriorTrainingDialogue(Transform transform, Warrior player, Action onEnd = null)
    {
        audioManager.Play(new FmodAudioData("Actors/NPC/Voice/TrainingStart", transform));
        lastTransform = transform;
        var timer = Observable.Timer(System.TimeSpan.FromSeconds(firstDialogDuration))
            .SelectTo(true);
        var onDash = player.CurrentState.Where(x => x.GetType() == typeof(DashStatePlayer))
            .SelectTo(Unit.Default);
        // Jumps count entries into JumpStatePlayer; the jump hint shows the Aim binding.
        var onJump = player.CurrentState.Where(x => x.GetType() == typeof(JumpStatePlayer))
            .SelectTo(Unit.Default);
        var onHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                   !player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        var onChargedHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                          player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        var onUltimateAttack = player.PlayerInputManager.Attack2.Where(x => x)
            .SelectTo(Unit.Default);

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(ShowMeWhatYouGotPhraseKey), timer));
        training.Enqueue(HitAndDashHandle());

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(WhatElseYouGotPhraseKey), timer));
        training.Enqueue(JumpAndUltimateHandle());
        training.Enqueue(new Phrase(() => LocalizationManager.GetText(EndKey), timer, () => { InShieldTraining = false; }));

        if (tryHitDummyDialogueUI != null)
        {
            tryHitDummyDialogueUI.TextTween.Kill();
            tryHitDummyDialogueUI.UpdatePhrase("");
        }
        
        disposable.Clear();

        trainingDialogueUI = dialogueUIPool.Spawn(transform.position);

        SubscribeDialogue(trainingSubject, training, player, trainingDialogueUI);
        StartDialogue(trainingSubject, transform, () => 
        {
            InDialogue = false;
            InShieldTraining = false;
            onEnd?.Invoke();
        });

        EventManager.SendTrainingStarted();
        
        Phrase HitAndDashHandle()
        {
            var hitCount = 0;
            var chargedCount = 0;
            var dashCount = 0;

            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(HitKey, GetButton(playerInput.Player.Attack), hitCount,
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(StrongHitKey, GetButton(playerInput.Player.Attack), chargedCount,
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(DashKey, GetButton(playerInput.Player.Dash), dashCount,
                    maxTrainingActionsCount));

            var isTriggered = Observable.CombineLatest(
                onHit.Where(a => hitCount < maxTrainingActionsCount).Select(a => ++hitCount).StartWith(0),
                onChargedHit.Where(a => chargedCount < maxTrainingActionsCount).Select(a => ++chargedCount)
                    .StartWith(0),
                onDash.Where(a => dashCount < maxTrainingActionsCount).Select(a => ++dashCount).StartWith(0),
                (hit, chargedHit, dash) => hit >= maxTrainingActionsCount && chargedHit >= maxTrainingActionsCount &&
                                           dash >= maxTrainingActionsCount);
            return new Phrase(phraseDescription, isTriggered);
        }

        Phrase JumpAndUltimateHandle()
        {
            var jumpCount = 0;
            var rotateCount = 0;

            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(JumpKey, GetButton(playerInput.Player.Aim), jumpCount,
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(RotateUltKey, GetButton(playerInput.Player.Attack2), rotateCount,
                    maxTrainingUltimatesCount));

            var isTriggered = Observable.CombineLatest(
                onJump.Where(a => jumpCount < maxTrainingActionsCount).Select(a => ++jumpCount).StartWith(0),
                onUltimateAttack.Where(a => rotateCount < maxTrainingUltimatesCount).Select(a => ++rotateCount)
                    .StartWith(0),
                (shoot, special) => shoot >= maxTrainingActionsCount && special >= maxTrainingUltimatesCount);
            return new Phrase(phraseDescription, isTriggered);
        }
    }

    #endregion

    #region ShieldBearerTraining

    /// <summary>
    /// Shield-bearer course: hit/charged-hit/dash task, block task, then two timed lines. Its end
    /// phrase has no OnEnter, so InShieldTraining is cleared only by the end callback.
    /// </summary>
    public void StartShieldBearerTrainingDialogue(Transform transform, Shieldbearer player, Action onEnd = null)
    {
        audioManager.Play(new FmodAudioData("Actors/NPC/Voice/TrainingStart", transform));
        lastTransform = transform;
        var timer = Observable.Timer(System.TimeSpan.FromSeconds(firstDialogDuration))
            .SelectTo(true);
        var onDash = player.CurrentState.Where(x => x.GetType() == typeof(DashStatePlayer))
            .SelectTo(Unit.Default);
        var onHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                   !player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        var onChargedHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                          player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        var onBlock = player.CurrentState.Where(x => x.GetType() == typeof(ShieldStatePlayer))
            .SelectTo(Unit.Default);
        // Checked one frame after each state change, and matches only the player's
        // AttackStateFromShield object rather than any attack state by type.
        var onBlockAttack = player.CurrentState.DelayFrame(1)
            .Where(x => x == player.AttackStateFromShield)
            .SelectTo(Unit.Default);
        var onBlockUltimate = player.PlayerInputManager.Attack2.Where(x => x)
            .SelectTo(Unit.Default);

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(ShowMeWhatYouGotPhraseKey), timer));
        training.Enqueue(HitAndDashHandle());

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(WhatElseYouGotPhraseKey), timer));
        training.Enqueue(BlockAndUltimateHandle());
        // An extra timed line before the end line, present only in this course.
        training.Enqueue(new Phrase(() => LocalizationManager.GetText(YouCanStunAfterBlockKey), timer));
        training.Enqueue(new Phrase(() => LocalizationManager.GetText(EndKey), timer));

        if (tryHitDummyDialogueUI != null)
        {
            tryHitDummyDialogueUI.TextTween.Kill();
            tryHitDummyDialogueUI.UpdatePhrase("");
        }
        
        disposable.Clear();

        trainingDialogueUI = dialogueUIPool.Spawn(transform.position);

        SubscribeDialogue(trainingSubject, training, player, trainingDialogueUI);
        StartDialogue(trainingSubject, transform, () =>
        {
            InDialogue = false;
            InShieldTraining = false;
            onEnd?.Invoke();
        });

        EventManager.SendTrainingStarted();
        
        Phrase HitAndDashHandle()
        {
            var hitCount = 0;
            var chargedCount = 0;
            var dashCount = 0;

            // Clamp keeps displayed counts within 0..2; the Where filters below already stop the
            // counters at 2.
            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(HitKey, GetButton(playerInput.Player.Attack),
                    Mathf.Clamp(hitCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(StrongHitKey, GetButton(playerInput.Player.Attack),
                    Mathf.Clamp(chargedCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(DashKey, GetButton(playerInput.Player.Dash),
                    Mathf.Clamp(dashCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount));

            var isTriggered = Observable.CombineLatest(
                onHit.Where(a => hitCount < maxTrainingActionsCount)
                    .Select(a => ++hitCount).StartWith(0),
                onChargedHit.Where(a => chargedCount < maxTrainingActionsCount)
                    .Select(a => ++chargedCount).StartWith(0),
                onDash.Where(a => dashCount < maxTrainingActionsCount)
                    .Select(a => ++dashCount).StartWith(0),
                (hit, chargedHit, dash) => hit >= maxTrainingActionsCount &&
                                           chargedHit >= maxTrainingActionsCount &&
                                           dash >= maxTrainingActionsCount);
            return new Phrase(phraseDescription, isTriggered);
        }

        Phrase BlockAndUltimateHandle()
        {
            var blockCount = 0;
            var blockAttackCount = 0;
            var blockUltCount = 0;

            string direction;
            string blockHitCombination;
            
            // Device decides the hints: keyboard shows Aim and "Aim + Attack", gamepad shows
            // Direction and "Direction + Aim"; both strings are fixed when the phrase is built.
            if (deviceManager.IsKeyboardAndMouse())
            {
                blockHitCombination = string.Concat(GetButton(playerInput.Player.Aim), " + ", GetButton(playerInput.Player.Attack));
                direction = GetButton(playerInput.Player.Aim);
            }
            else
            {
                blockHitCombination = string.Concat(GetButton(playerInput.Player.Direction), " + ", GetButton(playerInput.Player.Aim));
                direction = GetButton(playerInput.Player.Direction);
            }
            
            // Block is shown against a target of 1, so a second counted block still displays as
            // 1/1.
            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(BlockKey, direction,
                        Mathf.Clamp(blockCount, 0, 1),
                        1),
                ConstructOnePhraseKey(BlockHitKey, blockHitCombination,
                    Mathf.Clamp(blockAttackCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(BlockUltKey, GetButton(playerInput.Player.Attack2),
                    Mathf.Clamp(blockUltCount, 0, maxTrainingUltimatesCount),
                    maxTrainingUltimatesCount));

            // Block and Attack2 counters can rise to 2, but completion needs 1 block, 2 block
            // attacks and 1 ultimate press: (1,2,1) is true, while (2,1,2) is false.
            var isTriggered = Observable.CombineLatest(
                onBlock.Where(a => blockCount < maxTrainingActionsCount)
                    .Select(a => ++blockCount).StartWith(0),
                onBlockAttack.Where(a => blockAttackCount < maxTrainingActionsCount)
                    .Select(a => ++blockAttackCount).StartWith(0),
                onBlockUltimate.Where(a => blockUltCount < maxTrainingActionsCount)
                    .Select(a => ++blockUltCount).StartWith(0),
                (block, special, parry) => block >= 1 &&
                                           special >= maxTrainingActionsCount &&
                                           parry >= maxTrainingUltimatesCount);
            return new Phrase(phraseDescription, isTriggered);
        }
    }

    #endregion

    #region RogueTraining

    /// <summary>
    /// Rogue course: hit/pierce-hit/dash task, then a dagger-throw/dagger-ultimate task.
    /// </summary>
    public void StartRogueTrainingDialogue(Transform transform, Rogue player, Action onEnd = null)
    {
        audioManager.Play(new FmodAudioData("Actors/NPC/Voice/TrainingStart", transform));
        lastTransform = transform;
        var timer = Observable.Timer(System.TimeSpan.FromSeconds(firstDialogDuration))
            .SelectTo(true);
        var onDash = player.CurrentState.Where(x => x.GetType() == typeof(DashStatePlayer))
            .SelectTo(Unit.Default);
        // Dagger throws count entries into ShootStatePlayer.
        var onDaggerThrow = player.CurrentState.Where(x => x.GetType() == typeof(ShootStatePlayer))
            .SelectTo(Unit.Default);
        var onHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                   !player.WeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        // Pierce hits read the charge from PrepareState.CurrentWeaponView, while onHit reads
        // player.WeaponView.
        var onPierceHit = player.CurrentState.Where(x => x.GetType() == typeof(AttackStatePlayer) &&
                                                         player.PrepareState.CurrentWeaponView.AttackCharge.IsMaxValue)
            .SelectTo(Unit.Default);
        var onUltimateAttack = player.PlayerInputManager.Attack2.Where(x => x)
            .SelectTo(Unit.Default);

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(ShowMeWhatYouGotPhraseKey), timer));
        training.Enqueue(HitAndDashHandle());

        training.Enqueue(new Phrase(() => LocalizationManager.GetText(WhatElseYouGotPhraseKey), timer));
        training.Enqueue(DaggersHandle());
        training.Enqueue(new Phrase(() => LocalizationManager.GetText(EndKey), timer, () => { InShieldTraining = false; }));

        if (tryHitDummyDialogueUI != null)
        {
            tryHitDummyDialogueUI.TextTween.Kill();
            tryHitDummyDialogueUI.UpdatePhrase("");
        }
        
        disposable.Clear();

        trainingDialogueUI = dialogueUIPool.Spawn(transform.position);

        SubscribeDialogue(trainingSubject, training, player, trainingDialogueUI);
        StartDialogue(trainingSubject, transform, () => 
        {
            InDialogue = false;
            InShieldTraining = false;
            onEnd?.Invoke();
        });

        EventManager.SendTrainingStarted();
        
        Phrase HitAndDashHandle()
        {
            var hitCount = 0;
            var pierceHitCount = 0;
            var dashCount = 0;

            Func<string> phraseDescription = () => ConstructPhraseDescription(
                ConstructOnePhraseKey(HitKey, GetButton(playerInput.Player.Attack),
                    Mathf.Clamp(hitCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(PierceHitKey, GetButton(playerInput.Player.Attack),
                    Mathf.Clamp(pierceHitCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount),
                ConstructOnePhraseKey(DashKey, GetButton(playerInput.Player.Dash),
                    Mathf.Clamp(dashCount, 0, maxTrainingActionsCount),
                    maxTrainingActionsCount));

            var isTriggered = Observable.CombineLatest(
                onHit.Where(a => hitCount < maxTrainingActionsCount)
                    .Select(a => ++hitCount).StartWith(0),
                onPierceHit.Where(a => pierceHitCount < maxTrainingActionsCount)
                    .Select(a => ++pierceHitCount).StartWith(0),
                onDash.Where(a => dashCount < maxTrainingActionsCount)
                    .Select(a => ++dashCount).StartWith(0),
                (hit, chargedHit, dash) => hit >= maxTrainingActionsCount &&
                                           chargedHit >= maxTrainingActionsCount &&
                                           dash >= maxTrainingActionsCount);
            return new Phrase(phraseDescription, isTriggered);
        }

        Phrase DaggersHandle()
        {
            var daggersCount = 0;
            var daggersUltimateCount = 0;

            // The first line explains aiming: the localized mouse text in yellow on keyboard and
            // mouse, otherwise the Direction binding; the two counter lines follow.
            Func<string> phraseDescription = () => string.Concat(
                ConstructOnePhraseKey(DirectionDaggerKey,
                    deviceManager.IsKeyboardAndMouse()
                        ? $"<color=yellow>{LocalizationManager.GetText(MouseKey)}</color>"
                        : GetButton(playerInput.Player.Direction)),
                "\n",
                ConstructPhraseDescription(
                    ConstructOnePhraseKey(DaggerThrowKey, GetButton(playerInput.Player.Aim), daggersCount,
                        maxTrainingActionsCount),
                    ConstructOnePhraseKey(DaggerUltimateKey, GetButton(playerInput.Player.Attack2),
                        daggersUltimateCount,
                        maxTrainingUltimatesCount)));

            // Completes at 2 throws and 1 ultimate press.
            var isTriggered = Observable.CombineLatest(
                onDaggerThrow.Where(a => daggersCount < maxTrainingActionsCount).Select(a => ++daggersCount).StartWith(0),
                onUltimateAttack.Where(a => daggersUltimateCount < maxTrainingUltimatesCount)
                    .Select(a => ++daggersUltimateCount)
                    .StartWith(0),
                (throwDaggers, throwSpecial) =>
                    throwDaggers >= maxTrainingActionsCount && throwSpecial >= maxTrainingUltimatesCount);
            return new Phrase(phraseDescription, isTriggered);
        }
    }

    #endregion

    /// <summary>
    /// Joins the per-action lines with newlines; with no arguments the result is an empty string.
    /// </summary>
    private string ConstructPhraseDescription(params string[] keys) =>
        string.Join("\n", keys);

    /// <summary>
    /// Formats the localized template with the values in order; callers pass either button, current
    /// count and target, or one button string.
    /// </summary>
    private string ConstructOnePhraseKey(string key, params object[] values) => 
        string.Format(LocalizationManager.GetText(key), values);
    
    /// <summary>
    /// Builds the localized aiming line (mouse text on keyboard and mouse, Direction binding
    /// otherwise) plus a newline, so it sits above the task lines.
    /// </summary>
    private string GetDirectionString() => 
        $"{ConstructOnePhraseKey(DirectionKey, deviceManager.IsKeyboardAndMouse() ? $"<color=yellow>{LocalizationManager.GetText(MouseKey)}</color>" : GetButton(playerInput.Player.Direction))}\n";

    /// <summary>
    /// Shows the one-line try-the-dummy prompt only while the stored flag is unset; StartDialogue
    /// sets that flag, so it appears once per storage object unless Load brings in data with the
    /// flag cleared.
    /// </summary>
    public void StartDummyDialogue(Transform transform, PlayerStateBehaviour player, Action onEnd = null)
    {
        if (storageData == null || !storageData.IsFirstDialogueEnd)
        {
            var dialogueEndTimer = Observable.Timer(System.TimeSpan.FromSeconds(firstDialogDuration))
                .SelectTo(true);
            var isTraining = trainingSubject.SelectTo(true);
            // The prompt ends after 4 seconds or on the first trainingSubject pulse, whichever
            // comes first; First keeps only that value.
            var whenDone = Observable.Merge(dialogueEndTimer, isTraining)
                .First();
            tryHitDummy.Enqueue(new Phrase(() => LocalizationManager.GetText(TryTrainingPhraseKey), whenDone));

            tryHitDummyDialogueUI = dialogueUIPool.Spawn(transform.position);

            SubscribeDialogue(tryHitDummySubject, tryHitDummy, player, tryHitDummyDialogueUI);
            // This end callback leaves InShieldTraining untouched, unlike the training callbacks.
            StartDialogue(tryHitDummySubject, transform, () =>
            {
                InDialogue = false;
                onEnd?.Invoke();
            });
        }
    }

    /// <summary>
    /// Empties the queue first so nothing more can be dequeued, then disposes the subscription,
    /// whose cancel handler despawns the training UI and runs the stored end callback before the
    /// finished event is sent.
    /// </summary>
    public void StopTrainingDialogue()
    {
        training.Clear();
        disposable.Clear();
        EventManager.SendTrainingFinished();
    }
    
    /// <summary>
    /// Looks up an action's binding name in hintsSettings, by gamepad scheme when not on keyboard
    /// and mouse and a scheme is set, otherwise by the current input device value, and wraps it in
    /// a yellow rich-text tag.
    /// </summary>
    private string GetButton(InputAction action)
    {
        string button;
        if (!deviceManager.IsKeyboardAndMouse() && !string.IsNullOrEmpty(deviceManager.GamepadInputScheme.Value))
            button = hintsSettings.GetSettingsFor(action.name, playerInput, deviceManager.GamepadInputScheme.Value).GetButtonName();
        else
            button = hintsSettings.GetSettingsFor(action.name, playerInput,  deviceManager.InputDevice.Value).GetButtonName();

        return $"<color=yellow>{button}</color>";
    }

    /// <summary>
    /// Marks the dialogue active, sets the flag that blocks later dummy prompts, and pulses to pull
    /// the first phrase; onEnd is stored last. Triggers wait for EveryUpdate, so nothing can finish
    /// inside that pulse, and storing onEnd afterwards still comes before any cleanup.
    /// </summary>
    private void StartDialogue(Subject<Unit> dialogueSubject, Transform transform, Action onEnd)
    {
        InDialogue = true;
        npcTransform = transform;
        storageData.IsFirstDialogueEnd = true;
        dialogueSubject.OnNext(Unit.Default);
        onDialogueEnd = onEnd;
    }

    /// <summary>
    /// Each pulse on subject dequeues a phrase, shows it and runs OnEnter, and SelectManyLatest
    /// drops the previous phrase's streams. Every trigger value redraws the text. A true value
    /// plays the phase voice and pulses subject again; once the queue is empty, TakeWhile ends the
    /// chain after that true value.
    /// </summary>
    private void SubscribeDialogue(Subject<Unit> subject, Queue<Phrase> dialogue, PlayerStateBehaviour player, DialogueUI dialogueUI)
    {
        // Guards Dequeue against an empty queue, such as a pulse arriving after
        // StopTrainingDialogue cleared it.
        subject.Where(_ => dialogue.Count > 0)
            .Select(_ => dialogue.Dequeue())
            .Do(x =>
            {
                // SetPhrase starts the typed display; the branches below wait on IsWriting before
                // listening to the trigger.
                dialogueUI.SetPhrase(x.PhraseKey);
                x.OnEnter?.Invoke();
            })
            .SelectManyLatest(phrase =>
            {
                // The first branch waits until the UI has finished typing before subscribing to
                // the trigger, so timers and counters start only then. The second re-emits the
                // latest trigger value whenever the input device type changes, so button names are
                // redrawn for the new device; it emits nothing until the trigger has produced a
                // value.
                return Observable.Merge(
                    Observable.EveryUpdate()
                        .Where(_ => dialogueUI != null && !dialogueUI.IsWriting)
                        .First()
                        .SelectManyLatest(_ => phrase.Trigger.Select(isDone => (phrase.PhraseKey, isDone))),
                    player.PlayerInputManager.CurrentDeviceType.WithLatestFrom(phrase.Trigger, (_, isDone) => (phrase.PhraseKey, isDone)));
            })
            .Do(phrase => dialogueUI.UpdatePhrase(phrase.Item1))
            .Where(x => x.Item2)
            .DoOnCancel(() =>
            {
                // Runs when the chain is disposed before completing, either through TakeWhile
                // after the last phrase or through disposable.Clear; the UI returns to the pool
                // and the stored end callback runs.
                if (dialogueUI != null)
                    dialogueUIPool.Despawn(dialogueUI);
                onDialogueEnd?.Invoke();
            })
            .TakeWhile(_ => dialogue.Count > 0)
            .Subscribe(_ =>
            {
                // Voice cue for moving to the next phrase, positioned at lastTransform.
                audioManager.Play(new FmodAudioData("Actors/NPC/Voice/TrainingPhase", lastTransform));
                // Re-entrant pulse that pulls the next phrase; SelectManyLatest switches to it.
                subject.OnNext(Unit.Default);
            })
            .AddTo(disposable);
    }

    /// <summary>
    /// Returns the live storage object held by this controller.
    /// </summary>
    public DialogueStorageData Save() => storageData;

    /// <summary>
    /// A null argument falls back to a fresh instance, so IsFirstDialogue reads false and the dummy
    /// prompt is allowed again.
    /// </summary>
    public void Load(DialogueStorageData data) => storageData = data ?? new DialogueStorageData();

    /// <summary>
    /// Save state; IsFirstDialogueEnd is set by StartDialogue and read by IsFirstDialogue and
    /// StartDummyDialogue.
    /// </summary>
    [Serializable]
    public class DialogueStorageData
    {
        public bool IsFirstDialogueEnd;
        public bool IsTrainingDialogueEnd;
    }
}
