/*
 * Arranges the user's characters at the meeting spots and runs the start-of-day meeting.
 * StartMeeting locks the home page, points the camera and applies the stored meeting event if one
 * is set. EndMeeting then restores the camera and shows HomePageView; on day 1 it either begins
 * the repair guide or saves the current hour.
 */
using System;
using UnityEngine;

public class MeetingManager
{
    int index = 0;

    public void SetPosition()
    {
        for (int i = 0; i < GameManager.instance.user.chas.Count; i++)
        {
            Character cha = GameManager.instance.user.chas[i];
            // Character i stands at meetingList[i] and faces meetingList[4], so the list needs an
            // entry for each character and one at index 4.
            cha.SetPosition(DotManager.Instance.meetingList[i]);
            cha.fairyActionController.ChangeDirection(DotManager.Instance.meetingList[4]);
        }

        // With exactly two characters the first is turned right, overriding the facing set in the
        // loop.
        if (GameManager.instance.user.chas.Count == 2)
        {
            GameManager.instance.user.chas[0].fairyActionController.ChangeDirection("r");
        }
    }

    public void StartMeeting()
    {
        CameraController.isLock = false;
        GameManager.isLockHomePage = true;
        CameraController.instance.SetOwnSistance(26);
        CameraController.instance.SetMovePos(new Vector3(-440, 58, 0));

        // A meetingEventId of zero means no event.
        if (GameManager.instance.user.meetingEventId != 0)
        {
            DayLogicEvent data = new DayLogicEvent(GameDataManager.instance.dayEventDic[GameManager.instance.user.meetingEventId]);
            data.ProcessEventResult();

            GameManager.instance.user.AddEventFilter(GameManager.instance.user.meetingEventId);

            string reward = data.data.eventPars;
            if (!string.IsNullOrEmpty(reward))
            {
                // The first comma field of eventPars sets the day's complaint only when it names a
                // ComplainType member, matched case-sensitively.
                string rewardType = reward.Split(',')[0];
                if (Enum.IsDefined(typeof(ComplainType), rewardType))
                {
                    ComplainType comType = (ComplainType)Enum.Parse(typeof(ComplainType), rewardType);
                    GameManager.instance.user.complainManager.SetNewDayComplain(comType);
                }
            }

            Debug.LogWarning(data.data.id + "\t" + data.data.name);
        }

        EndMeeting();
    }

    private void StartChat()
    {

    }

    private void EndMeeting()
    {
        CameraController.instance.movePos = new Vector3(-440, 58, 0);
        CameraController.instance.movePosOver = Vector3.zero;
        CameraController.instance.ResetDistanceMoveAndMovePosTime();

        UIController.instance.Show<HomePageView>();

        GameManager.isLockHomePage = false;

        if (GameManager.instance.currentDay == 1)
        {
            if (!GameReach.instance.isCompleteGuide())
            {
                // Set before ShowAVPFristDay runs; its callback rechecks completion to choose
                // between the repair guide and saving the hour.
                GameManager.isGuideState = true;
            }
            GameManager.instance.user.complainManager.ShowAVPFristDay(() =>
            {
                if (!GameReach.instance.isCompleteGuide())
                {
                    MainUI.instance.guide.StartGuide(GuideWidget.GuideType.Guide_Repair);
                }
                else
                {
                    SerializeData.instance.SaveCurrentHour(false);
                }
            });
        }
    }
}
