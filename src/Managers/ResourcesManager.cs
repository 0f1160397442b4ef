/*
 * Loads the game's audio clips, prefabs, materials and settings assets from Addressables labels
 * inside the constructor and stores each group in a dictionary. Each load blocks on
 * WaitForCompletion, so constructing the manager stalls until every label has resolved. Most
 * groups are keyed by asset name, artifact settings by their Id and ultimates by their ToString
 * result. Per-entity audio is grouped first by entity type and then by clip name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Managers
{
    public class ResourcesManager
    {
        /// <summary>
        /// The outer key is a type from EntityTypes.EnemyTypes and the inner key is a clip name;
        /// only types listed there at construction get an entry.
        /// </summary>
        public Dictionary<Type, Dictionary<string, AudioClip>> EnemyAudio = new Dictionary<Type, Dictionary<string, AudioClip>>();
        public Dictionary<Type, Dictionary<string, AudioClip>> PlayerAudio = new Dictionary<Type, Dictionary<string, AudioClip>>();
        public Dictionary<string, AudioClip> UIAudio;
        public Dictionary<string, AudioClip> GeneralAudio;
        public Dictionary<string, GameObject> OldArtifacts;
        public Dictionary<string, ArtifactSettings> Artifacts;
        public Dictionary<string, WeaponUltimate> Ultimates;
        public Dictionary<string, GameObject> Effects;
        public Dictionary<string, Material> Materials;
        public Dictionary<string, Material> UIMaterials;
        public Dictionary<string, GameObject> Modifiers;
        public Dictionary<string, GameObject> StateModifiers;
        public Dictionary<string, GameObject> EffectModifiers;
        public Dictionary<string, GameObject> ArtifactsUI;
        public Dictionary<string, GameObject> MapEvents;
        public Dictionary<string, PlayerEquipment> Equipment;

        public ResourcesManager()
        {
            foreach (var type in EntityTypes.EnemyTypes)
            {
                // The label is built from Type.ToString, which gives the full type name, so a type
                // Enemies.Bat is loaded from the label enemies_Enemies.Bat. ToDictionary throws if
                // two clips under one label share a name.
                EnemyAudio[type] = Addressables.LoadAssetsAsync<AudioClip>("enemies_" + type).WaitForCompletion()
                    .ToDictionary(clip => clip.name);
            }

            foreach (var type in EntityTypes.PlayerTypes)
            {
                // Uses the same scheme as enemy audio, with the players_ prefix and the types from
                // EntityTypes.PlayerTypes.
                PlayerAudio[type] = Addressables.LoadAssetsAsync<AudioClip>("players_" + type).WaitForCompletion()
                    .ToDictionary(clip => clip.name);
            }

            UIAudio = Addressables.LoadAssetsAsync<AudioClip>("ui_audio").WaitForCompletion().ToDictionary(x => x.name);
            GeneralAudio = Addressables.LoadAssetsAsync<AudioClip>("general").WaitForCompletion().ToDictionary(x => x.name);
            Effects = Addressables.LoadAssetsAsync<GameObject>("effects").WaitForCompletion().ToDictionary(x => x.name);
            OldArtifacts = Addressables.LoadAssetsAsync<GameObject>("artifactsOld").WaitForCompletion().ToDictionary(x => x.name);
            // These are keyed by the settings' Id and not by asset name, so two settings assets
            // with the same Id make ToDictionary throw here.
            Artifacts = Addressables.LoadAssetsAsync<ArtifactSettings>("artifacts").WaitForCompletion().ToDictionary(x => x.Id);
            // The key is whatever WeaponUltimate.ToString returns, so lookups must build their key
            // the same way.
            Ultimates = Addressables.LoadAssetsAsync<WeaponUltimate>("ultimates").WaitForCompletion()
                .ToDictionary(x => x.ToString());
            Materials = Addressables.LoadAssetsAsync<Material>("materials").WaitForCompletion().ToDictionary(x => x.name);
            UIMaterials = Addressables.LoadAssetsAsync<Material>("ui_materials").WaitForCompletion().ToDictionary(x => x.name);
            // The modifier prefab groups below each come from their own label, and each is keyed
            // by prefab name.
            Modifiers = Addressables.LoadAssetsAsync<GameObject>("modifiers").WaitForCompletion().ToDictionary(x => x.name);
            StateModifiers = Addressables.LoadAssetsAsync<GameObject>("state_modifiers").WaitForCompletion()
                .ToDictionary(x => x.name);
            EffectModifiers = Addressables.LoadAssetsAsync<GameObject>("effect_modifiers").WaitForCompletion()
                .ToDictionary(x => x.name);
            // This dictionary is filled from the artifact_modifiers label.
            ArtifactsUI = Addressables.LoadAssetsAsync<GameObject>("artifact_modifiers").WaitForCompletion()
                .ToDictionary(x => x.name);
            MapEvents = Addressables.LoadAssetsAsync<GameObject>("map_events").WaitForCompletion().ToDictionary(x => x.name);
            Effects = Addressables.LoadAssetsAsync<GameObject>("effects").WaitForCompletion().ToDictionary(x => x.name);
            Equipment = Addressables.LoadAssetsAsync<PlayerEquipment>("equipment").WaitForCompletion().ToDictionary(x => x.name);
        }
    }
}
