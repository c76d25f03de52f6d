using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A day event in which a visitor walks in from one side of the yard to one of the storage desks
/// that hold something (its entity) and back. With no such desk the event is forbidden: it shows no
/// sign, spawns nothing and ends at once.
/// </summary>
public class RandomEvent : DayLogicEvent
{
    protected List<Desk> entityList = new List<Desk>();

    protected Desk eventEntity;

    protected bool isForBit;

    protected ThiefEventObject obj;

    public RandomEvent(BaseEventData data) : base((DayEventData)data)
    {
        // The visitor's prefab is named after the class: ThiefEvent loads SO_Thief.
        prefabName = "SO_" + GetType().Name.Replace("Event", string.Empty);
        BeforeCreat();
    }

    protected virtual void BeforeCreat()
    {
        isForBit = false;
        entityList.Clear();
        eventEntity = null;
    }

    /// <summary>
    /// Fills entityList with the storage desks that hold items and picks one at random.
    /// </summary>
    protected void GetEventEntity()
    {
        entityList.Clear();
        entityList.AddRange(CollisionModeManager.instance.deskList.Where(d => d.isShowInventory && GameManager.instance.inventory.GetConsumeByDeskId(d.deskId).Count > 0));
        eventEntity = entityList.Count > 0 ? entityList[Random.Range(0, entityList.Count)] : null;
    }

    public override void OnStartEvent()
    {
        if (isForBit)
        {
            return;
        }
        base.OnStartEvent();
    }

    /// <summary>
    /// Spawns the visitor at one side of the yard and sends it to the entity; a forbidden event
    /// ends here and returns null.
    /// </summary>
    protected ThiefEventObject CreateEventObject(Desk entity)
    {
        if (isForBit || entity == null)
        {
            OnEndEvent();
            return null;
        }
        List<Vector3> side = Common.RandomHit(0.5f) ? DotManager.Instance.ThiefBothPosA : DotManager.Instance.ThiefBothPosB;
        Fairy visitor = LoadThief(prefabPath + prefabName, data.id, side[0]);
        ThiefEventObject eventObject = visitor.fairyActionController.gameObject.AddComponent<ThiefEventObject>();
        eventObject.SetLogic(this);
        // PosList[0] is where it comes from and leaves to, PosList[1] the desk it goes for.
        eventObject.PosList.Add(side[0]);
        eventObject.PosList.Add(entity.transform.position);
        prefabObjList.Add(eventObject);
        signObj = eventObject.gameObject;
        eventObject.StartEvent();
        return eventObject;
    }
}
