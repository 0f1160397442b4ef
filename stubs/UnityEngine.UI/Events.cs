// Stand-in for Unity's API: UnityEngine.Events — UnityEvent and its generic forms, a list of listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public partial class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate d) { if (d != null) (listeners ??= new List<Delegate>()).Add(d); }
        internal void Remove(Delegate d) { if (d != null) listeners?.Remove(d); }
        /// <summary>A copy, so that a listener added or removed while the event runs changes only the next run.</summary>
        internal Delegate[] Snapshot() => listeners?.ToArray() ?? Array.Empty<Delegate>();

        /// <summary>The listeners that a scene or prefab file sets (an object and its method's name), called before the others
        /// and cloned with the object, so that a copy calls the copy's method.</summary>
        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        internal void AddPersistent(Object target, string methodName) => (persistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, methodName = methodName });

        internal void InvokePersistent(object[] args)
        {
            foreach (var call in persistentCalls?.ToArray() ?? Array.Empty<PersistentCall>())
            {
                if (!call.target) continue;
                var method = call.target.GetType().GetMethod(call.methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                // Reflection wraps an exception thrown by the method in TargetInvocationException,
                // and a name with overloads makes GetMethod throw AmbiguousMatchException.
                method?.Invoke(call.target, method.GetParameters().Length == 0 ? null : args);
            }
        }

        [Serializable]
        private sealed class PersistentCall
        {
            public Object target;
            public string methodName;
        }
    }

    public partial class UnityEvent
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(null); foreach (UnityAction a in Snapshot()) a(); }
    }

    public partial class UnityEvent<T0>
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }

}
