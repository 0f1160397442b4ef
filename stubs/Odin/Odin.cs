// Stand-in for Odin Inspector (Sirenix.OdinInspector, Sirenix.Utilities, Sirenix.Serialization): the inspector
// attributes as plain types, SerializedScriptableObject as a ScriptableObject, ValueDropdownItem as a plain pair,
// and the Sirenix.Utilities extension methods that the game calls.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ReadOnlyAttribute : Attribute { }

    public struct ValueDropdownItem
    {
        public string Text;
        public object Value;

        public ValueDropdownItem(string text, object value) { Text = text; Value = value; }

        public override string ToString() => Text ?? Value?.ToString() ?? string.Empty;
    }

    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject { }
}

namespace Sirenix.Utilities
{
    public static class ListExtensions
    {
        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    }
}

// Named only in a `using` by the game's files; nothing of it is used.
namespace Sirenix.Serialization { internal static class Placeholder { } }
