using Buffs;
using Models;
using UnityEngine;
using Zenject;

// A potion lying on the ground: an item whose artifact is an ArtifactPotion (its buffs act once drunk).
public class Potion : ArtifactItem
{
    public new class Factory : PlaceholderFactory<Potion>
    {
    }

    public override void CreateArtifact(ArtifactSettings artifactSettings)
    {
        base.CreateArtifact(artifactSettings);
        // The base creates a plain artifact first, which is disposed and replaced by the potion
        // kind.
        artifact.Dispose();
        artifact = artifactFactory.CreatePotion(artifactSettings);
    }

    /// <summary>Drinking: the potion's artifact is taken, then its buffs' one-time effects act (heal, the potion's text).</summary>
    public override void Act(GameObject actor)
    {
        var player = actor.GetComponent<PlayerStateBehaviour>();
        // Only a player can drink, so any other actor leaves the potion untouched.
        if (player == null)
            return;

        base.Act(actor);

        // Buffs of any other type get no one-time effect here.
        foreach (var buff in artifact.Buffs)
        {
            if (buff is RandomChangeValueBuff random)
                random.ApplyEffect(player);
            else if (buff is PositiveChangeValueBuff positive)
                positive.ApplyEffect(player);
        }
    }
}
