/*
 * A secondary equipment asset, since IsPrimary is false, that carries a base defence and a
 * per-level defence increment defaulting to 0.5.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Shield0", menuName = "PlayerEquipments/Shield")]
public class Shield : PlayerEquipment
{
    [SerializeField] protected float defence;
    [SerializeField] protected float defenceValuePerLevel = 0.5f;

    public float Defence => defence;
    public float DefenceValuePerLevel => defenceValuePerLevel;
    public override bool IsPrimary => false;
}
