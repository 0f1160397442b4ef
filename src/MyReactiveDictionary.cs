/*
 * Lookup helpers for UniRx ReactiveDictionary that return null for a missing key instead of
 * throwing. The struct version returns a nullable.
 */
using UniRx;

public static class MyReactiveDictionary
{
    public static TValue? GetValueOrNullS<TKey, TValue>(this ReactiveDictionary<TKey, TValue> dict, TKey key)
        where TValue : struct
    {
        return dict.ContainsKey(key) ? dict[key] : (TValue?)null;
    }
    
    public static TValue GetValueOrNull<TKey, TValue>(this ReactiveDictionary<TKey, TValue> dict, TKey key)
        where TValue : class
    {
        return dict.ContainsKey(key) ? dict[key] : null;
    }
}
