/*
 * Drives scripted events during exploration and tasks: a base LogicEvent applies reward or penalty
 * data, pauses and resumes the game, and cleans up objects it loaded, while ExploreLogicEvent adds
 * access to the explore controller, scene and view, timed movement tweens and chat sequences.
 * GetExploreEvent builds the concrete explore event from a class key string. A typical run is
 * construct, then OnStartEvent, then a chain of movement and chat callbacks that ends in battle,
 * ProcessEventResult or EventComplete, and finally OnEndEvent. Flags on each instance make
 * ProcessEventResult, OnEndEvent and NotifyEvtDramaEnd act at most once. All events share state
 * through GameManager, GameDataManager and the other singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExploreChatEvent : ExploreLogicEvent
{
	public ExploreChatEvent(ExploreEventData data) : base(data)
	{
	}

	/// <summary>
	/// When chatId is 0 nothing happens. Otherwise the character shows the chat's task text, then
	/// rewards are applied and the event is recorded as done, without waiting for the chat to
	/// close.
	/// </summary>
	public override void OnStartEvent()
	{
		if (data.chatId != 0)
		{
			ShowChaChat(cha, GameDataManager.instance.chatDataDic[data.chatId].task);
			ProcessEventResult();
			EventComplete();
		}
	}
}

public class ExploreEncounterEnemyEvent : ExploreLogicEvent
{
	public Enemy enemy;

	private bool isInitBattle
	{
		get
		{
			// A negative noise value selects the path where the enemy walks in and speaks before
			// the battle, instead of the player repositioning first.
			return data.noise < 0;
		}
	}

	/// <summary>
	/// Marks the controller as busy and pauses exploring at construction, before OnStartEvent runs.
	/// The enemy is built with new Enemy rather than LoadEnemy, so it is not in fairyEvetList and
	/// DestoryObjList does not clear it.
	/// </summary>
	public ExploreEncounterEnemyEvent(ExploreEventData data) : base(data)
	{
		exploreController.isEventing = true;
		exploreController.PauseExplore();
		enemy = new Enemy(data.enemyId);
		enemy.changeHP(data.enemyHP);
		enemy.changeLivePar(Fairy.LivePara.atk, data.enemyAtk);
		enemy.changeLivePar(Fairy.LivePara.atkInjuryRatio, data.enemyInjuryRatio);
		enemy.SetAtkType(data.attackType);
		enemy.changeLivePar(Fairy.LivePara.missRatio, data.missRatio);
		enemy.fairyActionController.ChangeDirection("l");
		enemy.fairyActionController.transform.parent = ExploreScene.instance.chaParent;
		if (isInitBattle)
		{
			enemy.fairyActionController.gameObject.transform.localPosition = scene.enemyInitPos;
		}
		else
		{
			enemy.fairyActionController.gameObject.transform.localPosition = scene.enemyInitPos;
		}
	}

	public override void OnStartEvent()
	{
		// The noise below 0 path is enemy walk, then its chat, then battle. The other path waits
		// 0.1 s on a timer tied to the character's object, then runs ReadyBattle.
		if (isInitBattle)
		{
			WalkToPosition(enemy.fairyActionController, scene.enemyBasePos, delegate
			{
				ShowChaChat(enemy, LogicEvent.GetChat(data.chatId), delegate
				{
					exploreController.EnterBattle(cha, enemy, this);
				});
			});
		}
		else
		{
			Timer.RunTimer(cha.fairyActionController.gameObject, ReadyBattle, 0.1f);
		}
	}

	/// <summary>
	/// Runs the player to playBasePos and turns them right, then walks the enemy to enemyBasePos,
	/// and only then enters battle with this event as context.
	/// </summary>
	private void ReadyBattle()
	{
		MoveToPosition(cha.fairyActionController, scene.playBasePos, delegate
		{
			cha.fairyActionController.ChangeDirection("r");
			WalkToPosition(enemy.fairyActionController, scene.enemyBasePos, delegate
			{
				exploreController.EnterBattle(cha, enemy, this);
			});
		});
	}
}

public class ExploreJoinEvent : ExploreLogicEvent
{
	private Character joinCha;

	public ExploreJoinEvent(ExploreEventData data) : base(data)
	{
	}

	public override void OnStartEvent()
	{
	}

	public override void OnSure()
	{
	}

	public override void OnCancel()
	{
	}

	private void JoinChaSureAction()
	{
	}

	private void ChaMoveBack()
	{
	}

	private void JoinChaCancel()
	{
	}

	private void JoinChaMoveToChat()
	{
	}
}

/// <summary>
/// Base for events raised while exploring. Its constructor targets only the explore character, so
/// stat rewards in ProcessEventResult land on that character.
/// </summary>
public class ExploreLogicEvent : LogicEvent
{
	public ExploreEventData data;

	/// <summary>
	/// Callback that _WhileShowFairyChat runs once every id in chatList has been shown.
	/// </summary>
	protected System.Action willShowFairyChatComplete;

	/// <summary>
	/// Position in chatList. Its parity picks the speaker, and it is not reset by
	/// WhileShowFairyChat.
	/// </summary>
	protected int chatIndex;

	protected Fairy fairy;

	protected List<int> chatList = new List<int>();

	public ExploreController exploreController
	{
		get
		{
			return GameManager.instance.exploreController;
		}
	}

	public Character cha
	{
		get
		{
			return exploreController.cha;
		}
	}

	public ExploreScene scene
	{
		get
		{
			return ExploreScene.instance;
		}
	}

	public ExploreRecView view
	{
		get
		{
			return UIController.instance.GetUI<ExploreRecView>();
		}
	}

	public ExploreLogicEvent(ExploreEventData data) : base(data)
	{
		this.data = data;
		chaTargetList = new List<Character>();
		chaTargetList.Add(cha);
	}

	public ExploreLogicEvent()
	{
	}

	public override void OnSure()
	{
	}

	public override void OnCancel()
	{
	}

	/// <summary>
	/// Unlike the base, it does not record lastDayEventId or post the drama-end event. It only
	/// applies the reward.
	/// </summary>
	public override void OnEventSuccess()
	{
		ProcessEventResult();
	}

	/// <summary>
	/// Replaces the base end logic instead of extending it: it resumes exploring, clears the
	/// eventing flag and lets the controller run its end step. It leaves rptEvent and the game
	/// pause untouched and has no run-once guard.
	/// </summary>
	public override void OnEndEvent()
	{
		exploreController.ResumeExplore();
		exploreController.isEventing = false;
		exploreController.OnEventEndProcess();
		DestoryObjList();
	}

	/// <summary>
	/// Left empty, so explore events never post EndEventDrama, even from the base OnSure or
	/// OnCancel.
	/// </summary>
	protected override void NotifyEvtDramaEnd()
	{
	}

	/// <summary>
	/// Matches classKey exactly and case-sensitively against six known names. Any other key returns
	/// null, so callers must check for null.
	/// </summary>
	public static ExploreLogicEvent GetExploreEvent(ExploreEventData data)
	{
		if (data.classKey.Equals("ExploreChatEvent"))
		{
			return new ExploreChatEvent(data);
		}
		if (data.classKey.Equals("ExploreEncounterEnemyEvent"))
		{
			return new ExploreEncounterEnemyEvent(data);
		}
		if (data.classKey.Equals("ExploreJoinEvent"))
		{
			return new ExploreJoinEvent(data);
		}
		if (data.classKey.Equals("ExplorePYEvent"))
		{
			return new ExplorePYEvent(data);
		}
		if (data.classKey.Equals("ExploreSmallDamageEvent"))
		{
			return new ExploreSmallDamageEvent(data);
		}
		if (data.classKey.Equals("ExploreAlmsEvent"))
		{
			return new ExploreAlmsEvent(data);
		}
		return null;
	}

	protected void WhileShowFairyChat(Fairy fairy, List<int> chatList, System.Action complete)
	{
		this.fairy = fairy;
		this.chatList = chatList;
		willShowFairyChatComplete = complete;
		_WhileShowFairyChat();
	}

	/// <summary>
	/// Runs itself as the completion callback of each chat, so lines show one after another. Even
	/// indexes are said by the stored fairy and odd ones by the character. For example, a list of
	/// three ids gives fairy, character, fairy, then the stored complete callback.
	/// </summary>
	private void _WhileShowFairyChat()
	{
		if (chatIndex >= chatList.Count)
		{
			if (willShowFairyChatComplete != null)
			{
				willShowFairyChatComplete();
			}
		}
		else
		{
			int id = chatList[chatIndex];
			Fairy speaker = ((chatIndex % 2 != 0) ? cha : this.fairy);
			ShowChaChat(speaker, GameDataManager.instance.chatDataDic[id].task, _WhileShowFairyChat);
			chatIndex++;
		}
	}

	public void MoveToPosition(FairyActionController fairy, Vector3 v3, System.Action complete = null)
	{
		fairy.ChangeDirectionLocal(v3);
		fairy.StartMoving();
		// The tween lasts distance / 4 seconds, so a move of 8 units takes 2 s. WalkToPosition
		// divides by 2 instead, so the same walk takes 4 s.
		float time = Vector3.Distance(fairy.transform.localPosition, v3) / 4f;
		// The actor returns to idle before the caller's callback runs, so callbacks may safely
		// start the next animation.
		TweenCenter.LocalMove(fairy.gameObject, v3, time, delegate
		{
			fairy.StartIdle();
			if (complete != null)
			{
				complete();
			}
		});
	}

	public void WalkToPosition(FairyActionController fairy, Vector3 v3, System.Action complete = null)
	{
		fairy.ChangeDirectionLocal(v3);
		fairy.StartWalk();
		float time = Vector3.Distance(fairy.transform.localPosition, v3) / 2f;
		TweenCenter.LocalMove(fairy.gameObject, v3, time, delegate
		{
			fairy.StartIdle();
			if (complete != null)
			{
				complete();
			}
		});
	}

	public override void ProcessEventResult()
	{
		base.ProcessEventResult();
	}

	public virtual void ShowChaChat(Fairy fairy, string desc, System.Action complete = null)
	{
		exploreController.ShowChaChat(fairy, desc, complete);
	}

	public virtual void ShowEnemyDieChat(Fairy fairy, System.Action complete = null)
	{
		if (complete != null)
		{
			complete();
		}
	}

	/// <summary>
	/// Hands the configured loot item id and count to the controller's pick-up flow instead of
	/// adding it to the bag directly.
	/// </summary>
	public virtual void OnCompleteEventGitReward()
	{
		LootData lootData = new LootData();
		lootData.itemId = data.eventSuccessReward.lootItemId;
		lootData.itemCount = data.eventSuccessReward.lootItemCount;
		exploreController.WillPickLootData(lootData);
	}
}

public class ExplorePYEvent : ExploreLogicEvent
{
	private Fairy pyFairy;

	private Item aimItem;

	public ExplorePYEvent(ExploreEventData data) : base(data)
	{
		exploreController.PauseExplore();
		exploreController.isEventing = true;
	}

	/// <summary>
	/// When no target item can be built from eventPars, the event ends at once. Otherwise a fairy
	/// loaded from enemyId is placed at enemyInitPos under the character's parent and the approach
	/// starts.
	/// </summary>
	public override void OnStartEvent()
	{
		aimItem = GetAimItem();
		if (aimItem == null)
		{
			OnEndEvent();
		}
		else
		{
			cha.actionController.StartIdle();
			pyFairy = LoadFairy(data.enemyId);
			pyFairy.fairyActionController.StartIdle();
			pyFairy.fairyActionController.transform.parent = cha.actionController.transform.parent;
			pyFairy.fairyActionController.gameObject.transform.localPosition = scene.enemyInitPos;
			pyFairy.fairyActionController.SetChaAlpha(1f);
			JoinChaMoveToChat();
		}
	}

	private void JoinChaMoveToChat()
	{
		MoveToPosition(cha.fairyActionController, scene.playBasePos, delegate
		{
			cha.fairyActionController.ChangeDirection("r");
			WalkToPosition(pyFairy.fairyActionController, scene.enemyBasePos, delegate
			{
				string lootItemName = GameDataManager.instance.objsDic[data.eventSuccessReward.lootItemId].name;
				int lootItemCount = data.eventSuccessReward.lootItemCount;
				// The localized template receives the reward name, reward count, requested item
				// name and requested amount, in that order. The chat's ask text follows on a new
				// line. The Sure and Cancel buttons then decide the outcome.
				string chat = string.Format(Common.L("ExplorePYEvent_1"), lootItemName, lootItemCount, aimItem.name, aimItem.amount) + "\n" + GameDataManager.instance.chatDataDic[data.chatId].ask;
				view.SetChat(chat);
				view.SetBtnInfo(OnSure, Common.L("ExploreAlmsEvent_2"), OnCancel, Common.L("ExploreAlmsEvent_3"));
			});
		});
	}

	private Item GetAimItem()
	{
		return Item.GetItemByParameter(data.eventPars);
	}

	/// <summary>
	/// Every answer path ends here: the fairy walks back to enemyInitPos and only then is the event
	/// ended.
	/// </summary>
	private void JoinChaCancel()
	{
		WalkToPosition(pyFairy.fairyActionController, scene.enemyInitPos, delegate
		{
			OnEndEvent();
		});
	}

	/// <summary>
	/// Takes the requested amount from the bag before creating the reward, refreshes the bag view
	/// and records the event as done.
	/// </summary>
	private void PYSuccess()
	{
		exploreController.RemoveItem(aimItem.id, aimItem.amount);
		exploreController.CreateItem(data.eventSuccessReward.lootItemId, data.eventSuccessReward.lootItemCount);
		view.bagWidget.RefreshBag();
		EventComplete();
	}

	public override void OnSure()
	{
		// Success needs the item key to be present and its count to be at least aimItem.amount.
		// Random.Range with ints excludes the upper bound, so success picks chat 6901 to 6905 and
		// failure picks 190 to 193.
		if (exploreController.items.ContainsKey(aimItem.id) && exploreController.getItemCountById(aimItem.id) >= aimItem.amount)
		{
			PYSuccess();
			ShowChaChat(pyFairy, LogicEvent.GetChat(UnityEngine.Random.Range(6901, 6906)), JoinChaCancel);
		}
		else
		{
			ShowChaChat(pyFairy, GameDataManager.instance.chatDataDic[UnityEngine.Random.Range(190, 194)].task, JoinChaCancel);
		}
	}

	public override void OnCancel()
	{
		// Declining picks a chat id from 201 to 203 and then sends the fairy away.
		ShowChaChat(pyFairy, LogicEvent.GetChat(UnityEngine.Random.Range(201, 204)), JoinChaCancel);
	}
}

public class ExploreSmallDamageEvent : ExploreLogicEvent
{
	public ExploreSmallDamageEvent(ExploreEventData data) : base(data)
	{
	}

	/// <summary>
	/// eventPars must be an exact ActionType name, since Enum.Parse throws on unknown text.
	/// EventComplete runs right away, before the animation's callback applies the result, and the
	/// character resumes moving 1 s after that callback.
	/// </summary>
	public override void OnStartEvent()
	{
		if (!string.IsNullOrEmpty(data.eventPars))
		{
			BaseActionController.ActionType actionType = (BaseActionController.ActionType)Enum.Parse(typeof(BaseActionController.ActionType), data.eventPars);
			if (actionType == BaseActionController.ActionType.hurt)
			{
				// The hurt action uses the overload that takes the action twice. Every other
				// action uses the single-action overload.
				cha.actionController.StartAction(actionType, actionType, delegate
				{
					ProcessResult();
					Timer.RunTimer(delegate
					{
						cha.actionController.StartMoving();
					}, 1f);
				});
			}
			else
			{
				cha.actionController.StartAction(actionType, delegate
				{
					ProcessResult();
					Timer.RunTimer(delegate
					{
						cha.actionController.StartMoving();
					}, 1f);
				});
			}
		}
		else
		{
			ProcessResult();
		}
		EventComplete();
	}

	/// <summary>
	/// Shows the event chat on the character and then applies the reward. ProcessEventResult's
	/// guard keeps a second call from applying it twice.
	/// </summary>
	private void ProcessResult()
	{
		ShowChaChat(cha, GameDataManager.instance.chatDataDic[data.chatId].task);
		ProcessEventResult();
	}
}

public class LogicEvent
{
	protected string prefabPath = "Prefab/EventPrefab/";

	protected string prefabName;

	public int id;

	public string name;

	public string value;

	public RepeatEvent rptEvent;

	public List<Character> chaTargetList;

	protected List<BaseEventObject> prefabObjList = new List<BaseEventObject>();

	protected List<Fairy> fairyEvetList = new List<Fairy>();

	/// <summary>
	/// Set only when OnStartEventProcess paused the game, so OnEndEventProcess resumes only what
	/// this event paused.
	/// </summary>
	private bool isPauseEvent;

	private bool isProcessEndEvent;

	private bool isEndEventPlot;

	public BaseEventData baseData;

	protected bool isEventResult;

	protected System.Action hideLootView;

	public LogicEvent(BaseEventData data)
	{
		baseData = data;
	}

	public LogicEvent()
	{
	}

	/// <summary>
	/// Explore events skip this entirely: they neither post ExcuteEvent nor pause the game.
	/// </summary>
	public virtual void OnStartEvent()
	{
		if (!(this is ExploreLogicEvent))
		{
			EventManager.instance.OnEvent(EventEnum.ExcuteEvent, null, this);
			OnStartEventProcess();
		}
	}

	protected virtual void OnStartEventProcess()
	{
		Watchdog.LogWarning("Event", "GamePause\t" + this);
		GameManager.instance.Pause(false);
		isPauseEvent = true;
	}

	public virtual void OnSure()
	{
		NotifyEvtDramaEnd();
	}

	public virtual void OnCancel()
	{
		NotifyEvtDramaEnd();
	}

	public virtual void OnEventSuccess()
	{
		GameManager.instance.user.lastDayEventId = baseData.id;
		NotifyEvtDramaEnd();
		ProcessEventResult();
	}

	/// <summary>
	/// Guarded so repeat calls do nothing. It clears the repeat event, frees loaded objects, posts
	/// drama end if not yet posted, resumes the game and clears the experience-battle flag.
	/// rptEvent must have been set through SetRptEvent first.
	/// </summary>
	public virtual void OnEndEvent()
	{
		if (!isProcessEndEvent)
		{
			isProcessEndEvent = true;
			rptEvent.Clear();
			DestoryObjList();
			NotifyEvtDramaEnd();
			OnEndEventProcess();
			GameManager.instance.isExperienceBattleEvent = false;
		}
	}

	protected virtual void OnEndEventProcess()
	{
		if (isPauseEvent)
		{
			Watchdog.LogWarning("Event", "Resume\t" + this);
			GameManager.instance.Resume(false);
		}
	}

	protected virtual void NotifyEvtDramaEnd()
	{
		if (!isEndEventPlot)
		{
			isEndEventPlot = true;
			EventManager.instance.OnEvent(EventEnum.EndEventDrama, null, this);
		}
	}

	public void Clear()
	{
		rptEvent.Clear();
		DestoryObjList();
	}

	/// <summary>
	/// Clears every loaded prefab object and fairy, then empties both lists so a second call does
	/// no work beyond the cache clear of prefabPath + prefabName.
	/// </summary>
	protected void DestoryObjList()
	{
		foreach (BaseEventObject prefabObj in prefabObjList)
		{
			prefabObj.Clear();
		}
		prefabObjList.Clear();
		foreach (Fairy fairyEvet in fairyEvetList)
		{
			fairyEvet.Clear();
		}
		fairyEvetList.Clear();
		ResourcesManager.ClearCacheWithPath(prefabPath + prefabName, false);
	}

	protected Enemy LoadEnemy(int id)
	{
		Enemy enemy = new Enemy(id);
		fairyEvetList.Add(enemy);
		return enemy;
	}

	protected Fairy LoadFairy(int id)
	{
		// Ids above 12 load from the ChaEnemy folder, and the id is padded to three digits. For
		// example, 7 gives "Prefab/Cha/No_007" and 15 gives "Prefab/ChaEnemy/No_015". Navigation
		// is turned off so scripted tweens control position.
		string path = "Prefab/" + ((id > 12) ? "ChaEnemy" : "Cha") + "/No_" + $"{id:000}";
		Fairy fairy = new Fairy(path, id);
		if (fairy.fairyActionController.nav != null)
		{
			fairy.fairyActionController.nav.enabled = false;
		}
		fairyEvetList.Add(fairy);
		return fairy;
	}

	protected Fairy LoadThief(string path, int id, Vector3 v3)
	{
		Fairy fairy = new Fairy(path, id, v3);
		fairyEvetList.Add(fairy);
		return fairy;
	}

	public void SetRptEvent(RepeatEvent evt)
	{
		rptEvent = evt;
	}

	/// <summary>
	/// A comma list gives one value per target in order: with "5,-3" and two targets, the first
	/// changes by 5 and the second by -3. The list needs at least as many entries as targets. A
	/// single value such as "10" applies to every target.
	/// </summary>
	private void ProcessChaResult(Fairy.LivePara livePara, string value)
	{
		if (value.Contains(","))
		{
			string[] values = value.Split(',');
			for (int i = 0; i < chaTargetList.Count; i++)
			{
				Character character = chaTargetList[i];
				int change = int.Parse(values[i]);
				character.changeLivePar(livePara, change);
			}
		}
		else
		{
			foreach (Character chaTarget in chaTargetList)
			{
				chaTarget.changeLivePar(livePara, int.Parse(value));
			}
		}
	}

	public virtual void OnClickGitReward()
	{
	}

	/// <summary>
	/// Runs at most once per instance, even when no reward is configured. Each non-empty stat
	/// string is applied to the targets. An item reward either damages a desk when createChas
	/// mentions "desk", or shows and adds influenceCount items.
	/// </summary>
	public virtual void ProcessEventResult()
	{
		if (isEventResult)
		{
			return;
		}
		isEventResult = true;
		if (baseData.eventSuccessReward == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(baseData.eventSuccessReward.hp))
		{
			ProcessChaResult(Fairy.LivePara.hp, baseData.eventSuccessReward.hp);
		}
		if (!string.IsNullOrEmpty(baseData.eventSuccessReward.sick))
		{
			ProcessChaResult(Fairy.LivePara.sick, baseData.eventSuccessReward.sick);
		}
		if (!string.IsNullOrEmpty(baseData.eventSuccessReward.hungry))
		{
			ProcessChaResult(Fairy.LivePara.hungry, baseData.eventSuccessReward.hungry);
		}
		if (!string.IsNullOrEmpty(baseData.eventSuccessReward.injury))
		{
			ProcessChaResult(Fairy.LivePara.injury, baseData.eventSuccessReward.injury);
		}
		if (!string.IsNullOrEmpty(baseData.eventSuccessReward.mood))
		{
			ProcessChaResult(Fairy.LivePara.mood, baseData.eventSuccessReward.mood);
		}
		if (baseData.eventSuccessReward.itemId != 0)
		{
			if (baseData.createChas.Contains("desk"))
			{
				CollisionModeManager.instance.ShabbyDeskById(baseData.eventSuccessReward.itemId);
			}
			else if (baseData.eventSuccessReward.influenceCount > 0)
			{
				List<Item> items = new List<Item>();
				Item item = Item.GetItem(baseData.eventSuccessReward.itemId, baseData.eventSuccessReward.influenceCount);
				items.Add(item);
				UIController.instance.Show<LootItemView>(items, Common.L("WildAnimalEvent_4"), (System.Action)delegate
				{
					OnClickGitReward();
				});
				GameManager.instance.inventory.CreateItem(baseData.eventSuccessReward.itemId, baseData.eventSuccessReward.influenceCount);
			}
		}
		// A positive itemCost adds items and always shows them. A negative one removes items and
		// shows the loss only for a daytime DayEventData.
		if (baseData.eventSuccessReward.itemCost != 0)
		{
			List<Item> costItems = null;
			if (baseData.eventSuccessReward.itemCost > 0)
			{
				costItems = GameManager.instance.inventory.AddItemByCost(baseData.eventSuccessReward.itemCost);
				UIController.instance.Show<LootItemView>(costItems, Common.L("WildAnimalEvent_4"), hideLootView);
			}
			else
			{
				costItems = GameManager.instance.inventory.LoseItemByCost(baseData.eventSuccessReward.itemCost);
				if (baseData is DayEventData && !((DayEventData)baseData).isNight)
				{
					UIController.instance.Show<LootItemView>(costItems, Common.L("LogiceEvent_Lost"), hideLootView);
				}
			}
		}
		if (baseData.eventSuccessReward.temperaure != 0)
		{
			GameManager.instance.temperature.ChangeTemperature(baseData.eventSuccessReward.temperaure);
		}
	}

	public virtual void EventComplete()
	{
		GameManager.instance.user.AddEventFilter(baseData.id);
	}

	/// <summary>
	/// Looks up the chat's task text. A missing id makes the dictionary indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public static string GetChat(int id)
	{
		return GameDataManager.instance.chatDataDic[id].task;
	}
}

public class TaskBattleBuryEvent : TaskBattleEvent
{
	public TaskBattleBuryEvent(TaskData data) : base(data)
	{
	}

	/// <summary>
	/// Replaces the base reward, so no loot is granted here. The task is completed only when the
	/// item was handed over from the bag or from worn equipment. The eventing flag is cleared
	/// either way.
	/// </summary>
	public override void OnCompleteEventGitReward()
	{
		bool isItemGiven = false;
		// The bag must hold at least the demanded count; otherwise the equipment check decides.
		if (exploreController.getItemCountById(taskData.demandTaskItemId) >= taskData.demandTaskItemCount)
		{
			exploreController.RemoveItem(taskData.demandTaskItemId, taskData.demandTaskItemCount);
			isItemGiven = true;
		}
		else if (exploreController.cha.HasEquipment(taskData.demandTaskItemId))
		{
			// Equipment that is worn is taken off first, so the following RemoveItem can take it
			// out of the bag.
			Equipment equipment = GameDataManager.instance.equipmentDic[taskData.demandTaskItemId];
			exploreController.exploreView.bagWidget.TakeOffEquipment(equipment);
			exploreController.RemoveItem(taskData.demandTaskItemId, taskData.demandTaskItemCount);
			isItemGiven = true;
		}
		view.bagWidget.RefreshBag();
		if (isItemGiven)
		{
			GameManager.instance.user.task.AddTaskToComplete(taskData.id);
			Debug.Log("丢弃了物品" + taskData.demandTaskItemId);
		}
		exploreController.isEventing = false;
	}
}

public class TaskBattleEvent : TaskEvent
{
	public Enemy enemy;

	private AudioSource audiosource;

	/// <summary>
	/// Enemies with ids above 100 count as wild and may be scaled up by HP in OnStartEvent.
	/// </summary>
	private bool isWild => enemy.id > 100;

	public TaskBattleEvent(TaskData data) : base(data)
	{
	}

	public override void OnStartEvent()
	{
		enemy = LoadEnemy(taskData.modelId);
		enemy.changeHP(taskData.hp);
		enemy.changeLivePar(Fairy.LivePara.atk, taskData.atk);
		enemy.changeLivePar(Fairy.LivePara.atkInjuryRatio, taskData.atkInjuryRatio);
		enemy.SetAtkType(taskData.atkType);
		enemy.changeLivePar(Fairy.LivePara.missRatio, taskData.missRatio);
		enemy.fairyActionController.StartIdle();
		enemy.fairyActionController.ChangeDirection("l");
		enemy.fairyActionController.transform.parent = ExploreScene.instance.chaParent;
		if (isWild && enemy.hp > 50)
		{
			// Scale grows by 1% per HP above 50. For example, HP 150 gives (150 - 50) / 100 + 1 =
			// 2, doubling the size, and HP 50 or less leaves it unchanged.
			enemy.fairyActionController.transform.localScale = ((enemy.hp - 50f) / 100f + 1f) * enemy.fairyActionController.transform.localScale;
		}
		// Tasks that wake on scene entry place the enemy already at its battle spot, so
		// PendingBattle skips the approach walk for them.
		if (isEnterSceneAwakeTask)
		{
			enemy.fairyActionController.gameObject.transform.localPosition = scene.enemyBasePos;
		}
		else
		{
			enemy.fairyActionController.gameObject.transform.localPosition = scene.enemyInitPos;
		}
	}

	private void PendingBattle()
	{
		if (isEnterSceneAwakeTask)
		{
			ShowPlotAndEnterBattle();
		}
		else
		{
			ReadyBattle();
		}
	}

	/// <summary>
	/// Time-woken tasks and tasks without plot data just run the callback. Only tasks with plot
	/// data use the base chat.
	/// </summary>
	public override void ShowEnemyDieChat(Fairy fairy, System.Action complete = null)
	{
		if (isTimeAwakeTask)
		{
			if (complete != null)
			{
				complete();
			}
		}
		else if (plotData != null)
		{
			base.ShowEnemyDieChat(fairy, complete);
		}
		else if (complete != null)
		{
			complete();
		}
	}

	private void ShowPlotAndEnterBattle()
	{
		// The cached AudioSource makes the animal sound play only on the first call for this
		// instance.
		if (audiosource == null)
		{
			audiosource = AudioManager.instance.GetChannel(AudioManager.ChannelID.ANIMAL).PlayOnce("animal_normal" + enemy.id);
			if (audiosource != null)
			{
				audiosource.Play();
			}
		}
		if (plotData != null)
		{
			ShowPlot(plotData.plotMessage, delegate
			{
				exploreController.EnterBattle(cha, enemy, this);
			});
		}
		else
		{
			exploreController.EnterBattle(cha, enemy, this);
		}
	}

	public override void OnExecuteEvent(AwakeType type)
	{
		// A taskParam of the form "Will,<id>" gates the event: with "Will,12", task 12 must report
		// isWillComplete, or the method returns. If it does, this task is marked complete, unless
		// it already is, before continuing. Any other number of parts logs an error and stops.
		if (!string.IsNullOrEmpty(taskData.taskParam) && taskData.taskParam.StartsWith("Will"))
		{
			string[] pars = taskData.taskParam.Split(',');
			if (pars.Length != 2)
			{
				Watchdog.LogError("TaskE", "Task taskParam error\t" + taskData.id);
				return;
			}
			else
			{
				int id = int.Parse(pars[1]);
				if (!GameManager.instance.user.task.isWillComplete(id))
				{
					return;
				}
				if (!GameManager.instance.user.task.isCompleteTask(taskData.id))
				{
					GameManager.instance.user.task.AddTaskToComplete(taskData.id);
				}
			}
		}
		base.OnExecuteEvent(type);
		// The base handling runs for every awake type, but the battle only starts when the type
		// matches the task's awakeType.
		if (type != taskData.awakeType)
		{
			return;
		}
		AudioManager.PlaySFX(SoundID.Explorer_danger);
		exploreController.isEventing = true;
		PendingBattle();
	}

	private void ReadyBattle()
	{
		MoveToPosition(cha.fairyActionController, scene.playBasePos, delegate
		{
			cha.fairyActionController.ChangeDirection("r");
			WalkToPosition(enemy.fairyActionController, scene.enemyBasePos, delegate
			{
				ShowPlotAndEnterBattle();
			});
		});
	}

	/// <summary>
	/// Completes the task after the base reward unless it is an expel task, then frees the
	/// controller for further events.
	/// </summary>
	public override void OnCompleteEventGitReward()
	{
		base.OnCompleteEventGitReward();
		if (!taskData.isExpelTask)
		{
			GameManager.instance.user.task.AddTaskToComplete(taskData.id);
		}
		exploreController.isEventing = false;
	}
}
