/*
 * Creates perk objects through the Zenject container, either from saved PerkData or from a Type
 * whose storage defaults get a level, equipment id and id written onto them. Settings always come
 * from PerkStorage. Both public overloads catch any exception, log it with the perk type and
 * return null.
 */
using Zenject;
using System;
using Storages;
using UnityEngine;
using Perks;

namespace Factories
{
    public class PerkFactory
    {
        private DiContainer container;
        private PerkStorage perkStorage;
        
        public PerkFactory(DiContainer container, PerkStorage perkStorage)
        {
            this.container = container;
            this.perkStorage = perkStorage;
        }
        
        /// <summary>
        /// Generic path: constructs TPerk with the level as its only extra argument, then binds
        /// that instance as IDisposable in the container.
        /// </summary>
        private Perk<PerkSettings, PerkData> CreatePerk<TPerk>(int level) where TPerk : Perk<PerkSettings, PerkData>
	    {
            TPerk perk = container.Instantiate<TPerk>( new object[] {level } );

            container.Bind<IDisposable>().To<TPerk>().FromInstance(perk);
            
            return perk;
	    }

        public IPerk Create(PerkData perkData)
        {
            try
            {
                PerkSettings settings = perkStorage.GetSettings(perkData.Type);
                
                // The saved PerkData object is handed to the perk as it is.
                return (IPerk)container.Instantiate(Type.GetType(perkData.Type), new object[] { settings, perkData });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create perk from type: " + perkData.Type);
                Debug.LogException(e);
                return null;
            }
        }
        
        public IPerk Create(Type type, string equipmentId, int level = 1, string id = null)
        {
            try
            {
                PerkSettings settings = perkStorage.GetSettings(type);
                PerkData data = perkStorage.GetData(type);
                // These values are written onto the object GetData returns before it goes to the
                // perk.
                data.Level = level;
                data.EquipmentId = equipmentId;
                // With no id given, a fresh GUID string is used, 36 characters in its default
                // hyphenated form, so each new perk gets a distinct id.
                data.Id = id ?? System.Guid.NewGuid().ToString();
                
                // The concrete type is resolved again from data.Type, not from the type argument.
                return (IPerk)container.Instantiate(Type.GetType(data.Type), new object[] { settings, data });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create perk from type: " + type);
                Debug.LogException(e);
                return null;
            }
        }
    }
}
