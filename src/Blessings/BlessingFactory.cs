/*
 * Builds blessings through the Zenject container, so constructors receive injected services
 * alongside explicit settings and data arguments. Settings always come from BlessingStorage by
 * type. Data either comes from the caller or from storage defaults. Every public Create logs and
 * returns null on any exception instead of throwing, so callers must handle a null result.
 */
using System;
using Architecture;
using UnityEngine;
using Zenject;

namespace Blessings
{
    public class BlessingFactory
    {
        private readonly DiContainer container;
        private readonly BlessingStorage blessingStorage;

        public BlessingFactory(DiContainer container, BlessingStorage blessingStorage)
        {
            this.container = container;
            this.blessingStorage = blessingStorage;
        }

        private Blessing<BlessingSettings, BlessingData> CreateBlessing<TBlessing>(int level) where TBlessing : Blessing<BlessingSettings, BlessingData>
        {
            var blessing = container.Instantiate<TBlessing>(new object[] {level});
            // Binds the new instance as IDisposable in the container, so Zenject's disposable
            // handling can reach it.
            container.Bind<IDisposable>().To<TBlessing>().FromInstance(blessing);
            return blessing;
        }

        public IBlessing Create(BlessingData blessingData)
        {
            try
            {
                var settings = blessingStorage.GetSettings(blessingData.Type);
                // The concrete class is taken from the type name stored in the data. The settings
                // and data objects are passed as extra arguments, and Zenject matches them to
                // constructor parameters by type.
                return (IBlessing) container.Instantiate(Type.GetType(blessingData.Type), new object[]
                {
                    settings, blessingData
                });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create blessing from type: " + blessingData.Type);
                Debug.LogException(e);
                return null;
            }
        }

        public IBlessing Create(Type type)
        {
            try
            {
                var settings = blessingStorage.GetSettings(type);
                var data = blessingStorage.GetData(type);

                // The class to build comes from the data's stored type name, not from the type
                // argument itself.
                return (IBlessing)container.Instantiate(Type.GetType(data.Type), new object[]
                {
                    settings, data
                });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create blessing from type: " + type);
                Debug.LogException(e);
                return null;
            }
        }

        public IBlessing Create(string typeName)
        {
            // Type.GetType returns null when the name cannot be resolved, for example when it is
            // not namespace-qualified. In that case the null is passed on to Create(Type).
            Type type = Type.GetType(typeName);
            return Create(type);
        }
    }
}
