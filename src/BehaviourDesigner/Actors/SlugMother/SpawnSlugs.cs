/*
 * On half of its starts, and only while the slug mother has a target, clones the slug prefab
 * beside this object and sends it into its coming state. The factory is resolved once in OnAwake
 * from the shared container.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Factories;
using UnityEngine;

namespace BehaviourDesigner.Actors.SlugMother
{
    [TaskCategory("_Actors/Slug Mother")]
    public class SpawnSlugs : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SharedContainer container;
        
        [SerializeField] private global::SlugMother slugMother;
        [SerializeField] private EnemyStateBehaviour slug;
        
        private GameObjectFactory gameObjectFactory;

        public override void OnAwake()
        {
            gameObjectFactory = container.Value.Resolve<GameObjectFactory>();
            
            base.OnAwake();
        }

        public override void OnStart()
        {
            // Integer Random.Range(0, 2) yields 0 or 1, which makes a 50/50 roll.
            if (Random.Range(0, 2) == 0 && slugMother.Target.Value)
            {
                var newSlug = gameObjectFactory.Create(slug.gameObject, transform.parent, transform.position)
                    .GetComponent<Slug>();
                // The start direction points from the target toward the spawn point, scaled to
                // length 8.
                newSlug.SetStartDirection((Vector3)((transform.position.ToVector2() - slugMother.Target.Value.position.ToVector2()).normalized * 8));
                // States are configured before the clone is switched into ComingState.
                newSlug.ConfigureStates();
                newSlug.StateMachine.SetState(newSlug.ComingState);
            }
            
            base.OnStart();
        }
    }
}
