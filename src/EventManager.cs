/*
 * Event bus created on first access to instance: the getter spawns a GameObject, adds this
 * component and gives every EventEnum value an empty handler list, so indexing by any value never
 * misses a key. Listeners register per event, and OnEvent calls them in registration order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventManager : MonoBehaviour {
    private static EventManager _instance;
    Dictionary<EventEnum, List<IEventHandler>> eventDic = new Dictionary<EventEnum, List<IEventHandler>>();
    public static EventManager instance {
        get {
            if (_instance == null) {
                GameObject go = new GameObject("[EventManager]");
                _instance = go.AddComponent<EventManager>();
                _instance.init();
            }
            return _instance;
        }
    }

    void init() {
        eventDic.Clear();
        initEventDic();
    }
    /// <summary>
    /// Drops every listener and keeps an empty list for each EventEnum value.
    /// </summary>
    public void Clear() {
        eventDic.Clear();
        initEventDic();
    }
    void initEventDic() {
        foreach (EventEnum e in Enum.GetValues(typeof(EventEnum))) {
            eventDic.Add(e, new List<IEventHandler>());
        }
    }

    /// <summary>
    /// The same handler can be added twice and is then called twice per event.
    /// </summary>
    public void AddEventListener(EventEnum e, IEventHandler handler) {
        eventDic[e].Add(handler);
    }

    /// <summary>
    /// Removes only the first matching entry; a handler that was never added is ignored.
    /// </summary>
    public void RemoveEventListener(EventEnum e, IEventHandler handler) {
        eventDic[e].Remove(handler);
    }

    public void OnEvent(EventEnum e, object obj) {
        OnEvent(e, null, obj);
    }

    /// <summary>
    /// A handler that adds or removes a listener for this event while it runs changes the list
    /// inside the foreach, which List&lt;T&gt; rejects with InvalidOperationException.
    /// </summary>
    public void OnEvent(EventEnum e, Character cha = null, object obj = null) {
        List<IEventHandler> list = GetEvents(e);
        foreach (IEventHandler handler in list) {
            handler.OnEvent(e, cha,obj);
        }
    }

    List<IEventHandler> GetEvents(EventEnum e) {
        return eventDic[e];
    }

}
