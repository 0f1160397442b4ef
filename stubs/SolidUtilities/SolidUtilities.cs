// Stand-in for SolidUtilities: its serializable dictionary (a Dictionary that Unity can serialize); the namespaces that
// src/ names only in a using are declared empty.
using System;
using System.Collections.Generic;

namespace SolidUtilities.SerializableCollections
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary() { }
    }
}

namespace SolidUtilities
{
    // Named only in a using: declared empty.
    internal static class NamespaceMarker { }
}

namespace SolidUtilities.Extensions
{
    // Named only in a using: declared empty.
    internal static class NamespaceMarker { }
}
