// Stand-in for NGUI: NGUITools.
using UnityEngine;

/// <summary>
/// NGUI's helper functions that the game calls.
/// </summary>
public static class NGUITools
{
    /// <summary>
    /// The first T on the object or, failing that, on its parents going up; null when none has one.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
