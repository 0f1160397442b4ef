/*
 * Turns an artifact resource id into an artifact and adds it to the given ArtifactManager.
 */
using UnityEngine;

namespace Hub
{
    public class HubItemManager
    {
        Artifact.Factory factory;
    
        public HubItemManager(Artifact.Factory factory)
        {
            this.factory = factory;
        }
    
        public void Load(string resourceId, PlayerStateBehaviour player, ArtifactManager artifactManager, Managers.ResourcesManager resourceManager)
        {
            // Returns without creating anything for a hub player or a null id.
            if(player.IsHub)
                return;

            if (resourceId == null)
                return;

            var resource = resourceManager.Artifacts[resourceId];
        
            var artifact = factory.Create(resource);
            
            artifactManager.Add(artifact);
        }
    }
}
