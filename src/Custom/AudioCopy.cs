/*
 * Pooled audio player. It copies volume, pitch and mixer group from an AudioShot's source and
 * plays a clip once. It follows a parent transform each frame and returns itself to its pool once
 * the clip's length has passed.
 */
using System;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class AudioCopy : MonoBehaviour, IPoolable<AudioCopy.AudioCopyData>, IDisposable
    {
        [SerializeField] private AudioSource audioSource;
        
        private Transform parent;
        private IDisposable disposable;
        private Pool pool;
        private float startedTime;
        private float duration;
        
        [Inject]
        private void Init(Pool pool)
        {
            this.pool = pool;
        }

        public void Update()
        {
            // Unity's == treats a destroyed parent as null, while the object cast still sees the
            // reference. So a copy whose parent was destroyed still despawns on time, but one
            // already cleared by OnDespawned does nothing.
            if (parent == null)
            {
                if ((object)parent != null && Time.time >= startedTime + duration)
                {
                    pool.Despawn(this);
                }
                return;
            }
            transform.position = parent.position;
            if (Time.time >= startedTime + duration)
            {
                pool.Despawn(this);
            }
        }

        public void OnDespawned()
        {
            parent = null;
        }

        public void OnSpawned(AudioCopyData audioData)
        {
            parent = audioData.Parent;
            transform.position = parent.position;
            audioSource.clip = audioData.AudioClip;

            audioSource.volume = audioData.AudioShot.audioSource.volume;
            audioSource.pitch = audioData.AudioShot.audioSource.pitch;
            audioSource.outputAudioMixerGroup = audioData.AudioShot.audioSource.outputAudioMixerGroup;

            gameObject.name = audioData.AudioClip.name + " : " + parent.name;
            audioSource.PlayOneShot(audioData.AudioClip);

            // Despawn is due one clip length after now. A 2.5 second clip started at time 10 goes
            // back to the pool at 12.5 or later.
            duration = audioData.AudioClip.length;
            startedTime = Time.time;
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }

        public struct AudioCopyData
        {
            public AudioClip AudioClip;
            public Transform Parent;
            public AudioShot AudioShot;

            public AudioCopyData(AudioClip audioClip, AudioShot audioShot, Transform parent)
            {
                AudioClip = audioClip;
                AudioShot = audioShot;
                Parent = parent;
            }
        }
        
        public class Pool : MyMonoPool<AudioCopyData, AudioCopy>
        {
        }
    }
}
