/*
 * Runs a pooled townsperson that wanders around its door, flees to a shelter point when told to
 * retreat, and can say one localized line to the player. OnSpawned supplies the door, shelter
 * collider, reskin and sounds. It must run before Start, because ConfigureStates reads
 * soundPack.Damage when it builds the damage state. A state machine cycles Idle and Move on
 * timers. SetRetreat, Show and Hide switch visibility and steer the agent. Reaching the shelter
 * while retreating hides the civilian. Damage permanently offends it, costs the shared Exp value,
 * and stops further interaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnimatorSpriteSwapSystem;
using DG.Tweening;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace Actors.NPC.World
{
    public class Civilian : StateBehaviour, IActionable,
        IPoolable<Vector2, Transform, Transform, Collider2D, AnimatorReskin, Civilian.SoundPack>
    {
        /// <summary>
        /// Pool whose spawn arguments match OnSpawned's parameter list in order.
        /// </summary>
        public class Pool : Custom.MyMonoPool<Vector2, Transform, Transform, Collider2D, AnimatorReskin, SoundPack, Civilian> { }

        /// <summary>
        /// Event paths for the act, enemy-sighted and damage sounds. Damage is reused for both the
        /// hit and voice sounds.
        /// </summary>
        public class SoundPack
        {
            public string Act { get; }
            public string SeeEnemy { get; }
            public string Damage { get; }
            public SoundPack(string act, string seeEnemy, string damage)
            {
                Act = act;
                SeeEnemy = seeEnemy;
                Damage = damage;
            }
        }

        [SerializeField] private Vector3 dialogueOffset;
        [SerializeField] private int reputationDecreseCount = 1;
        [SerializeField] private float animationDuration = 2f;
        [SerializeField] private float randomIdleWaitTimeMin = 3f;
        [SerializeField] private float randomIdleWaitTimeMax = 5f;
        [SerializeField] private float audioStepMoveState = 0.5f;
        [SerializeField] private float accelerationMoveState = 8f;
        [SerializeField] private float randomSpeed = 3f;
        [SerializeField] private float randomMoveFarness = 2f;
        [SerializeField] private float maxMovementTime = 2f;
        [SerializeField] private float runAwaySpeed = 1f;
        [SerializeField] private float durationDamageState = 0.3f;
        /// <summary>
        /// Chance out of 100 that InitDialogue marks this civilian as willing to talk.
        /// </summary>
        [SerializeField] private float isComunicablePercent = 25f;
        [SerializeField] private Reskin reskin;
        [SerializeField] private SpriteRenderer renderer;
        [SerializeField] private NavMeshAgent agent;
        [SerializeField] private Collider2D hintCollider;
        [SerializeField] private Collider2D exitCollider;
        [SerializeField] private GameObject hint;
        [SerializeField] private HighlightedObject highlightedObject;
        [SerializeField] private ActionedObject actionedObject;
        /// <summary>
        /// Anchor for wandering and for Show. It is the civilian's own transform until OnSpawned
        /// replaces it with the real door.
        /// </summary>
        private Transform door;
        private Collider2D civilianPoint;
        private SoundPack soundPack;
        private Vector3 goPosition;
        private float idleWaitTime;
        private bool isRetreating;
        private DialogueController dialogueController;
        private CivilianDialogueManager civilianDialogueManager;
        private PlayersManager playersManager;
        private bool isCommunicable;
        private bool wasTalk;
        public override bool IsTriggeredByTraps => false;
        public bool IsOffended { get; private set; }

        public States.NPC.IdleStateNPC IdleState { get; private set; }
        public States.NPC.MoveStateNPC MoveState { get; private set; }
        public DamageState DamageState { get; private set; }
        
        private GlobalEventManager globalEventManager;
        private Architecture.GameManager gameManager;
        
        [Inject]
        private void Init(GlobalEventManager globalEventManager, Architecture.GameManager gameManager)
        {
            this.globalEventManager = globalEventManager;
            this.gameManager = gameManager; 
        }
        
        /// <summary>
        /// The door is set to self here so the SetRandomMovePosition call in Awake has an anchor
        /// before OnSpawned runs.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            door = transform;
            SetRandomMovePosition();
        }

        protected override void Start()
        {
            base.Start();
            
            // Rotation and up-axis updates are turned off so the NavMeshAgent moves a 2D sprite
            // without rotating it.
            if (agent != null)
            {
                agent.updateRotation = false;
                agent.updateUpAxis = false;
            }

            ConfigureStates();
            StateMachine.SetState(MoveState);
        }

        public override void ConfigureStates()
        {
            IdleState = new States.NPC.IdleStateNPC(this, "Idle", 1);

            // The speed lambda is evaluated by the move state. When retreating it uses
            // runAwaySpeed; otherwise it picks a random value in a range, e.g. stat speed 2 with
            // randomSpeed 3 gives 2 to 5.
            MoveState = new States.NPC.MoveStateNPC(
                this,
                agent,
                new Models.FmodAudioData("Actors/Enemies/Walking", transform, null, 0, true),
                () => audioStepMoveState,
                () => accelerationMoveState,
                "Walking",
                () => goPosition,
                () => isRetreating ? runAwaySpeed : UnityEngine.Random.Range(StatsManager.Speed.Value, StatsManager.Speed.Value + randomSpeed));

            DamageState = new DamageState(
                this,
                new Models.FmodAudioData(soundPack.Damage, transform, null, 0, true),
                null,
                durationDamageState,
                "Damage");
            
            StateDefault = IdleState;
            IdleStateDefault = IdleState;
            DamageStateDefault = DamageState;

            // Wandering resumes once the random idle wait has passed, but never while offended or
            // retreating.
            AddTransition(IdleState, MoveState, () => Time.time >= IdleState.StartedTime + idleWaitTime && !IsOffended && !isRetreating);
            // A move ends when the target is reached or maxMovementTime (2 s by default) has
            // elapsed. A retreat is not cut short this way.
            AddTransition(MoveState, IdleState, () => (MoveState.IsTargetReached || Time.time >= MoveState.StartTime + maxMovementTime) && !isRetreating);
            AddTransition(DamageState, MoveState, () => !DamageState.IsPerforming);

            // Each time Idle is entered, a new wander point and wait time are drawn.
            CurrentState
                .Where(x => x == IdleState)
                .StartWith()
                .Subscribe(_ => SetRandomMovePosition())
                .AddTo(this);

            // Body collisions and the exit trigger are merged so that touching the shelter
            // collider through either counts. The handler fires only while retreating and not
            // idle. It calls Hide first, which switches to Move, and then forces Idle so the
            // hidden civilian stays still.
            Collider.OnCollisionEnter2DAsObservable()
                .Select(x => x.gameObject)
                .Merge(Collider.OnCollisionStay2DAsObservable().Select(x => x.gameObject))
                .Merge(exitCollider.OnTriggerEnter2DAsObservable().Merge(exitCollider.OnTriggerStay2DAsObservable()).Select(x => x.gameObject))
                .Where(_ => StateMachine.currentState.Value != IdleState)
                .Where(x => isRetreating && x.gameObject == civilianPoint.gameObject)
                .Subscribe(_ =>
                {
                    Hide();
                    StateMachine.SetState(IdleState);
                })
                .AddTo(this);
        }

        /// <summary>
        /// An offended civilian ignores retreat changes. isRetreating is written last, so the
        /// SeeEnemy sound plays only on the switch from not retreating to retreating. Passing false
        /// brings the civilian back at its door with a new wander point.
        /// </summary>
        public void SetRetreat(bool value)
        {
            if (IsOffended)
                return;

            if (value)
            {
                if (!isRetreating)
                    AudioManagerFmod.Play(new Models.FmodAudioData(soundPack.SeeEnemy, transform, null, 0, true));
                goPosition = civilianPoint.bounds.center;
                StateMachine.SetState(MoveState);
            }
            else
            {
                Show();
                SetRandomMovePosition();
            }

            isRetreating = value;
        }

        /// <summary>
        /// Teleports to the door, re-enables the agent and colliders, and fades in. An immediate
        /// call skips both the fade time and the door-open sound.
        /// </summary>
        public void Show(bool immediate = false)
        {
            transform.position = door.transform.position;
            agent.enabled = true;
            Collider.enabled = true;
            exitCollider.enabled = true;
            hintCollider.enabled = true;
            highlightedObject.enabled = true;
            renderer.DOFade(1f, immediate ? 0 : animationDuration);
            StateMachine.SetState(IdleState);
            if (!immediate)
                AudioManagerFmod.Play(new Models.FmodAudioData("SFX/DoorOpen/DoorOpen", civilianPoint.transform, null, 0, true));
        }

        /// <summary>
        /// Disables every collider and the agent before fading out, so a hidden civilian cannot be
        /// touched or moved by navigation.
        /// </summary>
        public void Hide(bool immediate = false)
        {
            Collider.enabled = false;
            exitCollider.enabled = false;
            hintCollider.enabled = false;
            agent.enabled = false;
            highlightedObject.Hide();
            highlightedObject.enabled = false;
            renderer.DOFade(0f, immediate ? 0 : animationDuration);
            if (!immediate)
            {
                StateMachine.SetState(MoveState);
                AudioManagerFmod.Play(new Models.FmodAudioData("SFX/DoorOpen/DoorClose", civilianPoint.transform, null, 0, true));
            }
                
        }

        private void SetRandomMovePosition()
        {
            // The normalized random direction puts the point exactly randomMoveFarness from the
            // door, e.g. 2 units away by default, never inside that radius.
            goPosition = door.transform.position + (UnityEngine.Random.insideUnitCircle.normalized * randomMoveFarness).ToVector3().ResetZAxis(0);
            idleWaitTime = UnityEngine.Random.Range(randomIdleWaitTimeMin, randomIdleWaitTimeMax);
        }

        protected override void StatsManagerHandle() { }

        /// <summary>
        /// Called by the pool on spawn to reparent, place and equip the instance.
        /// </summary>
        public void OnSpawned(Vector2 position, Transform parent, Transform door, Collider2D civilianPoint, AnimatorReskin reskinAsset, SoundPack soundPack)
        {
            transform.parent = parent;
            transform.position = position;
            this.door = door;
            this.civilianPoint = civilianPoint;
            this.soundPack = soundPack;
            reskin.reskinAsset = reskinAsset;
        }

        public void OnDespawned()
        {
            
        }

        protected override void ShakeCamera(DamageResponseData response) { }
        protected override IEnumerator WaterHandling()
        {
            yield return null;
        }
        public override string GetHitSoundPath()
        {
            return soundPack.Damage;
        }

        public override string GetVoiceSoundPath()
        {
            return soundPack.Damage;
        }

        /// <summary>
        /// SetRetreat runs before IsOffended is set because SetRetreat returns early once offended.
        /// After this call the civilian stops wandering, loses its hint, and subtracts
        /// reputationDecreseCount from Exp, broadcasting the negative amount.
        /// </summary>
        public override DamageResponseData DealDamage(DamageData damageData)
        {
            SetRetreat(true);
            IsOffended = true;
            gameManager.Exp.Value -= reputationDecreseCount;
            globalEventManager.OnExpAdded.OnNext(-reputationDecreseCount);
            hint.gameObject.SetActive(false);
            hintCollider.enabled = false;
            IsDamagable = false;
            return base.DealDamage(damageData);
        }
        
        public void InitDialogue(DialogueController dialogueController, CivilianDialogueManager civilianDialogueManager, PlayersManager playersManager)
        {
            this.dialogueController = dialogueController;
            this.civilianDialogueManager = civilianDialogueManager;
            this.playersManager = playersManager;
            // Range with ints excludes 101, so the roll is 1 to 100. With 25 percent, rolls 1 to
            // 25 make the civilian communicable.
            isCommunicable = UnityEngine.Random.Range(1, 101) <= isComunicablePercent;
        }
        public void Act(GameObject actor)
        {
            AudioManagerFmod.Play(new Models.FmodAudioData(soundPack.Act, transform, null, 0, true));
            // Talking happens at most once per civilian, and only if the manager supplies a phrase
            // key. During the dialogue, use is disabled and the player's touched object is
            // cleared. When the dialogue ends, only the highlight is re-enabled.
            if (!wasTalk && isCommunicable && civilianDialogueManager.GetRandomPhraseKey(out var key))
            {
                actionedObject.EnableUse(false);
                playersManager.Player.TouchedUsableObject = null;
                
                dialogueController.StartDialogue(CreateDialogue(key), transform.position + dialogueOffset, playersManager.Player, () =>
                {
                    highlightedObject.enabled = true;
                });
                // Parenting the dialogue to the civilian keeps the bubble following it while it
                // moves.
                dialogueController.SetParent(transform);
                wasTalk = true;
            }
        }

        /// <summary>
        /// Builds a one-phrase queue. The text is looked up through localization when the phrase
        /// reads it, and its status comes from a 6-second timer mapped to true by
        /// MyObservable.SelectTo.
        /// </summary>
        public Queue<Phrase> CreateDialogue(string key)
        {
            var queue = new Queue<Phrase>();
            var status = MyObservable.SelectTo<long, bool>(UniRx.Observable.Timer(TimeSpan.FromSeconds(6f)), true);
            var phrase = new Phrase(() => Architecture.LocalizationManager.GetText(key), status);
            queue.Enqueue(phrase);
            return queue;
        }
    }
}
