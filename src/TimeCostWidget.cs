using UnityEngine;

/// <summary>
/// Hours a job takes, beside a clock icon, or beside an hourglass for the waiting time; the hours
/// turn red when they do not fit in what is left of the day.
/// </summary>
public class TimeCostWidget : MonoBehaviour
{
    public UISprite timeIcon;
    public UISprite waitIcon;
    public UILabel timeLabel;

    public void SetTime(int time, bool enough)
    {
        string color = enough ? MainUI.normalColor : MainUI.disableColor;
        timeLabel.text = color + time + Common.L("Public_Hour") + "[-]";
    }

    public void SetWaitIcon()
    {
        timeIcon.gameObject.SetActive(false);
        waitIcon.gameObject.SetActive(true);
    }
}
