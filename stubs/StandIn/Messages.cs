// Part of the engine stand-in: finds and calls Unity's messages (Awake, Update, OnTriggerEnter2D, ...) by name, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Walks up from the object's type through its bases and caches each lookup per type and name,
    /// null included; Call invokes the method found, starts a returned enumerator as a coroutine
    /// and reports what the call throws.
    /// </summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var found)) return found;
                MethodInfo result = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !m.IsAbstract)
                        {
                            if (result == null || m.GetParameters().Length == 0) result = m;
                        }
                    if (result != null) break;
                }
                cache[(type, name)] = result;
                return result;
            }
        }

        public static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        /// <summary>Calls the message, if the object has it; an exception is logged as Unity does, and the loop goes on.</summary>
        public static object Call(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg != null && !ps[0].ParameterType.IsInstanceOfType(arg) ? null : arg };
                var result = m.Invoke(target, args);
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException ?? e);
                return null;
            }
        }
    }
}
