/*
 * A wave asset that lists allowed enemy types, a difficulty number and timed enemy entries. Each
 * entry names an EnemyStateBehaviour subtype, a position and a time, and Configure has an empty
 * body.
 */
using System.Collections.Generic;
using TypeReferences;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "Waves/Wave")]
public class Wave : ScriptableObject
{
    [System.Serializable]
    public class Enemy
    {
        [Inherits(typeof(EnemyStateBehaviour))]
        [SerializeField] public TypeReference TypeRef;
        [SerializeField] public Vector3 Position;
        [SerializeField] public float Time;

    }
    [SerializeField] public int difficult;
    [Inherits(typeof(EnemyStateBehaviour))]
    [SerializeField] public TypeReference[] enemType;
    [SerializeField] public List<Enemy> Enemies;

    public void Configure()
    {

    }
}
