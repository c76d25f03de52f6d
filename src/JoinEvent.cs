using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stranger walks in from one side of the yard and joins the team as the row's newChaId. The
/// stranger carries the JoinEventObject the sign looks at; once it has arrived and the characters
/// at home have talked, it becomes a team member where it stands and the event ends.
/// </summary>
public class JoinEvent : DayLogicEvent
{
    public JoinEvent(DayEventData data) : base(data)
    {
        prefabName = "SO_Join";
    }

    public override void OnStartEvent()
    {
        base.OnStartEvent();
        ProcessChaWarning();
        List<Vector3> side = Common.RandomHit(0.5f) ? DotManager.Instance.ThiefBothPosA : DotManager.Instance.ThiefBothPosB;
        Fairy stranger = LoadThief(prefabPath + prefabName, data.id, side[0]);
        JoinEventObject eventObject = stranger.fairyActionController.gameObject.AddComponent<JoinEventObject>();
        eventObject.SetLogic(this);
        signObj = eventObject.gameObject;
        stranger.fairyActionController.MoveToTarget(side[1], () =>
        {
            stranger.fairyActionController.StartIdle();
            ProcessChasChat(() =>
            {
                Character cha = new Character(data.eventSuccessReward.newChaId, signObj.transform.position);
                GameManager.instance.JoinCha(cha);
                cha.actionController.RandomWlak();
                OnEventSuccess();
                OnEndEvent();
            }, 3f);
        }, true, BaseActionController.ActionType.walk);
    }
}
