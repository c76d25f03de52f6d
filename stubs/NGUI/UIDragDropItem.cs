// Stand-in for NGUI: UIDragDropItem.
using System;
using UnityEngine;

/// <summary>
/// An item the finger can drag and drop, in the form the game uses: instead of NGUI's overridable
/// drag methods it calls OnStartDrag when a drag starts and OnDragComplete when the item is
/// dropped, each with the dragged item's object. Where it was dropped is UICamera.hoveredObject,
/// which the host sets for the frame of the drop.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    public Action<GameObject> OnStartDrag;
    public Action<GameObject> OnDragComplete;

    bool dragging;

    /// <summary>
    /// Forgets a drag in progress, so the next drag starts afresh.
    /// </summary>
    public void ResetDrag()
    {
        dragging = false;
    }

    /// <summary>
    /// What a finger dragging this item onto target does, called by the host in the frame the
    /// finger comes up: the press (OnPress(true) to the item), the start of the drag (only when the
    /// item is enabled once pressed, as a disabled item does not drag), the item moving onto the
    /// target, the drop (OnDragComplete) and the release (OnPress(false)), in NGUI's order.
    /// </summary>
    public void HostDragTo(GameObject target)
    {
        gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        if (enabled)
        {
            dragging = true;
            if (OnStartDrag != null)
            {
                OnStartDrag(gameObject);
            }
            if (target != null)
            {
                transform.position = target.transform.position;
            }
        }
        if (dragging)
        {
            dragging = false;
            if (OnDragComplete != null)
            {
                OnDragComplete(gameObject);
            }
        }
        gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }
}
