using System.Linq;
using Communicate;
using UnityEngine;

/// <summary>
/// Deals its damage once to every damagable of the attacked layers within its radius (an explosion, a landing).
/// The actor it belongs to, if any, is the damage's owner and is not hit.
/// </summary>
public class OverlapDamager : MonoBehaviour
{
    [SerializeField] private float overlapRadius = 1f;
    [SerializeField] private float damage = 20f;
    [SerializeField] private string[] attackLayers = { "Player" };
    [SerializeField] private StateReactionType stateReactionType = StateReactionType.Default;

    public float OverlapRadius => overlapRadius;

    public void Damage()
    {
        // The owner is looked up on every call and excluded by reference.
        var owner = GetComponentInParent<ICommunicate>();
        Vector2 position = transform.position;

        var targets = Physics2D.OverlapCircleAll(position, overlapRadius, LayerMask.GetMask(attackLayers))
            .Select(x => x.GetComponentInParent<IDamagable>())
            .Where(x => x != null && x.IsDamagable && !ReferenceEquals(x, owner))
            .Distinct()
            .ToList();

        foreach (var target in targets)
        {
            // Points from the blast centre to the target. A target exactly at the centre gets a
            // zero direction after normalizing.
            Vector2 direction = (Vector2)target.GameObject.transform.position - position;
            target.DealDamage(new DamageData(damage, 0, 0, ColorStorage.Effects.White, position, true, target, owner,
                stateReactionType, direction.normalized, true, this, Models.DamageSource.None));
        }
    }
}
