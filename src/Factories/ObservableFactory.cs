/*
 * Zenject placeholder factory that also records what it creates in a ReactiveCollection, so
 * subscribers are notified of each new object.
 */
using System;
using UniRx;
using Zenject;

namespace Factories
{
    public class ObservableFactory<T1, T2> : PlaceholderFactory<T1, T2>
    {
        public ReactiveCollection<T2> Created { get; }

        public ObservableFactory() => Created = new ReactiveCollection<T2>();

        public override T2 Create(T1 param)
        {
            T2 obj = base.Create(param);
            
            // The Contains check keeps one entry per object even when the base factory returns the
            // same instance again.
            if(!Created.Contains(obj))
                Created.Add(obj);
            
            return obj;
        }
    }
}
