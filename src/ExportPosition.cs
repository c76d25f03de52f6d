using System.Collections.Generic;
using UnityEngine;



public class ExportPosition : MonoBehaviour
{
    [ContextMenu("Export")]
    public void Export()
    {
        // The result includes this object's own transform, so its world position is always the
        // first entry.
        var temp = gameObject.transform.GetComponentsInChildren<Transform>();
        string tempPrice = "public static List<Vector3> randomPos = new List<Vector3>(){";
        foreach (var t in temp)
        {
            tempPrice += string.Format("new Vector3({0}f,{1}f,{2}f),", t.position.x.ToString("N1"), t.position.y.ToString("N1"), t.position.z.ToString("N1"));
        }
        // The trailing comma before the brace is valid in a C# collection initializer.
        tempPrice += "}";
        Debug.Log(tempPrice);       
    }
}
