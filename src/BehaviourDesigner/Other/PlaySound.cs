/*
 * Plays an FMOD event given by soundPath through the audio manager on every update, attached to a
 * chosen transform. The manager is resolved once in OnAwake, so the container must be set by then.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using Models;
using UnityEngine;

namespace BehaviourDesigner.Other
{
    [TaskCategory("_Other")]
    public class PlaySound : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] [Header("Смотри KeyStorages.Audio")]
        private string soundPath;

        [SerializeField] private SharedContainer container;
        /// <summary>
        /// This serialized field hides the task's own transform, so the sound attaches to whatever
        /// is assigned here.
        /// </summary>
        [SerializeField] private UnityEngine.Transform transform;

        private AudioManagerFmod audioManagerFmod;

        public override void OnAwake()
        {
            audioManagerFmod = container.Value.Resolve<AudioManagerFmod>();
            base.OnAwake();
        }

        public override TaskStatus OnUpdate()
        {
            audioManagerFmod.Play(new FmodAudioData(path: soundPath, attachTo: transform));
            return base.OnUpdate();
        }
    }
}
