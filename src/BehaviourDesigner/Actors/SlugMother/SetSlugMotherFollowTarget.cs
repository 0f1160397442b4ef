/*
 * When the task starts, it picks one spawn point at random and makes it the slug mother's follow
 * target.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviourDesigner.Actors.SlugMother
{
    [TaskCategory("_Actors/Slug Mother")]
    public class SetSlugMotherFollowTarget : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private global::SlugMother slugMother;
         
        public override void OnStart()
        {
            var spawnPoints = slugMother.SpawnPoints;
            // The integer Range excludes its upper bound, so any index from 0 to Length-1 can be
            // chosen.
            slugMother.FollowTarget = spawnPoints[Random.Range(0, spawnPoints.Length)];
            base.OnStart();
        }
    }
}
