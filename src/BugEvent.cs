/*
 * A day event that spawns a bug at one of two side positions, sends it after the nearest
 * character, and on success runs character chat before ending the event. The bug's life comes from
 * the event parameters.
 */
using UnityEngine;

public class BugEvent : DayLogicEvent
{
    public int bugLife;

    public BugEvent(DayEventData data) : base(data)
    {
        // eventPars must be a plain integer; int.Parse throws otherwise.
        bugLife = int.Parse(data.eventPars);
        prefabName = "SO_Bug";
    }

    public override void OnStartEvent()
    {
        GameManager.instance.isExperienceBattleEvent = true;
        base.OnStartEvent();
        ProcessChaWarning();
        var position = Vector3.zero;
        var direction = string.Empty;
        // A 50% coin flip picks the side: direction "r" with ThiefBothPosA[0], or "l" with
        // ThiefBothPosB[0].
        if (Common.RandomHit(0.5f))
        {
            direction = "r";
            position = DotManager.Instance.ThiefBothPosA[0];
        }
        else
        {
            direction = "l";
            position = DotManager.Instance.ThiefBothPosB[0];
        }

        var bug = LoadPrefab(string.Empty).GetComponent<BugEventObject>();
        bug.actionController.ChangeDirection(direction);
        bug.transform.position = position;
        bug.Init(bugLife);
        // After 1 to 3 seconds the bug walks to the nearest character, plays its death, fades,
        // then reports success; a bug already killed by taps, or with no character nearby, stays.
        Timer.RunTimer(() =>
        {
            var nearCha = bug.isActive() ? GetNearCha(bug.gameObject) : null;
            if (nearCha == null)
            {
                return;
            }

            var chaPosition = nearCha.actionController.transform.position;
            // The target list is reset so only the nearest character is targeted.
            chaTargetList.Clear();
            chaTargetList.Add(nearCha);
            bug.actionController.MoveToTarget(chaPosition, delegate
            {
                bug.actionController.StartAction(BaseActionController.ActionType.die, delegate
                {
                    bug.HideObj(0.2f, delegate
                    {
                        bug.gameObject.SetActive(false);
                        OnEventSuccess();
                    });
                });
            }, true, BaseActionController.ActionType.walk);
        }, UnityEngine.Random.Range(1f, 3f));
        // signObj is set at once, before the delayed walk starts.
        signObj = bug.gameObject;
    }

    public override void OnEventSuccess()
    {
        // Returns early when isEventResult is already true, so a repeat call adds no second chat
        // or end.
        if (isEventResult)
        {
            return;
        }

        base.OnEventSuccess();
        ProcessChasChat(OnEndEvent, 3f);
    }
}
