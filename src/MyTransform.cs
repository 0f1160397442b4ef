/*
 * Transform helpers to snapshot direct children and find a component below a transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MyTransform
{
    public static IEnumerable<Transform> GetChildren(this Transform source)
    {
        var array = new Transform[source.childCount];
        for (int i = 0; i < source.childCount; i++)
        {
            array[i] = source.GetChild(i);
        }

        return array;
    }
    
    public static T GetComponentInChild<T>(this Transform source) where T: Component
    {
        // GetComponentsInChildren includes the source itself. The filter skips the source, whose
        // parent matches its own parent. First throws if no descendant has the component.
        return source.GetComponentsInChildren<T>().First(x => x.gameObject.transform.parent != source.gameObject.transform.parent);
    }
}
