/*
 * Handles scene-object clicks for this desk, passing the game's chosen character to its handler
 * when one exists, otherwise the event payload.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseDesk : BaseObject
{
    public override void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        // A payload that is some other GameObject means the click targeted another object; null or
        // non-GameObject payloads continue.
        if(obj is GameObject target && target != this.gameObject)
        {
            return;
        }
        if (e == EventEnum.ClickSceneObj)
        {
            if(GameManager.instance.chooseCha != null)
            {
                ExcuteHandle(GameManager.instance.chooseCha);
            }
            else
            {
                ExcuteHandle(obj);
            }
        }
    }

    public static List<int> outdoorDesk = new List<int>() { 202, 208, 209, 214 };
}
