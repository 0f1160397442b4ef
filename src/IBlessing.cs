using Blessings;
using Custom;
using UnityEngine;

// A blessing the player can choose and keep for the run.
public interface IBlessing : IImprovement<BlessingData>
{
    BlessingData SavableData { get; }

    /// <summary>
    /// Text, name and icon shown for the blessing.
    /// </summary>
    string GetDescription();
    string GetBlessingName();
    Sprite GetIcon();
    BlessingData GetBlessingData();

    void SetPlayer(PlayerStateBehaviour player);
    void Apply(PlayerStateBehaviour player);
    void Cancel();
    void Dispose();
}
