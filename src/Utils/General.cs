using System;
using UnityEngine;

namespace Utils
{
    public static class General
    {
        /// <summary>Unity's default pixels per unit: the UI size of one world unit.</summary>
        public const float UIUnitSize = 100f;

        /// <summary>The wall-clock time as Unix milliseconds: the creation stamp of artifacts and modifiers.</summary>
        public static long WorldTime() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// Range's upper bound is exclusive, so every value can come. Names sharing a value make it
        /// likelier. An empty enum throws.
        /// </summary>
        public static T GetRandomEnumElement<T>() where T : Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            return values[UnityEngine.Random.Range(0, values.Length)];
        }
    }
}
