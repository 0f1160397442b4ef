/*
 * Trigger zone that slows the player: entering adds a flat −0.3 sum modifier to the player's
 * speed, and leaving removes it. Colliders without a PlayerStateBehaviour are filtered out.
 */
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class SlowingPlayerArea : MonoBehaviour
    {
        #region Private

        private StateBehaviour lastStateBehavior;
        private float originalSpeed;
        private const float SlowingStackedValue = 0.3f;
        ModifiableValueData modifiableValueData;

        #endregion
        
        
        #region Top1

        private void Start()
        {
            // One modifier instance, tagged with this component's type, is reused for both the add
            // and the delete, so exit refers to the same object that enter added.
            modifiableValueData = new ModifiableValueData( GetType(), -SlowingStackedValue, ModifiableValueData.ModifierType.Sum );
            
            this.OnTriggerEnter2DAsObservable().Select( x => x.GetComponent<PlayerStateBehaviour>() ).
                Where( x => x != null ).Subscribe( x =>
                {
                    x.StatsManager.Speed.AddModifier( modifiableValueData);
                } ).AddTo( this );

            // AddTo disposes both subscriptions when this object is destroyed.
            this.OnTriggerExit2DAsObservable().Select( x => x.GetComponent<PlayerStateBehaviour>() )
                .Where( x => x != null ).Subscribe( x =>
                {
                    x.StatsManager.Speed.DeleteModifier( modifiableValueData);
                } ).AddTo( this );
        }

        #endregion
    }
}
