/*
 * A wandering bug whose size follows its remaining clicks. Init must run first: it sets clickLife,
 * fetches actionController, initialises navigation and records the base scale. OnStart then slows
 * the agent to 75% and adds effect 10016. Each click plays the effect and rescales. The click that
 * leaves the object inactive completes the event, stops navigation and plays the die action. It
 * then fades out, deactivates the object and ends the logic event.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 事件，bug
/// </summary>
public class BugEventObject : BaseEventObject, IEventHandler
{
    private NavMeshAgent nav;

    public FairyActionController actionController;

    /// <summary>
    /// Captured once in Init so that RefreshSize always scales from the original size instead of
    /// compounding.
    /// </summary>
    private Vector3 baseScale = Vector3.zero;

    protected override void OnStart()
    {
        base.OnStart();
        // Reads actionController, which Init assigns; a 0.75 factor cuts the current speed by a
        // quarter.
        actionController.nav.speed *= 0.75f;
        CreatEffect(10016);
    }

    public void Init(int life)
    {
        this.clickLife = life;
        actionController = transform.GetComponent<FairyActionController>();
        actionController.AddDirectionFixed();
        actionController.InitNav();
        baseScale = actionController.transform.localScale;
        RefreshSize();
    }

    void RefreshSize()
    {
        // Example: life 4 gives 1 + 0.26 = 1.26 times the base scale; life 0 returns to the base
        // scale.
        actionController.transform.localScale = baseScale * (1 + clickLife * 0.065f);
        UnityEngine.Debug.Log(baseScale * (1 + clickLife * 0.065f));
    }

    protected override void ExcuteHandle(object obj)
    {
        effect.Play();
        // clickLife is already decremented by OnEvent, so the bug shrinks one step per click.
        RefreshSize();
        if (!isActive())
        {
            UnityEngine.Debug.Log("Kill Bug");
            GameAchievementManager.instance.CompleteAchivement("KillBug");
            // Completion is reported at once, while the end of the event is reported only after
            // the die action and the fade have finished.
            logic.EventComplete();
            actionController.StopNav();
            actionController.StartAction(BaseActionController.ActionType.die, () =>
            {
                HideObj(0.2f, () => {
                    gameObject.SetActive(false);
                    logic.OnEndEvent();
                });
            });
        }
    }
}
