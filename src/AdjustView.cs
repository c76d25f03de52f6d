/*
 * Moves this object to (-w/2, h/2) of its parent widget's size, the top-left corner of a centered
 * parent, and gives its widget that size.
 */
using UnityEngine;

public class AdjustView : MonoBehaviour {
    void Start() {
        Vector2 size = transform.parent.GetComponent<UIWidget>().localSize;
        transform.localPosition = new Vector3(size.x / 2f * -1, size.y / 2f, 0);
        UIWidget widget = transform.GetComponent<UIWidget>();
        if (widget == null) {
            Debug.Log(gameObject.name + "\t UIWidget == null");
        }
        widget.SetDimensions((int)size.x, (int)size.y);
    }
}
