using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An event at home during the day or at night, built from a DayEventData row. Its result falls on
/// the characters at home. The sign button shows its icon, and a tap on the sign looks at the
/// event's scene object.
/// </summary>
public class DayLogicEvent : LogicEvent
{
    public DayEventData data;

    /// <summary>
    /// The event's object in the scene, set by the subclass once it exists.
    /// </summary>
    protected GameObject signObj;

    public DayLogicEvent(DayEventData data) : base(data)
    {
        this.data = data;
        id = data.id;
        name = data.name;
        // Everyone alive and at home when the event is made takes its result, in team order.
        chaTargetList = GameManager.instance.user.chas.Where(c => c.isAlive && !c.isExplore).ToList();
    }

    /// <summary>
    /// Picks the class named by the row's classKey; a key with no class of its own (NullEvent,
    /// PYEvent, MeetingEvent...) gets a plain DayLogicEvent.
    /// </summary>
    public static DayLogicEvent GetEvent(DayEventData data)
    {
        if (data.classKey.Equals("AirborneEvent"))
        {
            return new AirborneEvent(data);
        }
        if (data.classKey.Equals("BugEvent"))
        {
            return new BugEvent(data);
        }
        if (data.classKey.Equals("WildAnimalEvent"))
        {
            return new WildAnimalEvent(data);
        }
        if (data.classKey.Equals("ThiefEvent"))
        {
            return new ThiefEvent(data);
        }
        if (data.classKey.Equals("JoinEvent"))
        {
            return new JoinEvent(data);
        }
        if (data.classKey.Equals("WeatherEvent"))
        {
            return new WeatherEvent(data);
        }
        return new DayLogicEvent(data);
    }

    public override void OnStartEvent()
    {
        base.OnStartEvent();
        if (GetType() == typeof(DayLogicEvent))
        {
            RunWithoutObject();
        }
    }

    /// <summary>
    /// An event with no scene object warns, then after the warning applies its result, lets the
    /// characters talk and ends.
    /// </summary>
    protected void RunWithoutObject()
    {
        ProcessChaWarning();
        Timer.RunTimer(() =>
        {
            OnEventSuccess();
            ProcessChasChat(OnEndEvent, 3f);
        }, 3f);
    }

    public void OnClickSign()
    {
        if (signObj != null)
        {
            CameraController.instance.LookPos(signObj.transform.position);
        }
    }

    /// <summary>
    /// Loads prefabPath + prefabName + suffix and hands the event to its event object. The object's
    /// class is the event's class name plus "Object" (AirborneEvent → AirborneEventObject).
    /// </summary>
    protected GameObject LoadPrefab(string suffix)
    {
        GameObject obj = ResourcesManager.LoadGameObject(prefabPath + prefabName + suffix);
        BaseEventObject eventObject = (BaseEventObject)obj.GetComponent(Type.GetType(GetType().Name + "Object"));
        eventObject.SetLogic(this);
        prefabObjList.Add(eventObject);
        return obj;
    }

    protected WildAnimal LoadWildAnimal(int id, Vector3 pos)
    {
        WildAnimal wild = new WildAnimal(id, pos);
        fairyEvetList.Add(wild);
        return wild;
    }

    /// <summary>
    /// The living character at home nearest to obj, or null when there is none.
    /// </summary>
    protected Character GetNearCha(GameObject obj)
    {
        Character near = null;
        float nearDistance = float.MaxValue;
        foreach (var cha in GameManager.instance.user.chas)
        {
            if (!cha.isAlive || cha.isExplore)
            {
                continue;
            }
            float distance = Vector3.Distance(obj.transform.position, cha.actionController.transform.position);
            if (distance < nearDistance)
            {
                nearDistance = distance;
                near = cha;
            }
        }
        return near;
    }

    /// <summary>
    /// The first target still at home says the row's warning chat; a warningId of 0 says nothing.
    /// </summary>
    protected void ProcessChaWarning()
    {
        Character cha = chaTargetList.FirstOrDefault(c => c.isAlive && !c.isExplore);
        if (cha != null)
        {
            cha.chatBullel.Show(data.warningId);
        }
    }

    /// <summary>
    /// The targets at home say the row's chat one line each, in turn (lines split by '#'), and
    /// onEnd runs delay seconds after the last line; with no chat it runs after delay.
    /// </summary>
    protected void ProcessChasChat(Action onEnd, float delay)
    {
        List<Character> chas = chaTargetList.Where(c => c.isAlive && !c.isExplore).ToList();
        List<string> chats = new List<string>();
        if (GameDataManager.instance.chatDataDic.ContainsKey(data.chatId))
        {
            chats.AddRange(GameDataManager.instance.chatDataDic[data.chatId].task.Split('#'));
        }

        int index = 0;
        Action next = null;
        next = () =>
        {
            if (index >= chas.Count || index >= chats.Count)
            {
                Timer.RunTimer(() =>
                {
                    if (onEnd != null)
                    {
                        onEnd();
                    }
                }, delay);
                return;
            }
            Character cha = chas[index];
            string chat = chats[index];
            index++;
            cha.chatBullel.ShowByTime(chat, delay, next);
        };
        next();
    }
}
