/*
 * Drives a character's movement and animations around the desk it has chosen, on top of
 * FairyActionController. StartAction moves the character to a point supplied by the desk.
 * _MoveToWork then turns it toward the desk and plays either the looping working animation or the
 * desk's own action and effect. Random wandering chains itself through a timer named "RandomWlak"
 * until StopWalk or EndDayAction ends it. Direction changes also refresh the think widget while it
 * is visible.
 */
using UnityEngine;
using System.Threading;
using System;

public class CharacterActionController : FairyActionController {
 [HideInInspector]
  public Character cha;

  [ContextMenu("Test")]
  public void Test(){
    cha.chatBullel.Show("ssss", ()=>{
       Debug.LogError("1");
    }, ()=>{
       Debug.LogError("0");
    },2.5f, null, true);
  }

	public void StartAction() {
		// The think widget stays shown if the character is already moving to work.
		if (!cha.isMovingWork) {
			cha.thinkWidget.Hide();
		}
		MoveToWork();
	}

	public void _MoveToTarget() {
		StartReady();
		TurnAround();
	}

  public override void MoveOver(){
    if(GameManager.instance.isRun){
			cha.thinkWidget.Hide();
    }
  }

	private void MoveToWork() {
		MoveToTarget(() => {
			_MoveToWork();
		});
	}

  public void OnWillEndChaJob(){
    // Applies only to desk 211 that is built and about to complete. It plays stand_up once and
    // then loops idle.
    if(cha.chooseDesk != null && cha.chooseDesk.deskId == 211 && !cha.chooseDesk.isCreateState && cha.chooseDesk.isWillComplete()){
      StartAction(ActionType.stand_up, ActionType.idle, null);
    }
  }

  protected override void BaseStartAction(ActionType type) {
    if(lastShowActionObj != null){
      lastShowActionObj.gameObject.SetActive(false);
    }

    string name = "";
    // Attack, dig and attack_yuancheng look up the weapon prop, for example "Prop_7" for weapon id
    // 7. If the weapon is null the name stays empty. If cha is null the condition fails and the
    // enum name is used instead.
    if(cha != null && (type == ActionType.attack || type == ActionType.dig || type == ActionType.attack_yuancheng)){
      if(cha.Weapon != null){
        name = "Prop_" +  cha.Weapon.id;
      }
    }else{
      name = type.ToString();
    }

    // The object is shown only if it exists and is inactive. lastShowActionObj records it so the
    // next call can hide it.
    if(actionObjDic.ContainsKey(name) && actionObjDic[name] != null && !(actionObjDic[name].gameObject.activeSelf)){
      actionObjDic[name].gameObject.SetActive(true);
      lastShowActionObj = actionObjDic[name];
    }
  }

	private void _MoveToWork() {
		TurnAround();
		if (GameManager.instance.isRun) {
			cha.thinkWidget.Hide();
		}
		// Shabby or under-construction desks get the looping working animation plus the ruins
		// effect instead of the desk's own action.
		if (cha.chooseDesk.isShabby || cha.chooseDesk.isCreateState) {
			StartAction(ActionType.working, true);

      if(cha.chooseDesk.ruins != null){
         cha.chooseDesk.ruins.PlayEffect();
      }
		} else {
			// Desk 211 forces a left-facing direction, overriding the TurnAround above.
			if (cha.chooseDesk.deskId == 211) {
				ChangeDirection("l");
			}

			StartAction(cha.chooseDesk.actionType, cha.chooseDesk.isActionLoop);
     // Desk 214 (isLoopEffect) is left to PlayLoopEffect. Desk 213 first moves its effect to the
     // character's position.
     if(!isLoopEffect && cha.chooseDesk.effect != null){
        if(cha.chooseDesk.deskId == 213){
          cha.chooseDesk.effect.transform.position = cha.actionController.transform.position;
          cha.chooseDesk.effect.Play();
        }else{
           cha.chooseDesk.effect.Play();
        }
     }
		}
	}

 protected override void PlayLoopEffect(){
    // Skipped while moving to work, while the game is not running, or during battle.
    if(!isMovingWork && GameManager.instance.isRun && isLoopEffect){
      if(fairy.battleController != null && fairy.battleController.isInBattle){
        return;
      }
      cha.chooseDesk.effect.Play();
    }
 }

