/*
 * Rotates the object about Z by one randomly chosen entry of angles, once on Start.
 */
using UnityEngine;

namespace Custom
{
    public class RandomRotation : MonoBehaviour
    {
        
        [SerializeField] private float[] angles;

        private void Start()
        {
            transform.Rotate( Vector3.forward, angles[ Random.Range( 0, angles.Length ) ] );
        }

    }
}
