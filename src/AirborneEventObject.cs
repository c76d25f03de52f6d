/*
 * A scene object flown along a random route and then clicked to finish: OnStart hides its
 * collider, adds the seasonal 10030 effect and copies one of two DotManager point lists with even
 * odds. It then places the object at the first point and starts Move. Each Move call tweens to
 * PosList[count] and advances count. Once every point is used, the scene_a action plays, and when
 * it ends the collider and the second material come on. ExcuteHandle finishes the event once
 * isActive() is false.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 事件，地面紙鶴
/// </summary>
public class AirborneEventObject : BaseEventObject, IEventHandler
{
    /// <summary>
    /// Route points for this flight; index 0 is also the starting position set in OnStart.
    /// </summary>
    private List<Vector3> PosList = new List<Vector3>();

    /// <summary>
    /// Index of the next point to tween to; Move reads it and then increments it.
    /// </summary>
    private int count = 0;

    private FairyActionController actionController;


    protected override void OnStart()
    {
        // Stays off until the landing action completes, so the object cannot be clicked while it
        // is flying.
        gameObject.GetComponent<BoxCollider>().enabled = false;
        base.OnStart();
        CreatEffectWithSeason(10030);
        if (Common.RandomHit(0.5f))
        {
            PosList.AddRange(DotManager.Instance.AAirBornPos);

        }
        else
        {
            PosList.AddRange(DotManager.Instance.BAirbornPos);
        }
        // Throws if the chosen DotManager list is empty.
        transform.position = PosList[0];
        actionController = transform.GetComponent<FairyActionController>();
        // The first material is used while flying; the landing callback swaps in materials[1] when
        // one exists.
        render.material = render.materials[0];
        Move();
    }

    private void Move()
    {
        // Example with 3 points: calls with count 0, 1 and 2 tween to points 0 to 2. The first of
        // these targets the point the object already stands on. On the next call 0+... count is 3,
        // so 3+1 > 3 and the landing branch runs.
        if (count + 1 > PosList.Count)
        {
            actionController.StartAction(BaseActionController.ActionType.scene_a, () =>
            {

                gameObject.GetComponent<BoxCollider>().enabled = true;
                if (render.materials.Length > 1)
                {
                    render.material = render.materials[1];
                }
            });
            effect.Play();
            return;
        }

        // The post-increment means the next call targets the following point.
        TweenCenter.MoveRandom(gameObject, PosList[count++], "Move");
    }

    protected override void ExcuteHandle(object obj)
    {
        // clickLife was decremented in OnEvent before this runs, so this branch is reached after
        // the click that leaves the object inactive.
        if (!isActive())
        {
            HideObj();
            logic.OnEventSuccess();
            logic.OnEndEvent();
            // Only characters whose isExplore is false are offered to AttempComplain.
            GameManager.instance.user.complainManager.AttempComplain(GameManager.instance.user.chas.Where(c => !c.isExplore).ToList<Character>(), ComplainType.GitFlyReward);
        }
    }
}
