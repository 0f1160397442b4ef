using System.Collections.Generic;
using Buffs;
using Custom;
using Models.Memento;

// An artifact the player carries: a set of buffs taken from one artifact asset.
public interface IArtifact : IImprovement<ArtifactData>
{
    List<IBuff> Buffs { get; }
    string ResourceId { get; }
    /// <summary>
    /// ArtifactData the artifact is saved and restored from.
    /// </summary>
    ArtifactData SavableData { get; }

    void Apply(PlayerStateBehaviour player);
    void Cancel();
    void Dispose();
}
