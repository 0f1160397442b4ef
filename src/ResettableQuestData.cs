/*
 * Serializable record pairing a type string with an ID string, with no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class ResettableQuestData
{
    public string Type;
    public string ID;
}
