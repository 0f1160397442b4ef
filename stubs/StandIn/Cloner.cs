// Part of the engine stand-in: Instantiate as Unity does it — the GameObject with its children and components cloned,
// serialized field values copied, references to objects inside the clone pointed at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly stubs = typeof(Object).Assembly;
        private static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform), typeof(ScriptableObject) };

        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, parent, worldSpace, position, rotation);
            if (original is Component c)
            {
                var map = new Dictionary<object, object>();
                CloneGameObject(c.gameObject, parent, worldSpace, position, rotation, map);
                return (Object)map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) Engine.ScriptableObjectCreated(so);
            return copy;
        }

        private static GameObject CloneGameObject(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation,
            Dictionary<object, object> map = null)
        {
            map ??= new Dictionary<object, object>();
            var made = new List<GameObject>();
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            GameObject dst;
            try
            {
                dst = CloneTree(src, map, made);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform && from.GetType() == typeof(Transform)))
                        CopyFields(from, pair.Value, map);
            }
            finally { Engine.CreatingAssets = was; }

            dst.name = src.name + "(Clone)";
            // A clone of a placeholder comes out active even though its source is inactive;
            // Unity's Instantiate gives the clone the source's own active state.
            if (src.isPlaceholder) dst.SetActiveSilently(true);
            var worldPos = position ?? (parent != null && !worldSpace ? src.transform.localPosition : src.transform.position);
            var worldRot = rotation ?? (parent != null && !worldSpace ? src.transform.localRotation : src.transform.rotation);
            foreach (var g in made) { g.isAsset = false; g.sceneRef = Engine.ActiveScene; }
            if (parent != null)
            {
                dst.transform.parentTransform = parent;
                parent.children.Add(dst.transform);
                if (position.HasValue || worldSpace) { dst.transform.position = worldPos; dst.transform.rotation = worldRot; }
            }
            else
            {
                dst.transform.localPosition = worldPos;
                dst.transform.localRotation = worldRot;
            }
            if (dst.activeInHierarchy) Engine.HierarchyActivationChanged(dst, true);
            return dst;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            made.Add(dst);
            dst.SetActiveSilently(src.activeSelf);
            if (src.transform.GetType() != typeof(Transform))
                dst.ReplaceTransform((Transform)Activator.CreateInstance(src.transform.GetType(), true));
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (src.transform.GetType() != typeof(Transform)) map[src.transform] = dst.transform;
            foreach (var c in src.components.Where(c => !c.isDestroyed && !(c is Transform)))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.AttachComponent(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledSilently(b.enabled);
                map[c] = nc;
            }
            foreach (var child in src.transform.Children().ToList())
            {
                var cc = CloneTree(child.gameObject, map, made);
                cc.transform.parentTransform = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        /// <summary>Unity's serialization rule: public or [SerializeField] fields, not [NonSerialized]; the stand-ins' own fields all.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (engineBases.Contains(t)) continue;
                bool stub = t.Assembly == stubs;
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    if (stub || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true))))
                        yield return f;
                }
            }
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            // Every struct counts as serialized here, with or without [Serializable]; Unity
            // serializes a custom struct only when it is marked [Serializable] and leaves fields
            // of other structs out.
            if (t.IsValueType) return true;
            if (IsSerializedDictionary(t)) return true;
            return t.IsSerializable && !t.IsInterface && !t.IsAbstract && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        /// <summary>A [Serializable] dictionary class of a library or the game (Unity serializes those through their own callbacks).</summary>
        internal static bool IsSerializedDictionary(Type t) =>
            t.IsSerializable && !t.IsAbstract && typeof(IDictionary).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                if (!IsSerializableType(f.FieldType)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (t.IsArray)
            {
                var a = (Array)value;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth), i);
                return r;
            }
            if (value is IList list && t.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in list) r.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth));
                return r;
            }
            if (t.IsValueType) return value;
            if (value is IDictionary dict && IsSerializedDictionary(t))
            {
                var r = (IDictionary)Activator.CreateInstance(t, true);
                foreach (DictionaryEntry e in dict) r[CopyValue(e.Key, typeof(object), map, depth)] = CopyValue(e.Value, typeof(object), map, depth);
                return r;
            }
            if (depth > 8 || !IsSerializableType(t)) return null;
            var copy = Activator.CreateInstance(t, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
