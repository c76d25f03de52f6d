/*
 * Enlarges the object to 1.3 times its normal scale while pressed and sets it back to unit scale
 * on release. It does this by hooking two handlers into an NGUI UIEventTrigger in Start, using the
 * assigned trigger first and otherwise one on the same object.
 */
using UnityEngine;

/// <summary>
/// 用于问题界面的Button触发效果修改
/// </summary>
public class ButtonClickChange : MonoBehaviour {
    public UIEventTrigger eventTrigger;

    float scaleV = 1.3f;


    void OnDisable() {
    }

    void Start() {

        if (eventTrigger == null) {
            eventTrigger = GetComponent<UIEventTrigger>();
        }

        if (eventTrigger != null) {
            EventDelegate onPressDelegate = new EventDelegate(ButtonOnPress);
            // The Contains check keeps a second handler for the same method from being added when
            // the list already holds one.
            if (!eventTrigger.onPress.Contains(onPressDelegate)) {
                eventTrigger.onPress.Add(new EventDelegate(ButtonOnPress));
            }

            EventDelegate onReleaseDelegate = new EventDelegate(ButtonOnRelease);
            if (!eventTrigger.onRelease.Contains(onReleaseDelegate)) {
                eventTrigger.onRelease.Add(new EventDelegate(ButtonOnRelease));
            }
        }
        else {
            Debug.LogError("UIEventTrigger is not found!");
        }
    }

    public void ButtonOnPress() {
        this.gameObject.transform.localScale = new Vector3(scaleV, scaleV, scaleV);
    }

    public void ButtonOnRelease() {
        this.gameObject.transform.localScale = Vector3.one;
    }
}
