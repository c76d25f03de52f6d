/*
 * Base component for clickable scene objects. On Start it registers with EventManager for
 * ClickSceneObj before running the subclass OnStart hook, and on destroy it unregisters before
 * calling DestoryObject.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour , IEventHandler
{
	public enum SceneObjType
	{
		Event ,
		Desk ,
	}

	SceneObjType type;
	protected int clickLife = 1;

	protected virtual void OnStart()
	{
	}

	protected virtual void DestoryObject(){
		Destroy (gameObject);
		Destroy (this);
	}

	protected virtual void ExcuteHandle(object obj)
	{
		Debug.Log (gameObject.name + "\t 被点击了");
	}

	public virtual void OnEvent(EventEnum e , Character character=null , object obj=null){
	}

	public bool isActive()
	{
		// clickLife starts at 1, so an object counts as active until a subclass lowers it to zero.
		return clickLife > 0;
	}

	void Start()
	{
		EventManager.instance.AddEventListener (EventEnum.ClickSceneObj , this);
		OnStart ();
	}

	void OnDestroy() {
		EventManager.instance.RemoveEventListener (EventEnum.ClickSceneObj , this);
		DestoryObject ();
	}

	protected void SetDeskMode()
	{
		type = SceneObjType.Desk;
	}

	/// <summary>
	/// type starts at its default value, Event, so isEvent stays true until a subclass calls
	/// SetDeskMode.
	/// </summary>
	protected bool isEvent{
		get{ return type == SceneObjType.Event;}
	}
}
