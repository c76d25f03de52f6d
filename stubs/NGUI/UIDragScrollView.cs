// Stand-in for NGUI: UIDragScrollView.
using UnityEngine;

/// <summary>
/// Lets a drag on its object scroll the scroll view above it; only switched on and off here.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
}
