/*
 * Wood desk that listens for RefreshMood events. An event whose payload is this desk's own object
 * goes to ExcuteHandle. Any other event shows the wood model only while the inventory holds item
 * 101.
 */
using UnityEngine;

public class Wood : Desk
{
    public GameObject woodModel;

    protected override void OnStart()
    {
        base.OnStart();
        EventManager.instance.AddEventListener(EventEnum.RefreshMood, this);
    }

    public override void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        if (obj is GameObject && (GameObject)obj == gameObject)
        {
            ExcuteHandle(obj);
        }
        else
        {
            woodModel.SetActive(GameManager.instance.inventory.hasItem(101));
        }
    }
}
