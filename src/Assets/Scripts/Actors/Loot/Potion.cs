using Models;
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
        artifact.Dispose();
        artifact = artifactFactory.CreatePotion(artifactSettings);
    }
}
