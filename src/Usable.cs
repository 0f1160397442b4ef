using UnityEngine;

// An object on the map the player can touch and use (PlayerStateBehaviour.TouchedUsableObject).
public abstract class Usable : MonoBehaviour
{
}
