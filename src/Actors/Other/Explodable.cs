/*
 * Resolves a projectile factory from the container by the serialized type. Awake precomputes
 * projectileCount evenly spaced directions, and Explode spawns one projectile per direction.
 */
using System.Collections.Generic;
using Managers;
using Projectiles;
using TypeReferences;
using UnityEngine;
using Zenject;

namespace Actors.Other
{
    public class Explodable : MonoBehaviour
    {
        [SerializeField, Inherits(typeof(IFactory<Vector2, Projectile>))] TypeReference projectileType;
        [SerializeField] int projectileCount;
        [SerializeField] float projectileLifeTime;
        [SerializeField] Sprite[] randomSprites;
        
        IFactory<Vector2, Projectile> projectileFactory;
        
        readonly List<Vector3> moveVectors = new List<Vector3>();
        const int maxAngle = 360;
        const float farnessModifier = 0.3f;
        AudioManagerFmod audioManager;

        [Inject]
        void Init(DiContainer container, AudioManagerFmod audioManager)
        {
            this.audioManager = audioManager;
            projectileFactory = (IFactory<Vector2, Projectile>) container.Resolve(projectileType.Type);
        }
        
        void Awake()
        {
            // This is integer division, and projectileCount must be between 1 and 360. With 8 the
            // step is 45, and angles 45 to 360 give eight vectors. With 7 the step is 51, and
            // angles 51 to 357 give seven.
            var stepAngle = maxAngle / projectileCount;

            for (int i = stepAngle; i <= maxAngle; i += stepAngle)
            {
                var angleInRad = i * Mathf.Deg2Rad;
            
                // An angle of 360 maps to straight down (0,-1), and 90 maps to right (1,0).
                var moveVector = new Vector3(Mathf.Sin(angleInRad), -Mathf.Cos(angleInRad));
                
                moveVectors.Add(moveVector);
            }
        }

        public void Explode()
        {
            audioManager.Play(new Models.FmodAudioData("SFX/Explode", transform));
            foreach (var moveVector in moveVectors) 
            {
                // Each projectile starts 0.3 units out along its own direction.
                var projectile = projectileFactory.Create(transform.position + moveVector * farnessModifier);
                projectile.SetDirection(moveVector, projectileLifeTime, gameObject);
                
                if (randomSprites.Length > 0)
                {
                    projectile.Gfx.sprite = randomSprites.GetRandomElement();
                }
            }
        }
    }
}
