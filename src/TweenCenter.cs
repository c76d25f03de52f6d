/*
 * Static helpers that build iTween parameter tables to move objects, run values over time, fade
 * and flip, plus two character helpers. Translation eases out over a relative offset. The other
 * movers use linear easing toward an absolute target, local or world. The value helpers give each
 * step to an onupdate callback as an object, which the caller applies.
 */
using System;
using UnityEngine;
using System.Collections;

public class TweenCenter : MonoBehaviour
{
	public static void Translation(GameObject obj, Vector3 pos, float time = 1, Action<object> complete = null)
	{
		// The target is the current local position plus the offset: starting at (0,0,0) with pos
		// (0,10,0), it ends at (0,10,0). The completion callback is added only when one is given.
		var paragram = iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "islocal", true, "time", time, "position", obj.transform.localPosition + pos);
		if(complete != null)
			paragram.Add("oncomplete", complete);
		iTween.MoveTo(obj, paragram);

	}

	/// <summary>
	/// Runs linearly from fm to to after the delay and reports each value to update.
	/// </summary>
	public static void ValueTo(GameObject obj, float fm, float to, float time, float delay, Action<object> update, Action<object> complete)
	{
		iTween.ValueTo(obj, new Hashtable{
			{"easetype",iTween.EaseType.linear},
			{"islocal", false},
			{"from",fm},
			{"to",to},
			{"delay",delay},
			{"time",time},
			{"onupdate",update},
			{"oncomplete", complete}
		});
	}

	/// <summary>
	/// Moves to pos in the parent's local space; Move below does the same in world space.
	/// </summary>
	public static void LocalMove(GameObject obj, Vector3 pos, float time, Action<object> complete)
	{
		iTween.MoveTo(obj, new Hashtable{
			{"easetype",iTween.EaseType.linear},
			{"islocal",true},
			{"time",time},
			{"position", pos},
			{"oncomplete",complete}
		});
	}

	public static void Move(GameObject obj, Vector3 pos, float time, Action<object> complete)
	{
		iTween.MoveTo(obj, new Hashtable{
			{"easetype",iTween.EaseType.linear},
			{"islocal",false},
			{"time",time},
			{"position", pos},
			{"oncomplete",complete}
		});
	}

	public static void ChangeAlpha(UIWidget widget, float delay, float time, float fm, float to, Action<object> complete)
	{
		// Writes each step into widget.alpha and follows the game's time scale. No easetype is
		// given, so iTween's default curve applies.
		iTween.ValueTo(widget.gameObject, new Hashtable{
			{"delay",delay},
			{"from",fm},
			{"to", to},
			{"time",time},
			{"ignoretimescale",false},
			{"onupdate",new Action<object>(com => { widget.alpha = (float)com; })},
			{"oncomplete",complete}
		});
	}

	/// <summary>
	/// Always runs from 1 to 0 and ignores time scale; onupdate must apply the value.
	/// </summary>
	public static void ChangeAlpha(GameObject obj, float time, Action<object> onupdate, Action<object> complete)
	{
		iTween.ValueTo(obj, new Hashtable{
			{"from", 1f},
			{"to", 0f},
			{"time", time},
			{"ignoretimescale", true},
			{"onupdate",onupdate},
			{"oncomplete", complete}
		});
	}

	public static void TurnAround(GameObject obj, float time, Action<object> onupdate)
	{
		// Same flip with a completion callback that does nothing.
		TurnAround(obj, time, onupdate, o => {});
	}

	public static void TurnAround(GameObject obj, float time, Action<object> onupdate, Action<object> complete)
	{
		// Runs from the sign of the z scale to its opposite. z = 0.8 gives 1 to -1, while z of 0
		// or below gives -1 to 1.
		var fromScaleZ = obj.transform.localScale.z > 0 ? 1f : -1f;
		var toScaleZ = obj.transform.localScale.z > 0 ? -1f : 1f;
		iTween.ValueTo(obj, new Hashtable{
			{"from", fromScaleZ},
			{"to", toScaleZ},
			{"time", time},
			{"ignoretimescale", true},
			{"onupdate",onupdate},
			{"oncomplete", complete},
		});
	}

	/// <summary>
	/// Places the character at once, without a tween. It turns the character to face the other way
	/// when Common.LeftOrRight returns "l", moves it onto the chosen desk, sets a fixed pose on its
	/// animation transform, then calls complete with null.
	/// </summary>
	public static void ShangChuang(CharacterActionController actionControll, float time, Action<object> complete)
	{
		string str = Common.LeftOrRight(actionControll.transform.position, actionControll.cha.chooseDesk.transform.position);
		if(str == "l")
		{
			actionControll.OppFace();
		}
		actionControll.transform.localEulerAngles = Vector3.zero;
		actionControll.transform.position = actionControll.cha.chooseDesk.transform.position;
		
		actionControll.animation.transform.localPosition = new Vector3(0.535f, 0.733f, -1.317f);
		actionControll.animation.transform.localEulerAngles = new Vector3(-5.37f, 53.5f, 30);
		if(complete != null)
		{
			complete(null);
		}
	}

	public static void Xiachuang(CharacterActionController actionControll, float time, Action<object> complete)
	{
	}

	/// <summary>
	/// 男角色随机走动
	/// </summary>
	public static void MoveRandom(GameObject obj, Vector3 moveto, string complete = "")
	{
		// Duration follows distance: 10 units takes 2 seconds. complete is a method name that
		// iTween calls by string.
		float distance = Vector3.Distance(moveto, obj.transform.position);
		float time = distance / 5f; //角色移动速度5
		var paradic = iTween.Hash("easetype", iTween.EaseType.linear, "islocal", false, "time", time, "position", moveto);
		if(!string.IsNullOrEmpty(complete))
			paradic.Add("oncomplete", complete);

		iTween.MoveTo(obj, paradic);
	}
}
