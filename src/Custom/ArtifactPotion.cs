/*
 * Wraps a group of buffs as one artifact. Applying it applies each buff to a player, and
 * cancelling it cancels each buff. The nested factory builds instances through the Zenject
 * container from saved artifact data.
 */
using System;
using System.Collections.Generic;
using Buffs;
using Factories;
using Managers;
using Models.Memento;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class ArtifactPotion : Artifact
    {
        public ArtifactPotion(ArtifactSettings settings, ArtifactData data, BuffFactory buffFactory) : base(settings, data,
            buffFactory)
        {
            // Stores the runtime type's full name, such as Custom.ArtifactPotion, in the data, so
            // the data records which artifact class built it.
            data.Type = GetType().ToString();
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            this.player = player;
            Buffs.ForEach(buff => buff.Apply(player));
        }

        public override void Cancel()
        {
            Buffs.ForEach(buff => { buff.Cancel(); });
        }

        public class Factory : PlaceholderFactory<IEnumerable<Buff<BuffSettings, BuffData>>, Rarity, bool, string, ArtifactPotion>
        {
            private BuffFactory buffFactory;
            private ResourcesManager resourcesManager;
            private DiContainer container;

            public Factory(BuffFactory buffFactory, ResourcesManager resourcesManager, DiContainer container)
            {
                this.buffFactory = buffFactory;
                this.resourcesManager = resourcesManager;
                this.container = container;
            }

            public ArtifactPotion Create(ArtifactData artifactData)
            {
                // The container fills the constructor from these extra arguments plus its own
                // bindings. Each call gets a new, empty ArtifactSettings.
                return container.Instantiate<ArtifactPotion>(new object[]
                {
                    new ArtifactSettings(), artifactData, buffFactory
                });
            }
        }
    }
}
