/*
 * Quest object that destroys its GameObject after the base use logic runs.
 */
using UnityEngine;

public class QuestableKey : QuestableObject
{
    protected override bool isNeedSeenSound => false;

    public override void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        base.Use(playerStateBehaviour);
        
        Destroy(gameObject);
    }
}
