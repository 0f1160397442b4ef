// Stand-in for Zenject (Extenject): PlaceholderFactory<..., T> — Create(args) makes the object as its BindFactory binding says
// (new, a new prefab, or a pool's Spawn); the arguments are matched by their declared types.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal interface IPlaceholderFactory
    {
        Func<List<TypeValuePair>, object> Creator { set; }
    }

    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        private Func<List<TypeValuePair>, object> creator;
        /// <summary>
        /// The creator is set through this internal property, whereas Zenject's factory receives
        /// its provider through an [Inject] Construct method; if it is never set, Create throws a
        /// ZenjectException.
        /// </summary>
        Func<List<TypeValuePair>, object> IPlaceholderFactory.Creator { set => creator = value; }

        protected TValue CreateInternal(params TypeValuePair[] args)
        {
            if (creator == null) throw new ZenjectException($"The factory '{GetType()}' was not made by a BindFactory binding");
            return (TValue)creator(new List<TypeValuePair>(args));
        }
    }

    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() => CreateInternal();
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param) => CreateInternal(new TypeValuePair(typeof(TParam1), param));
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TParam4, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4) =>
            CreateInternal(new TypeValuePair(typeof(TParam1), param1), new TypeValuePair(typeof(TParam2), param2),
                new TypeValuePair(typeof(TParam3), param3), new TypeValuePair(typeof(TParam4), param4));
    }
}
