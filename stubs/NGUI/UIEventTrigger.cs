// Stand-in for NGUI: UIEventTrigger.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its delegate lists when its object gets the press and click messages.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnPress(bool pressed)
    {
        EventDelegate.Execute(pressed ? onPress : onRelease);
    }

    public void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}
