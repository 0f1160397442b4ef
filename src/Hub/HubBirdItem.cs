/*
 * Shared state that HubBird fills in when a dropped artifact is acted on.
 */
using UniRx;
using UnityEngine;
using Zenject;

namespace Hub
{
    public class HubBirdItem
    {
        public string ResourceId;

        public bool IsGiving { get; private set; }

        public void SetGiving(bool value)
        {
            IsGiving = value;
        }
    }
}
