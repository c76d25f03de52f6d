/*
 * A random event that gathers its entities before creation and sets isForBit when none exist. On
 * start it creates the event object from eventEntity.
 */
using UnityEngine;

public class ThiefEvent : RandomEvent
{
    public ThiefEvent(BaseEventData data) : base(data)
    {

    }

    protected override void BeforeCreat()
    {
        base.BeforeCreat();
        GetEventEntity();
        if (entityList.Count == 0)
        {
            isForBit = true;
        }
    }

    public override void OnStartEvent()
    {
        base.OnStartEvent();

        obj = CreateEventObject(eventEntity);
    }
}
