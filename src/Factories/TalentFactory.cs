/*
 * Creates talent objects through the Zenject container from saved TalentData, a Type, or a type
 * name, with settings from TalentStorage. The two guarded overloads log any exception and return
 * null. The name overload resolves the type and hands it to the Type overload.
 */
using Storages;
using System;
using Talents;
using UnityEngine;
using Zenject;

namespace Factories 
{
    public class TalentFactory
    {
        private DiContainer container;
        private TalentStorage talentStorage;

        public TalentFactory(DiContainer container, TalentStorage talentStorage)
        {
            this.container = container;
            this.talentStorage = talentStorage;
        }

        /// <summary>
        /// Constructs TTalent with the level as its only extra argument and binds the instance as
        /// IDisposable in the container.
        /// </summary>
        private Talent<TalentSettings, TalentData> CreatePerk<TTalent>(int level) where TTalent : Talent<TalentSettings, TalentData>
	    {
            TTalent talent = container.Instantiate<TTalent>( new object[] {level } );

            container.Bind<IDisposable>().To<TTalent>().FromInstance(talent);

            return talent;
	    }

        public ITalent Create(TalentData talentData)
        {
            try
            {
                TalentSettings settings = talentStorage.GetSettings(talentData.Type);

                // The saved TalentData object itself goes to the talent.
                return (ITalent)container.Instantiate(Type.GetType(talentData.Type), new object[] { settings, talentData });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create talent from type: " + talentData.Type);
                Debug.LogException(e);
                return null;
            }
        }

        public ITalent Create(Type type, int level = 1)
        {
            try
            {
                TalentSettings settings = talentStorage.GetSettings(type);
                TalentData data = talentStorage.GetData(type);
                // Only Level is overwritten on the storage data; other fields keep what GetData
                // returned.
                data.Level = level;

                return (ITalent)container.Instantiate(Type.GetType(data.Type), new object[] { settings, data });
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create talent from type: " + type);
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Type.GetType returns null for a name it cannot resolve, so an unknown name reaches the
        /// guarded overload as a null Type; a null typeName, though, throws here outside any catch.
        /// </summary>
        public ITalent Create(string typeName, int level = 1)
        {
            Type type = Type.GetType(typeName);
            return Create(type, level);
        }
    }
}
