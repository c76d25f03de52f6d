/*
 * Plays animation clips on a Unity Animation component and mirrors the model to face left or
 * right. Each ActionType becomes a clip name by lowercasing its enum name, so every play, length
 * lookup and timed callback depends on clips named that way. Facing is shown by negating the z
 * scale of the animated object against a cached base scale, and the side is stored in direction as
 * "l" or "r". The timed variants schedule Timer callbacks on the animated object, with delays
 * taken from clip lengths.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseActionController : MonoBehaviour {
	public Animation animation;
	private Vector3 _baseScale;

	public enum ActionType
	{
		attack,
		attack_yuancheng,
		beiji,
		bushoulong,
		chaocai,
  chuiziqiaoji,
		idle,
  critical_damage,
		moving,
		read,
		sit_down,
		stand_up,
		hurt,
		play_guitar,
		walk,
  water,
		dig,
		working,
		working_squat,
		xiachuang,
		shangchuang,
		zhunbei,
		hands_up,
		hands_down,
		die,
		shaobeiguancha,
		qiurao,
  dianji,
  desk_a,
  desk_b,
  desk_c,

  scene_a,
  scene_b,
  grass,
	}
	/// <summary>
	/// The scale is read lazily on first use, and a zero vector means it has not been read yet. The
	/// first read must happen while the model is unflipped, or the negated z would be cached as the
	/// base.
	/// </summary>
	protected Vector3 baseScale {
		get {
			if (_baseScale == Vector3.zero) {
				_baseScale = animation.gameObject.transform.localScale;
			}
			return _baseScale;
		}
	}

	protected string direction = "";
	public string GetDirection() {
		return this.direction;
	}

	public virtual void SetDirection(string str) {
		direction = str;
	}

	public void ChangeFaceDirection() {
		// Any value other than "l", including the initial empty string, counts as right, so the
		// first call turns the model left.
		ChangeDirection(direction == "l" ? "r" : "l");
	}

	public void ChangeDirection(string direction) {
		if (direction.Equals("l")) {
			// Left means z scale is negated. Any other string restores the base scale.
			animation.gameObject.transform.localScale = new Vector3(baseScale.x, baseScale.y, baseScale.z * -1);
		} else {
			animation.gameObject.transform.localScale = baseScale;
		}
		SetDirection(direction);
	}
 
	public void ChangeDirectionLocal(Vector3 v3) {
		// Compares against local position, whereas the Vector3 overload below uses world position.
		// Only an "l" result faces left.
		if (!Common.LeftOrRight(v3, gameObject.transform.localPosition).Equals("l")) {
			animation.gameObject.transform.localScale = baseScale;
			SetDirection("r");
		} else {
			animation.gameObject.transform.localScale = new Vector3(baseScale.x, baseScale.y, baseScale.z * -1);
			SetDirection("l");
		}
	}

	public void ChangeDirection(Vector3 V3) {
		if (!Common.LeftOrRight(V3, gameObject.transform.position).Equals("l")) {
			animation.gameObject.transform.localScale = baseScale;
			SetDirection("r");
		} else {
			animation.gameObject.transform.localScale = new Vector3(baseScale.x, baseScale.y, baseScale.z * -1);
			SetDirection("l");
		}
	}

 /// <summary>
 /// 开始战斗动作
 /// </summary>
 public virtual void StartBattleAction(ActionType type, System.Action damage, System.Action end){
   // The lookup throws KeyNotFoundException for types missing from damagePoint. For example, with
   // a 1.2 s attack clip, damage fires at 0.5 s and end fires 0.7 s later, at the clip's end.
   float damageTime = damagePoint[type];
   float endTime = animation.GetClip(type.ToString().ToLower()).length - damageTime;
   StartAction(type, false);
   Timer.RunTimer(animation.gameObject, () =>{
     if(damage != null){
       damage();
     }
     Timer.RunTimer(animation.gameObject, () =>{
       if(end != null){
         end();
       }
     }, endTime, null, "");
   }, damageTime, null, "");
 }

/// <summary>
/// Seconds into each clip at which the damage callback fires.
/// </summary>
private static Dictionary<ActionType, float> damagePoint = new Dictionary<ActionType, float>{
    {ActionType.attack, 0.5f},  
    {ActionType.dig, 0.4f},
    {ActionType.attack_yuancheng, 0.7f},
  };

	public virtual void StartAction(ActionType type, ActionType nextType, System.Action action = null) {
		StartAction(type, false);
    // After the first clip's full length, the code switches to nextType on loop and then runs
    // action.
    Timer.RunTimer(animation.gameObject, () =>{
			StartAction(nextType, true);
      if(action != null){
        action();
      }
    }, animation.GetClip(type.ToString().ToLower()).length, "", "");
	}

  public float GetActionLength(ActionType type){
    return animation.GetClip(type.ToString().ToLower()).length;
  }

	public virtual void StartAction(ActionType type, bool playLoop = true) {
		animation.Play(type.ToString().ToLower(), PlayMode.StopAll);
		// Once plays the clip a single time and Loop repeats it.
		animation.wrapMode = playLoop ? WrapMode.Loop : WrapMode.Once;
	}

  public virtual void StartAction(ActionType type, System.Action action) {
		StartAction(type, false);
		// Stopping the named timer first cancels a callback still pending from an earlier call to
		// this overload, so only the latest action fires.
		Timer.Stop(animation.gameObject, "StartAction_type_action");
    Timer.RunTimer(animation.gameObject, () =>{
      if(action != null){
        action();
      }
    }, animation.GetClip(type.ToString().ToLower()).length, "", "StartAction_type_action");
	}

  public virtual void StopAction() {
    animation.Stop();
  }

  [ContextMenu("Test")]
  public void Test() {
    StartAction(ActionType.desk_a, false);
  }
}
