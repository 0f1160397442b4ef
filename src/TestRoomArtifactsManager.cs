/*
 * Spawns one ArtifactItem child per configured ArtifactSettings in a grid that fills each column
 * with rows items before moving right.
 */
using System.Collections.Generic;
using Models;
using UnityEngine;
using Zenject;

public class TestRoomArtifactsManager : MonoBehaviour
{
    [SerializeField]
    private List<ArtifactSettings> artifactsSettings;
    
    [SerializeField]
    private ArtifactItem item;

    [SerializeField]
    private int rows = 3;
    
    public void CreateArtifacts()
    {
        var x = 0;
        var y = 0;
        
        foreach (var settings in artifactsSettings)
        {
            var artifact = Instantiate(item, new Vector3(x, y), Quaternion.identity, transform);
            artifact.SetSettings(settings);
            
            y++;
            
            // With rows = 3, items land at (0,0), (0,1), (0,2), (1,0) and so on; a rows value of
            // zero or less never wraps, so everything stays in column 0.
            if (y == rows)
            {
                y = 0;
                x++;
            }
        }
    }
}
