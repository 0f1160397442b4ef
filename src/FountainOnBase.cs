/*
 * Restores a base fountain's used look at start and records its use on the acting player. Start
 * looks up the saved per-base record whose BaseID equals the current generation type and, if that
 * source was used, shows the used sprite, marks the actioned object used and stops the twinkle.
 * Act runs the inherited fountain behaviour first, then records the use on the actor's
 * PlayerStateBehaviour.
 */
using System.Linq;
using Architecture;
using Managers;
using Models.Memento;
using UnityEngine;
using Zenject;

public class FountainOnBase : Fountain
{
    [Inject] private GameManager gameManager;
    [Inject] private LocationManager locationManager;

    private ActionedObject actionedObject;
    private TwinklingSpriteEffect twinklingSpriteEffect;

    private void Start()
    {
        actionedObject = GetComponent<ActionedObject>();
        twinklingSpriteEffect = GetComponent<TwinklingSpriteEffect>();

        // With no loaded game data, the fountain keeps its default unused state.
        if (gameManager.GameData.Value != null)
        {
            var resettableBaseData = gameManager.GameData.Value.ResettableGameData.ResettableBaseDatas
                .FirstOrDefault(x => x.BaseID == locationManager.CurrentGenerationType);

            // FirstOrDefault gives null when no saved record matches this base, which also leaves
            // the fountain unused.
            if (resettableBaseData != null && resettableBaseData.SourceWasUsed)
            {
                spriteRenderer.sprite = usedSprite;
                actionedObject.SetUsed();
                twinklingSpriteEffect.enabled = false;
            }
        }
    }

    public override void Act(GameObject actor)
    {
        base.Act(actor);

        // Actors without a PlayerStateBehaviour still get the inherited effect but record nothing.
        if (!actor.TryGetComponent(out PlayerStateBehaviour playerStateBehaviour)) return;

        playerStateBehaviour.SetUsedSourceOnBase();
    }
}
