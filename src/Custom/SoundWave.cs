/*
 * Animates an expanding ring on a shader material and damages the player once if the ring's edge
 * passes over them. PlayAt restarts the tween from the given world point. Every tween update runs
 * CheckCollisions, which compares distances in viewport space against the shader's current spread
 * and width.
 */
using DG.Tweening;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Custom
{
    public class SoundWave : MonoBehaviour
    {
        [SerializeField] private float animationDuration = 2;
        [SerializeField] private float spreadEndValue = 3;
        [SerializeField] private RawImage image;
        [SerializeField] private float damage = 30;

        [SerializeField] private float stunForce = 1;
        [SerializeField] private float stunDuration = 2;
            
            
        private PlayerStateBehaviour player;

        private bool isDamaged;

        private Sequence sequence;
        private static readonly int Spread = Shader.PropertyToID( "_Spread" );
        private static readonly int Width = Shader.PropertyToID( "_Width" );
        private static readonly int Center = Shader.PropertyToID( "_Center" );


        [Inject]
        private void Init( PlayersManager playersManager )
        {
            player = playersManager.Player;
        }


        private void Start()
        {
            image.material.SetFloat( Spread, 0 );
        }


        public void PlayAt( Vector2 tailPosition )
        {
            // Killing the previous sequence and clearing isDamaged lets a new wave start
            // mid-animation and hit again.
            sequence?.Kill();
            isDamaged = false;

            var center = Camera.main.WorldToViewportPoint( tailPosition );
            image.material.SetVector( Center, center );
            image.material.SetFloat( Spread, 0 );

            sequence = DOTween.Sequence().Append(
                image.material.DOFloat( spreadEndValue, Spread, animationDuration ).OnUpdate( CheckCollisions ) );
        }


        private void CheckCollisions()
        {
            // Dashing or jumping lets the player pass through the wave, and after one hit the rest
            // of the wave is ignored.
            if ( isDamaged || player.CurrentState.Value.GetType() == typeof( DashStatePlayer ) || player.CurrentState.Value.GetType() == typeof( JumpStatePlayer ) )
            {
                return;
            }

            var playerPos = Camera.main.WorldToViewportPoint( player.transform.position ).ToVector2();
            var width = image.material.GetFloat( Width );
            var spread = image.material.GetFloat( Spread );
            Vector2 center = image.material.GetVector( Center );
            var distance = (playerPos - center).magnitude;
            // The hit band is the ring between spread−width and spread: with spread 1.5 and width
            // 0.2, distances strictly between 1.3 and 1.5 hit.
            if ( distance < spread && distance > spread- width )
            {
                isDamaged = true;
                // isDamaged is set before the damage is dealt, and the stun follows only if the
                // damage result reports IsDamaged.
                if ( player.DealDamage( new DamageData( damage, 0, 0, Color.red, player.transform.position ) )
                    .IsDamaged )
                {
                    player.GetBehaviorManager()?.Stun( transform, stunForce, stunDuration, stunRange:20 );
                }
            }
        }
    }
}
