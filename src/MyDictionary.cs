/*
 * Lookup helpers that return null for a missing key instead of throwing. The struct version
 * returns a nullable, so a missing key stays distinct from a stored default value.
 */
using System.Collections.Generic;

public static class MyDictionary
{
    public static TValue? GetValueOrNullS<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
        where TValue : struct
    {
        return dict.ContainsKey(key) ? dict[key] : (TValue?)null;
    }
    
    public static TValue GetValueOrNull<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
        where TValue : class
    {
        return dict.ContainsKey(key) ? dict[key] : null;
    }
}
