/*
 * Makes a chest that responds when a player acts on it. It plays an open sound, swaps to the used
 * sprite and drops one random reward (a potion, an artifact or a rune) pushed away from the
 * player. It then strips the outline material, removes its entry from the map graph's chest list
 * and turns off twinkling. The player's state is kept in a field during Act because the potion and
 * artifact helpers read the player's chances from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Effects;
using Effects.Base;
using Managers;
using Models;
using Modifiers.Runes;
using TypeReferences;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class ChestLoot : MonoBehaviour, IActionable
    {
        [SerializeField] private RuneView runeViewPrefab;
        [SerializeField] [Inherits(typeof(ExtendableEffect))]
        private List<TypeReference> avialableEffects = new List<TypeReference>();
        [SerializeField] private Sprite usedSprite;
        
        private SpriteRenderer spriteRenderer;
        private TriggeredObject triggeredObject;
        private ArtifactItem.Factory artifactFactory;
        private Potion.Factory potionFactory;
        private RuneView.Factory runeFactory;
        private PositivePotion.Factory positivePotionFactory;
        private AudioManagerFmod audioManager;
        private ScrObj.ModifiersSlotsSettings settings;
        private PlayerStateBehaviour stateBehavior;
        [InjectOptional] private MapGraphManager mapGraphManager;
        private IInstantiator instantiator;

        private int distance = 2;

        [Inject]
        private void Init(ArtifactItem.Factory artifactFactory, Potion.Factory potionFactory,
            RuneView.Factory runeFactory, PositivePotion.Factory positivePotionFactory, 
            IInstantiator instantiator, AudioManagerFmod audioManager )
        {
            this.runeFactory = runeFactory;
            this.audioManager = audioManager;
            this.artifactFactory = artifactFactory;
            this.potionFactory = potionFactory;
            this.positivePotionFactory = positivePotionFactory;
            this.instantiator = instantiator;
        }

        private void Start()
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            triggeredObject = GetComponent<TriggeredObject>();
        }

        public void Act(GameObject player)
        {
            audioManager.Play(new FmodAudioData("SFX/ChestOpen/ChestOpen", transform, null, 0, true, true));

            stateBehavior = player.GetComponent<PlayerStateBehaviour>();
            
            // Without a PlayerStateBehaviour, no item is made and the sprite stays as it is. The
            // sound, material, map and twinkle steps below still run.
            if (stateBehavior)
            {
                stateBehavior.TouchedUsableObject = null;

                spriteRenderer.sprite = usedSprite;

                GameObject itemGameObject;
                // The integer Range excludes its upper bound, so 0, 1 and 2 are equally likely and
                // the default case never comes up.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        itemGameObject = CreatePotion();
                        break;
                    case 1:
                        itemGameObject = CreateItem();
                        break;
                    case 2:
                        itemGameObject = CreateRune();
                        break;
                    default:
                        itemGameObject = null;
                        break;
                }

                ForceDropping(itemGameObject, player);
            }

            // Keeps every material whose name lacks OutlineMaterial, which removes the outline
            // once the chest is used.
            spriteRenderer.materials = spriteRenderer.materials.Where(x => !x.name.Contains("OutlineMaterial")).ToArray();

            if (mapGraphManager != null && transform.parent != null)
            {
                foreach (var vector2 in mapGraphManager.Chests)
                {
                    // The parent's position is rounded to whole cells before comparing. An entry
                    // closer than 2 units counts as this chest, and the loop stops at the first
                    // match, so at most one entry is removed.
                    if (Vector2.Distance(vector2, Vector2Int.RoundToInt(transform.parent.position)) < distance)
                    {
                        mapGraphManager.Chests.Remove(vector2);
                        break;
                    }
                }
            }
            
            var effect = GetComponent<TwinklingSpriteEffect>();
            if (effect)
            {
                effect.enabled = false;
            }
        }

        private GameObject CreateRune()
        {
            var rune = runeFactory.Create().gameObject;
            rune.transform.SetParent(transform, false);
            return rune.gameObject;
        }

        private GameObject CreateItem()
        {
            var itemGameObject = artifactFactory.Create();
            itemGameObject.transform.SetParent(transform, false);

            // Range(0, 100) yields 0 to 99, so a DoubleArtifactChence of 25 gives a second
            // artifact on 25 of 100 rolls.
            if (UnityEngine.Random.Range(0, 100) < stateBehavior.BlessingsManager.DoubleArtifactChence.Value)
            {
                var itemGameObject1 = artifactFactory.Create();
                itemGameObject1.transform.SetParent(transform, false);
                // The extra artifact is pushed away from the first one, not from the player.
                ForceDropping(itemGameObject1.gameObject, itemGameObject.gameObject);
            }
            return itemGameObject.gameObject;
        }

        private GameObject CreatePotion()
        {
            ArtifactItem itemGameObject;
            // Range(1, 101) yields 1 to 100 and the test is <=. A KnownPotionChence of 30
            // therefore picks the positive-potion factory on 30 of 100 rolls.
            if (UnityEngine.Random.Range(1, 101) <= stateBehavior.StatsManagerPlayer.KnownPotionChence.Value)
            {
                itemGameObject = positivePotionFactory.Create();
            }
            else
            {
                itemGameObject = potionFactory.Create();
            }

            itemGameObject.transform.SetParent(transform, false);
            itemGameObject.SetDescription();
            return itemGameObject.gameObject;
        }

        private void ForceDropping(GameObject item, GameObject player)
        {
            // The item is reset to the chest's origin, then given an impulse of 2.5 along the
            // direction from the second object toward the chest.
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<Rigidbody2D>()
                .AddForce(((transform.position - player.transform.position).normalized * 2.5f),
                    ForceMode2D.Impulse);
        }
    }
}
