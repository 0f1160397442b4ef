/*
 * Groups waves into a day. Configure swaps each Wave asset for an Instantiate copy before
 * configuring it, so the shared assets are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "Waves/WaveDay")]
public class WaveDay : ScriptableObject
{
    [SerializeField] public List<Wave> Waves;

    public void Configure()
    {
        Waves = Waves.Select(Instantiate).ToList();
        Waves.ForEach(x => x.Configure());
    }
}
