// Stand-in for Zenject (Extenject): what the container injects into a type — the constructor it calls, the [Inject] fields
// and properties, then the [Inject] methods, private ones and those of base classes included, base classes first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject.Internal
{
    public static class ReflectionTypeAnalyzer
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Info> cache = new Dictionary<Type, Info>();

        internal sealed class Member
        {
            public Type Type;
            public object Id;
            public bool Optional, HasDefault;
            public object Default;
            public string Name;
            public Action<object, object> Set;
        }

        internal sealed class Method
        {
            public MethodInfo Info;
            public Member[] Params;
        }

        internal sealed class Info
        {
            public ConstructorInfo Constructor;
            public Member[] ConstructorParams = new Member[0];
            public readonly List<Member> Members = new List<Member>();
            public readonly List<Method> Methods = new List<Method>();
        }

        internal static Info Of(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var found)) return found;
                var info = new Info();
                var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                info.Constructor = ctors.Length <= 1 ? ctors.FirstOrDefault()
                    : ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                      ?? (ctors.Count(c => c.IsPublic) == 1 ? ctors.First(c => c.IsPublic) : ctors.OrderBy(c => c.GetParameters().Length).First());
                if (info.Constructor != null) info.ConstructorParams = Params(info.Constructor);
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var called = new HashSet<MethodInfo>();
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(Declared))
                        if (f.GetCustomAttribute<InjectAttribute>(true) is InjectAttribute a)
                            info.Members.Add(new Member { Type = f.FieldType, Id = a.Id, Optional = a.Optional, Name = f.Name, Set = f.SetValue });
                    foreach (var p in t.GetProperties(Declared))
                    {
                        if (!(p.GetCustomAttribute<InjectAttribute>(true) is InjectAttribute a)) continue;
                        var backing = t.GetField($"<{p.Name}>k__BackingField", Declared);
                        Action<object, object> set = p.SetMethod != null ? (o, v) => p.SetValue(o, v) : backing != null ? backing.SetValue : (Action<object, object>)null;
                        if (set == null) throw new ZenjectException($"Can't inject into the property '{p.Name}' of '{type}': it has no setter");
                        info.Members.Add(new Member { Type = p.PropertyType, Id = a.Id, Optional = a.Optional, Name = p.Name, Set = set });
                    }
                }
                foreach (var t in chain)
                    foreach (var m in t.GetMethods(Declared))
                    {
                        if (!m.IsDefined(typeof(InjectAttribute), true) || m.IsAbstract || m.ContainsGenericParameters) continue;
                        // A virtual [Inject] method overridden in a derived class is called once (reflection calls the override).
                        if (!called.Add(m.GetBaseDefinition())) continue;
                        info.Methods.Add(new Method { Info = m, Params = Params(m) });
                    }
                cache[type] = info;
                return info;
            }
        }

        private static Member[] Params(MethodBase method) => method.GetParameters().Select(p =>
        {
            var a = p.GetCustomAttribute<InjectAttribute>(true);
            return new Member
            {
                Type = p.ParameterType, Id = a?.Id, Name = p.Name,
                Optional = (a?.Optional ?? false) || p.HasDefaultValue, HasDefault = p.HasDefaultValue,
                Default = p.HasDefaultValue ? p.DefaultValue : null
            };
        }).ToArray();
    }
}
