using UnityEngine;

/// <summary>
/// This frame's touch state, read from UnityEngine.Input the first time it is asked in a frame.
/// One finger: isStartTouch on the frame it goes down, isEndTouch on the frame it lifts, and
/// isTouchClick when it lifts within 15 pixels of where it went down. Two fingers: isScroll, with
/// scrollDistance the change in their spread since the last frame (positive when they move apart).
/// </summary>
public static class GameInput
{
    const float clickDistance = 15f;

    static int frame = -1;
    static bool startTouch;
    static bool endTouch;
    static bool touchClick;
    static bool scroll;
    static float distance;
    static Vector3 position;

    static bool isDown;
    static Vector3 downPosition;
    static bool moved;
    static float lastSpread = -1f;

    public static bool isStartTouch
    {
        get { Refresh(); return startTouch; }
    }

    public static bool isEndTouch
    {
        get { Refresh(); return endTouch; }
    }

    public static bool isTouchClick
    {
        get { Refresh(); return touchClick; }
    }

    public static bool isScroll
    {
        get { Refresh(); return scroll; }
    }

    public static float scrollDistance
    {
        get { Refresh(); return distance; }
    }

    /// <summary>
    /// Screen point of the first finger, or Vector3.zero while nothing touches the screen.
    /// </summary>
    public static Vector3 touchPosition
    {
        get { Refresh(); return position; }
    }

    static void Refresh()
    {
        if (frame == Time.frameCount)
        {
            return;
        }
        frame = Time.frameCount;
        startTouch = false;
        endTouch = false;
        touchClick = false;
        scroll = false;
        distance = 0f;

        if (Input.touchCount == 0)
        {
            position = Vector3.zero;
            isDown = false;
            lastSpread = -1f;
            return;
        }

        Touch touch = Input.GetTouch(0);
        position = touch.position;

        if (Input.touchCount >= 2)
        {
            // A second finger turns the touch into a pinch, which is never a click.
            moved = true;
            float spread = Vector2.Distance(touch.position, Input.GetTouch(1).position);
            scroll = true;
            distance = lastSpread < 0f ? 0f : spread - lastSpread;
            lastSpread = spread;
            return;
        }
        lastSpread = -1f;

        switch (touch.phase)
        {
            case TouchPhase.Began:
                startTouch = true;
                isDown = true;
                moved = false;
                downPosition = position;
                break;
            case TouchPhase.Moved:
                if (Vector3.Distance(position, downPosition) >= clickDistance)
                {
                    moved = true;
                }
                break;
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                endTouch = true;
                // A lift whose press was never seen counts as a tap where it lifted.
                touchClick = touch.phase == TouchPhase.Ended
                    && (!isDown || (!moved && Vector3.Distance(position, downPosition) < clickDistance));
                isDown = false;
                break;
        }
    }
}
