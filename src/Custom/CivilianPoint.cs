/*
 * Spawns a house's civilians once the map graph has been generated and makes them retreat while
 * enemies are near. Start waits for the first generation event, adds a trigger circle, spawns
 * civilianCount civilians at the door with distinct skins and location-specific sounds, and hides
 * them. Enemies entering or leaving the circle are added to or removed from a reactive collection.
 * Each change to its count, plus the starting count, is delayed by one second. The collection is
 * then re-checked to call HideCivilians or ShowCivilians. OnValidate fills in the house collider
 * in the editor.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Actors.NPC.World;
using static Actors.NPC.World.Civilian;
using Extensions;
using Managers;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class CivilianPoint : MonoBehaviour
    {
        /// <summary>
        /// Becomes the radius of the trigger circle added in Start, so changing it after generation
        /// has no effect.
        /// </summary>
        [SerializeField] private float triggerRadius = 7;
        [SerializeField] private int civilianCount = 2;
        /// <summary>
        /// Consumed at runtime: each spawned civilian takes a random entry and removes it, so the
        /// list must hold at least civilianCount skins.
        /// </summary>
        [SerializeField] private List<AnimatorSpriteSwapSystem.AnimatorReskin> avialableCivlianSkins;
        [SerializeField] private Transform door;
        [SerializeField] private PolygonCollider2D houseCollider;
        private List<Civilian> civilians = new List<Civilian>();
        /// <summary>
        /// Reactive so that count changes drive the show and hide logic; an enemy is added on each
        /// entry event without a duplicate check, and each exit removes one occurrence.
        /// </summary>
        private ReactiveCollection<EnemyStateBehaviour> collidedEnemies = new ReactiveCollection<EnemyStateBehaviour>();
        /// <summary>
        /// Created in Start after map generation rather than serialized, so it is null until the
        /// first OnGenerated event.
        /// </summary>
        private CircleCollider2D collider;
        private Civilian.Pool civilianPool;
        private const string manSkinsName = "Man";
        private LocationManager locationManager;
        private DialogueController dialogueController;
        private CivilianDialogueManager civilianDialogueManager;
        private PlayersManager playersManager;
        private MapGraphManager mapGraphManager;

        /// <summary>
        /// Zenject calls this with the bound services; Start and GetCivilianSoundPack depend on
        /// these fields being set.
        /// </summary>
        [Inject]
        void Init(Civilian.Pool civilianPool,
            LocationManager locationManager,
            DialogueController dialogueController,
            CivilianDialogueManager civilianDialogueManager,
            PlayersManager playersManager,
            MapGraphManager mapGraphManager
        )
        {
            this.civilianPool = civilianPool;
            this.locationManager = locationManager;
            this.dialogueController = dialogueController;
            this.civilianDialogueManager = civilianDialogueManager;
            this.playersManager = playersManager;
            this.mapGraphManager = mapGraphManager;
        }

        private void Start()
        {
            // First() limits setup to the first generation event, so civilians are spawned once
            // even if the map regenerates.
            mapGraphManager.OnGenerated
                .First()
                .Subscribe(_ =>
                {
                    // The trigger is added only now, so enemy tracking starts after the civilians
                    // exist.
                    collider = gameObject.AddComponent<CircleCollider2D>();
                    collider.isTrigger = true;
                    collider.radius = triggerRadius;
                    // Initialised before any civilian receives it in InitDialogue below.
                    civilianDialogueManager.Init();
                    for (int i = 0; i < civilianCount; i++)
                    {
                        var civilianSkin = avialableCivlianSkins.GetRandomElement();
                        // Removing the picked skin keeps later iterations of this loop from
                        // picking the same entry.
                        avialableCivlianSkins.Remove(civilianSkin);
                         
                        var civilian = civilianPool.Spawn(
                            door.position, 
                            transform, 
                            door, 
                            houseCollider, 
                            civilianSkin, 
                            GetCivilianSoundPack(civilianSkin)
                            );
                        
                        civilian.InitDialogue(dialogueController, civilianDialogueManager, playersManager);
                        // Civilians start hidden; the count subscription below decides when they
                        // first appear.
                        civilian.Hide(true);
                        civilians.Add(civilian);
                    }

                    // Enter events from the trigger and from collisions are merged, and only
                    // objects carrying an EnemyStateBehaviour are tracked.
                    collider
                        .OnTriggerEnter2DAsObservable()
                        .Select(x => x.gameObject)
                        .Merge(collider
                            .OnCollisionEnter2DAsObservable()
                            .Select(x => x.gameObject)
                        )
                        .Where(x => x.GetComponent<EnemyStateBehaviour>() != null)
                        .Subscribe(x =>
                        {
                            var enemy = x.GetComponent<EnemyStateBehaviour>();
                            collidedEnemies.Add(enemy);
                        })
                        .AddTo(this);
                    collider
                        .OnTriggerExit2DAsObservable()
                        .Select(x => x.gameObject)
                        .Merge(collider
                            .OnCollisionExit2DAsObservable()
                            .Select(x => x.gameObject)
                        )
                        .Where(x => x.GetComponent<EnemyStateBehaviour>() != null)
                        .Subscribe(x =>
                        {
                            var enemy = x.GetComponent<EnemyStateBehaviour>();
                            // The Contains guard makes an exit from an untracked enemy a no-op.
                            if (collidedEnemies.Contains(enemy))
                            {
                                collidedEnemies.Remove(enemy);
                            }
                        })
                        .AddTo(this);

                    // ObserveCountChanged(false) emits no current value, so StartWith supplies one
                    // and the first decision is made even if no enemy ever enters. The branch
                    // reads the live Count when the delayed value arrives, not the delayed value
                    // itself. For example, an enemy that enters and leaves within a second
                    // triggers two delayed checks that both see zero and show the civilians.
                    collidedEnemies
                        .ObserveCountChanged(false)
                        .StartWith(collidedEnemies.Count)
                        .Delay(1.Seconds())
                        .Subscribe(_ =>
                        {
                            if (collidedEnemies.Count > 0)
                            {
                                HideCivilians();
                            }
                            else
                            {
                                ShowCivilians();
                            }
                        })
                        .AddTo(this);
                } ).AddTo(this);
           
        }

        public void ShowCivilians()
        {
            // Clearing retreat for every civilian is how they are shown.
            civilians.ForEach(x => x.SetRetreat(false));
        }

        public void HideCivilians()
        {
            civilians.ForEach(x => x.SetRetreat(true));
        }

        /// <summary>
        /// Runs in the editor and only fills an empty slot, taking the first PolygonCollider2D on
        /// this object or its children.
        /// </summary>
        private void OnValidate()
        {
            if (houseCollider != null)
            {
                return;
            }
            
            var col = GetComponentInChildren<PolygonCollider2D>();
            if (col)
            {
                houseCollider = col;
            }
        }

        /// <summary>
        /// Picks the three sound paths for a skin from the first run of digits in the skin's name
        /// and the current generation type. int.Parse throws if the name has no digits. For
        /// example, a name ending in 3 in a swamp gives the Swamp Civillian3 paths. A name holding
        /// 12 or 0 falls to the Civillian4 arm.
        /// </summary>
        SoundPack GetCivilianSoundPack(AnimatorSpriteSwapSystem.AnimatorReskin skin)
        {
            var number = int.Parse(Regex.Match(skin.name, @"\d+").Value);
            var locationName = locationManager.CurrentGenerationType;
            
            switch (locationName)
            {
                case "ForestGeneration":
                    return number switch
                    {
                        1 => new SoundPack("Actors/NPC/Civillian/Forest/Civillian1/Act",
                            "Actors/NPC/Civillian/Forest/Civillian1/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian1/Damage"),
                        2 => new SoundPack("Actors/NPC/Civillian/Forest/Civillian2/Act",
                            "Actors/NPC/Civillian/Forest/Civillian2/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian2/Damage"),
                        3 => new SoundPack("Actors/NPC/Civillian/Forest/Civillian3/Act",
                            "Actors/NPC/Civillian/Forest/Civillian3/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian3/Damage"),
                        _ => new SoundPack("Actors/NPC/Civillian/Forest/Civillian4/Act",
                            "Actors/NPC/Civillian/Forest/Civillian4/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian4/Damage")
                    };
                case "SwampGeneration":
                    return number switch
                    {
                        1 => new SoundPack("Actors/NPC/Civillian/Swamp/Civillian1/Act",
                            "Actors/NPC/Civillian/Swamp/Civillian1/SeeEnemy",
                            "Actors/NPC/Civillian/Swamp/Civillian1/Damage"),
                        2 => new SoundPack("Actors/NPC/Civillian/Swamp/Civillian2/Act",
                            "Actors/NPC/Civillian/Swamp/Civillian2/SeeEnemy",
                            "Actors/NPC/Civillian/Swamp/Civillian2/Damage"),
                        3 => new SoundPack("Actors/NPC/Civillian/Swamp/Civillian3/Act",
                            "Actors/NPC/Civillian/Swamp/Civillian3/SeeEnemy",
                            "Actors/NPC/Civillian/Swamp/Civillian3/Damage"),
                        _ => new SoundPack("Actors/NPC/Civillian/Swamp/Civillian4/Act",
                            "Actors/NPC/Civillian/Swamp/Civillian4/SeeEnemy",
                            "Actors/NPC/Civillian/Swamp/Civillian4/Damage")
                    };
                case "WastelandGeneration":
                    return number switch
                    {
                        1 => new SoundPack("Actors/NPC/Civillian/Wasteland/Civillian1/Act",
                            "Actors/NPC/Civillian/Wasteland/Civillian1/SeeEnemy",
                            "Actors/NPC/Civillian/Wasteland/Civillian1/Damage"),
                        2 => new SoundPack("Actors/NPC/Civillian/Wasteland/Civillian2/Act",
                            "Actors/NPC/Civillian/Wasteland/Civillian2/SeeEnemy",
                            "Actors/NPC/Civillian/Wasteland/Civillian2/Damage"),
                        3 => new SoundPack("Actors/NPC/Civillian/Wasteland/Civillian3/Act",
                            "Actors/NPC/Civillian/Wasteland/Civillian3/SeeEnemy",
                            "Actors/NPC/Civillian/Wasteland/Civillian3/Damage"),
                        _ => new SoundPack("Actors/NPC/Civillian/Wasteland/Civillian4/Act",
                            "Actors/NPC/Civillian/Wasteland/Civillian4/SeeEnemy",
                            "Actors/NPC/Civillian/Wasteland/Civillian4/Damage")
                    };
                // Any generation type not listed above uses the forest sound set.
                default:
                    return number switch
                    {
                        1 => new SoundPack("Actors/NPC/Civillian/Forest/Civillian1/Act",
                            "Actors/NPC/Civillian/Forest/Civillian1/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian1/Damage"),
                        2 => new SoundPack("Actors/NPC/Civillian/Forest/Civillian2/Act",
                            "Actors/NPC/Civillian/Forest/Civillian2/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian2/Damage"),
                        3 => new SoundPack("Actors/NPC/Civillian/Forest/Civillian3/Act",
                            "Actors/NPC/Civillian/Forest/Civillian3/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian3/Damage"),
                        _ => new SoundPack("Actors/NPC/Civillian/Forest/Civillian4/Act",
                            "Actors/NPC/Civillian/Forest/Civillian4/SeeEnemy",
                            "Actors/NPC/Civillian/Forest/Civillian4/Damage")
                    };
            }
        }
    }
}
