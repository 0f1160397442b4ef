/*
 * Base for NPC sound components. It builds a child trigger box that subclasses watch for the
 * player, and turns that box off while enemies are around. It also holds one FMOD event instance,
 * which is paused and resumed with the component and can be stopped and released through
 * StopSound.
 */
using System;
using Custom;
using FMOD.Studio;
using Models;
using UniRx;
using UnityEngine;

namespace Audio
{
    public class NpcSounds : MonoBehaviour
    {
        protected readonly string seenTriggerName = "TriggerForSeenSound";
        protected readonly Vector2Int seenTriggerSize = new Vector2Int(8, 3);
        protected HideWhenEnemiesAround hideWhenEnemiesAround;
        protected BoxCollider2D seenCollider;

        protected EventInstance eventInstance;

        protected void Awake()
        {
            // Passing false for worldPositionStays keeps the child at this object's local origin,
            // so the 8 by 3 box is centred on the NPC.
            var sc = new GameObject(seenTriggerName);
            sc.transform.SetParent(transform, false);
            seenCollider = sc.gameObject.AddComponent<BoxCollider2D>();
            seenCollider.size = seenTriggerSize;
            seenCollider.isTrigger = true;
            hideWhenEnemiesAround = FindObjectOfType<HideWhenEnemiesAround>();

            if (hideWhenEnemiesAround == null) return;
            // On each count change, one second later, the trigger is enabled only if no enemies
            // remain; without a HideWhenEnemiesAround in the scene it simply stays enabled.
            hideWhenEnemiesAround.collidedEnemies.ObserveCountChanged(false)
                .Delay(TimeSpan.FromSeconds(1))
                .Subscribe(_ => seenCollider.enabled = hideWhenEnemiesAround.collidedEnemies.Count <= 0)
                .AddTo(this);
        }

        public void StopSound()
        {
            eventInstance.stop(STOP_MODE.ALLOWFADEOUT);
            eventInstance.release();
        }

        private void OnEnable()
        {
            eventInstance.setPaused(false);
        }

        private void OnDisable()
        {
            eventInstance.setPaused(true);
        }
    }
}
