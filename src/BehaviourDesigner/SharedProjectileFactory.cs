/*
 * Shares a ProjectileFactory between tree tasks. Assigning a bare factory implicitly creates a new
 * wrapper holding it.
 */
using BehaviorDesigner.Runtime;
using ScrObj.Factories;
using UnityEngine;

namespace BehaviourDesigner
{
    public class SharedProjectileFactory : SharedVariable<ProjectileFactory>
    {
        public static implicit operator SharedProjectileFactory(ProjectileFactory value)
        {
            return new SharedProjectileFactory { Value = value };
        }
    }
}
