/*
 * Draws a clock face whose ring fill and two hands are set from an hour, counted from 8, and a
 * minute.
 */
using UnityEngine;



public class NewClockWidget : MonoBehaviour
{
    public UISprite ring;
    public GameObject arrowH;
    public GameObject arrowM;

    float everyHourFill = 0.083333f;
    float everyMinuteFill = 0.0013888f;

    float everyHourAngles = 30;
    float everyMinuteAngele = 6;


    public void SetClockLabel(int hour, int minute)
    {
        // For example, 10:30 gives index 2, so the fill is 1 - (2 * 0.083333 + 30 * 0.0013888),
        // about 0.79. The hour hand goes to -75 degrees and the minute hand to -180.
        int HourIndex = hour - 8;

        ring.fillAmount = 1 - ((HourIndex) * everyHourFill + minute * everyMinuteFill);
        arrowH.transform.eulerAngles = new Vector3(0, 0, (HourIndex * everyHourAngles + minute * (everyHourAngles/60)) *-1);
        arrowM.transform.eulerAngles = new Vector3(0, 0, minute * everyMinuteAngele * -1);
    }


    public void ResetWidget()
    {
        // This does nothing without a user, and otherwise shows the user's current hour at minute
        // 0.
        if (GameManager.instance.user != null)
        {
            SetClockLabel(GameManager.instance.user.currentHour,0);
        }
    }

}
