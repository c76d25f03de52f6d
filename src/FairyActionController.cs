/*
 * Drives one character's animation, held props, action sounds and NavMesh movement. SetFaily must
 * run first: it fetches the NavMeshAgent and builds the prop table that actions use. Each action
 * goes through BaseStartAction, which hides the last shown prop and shows the one named after the
 * action, then through _StartAction, which plays the clip, records lastType and, when looping,
 * repeats the action sound once per clip length. MoveToTarget configures the agent and stores a
 * callback. Update waits for the computed path, then schedules a "Nav Move" timer for path length
 * divided by speed that stops the agent and runs MoveOver and the callback.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System;

public class FairyActionController : BaseActionController
{
	[HideInInspector]
	public OutlineController outlineController;
	public NavMeshAgent nav;
	public Fairy fairy;
	[HideInInspector]
	public bool isMovingWork = false;

	bool isWaitingMoveEnd = false;
	Action moveCompleteAction;

	/// <summary>
	/// Maps an ActionType name, or a "Prop_4xx" string, to the prop transform found under the
	/// model; a value is null when no matching bone exists.
	/// </summary>
	protected Dictionary<string, Transform> actionObjDic = new Dictionary<string, Transform> ();

	/// <summary>
	/// Set by _StartAction; isAction compares against it, and PauseAction and ResumeAction use it
	/// to find the clip to freeze.
	/// </summary>
	ActionType lastType;

	public bool isSampleAction = false;

	/// <summary>
	/// Remembered so the next action can hide it before showing its own prop.
	/// </summary>
	protected Transform lastShowActionObj;

	// 角色播放音效的Timer
	Timer loopSFXRpt;

	public bool isPause = false;
	/// <summary>
	/// Clip time saved by PauseAction and restored by ResumeAction.
	/// </summary>
	float animationTime = 0;

	// 角色每次移动结束的回调
	public virtual void MoveOver(){ }

	// 角色自身向右的方向由角色模型方向决定，为了解决过门宽度计算，以及立刻改变朝向的情况；增加此功能
	public void AddDirectionFixed() {
		DirectionFixed directionFixed = animation.gameObject.AddComponent<DirectionFixed>();
		directionFixed.SetActionController (this);
	}

	// 角色关联道具 初始化所有的道具 对应的模型 挂载在合适的骨骼上
	public void InitPropItem() {
		// Dictionary.Add throws on a duplicate key, so this method may run only once per instance;
		// calling SetFaily a second time fails here.
		actionObjDic.Add(ActionType.play_guitar.ToString(), GetTransformByName(animation.transform, "SO_213"));
		actionObjDic.Add(ActionType.read.ToString(), GetTransformByName(animation.transform, "Prop_002"));
		actionObjDic.Add(ActionType.chaocai.ToString(), GetTransformByName(animation.transform, "Prop_003"));
		actionObjDic.Add(ActionType.shaobeiguancha.ToString(), GetTransformByName(animation.transform, "Prop_004"));
		actionObjDic.Add(ActionType.water.ToString(), GetTransformByName(animation.transform, "Prop_006"));
		actionObjDic.Add(ActionType.bushoulong.ToString(), GetTransformByName(animation.transform, "Prop_007"));
		actionObjDic.Add(ActionType.chuiziqiaoji.ToString(), GetTransformByName(animation.transform, "Prop_005"));
		actionObjDic.Add(ActionType.dig.ToString(), GetTransformByName(animation.transform, "Prop_001"));
		actionObjDic.Add(ActionType.attack_yuancheng.ToString(), GetTransformByName(animation.transform, "Prop_008"));
		actionObjDic.Add("Prop_403", GetTransformByName(animation.transform, "Prop_009"));
		actionObjDic.Add("Prop_405", GetTransformByName(animation.transform, "Prop_010"));
		// Several keys can point at one model; dig and "Prop_406" both resolve "Prop_001", and
		// attack_yuancheng and "Prop_423" both resolve "Prop_008".
		actionObjDic.Add("Prop_406", GetTransformByName(animation.transform, "Prop_001"));
		actionObjDic.Add("Prop_407", GetTransformByName(animation.transform, "Prop_011"));
		actionObjDic.Add("Prop_408", GetTransformByName(animation.transform, "Prop_012"));
		actionObjDic.Add("Prop_411", GetTransformByName(animation.transform, "Prop_013"));
		actionObjDic.Add("Prop_416", GetTransformByName(animation.transform, "Prop_014"));
		actionObjDic.Add("Prop_417", GetTransformByName(animation.transform, "Prop_015"));
		actionObjDic.Add("Prop_422", GetTransformByName(animation.transform, "Prop_016"));
		actionObjDic.Add("Prop_423", GetTransformByName(animation.transform, "Prop_008"));
		actionObjDic.Add("Prop_427", GetTransformByName(animation.transform, "Prop_017"));

		// Registering the prop renderers with the outline also lets SetChaAlpha fade them with the
		// body.
		if (outlineController != null) {
			foreach (var prop in actionObjDic.Values) {
				if (prop != null) {
					outlineController.outlineRenderer.Add (prop.GetComponent<Renderer> ());
				}
			}
		}

		HidePropItem ();
	}

	// 隐藏所有的道具
	private void HidePropItem() {
		foreach (var prop in actionObjDic.Values) {
			if (prop == null) {
				continue;
			}
			if (prop.gameObject.activeSelf) {
				prop.gameObject.SetActive (false);
			}
		} 
	}

	public void SetFaily(Fairy fairy){
		this.fairy = fairy;
		InitNav ();
		InitPropItem ();
	}
	
	public void InitNav()
	{
		nav = this.gameObject.GetComponent<NavMeshAgent>();
		if (nav != null) {
			nav.speed = 5.4f;
			nav.stoppingDistance = 0.3f;
			nav.acceleration = 100;
			nav.radius = 0;
			nav.height = 0;
		}
	}
	
	/// <summary>
	/// Depth-first search below transform, not including transform itself. For each child in order,
	/// it checks for a name containing the text, then for a direct grandchild with that exact name,
	/// then recurses, and it returns the first hit. Because containment is used, "Prop_001" also
	/// matches a child named "Prop_0010". Returns null when nothing matches.
	/// </summary>
	public Transform GetTransformByName(Transform transform,string name){
		foreach ( Transform child in transform)
		{
			if(child.name.Contains(name)){
				return child;
			}
			else if(child.Find(name)!=null){
				return child.Find(name);
			}
			else{
				Transform trans = GetTransformByName(child,name);
				if(trans == null){
					continue;
				}
				else{
					return trans;
				}
			}
		}
		return null;
	}


	/// <summary>
	/// 设置角色移动状态，并打开/禁止可点击按钮
	/// </summary>
	/// <param name="isMoving"></param>
	public void SetIsMovingStatus(bool isMoving = false)
	{
		this.isMovingWork = isMoving;

		// Needs a HomePageView registered with UIController; the start button is disabled for as
		// long as the character is moving.
		HomePageView homePageView = UIController.instance.GetUI<HomePageView> ();
		homePageView.SetStartBtnClickable (!isMoving);
		homePageView.SetDisableButtonMessage (Common.L ("HomePageView_5"));
	}

	public void MoveToTarget(Vector3 aimPos, Action moveComplete,bool isCheck = true,ActionType actionType = ActionType.moving,float speed = 0)
	{
		this.ChangeDirection(aimPos);

		float distance = Vector3.Distance (aimPos, this.gameObject.transform.position);
		// With isCheck, a target within 0.2 units completes at once: no animation, no agent, and
		// the callback runs before this method returns. moveComplete is invoked without a null
		// check.
		if (isCheck && distance <= 0.2f) {
			SetIsMovingStatus (false);
			MoveOver ();
			moveComplete ();			
			return;
		}

		SetIsMovingStatus (true);
		StartAction (actionType, true);
		
		nav.enabled = true;
		
		// Clears any earlier path so a stale destination cannot finish this move, and lifts the stop
		// left by an earlier arrival or StopNav.
		nav.ResetPath ();
		nav.isStopped = false;

		// A speed of 0 selects the default: 5.4 for moving, 2.5 for any other action such as walk.
		if (speed != 0) {
			nav.speed = speed;
		} else {
			nav.speed = actionType == ActionType.moving ? 5.4f : 2.5f;	
		}

		nav.SetDestination (aimPos);

		this.moveCompleteAction = moveComplete;
		// Hands the move over to Update, which waits until the agent has a path before it times
		// the arrival.
		isWaitingMoveEnd = true;
	}
	
	public void StartMoving()
	{
		StartAction (ActionType.moving);
	}


	public void StartAttack(bool isLoop = true){
		StartAction (ActionType.attack,isLoop);
	}

	public void StartAttackYuanCheng()
	{
		StartAction (ActionType.attack_yuancheng);
	}


	//播放散步动作
	public void StartWalk()
	{
		StartAction (ActionType.walk);
	}
	
	//角色劳动
	public void StartWorking()
	{
		StartAction (ActionType.working);
	}
	
	//角色闲置
	public void StartIdle(){
		StartAction (ActionType.idle);
	}
	
	public bool isAction(ActionType type){
		return lastType == type;
	}

	/// <summary>
	/// Poses the model on a single frame without playing or sounding: the clip time is set to 0, or
	/// to the clip length when isStart is false, the state is enabled at full weight, sampled once
	/// and then disabled again.
	/// </summary>
	public void SampleAction(ActionType type,bool isStart = true){
		BaseStartAction (type);
		_StartAction (type, false,false);
		animation [type.ToString().ToLower()].time = isStart?0:animation [type.ToString().ToLower()].length;
		animation [type.ToString().ToLower()].enabled = true;
		animation [type.ToString().ToLower()].weight = 1;
		animation.Sample ();
		animation [type.ToString().ToLower()].enabled = false;

		isSampleAction = true;
	}
	
	//播放动画
	public override void StartAction(ActionType type,bool playLoop = true){
		BaseStartAction (type);
		_StartAction (type, playLoop);
	}

	protected virtual void BaseStartAction(ActionType type){
		if (lastShowActionObj != null) {
			lastShowActionObj.gameObject.SetActive (false);
		}
		// 播放自身对应的道具动画
		string checkStr = type.ToString();
		// The previous prop was already hidden above, so repeating the same action shows its prop
		// again. Actions with no key, or with a null prop, show nothing.
		if (actionObjDic.ContainsKey (checkStr) && actionObjDic [checkStr] != null && !actionObjDic [checkStr].gameObject.activeSelf) {
			actionObjDic [checkStr].gameObject.SetActive (true);
			lastShowActionObj = actionObjDic [checkStr];
		}
	}

	public void _StartAction(ActionType actionType,bool playLoop = true,bool sound = true){
		// The clip name is the lowercased enum name, for example attack_yuancheng gives
		// "attack_yuancheng".
		string type = actionType.ToString ().ToLower ();

		Timer.Stop (animation.gameObject, string.Empty);

		animation.Play (type, PlayMode.StopAll);
		animation[type].speed = 1;

		// 播放声音

		animation.wrapMode = playLoop ? WrapMode.Loop : WrapMode.Once;

		lastType = actionType;

		if (sound) {
			LoopEffectAndSound (actionType,playLoop);
		}

	}
	

	/// <summary>
	/// Only these actions get the generic "CharacterAction_" sound; other actions stay silent
	/// unless the weapon rule applies.
	/// </summary>
	protected static List<ActionType> audioActionTypeList = new List<ActionType>{
		ActionType.dig,ActionType.attack,ActionType.attack_yuancheng,
	};
	
	protected virtual void PlayLoopEffect(){
		
	}

	public void PlayActionAudio(ActionType type)
	{
		// 攻击和挖矿根据武器ID改变音效
		if (fairy != null && fairy.battleController.isInBattle) {
			if (type == ActionType.attack || type == ActionType.attack_yuancheng || type == ActionType.dig) {

				if (fairy is Character) {
					Character c = (Character)fairy;
					if (c.Weapon != null) {
						AudioManager.PlaySFX ("Equ_" + c.Weapon.id);
						return;
					}
				}
			}
		}

		// 播放对应的音效
		if (audioActionTypeList.Contains(type)) {
			AudioManager.PlaySFX ("CharacterAction_" + type.ToString ().ToLower ());
		}
	}
	
	void LoopEffectAndSound(ActionType type,bool loop)
	{
		// Kills the previous loop so that only one repeating sound timer is active per character.
		if (loopSFXRpt != null) {
			loopSFXRpt.Kill();			
		}

		PlayActionAudio (type);

		// 播放特效

		PlayLoopEffect ();
	
		if (loop)
		{
			loopSFXRpt = Timer.Create(animation.gameObject);

			loopSFXRpt.isEndless = true;

			// Repeats once per clip length, so the sound and effect are replayed on every
			// animation loop.
			loopSFXRpt.timeRepeat = animation [type.ToString ().ToLower ()].clip.length;

			loopSFXRpt.onRepeatChanged = (Timer tm) => {
				PlayActionAudio (type);

				PlayLoopEffect ();
			};

			loopSFXRpt.Run ();
		}
	}
	
	public void PauseAction() {
		// Prevents a second pause from overwriting the saved clip time.
		if (isPause) {
			return;
		}
		Timer.Pause (animation.gameObject,string.Empty);
		animationTime = animation [lastType.ToString ().ToLower ()].time;
		animation [lastType.ToString ().ToLower ()].enabled = false;
		isPause = true;
	}
	
	public void ResumeAction() {
		if (isPause) {
			Timer.Resume (animation.gameObject,string.Empty);
			animation[lastType.ToString().ToLower()].time = animationTime;
			animation[lastType.ToString().ToLower()].enabled = true;
			isPause = false;
		}
	}

	public override void StopAction ()
	{
		// 局部停止动画
		Timer.Stop(animation.gameObject,"loopAction");

		base.StopAction ();
	}

	public void SetScale(object f){
		// Unboxing requires a boxed float; a boxed double or int throws InvalidCastException. Only
		// z is scaled, as 10 × scale: 0.5 gives z = 5, while x and y stay at baseScale.
		float scale = (float)f;
		animation.gameObject.transform.localScale = new Vector3(baseScale.x,baseScale.y,10 * scale);
	}

	/// <summary>
	/// Sums the straight segments between path corners; corners (0,0,0), (3,0,4) and (3,0,10) give
	/// 5 + 6 = 11. Returns 0 while the agent has no corners yet.
	/// </summary>
	public float PathLength() {
		NavMeshPath path = nav.path;
		if (path.corners.Length == 0) {
			return 0;
		}
		Vector3 firstPoint = path.corners [0];
		float totalDistance = 0;
		for (int i = 1; i < path.corners.Length; i++) {
			Vector3 secondPoint = path.corners [i];
			totalDistance+= Vector3.Distance(firstPoint, secondPoint);
			firstPoint = secondPoint;
		}
		return totalDistance;
	}

	/// <summary>
	/// 当角色选中别的角色或者离开当前界面导致的角色中断动作
	/// </summary>
	public void StopNav()
	{
		// 取消角色移动
		if (nav != null && nav.isActiveAndEnabled) {
			nav.isStopped = true;
		}

		// Stopping the pending arrival timer means the stored move callback is not invoked for a
		// cancelled move.
		Timer.Stop (this.gameObject,"Nav Move");

		SetIsMovingStatus (false);
	}

	/// <summary>
	/// Only the alpha channel of this field changes; the whole color, white with that alpha, goes
	/// to the materials' _Color.
	/// </summary>
	Color chaAlpha = Color.white;
	/// <summary>
	/// Requires outlineController to be set. Reading Renderer.materials gives per-renderer material
	/// instances, so the fade affects this character only.
	/// </summary>
	public void SetChaAlpha(float f){
		chaAlpha.a = f;
		foreach (Renderer render in outlineController.outlineRenderer) {
			Material[] matts = render.materials;
			foreach (Material matt in matts) {
				if (matt.HasProperty ("_Alpha")) {
					matt.SetFloat ("_Alpha", f);
				}
				if (matt.HasProperty ("_Color")) {
					matt.SetColor ("_Color", chaAlpha);
				}
			}
		}
	}

	/// <summary>
	/// Tweens alpha from fm to to over time seconds after delay; each step calls SetChaAlpha and
	/// the optional action runs on completion.
	/// </summary>
	public void ChangeChaAlpha(float fm,float to,float time,float delay,Action action = null){
		TweenCenter.ValueTo (this.gameObject, fm, to, time,delay, (object obj) => {
			SetChaAlpha((float)obj);
		}, (object obj) => {
			if(action != null){
				action();
			}
		});
	}

	public virtual void Clear(){
		StopNav ();
	}
	
	void Update () {
		if (!isWaitingMoveEnd || !isMovingWork || moveCompleteAction == null) {
			return;
		}
		
		float length = PathLength();
		float time = length / nav.speed;
		// A zero length means the agent has not produced a path yet, so the check is retried next
		// frame with isWaitingMoveEnd still set.
		if (length == 0) {
			return;
		}
		isWaitingMoveEnd = false;
		
		Timer.Stop(this.gameObject,"Nav Move");
		// Arrival is timed rather than measured: for example, 10.8 units at speed 5.4 completes
		// after 2 seconds. The earlier "Nav Move" timer is stopped first, so only one completion
		// can be pending.
		Timer.RunTimer (this.gameObject, () => {
			SetIsMovingStatus(false);
			nav.isStopped = true;

			MoveOver();

			moveCompleteAction();
		}, time,null,"Nav Move");
		
	}
}
