// Stand-in for NGUI: UIGrid.
using UnityEngine;

/// <summary>
/// Lays its active children out in cells, left to right and then down, in child order.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Cells per row; 0 keeps every child on one row.</summary>
    public int maxPerLine;

    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            int column = maxPerLine > 0 ? index % maxPerLine : index;
            int row = maxPerLine > 0 ? index / maxPerLine : 0;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}
