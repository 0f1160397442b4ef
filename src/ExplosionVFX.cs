/*
 * Pooled explosion effect: OnSpawned moves it to a position, picks one of three particle systems
 * by type, scales that system and plays it. The nested pool overrides LifeTime with two seconds.
 */
using System;
using Custom;
using Models;
using UnityEngine;
using Zenject;

public class ExplosionVFX : MonoBehaviour, IPoolable<ExplosionVFX.Type, Vector3, float>
{
    public enum Type
    {
        SpiritGuardian,
        BatteringRam,
        MagicPowder
    }

    [SerializeField] private ParticleSystem spiritGuardianExplosion;
    [SerializeField] private ParticleSystem batteringRamExplosion;
    [SerializeField] private ParticleSystem magicPowderExplosion;
    private ParticleSystem current;
    
    public void OnDespawned()
    {
        transform.position = Vector3.zero;
    }

    public void OnSpawned(Type type, Vector3 position, float radius)
    {
        transform.position = position;
        switch (type)
        {
            case Type.SpiritGuardian:
                current = spiritGuardianExplosion;
                break;
            case Type.MagicPowder:
                current = magicPowderExplosion;
                break;
            // Any value other than SpiritGuardian or MagicPowder, BatteringRam included, ends up
            // here.
            default:
                current = batteringRamExplosion;
                break;
        }

        var diameter = radius;
        
        // The argument is used unchanged as x and y scale with z at zero, so an argument of 3
        // gives a localScale of (3, 3, 0).
        Vector3 scale = new Vector3(diameter, diameter, 0);
        current.transform.localScale = scale;
        current.Play();
    }
    
    public class Pool : MyMonoPool<Type, Vector3, float, ExplosionVFX>
    {
        public override float LifeTime => 2f;
    }
}
