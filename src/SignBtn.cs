/*
 * Shows a clickable sign icon while a day event is running. On ExcuteEvent it appears, takes the
 * event's icon and forwards clicks to the event; EndEventDrama hides it. Explore events, and
 * events whose maxChooseCount is 999, are ignored.
 */
using UnityEngine;

public class SignBtn : MonoBehaviour, IEventHandler
{
    private TweenScale tweenScale;
    private UISprite sprite;
    private System.Action action;
    // Use this for initialization
    void Start ()
    {
        // Listeners are registered before the object hides itself, because only OnEvent turns it
        // back on.
        EventManager.instance.AddEventListener(EventEnum.ExcuteEvent, this);
        EventManager.instance.AddEventListener(EventEnum.EndEventDrama, this);
        gameObject.SetActive(false);
        sprite = transform.Find("Sprite").GetComponent<UISprite>(); 
        tweenScale = gameObject.GetComponent<TweenScale>();
        tweenScale.enabled = false;
    }

    public void OnClickSignBtn()
    {
        if (action != null)
            action();
    }

    public void OnEvent(EventEnum e, Character character = null, System.Object obj = null)
    {
        if (obj is LogicEvent)
        {
            LogicEvent logicEvent = (LogicEvent) obj;
            // Ignored events leave the button as it is; they neither show nor hide it.
            if (logicEvent is ExploreLogicEvent || logicEvent.baseData.maxChooseCount == 999) return;
        }
        if(e == EventEnum.ExcuteEvent)
            gameObject.SetActive(true);
        else
        {
            gameObject.SetActive(false);
            return;
        }
        // ExcuteEvent must carry a DayLogicEvent; an object of any other type makes this cast
        // throw.
        DayLogicEvent dayEvent = (DayLogicEvent) obj;
        sprite.spriteName = dayEvent.data.icon.ToString();
        action = dayEvent.OnClickSign;
        tweenScale.enabled = true;
    }
}
