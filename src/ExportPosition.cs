/*
 * Inspector context-menu helper that logs C# source declaring a Vector3 list of the world
 * positions of this object and its descendants.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;



public class ExportPosition : MonoBehaviour
{
    [ContextMenu("Export")]
    public void Export()
    {
        // Includes this object's own transform, so it becomes the first entry.
        var transforms = gameObject.transform.GetComponentsInChildren<Transform>();
        string code = "public static List<Vector3> randomPos = new List<Vector3>(){";
        foreach (var t in transforms)
        {
            // Invariant culture keeps '.' as the decimal separator, and F1 rounds each coordinate
            // to one decimal; the trailing comma is valid in a C# initializer.
            code += string.Format(CultureInfo.InvariantCulture, "new Vector3({0:F1}f,{1:F1}f,{2:F1}f),", t.position.x, t.position.y, t.position.z);
        }
        code += "}";
        Debug.Log(code);       
    }
}
