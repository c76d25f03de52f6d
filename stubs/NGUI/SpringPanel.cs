// Stand-in for NGUI: SpringPanel.
using UnityEngine;

/// <summary>
/// Springs a scroll panel towards a resting position; only the target is held here.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
}
