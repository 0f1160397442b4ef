/*
 * Declares a MonoBehaviour component type that adds no members.
 */
using UnityEngine;

public class FPSDisplay: MonoBehaviour
{}
