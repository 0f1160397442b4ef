/*
 * Lever-style reroll that runs the base reroll, then swaps its sprite to the used sprite, and
 * supplies its own lever sound path.
 */
using System;
using FMODUnity;
using InsaneScatterbrain;
using Models;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

public class CastleReroll : Reroll
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite spriteUsed;

    public override void Act(PlayerStateBehaviour actor)
    {
        base.Act(actor);

        spriteRenderer.sprite = spriteUsed;
    }

    public override string GetActSound()
    {
        return "Actors/NPC/WastelandGeneration/Viy/LeverSound";
    }
}
