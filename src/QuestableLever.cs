/*
 * A lever quest object: after the base use handling, it swaps to the used sprite and plays the
 * lever sound, and its seen sound is turned off.
 */
using Managers;
using UnityEngine;

public class QuestableLever : QuestableObject
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite spriteUsed;
    protected override bool isNeedSeenSound => false;

    public override void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        base.Use(playerStateBehaviour);

        spriteRenderer.sprite = spriteUsed;
        
        audioManager.Play(new Models.FmodAudioData("Actors/NPC/WastelandGeneration/Viy/LeverSound", transform));
    }
}
