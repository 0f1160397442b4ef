// Names of the artifact prefabs loaded under the "artifactsOld" label (ResourcesManager.OldArtifacts).
public enum ArtifactKeyStorage
{
    /// <summary>
    /// The member name is the prefab name itself; keep the two identical.
    /// </summary>
    FireTotem_Action,
}
