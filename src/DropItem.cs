/*
 * Spawns an artifact from artifactSettings through the injected factory and either places it at a
 * given point or launches it from the character toward a target. Each created item is first
 * parented to character, then gets one-shot reactions to its OnActedOrReplace: on a final boss it
 * opens exit and clears fogs one second later, and on the Yaga variant after the final boss kill
 * it opens yagaExit and clears yagaFogs at once. Start handles the Yaga case for players who
 * already hold LatexGloves.
 */
using System;
using System.Linq;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

public class DropItem : MonoBehaviour
{
    [SerializeField] private ArtifactSettings artifactSettings;
    [SerializeField] private Transform character;
    [SerializeField] private bool isFinalBoss;
    [SerializeField] private GameObject exit;
    [SerializeField] private GameObject[] fogs;
    [SerializeField] private float additionalForce = 1f;
    [SerializeField] private bool isYaga;
    [SerializeField] private GameObject yagaExit;
    [SerializeField] private GameObject[] yagaFogs;

    private ArtifactItem.Factory artifactFactory;
    private PlayersManager playersManager;
    private StoryDialoguesController storyDialogueController;
    private ArtifactItem item;

    [Inject]
    private void Init(ArtifactItem.Factory artifactFactory, PlayersManager playersManager, 
        StoryDialoguesController storyDialogueController)
    {
        this.artifactFactory = artifactFactory;
        this.playersManager = playersManager;
        this.storyDialogueController = storyDialogueController;
    }

    /// <summary>
    /// Does anything only for the Yaga variant after the final boss kill. Without a LatexGloves
    /// buff among the player's improvements, the Yaga exit is closed and its fogs shown; with one,
    /// an item already placed by CreateInPoint is destroyed. Only CreateInPoint stores its item in
    /// the field.
    /// </summary>
    private void Start()
    {
        if (!isYaga) return;
        if (!storyDialogueController.FinalBossWasKilled) return;
        if (isYaga)
        {
            if (!playersManager.Player.ArtifactManager.Improvements.Any(x => x.Buffs.Any(y => y is LatexGloves)))
            {
                yagaExit.gameObject.SetActive(false);
                yagaFogs.ForEach(x => x.SetActive(true));
            }
        }

        if (isYaga)
        {
            if (playersManager.Player.ArtifactManager.Improvements.Any(x => x.Buffs.Any(y => y is LatexGloves)))
            {
                if (item != null) Destroy(item.gameObject);
            }
        }
    }

    public void CreateInPoint(Transform position)
    {
        // The Yaga variant spawns nothing once the player holds LatexGloves.
        if (isYaga) if (playersManager.Player.ArtifactManager.Improvements.Any(x => x.Buffs.Any(y => y is LatexGloves))) return;
        item = CreateItem();
        // With worldPositionStays false the item keeps its local pose, so it moves from the
        // character to the given point.
        item.transform.SetParent(position, false);
        
        if (isYaga && storyDialogueController.FinalBossWasKilled)
        {
            // FirstOrDefault makes this a one-shot reaction, and AddTo ends the subscription when
            // this component is destroyed.
            item.OnActedOrReplace
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    yagaExit.gameObject.SetActive(true);
                    yagaFogs.ForEach(x => x.SetActive(false));
                })
                .AddTo(this);
        }
        
        if (!isFinalBoss) return;

        // The Delay opens the exit one second after the item is acted on or replaced.
        item.OnActedOrReplace
            .Delay(TimeSpan.FromSeconds(1))
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                exit.gameObject.SetActive(true);
                fogs.ForEach(x => x.gameObject.SetActive(false));
            })
            .AddTo(this);
    }

    public void DropToTransform(Transform position)
    {
        // Nothing is spawned for a null target, since ForceDropping needs its position.
        if (position == null) return;
        var item = CreateItem();
        ForceDropping(item.gameObject, position);
        
        if (isYaga && storyDialogueController.FinalBossWasKilled)
        {
            item.OnActedOrReplace
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    yagaExit.gameObject.SetActive(true);
                    yagaFogs.ForEach(x => x.SetActive(false));
                })
                .AddTo(this);
        }
        
        if (!isFinalBoss) return;

        item.OnActedOrReplace
            .Delay(TimeSpan.FromSeconds(1))
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                exit.gameObject.SetActive(true);
                fogs.ForEach(x => x.gameObject.SetActive(false));
            })
            .AddTo(this);
    }

    public void DropToPlayer()
    {
        var item = CreateItem();
        ForceDropping(item.gameObject, playersManager.Player.transform);

        if (isYaga && storyDialogueController.FinalBossWasKilled)
        {
            item.OnActedOrReplace
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    yagaExit.gameObject.SetActive(true);
                    yagaFogs.ForEach(x => x.SetActive(false));
                })
                .AddTo(this);
        }
        
        if (!isFinalBoss) return;

        item.OnActedOrReplace
            .Delay(TimeSpan.FromSeconds(1))
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                exit.gameObject.SetActive(true);
                fogs.ForEach(x => x.gameObject.SetActive(false));
            })
            .AddTo(this);
    }

    private ArtifactItem CreateItem()
    {
        var item = artifactFactory.Create(artifactSettings);
        item.transform.SetParent(character, false);
        return item;
    }

    /// <summary>
    /// Puts the item back at the character's origin and applies one impulse along the unit
    /// direction from character to target, scaled by 2.5 times additionalForce; with
    /// additionalForce 2 the impulse has magnitude 5. The item must carry a Rigidbody2D.
    /// </summary>
    private void ForceDropping(GameObject item, Transform transform)
    {
        item.transform.localPosition = Vector3.zero;
        item.GetComponent<Rigidbody2D>().AddForce((transform.position - character.position).normalized * 2.5f * additionalForce,
            ForceMode2D.Impulse);
    }
}
