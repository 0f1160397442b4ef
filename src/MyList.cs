/*
 * Removes an item and returns it in one step, while holding a lock on the list instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public static class MyList
{
    public static T RemoveAndGet<T>(this IList<T> list, int index)
    {
        // Only callers that lock the same list object are serialized with this call.
        lock (list)
        {
            T result = list[index];
            list.RemoveAt(index);
            return result;
        }
    }
}