 public bool isLoopEffect{
   get{
     if(cha == null){
       return false;
     }
     if(cha.chooseDesk == null){
       return false;
     }
     return cha.chooseDesk.deskId == 214;
   }
 }
public void StopWalk(){
	if(gameObject != null){
		Timer.Stop(gameObject, "RandomWlak");
		StopNav();
	}

	// Cleared even when the gameObject check fails.
	isRandomWalk = false;
}

private bool _RandomWlakWhere(Vector3 v3){
	// Accepts only points more than one unit from the character, so each wander goes somewhere
	// new.
	return (Vector3.Distance(gameObject.transform.position, v3) > 1);
}


public bool isRandomWalk = false;

[ContextMenu("RandomWlak")]
public void RandomWlak(){
	// The character held by the explore controller never wanders.
	if(GameManager.instance.exploreController.cha == cha){
		return;
	}

	Vector3 randomPos = GameManager.instance.RandomPosition(_RandomWlakWhere);
	GameManager.chooseV3.Add(randomPos);

	MoveToTarget(randomPos, () =>{
		StartIdle();
		ChangeDirection( Common.RandomHit(0.5f) ? "l" : "r");
		// On arrival the character idles, faces a random side, and after 3–10 s picks the next
		// point, but only if the game is still running. The timer name lets StopWalk break the
		// chain.
		Timer.RunTimer(gameObject, () => {
			if(GameManager.instance.isRun){
				RandomWlak();  
			}
		}, UnityEngine.Random.Range(3f, 10f), null, "RandomWlak");
	}, true, ActionType.walk);

  isRandomWalk = true;
}

  public void MoveToTarget(System.Action moveComplete) {
    // The desk computes the approach point from the character's current position.
    Vector3 targetV3 = cha.chooseDesk.cratePosition(gameObject.transform.position).position;
    MoveToTarget(targetV3, moveComplete, true, BaseActionController.ActionType.moving);
  }

  Vector3 Offset() {
    return new Vector3 (UnityEngine.Random.Range (0f, 1f), 0, UnityEngine.Random.Range (0f, 1f)) / 10;
  }
  /// <summary>
  /// 更换朝向
  /// </summary>
  public void OppFace() {
    // Always sets the negated z scale, so repeated calls keep the model flipped rather than
    // toggling it.
    animation.gameObject.transform.localScale = new Vector3(baseScale.x, baseScale.y, baseScale.z * -1);
  }

	[ContextMenu("EndDayAction")]
	/*每日0点结算*/
	public void EndDayAction() {
		if (isRandomWalk) {//结束随机游走
			StopWalk();

			if (cha.isAlive) {
				StartIdle();
			}
		}
	}

  /// <summary>
  /// 开始工作
  /// </summary>
  public void StartWork() {
    StartAction(ActionType.working, true);
  }

	/// <summary>
	/// 开始准备
	/// </summary>
	public void StartReady() {
		StartAction(ActionType.zhunbei, false);
	}

	/// <summary>
	/// 开始举手
	/// </summary>
	public void StartHandsUp() {
		StartAction(ActionType.hands_up, false);
	}

	/// <summary>
	/// 开始放下手
	/// </summary>
	public void StartHandsDown() {
		StartAction(ActionType.hands_down, false);
    // Returns to idle 0.667 s after hands_down starts.
    Timer.RunTimer(this.animation.gameObject, this.StartIdle, 0.667f);
	}

  /// <summary>
  /// 开始上床
  /// </summary>
  public void StartShangchuang() {
    StartAction(ActionType.shangchuang, false);
	}

  /// <summary>
  /// 开始下床
  /// </summary>
  public void StartXiachuang() {
    StartAction(ActionType.xiachuang, false);
	}


  public override void SetDirection(string str) {
    base.SetDirection(str);

    // The widget is refreshed only while it is active in the hierarchy.
    if(cha != null && cha.thinkWidget.gameObject.activeInHierarchy){
      cha.thinkWidget.Refresh();
    }
  }

  private bool needTurnAround {
    get {
      // True when the desk side disagrees with the z scale sign, that is, "l" with positive z or
      // "r" with negative z.
      if(Common.LeftOrRight(base.transform.position, cha.chooseDesk.transform.position) == "l") {
        if (animation.transform.localScale.z > 0)
        {
          return true;
        }
      }
      if (Common.LeftOrRight(base.transform.position, cha.chooseDesk.transform.position) == "r")
      {
        if (animation.transform.localScale.z < 0)
        {
          return true;
        }
      }
      return false;
    }
  }

  /// <summary>
  /// 朝有工作物的方向转身
  /// </summary>
  public void TurnAround() {
    ChangeDirection(cha.chooseDesk.TurnPos());

  }

  public void WillRun(string str) {
    // Uses MonoBehaviour.Invoke to call the method named str on this component after 0.1 s.
    base.Invoke(str, 0.1f);
  }

  public void CancelChooseDesk() {
    StopMoveing();
  }

  public void StopMoveing() {
    // Navigation is halted only when the character is moving to work. Timers and iTween tweens on
    // this object are stopped in every case.
    if (cha.isMovingWork) {
      nav.isStopped = true;
      SetIsMovingStatus(false);
    }

    Timer.Stop(gameObject, "");
    iTween.Stop(gameObject);
  }

  [ContextMenu("RandomMoveTest")]
  public void RandomMoveTest() {   
    Vector3 randomPos = GameManager.instance.RandomPosition();

    MoveToTarget(randomPos, () => {
      StartIdle();
    }, true, ActionType.moving);
  } 
  public override void Clear(){
    // Clearing only stops random wandering.
    StopWalk();
  }
}
