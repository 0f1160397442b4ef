/*
 * Small sequence helpers for safe indexing, iteration, emptiness checks, index pairing and random
 * picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class MyEnumerable
{
    public static T? GetValueOrNull<T>(this T[] array, int index) where T : struct
    {
        // Only indexes past the end give null. A negative index still throws.
        if (array.Length <= index)
        {
            return null;
        }
        
        return array[index];
    }
    
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
            action(item);
    }
    
    public static bool IsEmpty<T>( this IEnumerable<T> source) {
        return !source.Any();
    }
    
    public static IEnumerable<(TSource item, int index)> Enumerated<TSource>(this IEnumerable<TSource> source)
    {
        return source.Select((item, index) => (item, index));
    }

    public static T GetRandomElement<T>(this IEnumerable<T> source)
    {
        // Arrays are used as they are; other sequences are copied into an array once.
        var array = source as T[] ?? source.ToArray();
        // The int overload of Range excludes the upper bound, so every index is valid. An empty
        // source has no valid index and throws.
        var index = UnityEngine.Random.Range(0, array.Length);
        return array[index];
    }
}
