using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Makes a collection of UI widgets show exactly count items. InitWidgets clones the first widget
/// under its parent until the collection is large enough, activates the first count entries and
/// deactivates the rest. It then passes each shown index and widget to onInit. A null or empty
/// collection changes nothing and skips onInit.
/// </summary>
public static class UIHelper
{
    public static void InitWidgets<WidgetType>(ICollection<WidgetType> widgets, int count,
	    Action<int, WidgetType> onInit = null, bool sortOrder = true)
	    where WidgetType : MonoBehaviour
    {
	    // The caller's collection is modified, because clones are added to it.
	    if (!InitWidgets_Internal<WidgetType>(widgets, count, sortOrder))
	    {
		    return;
	    }

	    if (onInit != null)
	    {
		    for (int i = 0; i < count; i++)
		    {
			    if (i < count)
			    {
				    onInit(i, widgets.ElementAt(i));
			    }
		    }
	    }
    }

    private static bool InitWidgets_Internal<WidgetType>(ICollection<WidgetType> widgets, int count, bool sortOrder = true)
        where WidgetType : MonoBehaviour
    {
        if (widgets == null || widgets.Count == 0)
        {
            return false;
        }

        if (count > widgets.Count)
        {
            var parent = widgets.First().transform.parent;
            var need = count - widgets.Count;
            // The sibling index is read before cloning, so each clone gets a fixed slot.
            var lastIndex = widgets.ElementAt(widgets.Count - 1).transform.GetSiblingIndex();
            for (int i = 0; i < need; i++)
            {
                var widget = UnityEngine.Object.Instantiate(widgets.First(), parent, false);
                if (sortOrder)
                {
                    // With a last original sibling index of 4 and need 2, the clones go to indices
                    // 5 and 6.
                    widget.transform.SetSiblingIndex(lastIndex + 1 + i);
                }
                widgets.Add(widget);
            }
        }

        // A count of zero or less deactivates every widget.
        for (int i = 0; i < widgets.Count; i++)
        {
            if (i < count)
            {
                widgets.ElementAt(i).gameObject.SetActive(true);
            }
            else
            {
                widgets.ElementAt(i).gameObject.SetActive(false);
            }
        }

        return true;
    }
}
