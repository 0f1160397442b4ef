/*
 * Empty Odin-serializable ScriptableObject base for storage assets such as BuffStorage.
 */
namespace Storages
{
    using Sirenix.OdinInspector;
    using UnityEngine;

    public class BaseStorage : SerializedScriptableObject
    {
    }
}
