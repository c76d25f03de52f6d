using UnityEngine;

public static class UIWidgetTools
{
    /// <summary>
    /// Turns a button on or off: its colliders take taps only while enabled, and its sprites are
    /// tinted mid-grey while disabled.
    /// </summary>
    public static void ChangeObjectEnable(bool enable, GameObject go)
    {
        foreach (var box in go.GetComponentsInChildren<BoxCollider>())
        {
            box.enabled = enable;
        }

        Color color = enable ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
        foreach (var sprite in go.GetComponentsInChildren<UISprite>())
        {
            sprite.color = color;
        }
    }
}
