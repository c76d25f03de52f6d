/*
 * Greenhouse desk whose effect plays after repair and stops on wreck and reset. When a job
 * completes, the reward is created at once if the explore controller reports isWillMoveComplete.
 * Otherwise the desk waits in WaitGain and shows the ripe marker unless it is in recess.
 */
using UnityEngine;

public class Greenhouse : Desk
{
    public Transform turnPos;
    public EffectsController lightEffect;

    public override Vector3 TurnPos()
    {
        return turnPos.position;
    }

    protected override void OnRepairDesk()
    {
        base.OnRepairDesk();
        effect.Play();
    }

    public override void OnWreck()
    {
        base.OnWreck();
        effect.Stop();
    }

    protected override void OnJobComplete()
    {
        if (GameManager.instance.exploreController.isWillMoveComplete)
        {
            CreateDeskReward();
        }
        else
        {
            state = DeskState.WaitGain;
            if (!isRecess)
            {
                ripeController.Show();
            }
        }
    }

    public override void ResetDesk()
    {
        base.ResetDesk();
        effect.Stop();
    }
}
