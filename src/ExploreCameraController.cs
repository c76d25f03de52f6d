/*
 * On a frame where a touch ends as a click, raycasts through the explore camera path and raises
 * ClickExploreReward for RewardPoint hits.
 */
using System;
using UnityEngine;

public class ExploreCameraController : MonoBehaviour
{
    void Update()
    {
        if (!GameInput.isStartTouch && GameInput.isEndTouch && GameInput.isTouchClick)
        {
            Common.ExploreRaycastClick(GameInput.touchPosition, Search);
        }
    }

    public void Search(GameObject obj)
    {
        if (obj.name.StartsWith("RewardPoint"))
        {
            EventManager.instance.OnEvent(EventEnum.ClickExploreReward, obj);
        }
    }
}
