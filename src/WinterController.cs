using UnityEngine;

/// <summary>
/// The winter comic's passing days: each step opens at night on the next day of winter, counted
/// from the lead's winterStart, and turns to noon once the step has faded in.
/// </summary>
public class WinterController : MonoBehaviour
{
    public UIWidget UIW_night;
    public UILabel UIL_day;
    public float noonTime = 1f;

    public void Init()
    {
        iTween.Stop(UIW_night.gameObject);
        UIW_night.alpha = 1f;
        UIL_day.text = string.Empty;
    }

    public void OnTriggerNight(int stepId)
    {
        iTween.Stop(UIW_night.gameObject);
        UIW_night.alpha = 1f;
        // Step 1 is the first day of winter.
        int day = GameManager.instance.user.LeadCha.chaData.winterStart + stepId - 1;
        UIL_day.text = Common.GetDayStr("NoteView_1", day);
    }

    public void OnTriggerNoon(int stepId)
    {
        TweenCenter.ChangeAlpha(UIW_night, 0f, noonTime, UIW_night.alpha, 0f, null);
    }
}
