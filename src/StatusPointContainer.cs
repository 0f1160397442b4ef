/*
 * A component whose only method, Start, is empty.
 */
using UnityEngine;

public class StatusPointContainer : MonoBehaviour
{
    void Start()
    {
        
    }
}
