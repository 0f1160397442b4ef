using TypeReferences;
using UnityEngine;

// The blessings a blessing character offers to choose from.
[CreateAssetMenu(fileName = "NewBlessingSettings", menuName = "Blessings/Offer")]
public class BlessingSettingsAsset : ScriptableObject
{
    /// <summary>
    /// Empty by default rather than null.
    /// </summary>
    public TypeReference[] Blessing = new TypeReference[0];
}
