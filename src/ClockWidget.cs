/*
 * Shows a clock time as sprite digits through a NumberGroupWidget and plays a pointer rotation
 * tween that is re-based on each call.
 */
using UnityEngine;

public class ClockWidget : MonoBehaviour
{
    public TweenRotation clockPointerTween;
    public NumberGroupWidget timerHourLabel;

    public void SetClockLabel(int hour, int minute)
    {
        // For example, hour 9 and minute 5 give "09:05". That is five characters, which fills all
        // five sprite slots, and Snap then lays them out.
        timerHourLabel.SetNumber(hour.ToString().PadLeft(2, '0') + ":" + minute.ToString().PadLeft(2, '0'));
        Snap();
    }

    public void SetDepth(int depth = 20)
    {
        timerHourLabel.SetDepth(depth);
    }

    public void Snap()
    {
        timerHourLabel.Snap();
    }

    public void SetTimerAnimation()
    {
        // Reset
        float from = (clockPointerTween.from.z == clockPointerTween.to.z) ? (1) : (-90);
        // Both ends are shifted by -90, except that the start moves by +1 when start and end are
        // equal. Then % 360 keeps each z within (-360, 360). For example, from 0 and to 90 become
        // -90 and 0.
        Vector3 symbolFrom = new Vector3(0, 0, from) + clockPointerTween.from;
        Vector3 symbolTo = new Vector3(0, 0, -90) + clockPointerTween.to;

        symbolFrom.z = symbolFrom.z % 360;
        symbolTo.z = symbolTo.z % 360;

        // An end of exactly 0 becomes -359, so the pointer turns almost a full circle instead of
        // not moving. A start left at -359 by an earlier call is reset to 0.
        if (symbolTo.z == 0)
        {
            symbolTo.z = -359;
        }

        if (symbolFrom.z == -359)
        {
            symbolFrom.z = 0;
        }

        clockPointerTween.from = symbolFrom;
        clockPointerTween.to = symbolTo;

        clockPointerTween.ResetToBeginning();

        clockPointerTween.PlayForward();
    }

    void OnClickSnap()
    {
        if (GUI.Button(new Rect(500, 500, 1000, 1000), "test"))
        {
            Snap();
        }
    }
}
