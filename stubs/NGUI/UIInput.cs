// Stand-in for NGUI: UIInput.
using UnityEngine;

/// <summary>
/// A text field: the text typed into it.
/// </summary>
public class UIInput : MonoBehaviour
{
    public string value = "";
}
