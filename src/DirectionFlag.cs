/*
 * Serializable value pair of a direction vector and a trigger flag, which is false unless the
 * constructor is given otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public struct DirectionFlag
{
    public Vector2 direction;
    public bool isTriggered;

    public DirectionFlag(Vector2 movementDirection, bool isTriggered = false)
    {
        direction = movementDirection;
        this.isTriggered = isTriggered;
    }
}
