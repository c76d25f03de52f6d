/*
 * A thief that walks to PosList[1] and steals unless it is clicked down in time. StartEvent reads
 * the click life from eventPars and starts MoveAim. On arrival the thief works, and a timer of 2
 * then reports success and sends it back to PosList[0]. If clicks exhaust its life first, the
 * achievement fires and it retreats. The complete flag lets only the first of these outcomes run.
 * Either way, reaching PosList[0] hides the object and ends the event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class ThiefEventObject : BaseEventObject, IEventHandler
{
    [HideInInspector]
    public List<Vector3> PosList = new List<Vector3>();

    private FairyActionController actionController;

    private bool complete = false;


    /// <summary>
    /// 开始事件
    /// </summary>
    public void StartEvent()
    {
        // StartEvent runs the base start itself, so it must be called to begin the event.
        base.OnStart();

        if (!string.IsNullOrEmpty(logic.data.eventPars))
        {
            // eventPars, when present, must be an integer click life, or int.Parse throws.
            clickLife = int.Parse(logic.data.eventPars);
        }

        actionController = GetComponent<FairyActionController>();
        actionController.name = "SO_Thief";
        MoveAim();
    }

    protected override void ExcuteHandle(object obj)
    {
        if (!isActive() && !complete)
        {
            GameAchievementManager.instance.CompleteAchivement("KillThief");
            MoveBack();
            complete = true;
        }
    }


    private void MoveBack()
    {
        // Cancels the pending steal timer so that a caught thief does not also report success.
        Timer.Stop(gameObject, string.Empty);
        actionController.MoveToTarget(PosList[0], () => { gameObject.SetActive(false); logic.OnEndEvent();});
    }

    private void MoveAim()
    {
        actionController.MoveToTarget(PosList[1], () =>
        {
            actionController.StartWorking();
            Timer.Stop(gameObject, string.Empty);
            Timer.RunTimer(gameObject, () =>
            {
                // Guards against a click that already completed the event during the wait.
                if (complete) { return; }
                complete = true;
                MoveBack();
                logic.OnEventSuccess();
            }, 2);
        }, true, BaseActionController.ActionType.moving, 3);

    }

}
