/*
 * Builds buff objects through the Zenject container from a Type, a type name, or saved BuffData,
 * taking settings and default data from BuffStorage where the overload needs them. Each overload
 * wraps its work in a catch-all that logs the type and exception and returns null, so callers get
 * null instead of an exception and must check for it.
 */
using System;
using Buffs;
using Zenject;
using Storages;
using UnityEngine;

namespace Factories
{
    public class BuffFactory
    {
        private DiContainer container;
        private BuffStorage buffStorage;
        
        public BuffFactory(DiContainer container, BuffStorage buffStorage)
        {
            this.container = container;
            this.buffStorage = buffStorage;
        }

        /// <summary>
        /// Looks up both the settings and the default data for the type and passes them as extra
        /// constructor arguments; the container fills any other constructor parameters.
        /// </summary>
        public IBuff Create(Type type)
        {
            try
            {
                BuffSettings settings = buffStorage.GetSettings(type);
                BuffData data = buffStorage.GetData(type);

                return (IBuff)container.Instantiate(type, new object[] { settings, data });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create buff from type: " + type);
                Debug.LogException(e);
                return null;
            }
        }
        
        /// <summary>
        /// Type.GetType resolves only assembly-qualified names or types in the calling assembly or
        /// mscorlib; a name it cannot resolve gives null.
        /// </summary>
        public IBuff Create(string type, int level, int rarity)
        {
            try
            {
                Type buffType = Type.GetType(type);
                
                return (IBuff)container.Instantiate(buffType, new object[] { level, rarity});
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create buff from type: " + type);
                Debug.LogException(e);
                return null;
            }
        }
        
        /// <summary>
        /// No storage lookup here, so every constructor parameter must be something the container
        /// can inject.
        /// </summary>
        public IBuff Create(string type)
        {
            try
            {
                Type buffType = Type.GetType(type);
                
                return (IBuff)container.Instantiate(buffType);
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create buff from type: " + type);
                Debug.LogException(e);
                return null;
            }
        }
        
        /// <summary>
        /// Restores a buff from existing data: settings come from storage by the stored type name,
        /// and the given BuffData object is passed on in place of storage defaults.
        /// </summary>
        public IBuff Create(BuffData buffData)
        {
            try
            {
                BuffSettings settings = buffStorage.GetSettings(buffData.Type);
                
                return (IBuff)container.Instantiate(Type.GetType(buffData.Type), new object[] { settings, buffData });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create buff from type: " + buffData.Type);
                Debug.LogException(e);
                return null;
            }
        }
    }
}
