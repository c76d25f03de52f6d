/*
 * Tracks one character's trip to a ruin: it walks out over several in-game days, explores a timed
 * scene by clicking reward points and gathering loot into a temporary bag, then walks home and
 * hands the loot to the main inventory. The day hooks (OnStatrDayAction, OnAdvanceEndDay,
 * OnEndDayAction) move the controller through Ready, Move, Explore, Back and None, with schedule
 * counting days within a phase. While exploring, a repeater counts time, fires expel task events
 * and ends the trip when the ruin's exploreTime is reached. Pauses from dialogs, discards and
 * battles are counted, so every PauseExplore needs a matching ResumeExplore. RuinesProgress keeps
 * per-ruin reward points and an explored percentage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ExploreController : ISerializeData
{
    public static string testEvent = string.Empty;
    public enum ExploreState
    {
        None,
        Move,
        Explore,
        Back,
        Ready
    }
    
    /// <summary>
    /// True while an ExploreBattleController exists; EnterBattle sets it and EndBattle clears it.
    /// </summary>
    public bool isBattle { get { return !(battleController == null); } }

	/// <summary>
	/// Set while a task or logic event runs; reward clicks, task execution and the end of
	/// exploration are held back until it is cleared.
	/// </summary>
	public bool isEventing;

	/// <summary>
	/// Read and written through the state property so that every change also resets schedule.
	/// </summary>
	private ExploreState _state;				// 探险状态
	/// <summary>
	/// Counts end-of-day steps in the current phase and is compared with data.moveTime; the state
	/// setter sets it back to 0.
	/// </summary>
	public int schedule = 0;					// 进度
	public Character waitJoinCha;				// 如果人满的时候 又有角色登录的角色
	/// <summary>
	/// Keyed by item id with one merged amount per id; itemList is the same content split into bag
	/// slots.
	/// </summary>
	public Dictionary<int, Item> items = new Dictionary<int, Item>();// 探险收获的物品
	public int walkNoise = 0;					// 噪音
	public int ruinesId;
	public RuinesRewardData data;
	/// <summary>
	/// Rebuilt by RefreshItemList; each entry is one bag slot holding at most exploreBagMax units.
	/// </summary>
	public List<Item> itemList;
    public ExploreBattleController battleController;
    public Character cha;
    /// <summary>
    /// Expel tasks for the current ruin; the time repeater fires each one once its random demand
    /// time has passed.
    /// </summary>
    public List<TaskEvent> expelEventList = new List<TaskEvent>();
    /// <summary>
    /// Keeps every spawned chat bubble so ClaerChatWidget can destroy them all together.
    /// </summary>
    private List<ExploreChatWidget> chatWidgetList = new List<ExploreChatWidget>();
    
	
	/// <summary>
	/// Assigning here resets schedule but does not raise OnChangeState; only ChangeState does that.
	/// </summary>
	public ExploreState state
	{
		get { return _state; }
		set{ _state = value; schedule = 0; }
	}

	public TaskManager taskMng { get { return GameManager.instance.user.task; }}
	/// <summary>
	/// Falls back to the currently chosen character when no character is bound yet, as happens
	/// before ReadyExplore.
	/// </summary>
	public int maxBagCount
	{
		get
		{
			if(cha == null)
				return GameManager.instance.chooseCha.maxBagCount;
			return cha.maxBagCount;
		}
	}
	
	/// <summary>
	/// Compares slot count, not unit count, so a bag can be full even when every stack has room
	/// left.
	/// </summary>
	public bool isItemCountFull
	{
		get{return itemList.Count >= GameManager.instance.exploreController.maxBagCount;}
	}
	
	public int getItemCountById(int id)
	{
		if(items.ContainsKey(id))
			return items[id].amount;
		return 0;
	}
	
	/// <summary>
	/// Units of this item that still fit: every free slot can take a full stack, and each existing
	/// stack of the same id adds its spare room. Example: bag size 10, 7 slots used, exploreBagMax
	/// 5 gives 15; a stack of 3 with the same id adds 2, so 17.
	/// </summary>
	public int itemCapacity(int itemId)
	{
		Item objData = GameDataManager.instance.objsDic [itemId];
		int freeSlots = maxBagCount - itemList.Count;
		int capacity = freeSlots*objData.exploreBagMax;
		
		foreach(Item item in itemList)
		{
			if(itemId == item.id)
				capacity += item.exploreBagMax - item.amount;
		}
		return capacity;
	}
	
	/// <summary>
	/// True when fewer than count units fit, e.g. capacity 17 with count 20.
	/// </summary>
	public bool isItemFull(int itemId, int count = 1)
	{
		return itemCapacity(itemId) < count;
	}
	
	/// <summary>
	/// Uses the same fallback to the chosen character as maxBagCount; Weapon, Armor and Bag index
	/// into it by slot type.
	/// </summary>
	public Dictionary<Equipment.EquipmentType, Equipment> WearEquipmentDic
	{
		get
		{
			if(cha == null)
				return GameManager.instance.chooseCha.WearEquipmentDic;
			return cha.WearEquipmentDic;
		}
	}
	
	public Equipment Weapon { get{ return WearEquipmentDic [Equipment.EquipmentType.Weapon]; } }
	public Equipment Armor { get{ return WearEquipmentDic [Equipment.EquipmentType.Armor]; } }
	public Equipment Bag { get{ return WearEquipmentDic [Equipment.EquipmentType.Bag]; } }

	/// <summary>
	/// Splits each merged amount into full stacks plus one remainder stack. Example: amount 12 with
	/// exploreBagMax 5 gives slots of 5, 5 and 2; amount 10 gives 5 and 5; an amount of exactly 5
	/// takes the else branch as one copy; amounts of 0 are dropped.
	/// </summary>
	public void RefreshItemList()
	{
		Debug.Log ("RefreshItemList");
		List<Item> slots = new List<Item>();
		foreach(Item item in items.Values)
		{
			if(item.amount > item.exploreBagMax)
			{
				int fullStacks = item.amount/item.exploreBagMax;
				while(fullStacks > 0)
				{
					fullStacks--;
					Item newItem = item.GetCopy();
					newItem.amount = item.exploreBagMax;
					slots.Add(newItem);
				}
				if(item.amount % item.exploreBagMax > 0)
				{
					Item newItem = item.GetCopy();
					newItem.amount = item.amount % item.exploreBagMax;
					slots.Add(newItem);
				}
			}
			else
			if(item.amount > 0)
				slots.Add(item.GetCopy());
		}
		
		itemList = slots;
	}
	
	public ExploreScene exploreScene{ get { return ExploreScene.instance; } }
	
	public ExploreRecView exploreView { get { return UIController.instance.GetUI<ExploreRecView>(); } }
    /// <summary>
    /// 开始探险
    /// </summary>
    public void StartExplore()
    {
		// Turns off the character's box collider for the trip, then walks it to the first
		// departure point and builds the explore scene only on arrival.
		GameManager.instance.Pause ();
        cha.actionController.GetComponent<BoxCollider>().enabled = false;

        ChangeState(ExploreState.Move);

        UIController.instance.GetUI<HomePageView>().RefreshExploreHourLbl();
        UIController.instance.GetUI<HomePageView>().InitHourLbl();

        GameManager.instance.exploreController.exploreScene.exploreBackGround.SetRendersAlpha(0);
        cha.actionController.MoveToTarget(DotManager.Instance.APY[0], () =>
            {
                exploreScene.Init();
            });
    }

    /// <summary>
    /// Stops the scrolling background and idles the character between days; StartBack or
    /// OnStatrDayAction starts them again.
    /// </summary>
    public void PauseMove()
    {
        exploreScene.exploreBackGround.Pause();
        cha.actionController.StartIdle();
    }

    /// <summary>
    /// Runs once at the end of each day: advances schedule during Move or Back and finishes the
    /// phase once schedule reaches data.moveTime.
    /// </summary>
    public void OnEndDayAction()
    {
        if (isNone) return;
        // 探险中..
        if (!isReady)
        {
            // Ready and Explore phases skip this block, so schedule only counts travel days.
            schedule++;
            if (isMove || isBack)
            {
                PauseMove();
            }
            
            // 在移动
            if (isMove)
            {
                // Example: with moveTime 2 the first day leaves schedule at 1 and the second
                // reaches 2, which switches to Explore.
                if (schedule >= data.moveTime)
                {
                    MoveComplete();
                }
            }
            // 返回中
            if (isBack)
            {
                if (schedule >= data.moveTime)
                {
                    BackHomeComplete();
                }
            }
        }
    }

    public void StartBack()
    {
        cha.actionController.StartMoving();
        exploreScene.exploreBackGround.Play();
    }

    /// <summary>
    /// Arrival at the ruin: switches to the Explore state, swaps the home UI for the explore view
    /// and after one second starts ambient audio, then shows the intro dialog. The explore timer
    /// and EnterScene tasks start only when that dialog closes.
    /// </summary>
    private void MoveComplete()
    {
		HomePageView.isLockFeed = false;

        GameAchievementManager.instance.CompleteAchivement("Explore_" + data.id);
		GameManager.instance.RefreshAplha(0);
        
        foreach(var character in GameManager.instance.user.chas)
            character.thinkWidget.Hide(0);

        // Creates this ruin's saved progress on first visit, so CheckRewardNull and
        // DiscardItemFromBag can index gitRuinesDic by data.id.
        InitRewardData();
        ChangeState(ExploreState.Explore);
        isEndExplore = false;

        exploreScene.StartEnterExploreView();

		UIController.instance.Hide<BlackMaskView>();
		UIController.instance.Hide<HomePageView>();
        UIController.instance.Show<ExploreRecView>();

        // The dialog text is formatted now from the character's last name and ruin name, and shown
        // later inside the timer callback.
        string desc = string.Format(GameDataManager.instance.chatDataDic[(int)Chat.ChatId.defualt321].task, cha.chaData.lastName, data.name);
        exploreScene.CreateRewardPoint();
        isStartExplore = true;

        MainUI.instance.HideBloodForExplore();
        exploreView.bagWidget.RefreshBagEquipment();
        Timer.RunTimer(() =>
            {
                if (audioChannel == null)
                    audioChannel = AudioManager.instance.GetChannel(AudioManager.ChannelID.BSFX);
                audioChannel.Stop();
                AudioManager.instance.GetChannel(AudioManager.ChannelID.ENV).Stop(false);
				audioChannel.PlayLoop(data.audioName);

				if (GameManager.instance.user.weatherEffect.Equals ("Null") == false) {
					SceneEffectMangager.instance.PlayWeatherEffect (GameManager.instance.user.weatherEffect);
				}

                GameManager.instance.CreateDeskReward();
                MainUI.instance.HideStartMask(0.2f, () =>
                    {
                        AttemptCreateTask();
                        UIController.instance.Show<PublicDialogView>(desc, cha.headIcon, new Action(() =>
                            {
                                // Clearing isLockExit here undoes the lock set in
                                // MoveOverEnterExplore.
                                isLockExit = false;
                                InitRpt();
                                AudioManager.PlaySFX(SoundID.UI_close, 0f);
                                cha.actionController.StartIdle();
                                AttemptExecuteTask(TaskEvent.AwakeType.EnterScene);
                                exploreScene.OnStartExplore();
                                // If no point in the ruin has rewards left, the character says a
                                // line to show the ruin is empty.
                                if(CheckRewardNull())
                                    ShowChaChat(cha, Common.L(this, 1));
                            }));
                    });
            }, 1f);
    }


    /// <summary>
    /// Adds a copy of the ruin data only when no entry for this id exists, so an earlier visit's
    /// progress is kept.
    /// </summary>
    public void InitRewardData()
    {
        if(!GameManager.instance.user.gitRuinesDic.ContainsKey(data.id))
        {
            GameManager.instance.user.AddNewRuinesData(data.GetCopy());
        }
    }

    /// <summary>
    /// Ignores clicks while exploration is ended, paused, inside an event, not yet started, or
    /// while the bag or chest widget is open; otherwise faces and walks the character to the point
    /// and collects.
    /// </summary>
    public void OnClickRewardPoint(RewardPoint point)
    {
		if (isEndExplore || isPauseExplore || isEventing || !isStartExplore) {
			Debug.Log (isEndExplore + "\t" + isPauseExplore + "\t" + isEventing + "\t" + isStartExplore);
			return;
		}

		ExploreRecView exploreView = UIController.instance.GetUI<ExploreRecView> ();
		if (exploreView.IsShowBag)
			return;

        if(exploreView.bagWidget.chestWidget.IsOpen)
            return;

		AudioManager.PlaySFX(SoundID.UI_explore, 0f);
        cha.actionController.ChangeDirection(point.transform.localPosition.x > cha.actionController.transform.localPosition.x ? "r" : "l");
        Vector3 movePos = point.MovePos(cha.actionController.transform.localPosition);

        // Distance is measured on the x/y plane only; under 0.2 units the character collects where
        // it stands.
        float distance = Vector2.Distance(new Vector2(cha.actionController.transform.localPosition.x, cha.actionController.transform.localPosition.y), new Vector2(movePos.x, movePos.y));
        if (distance < 0.2f)
        {
            PlayExploreCreateReward(point);
            return;
        }
        
        // Travel time grows with distance at 3 units per second, e.g. 1.5 units takes 0.5 seconds.
        float time = distance/3f;

        cha.actionController.StartMoving();
        // Cleared before the walk so that PlayExploreCreateReward can run when the tween finishes.
        isPlayWorking = false;

        TweenCenter.LocalMove(cha.actionController.gameObject, movePos, time, (obj) =>
            {
                PlayExploreCreateReward(point);
            });
    }

    /// <summary>
    /// Creates the repeater once and reuses it; every call resets its count and restarts it, so
    /// exploration time starts from zero each visit.
    /// </summary>
    public void InitRpt()
    {
        if (timeRpt == null)
        {
            timeRpt = Repeater.Create(null, "TimeRpt");
            timeRpt.onTrigger = (i, rpt) =>
            {
                exploreView.RefreshTime(i);
                foreach(TaskEvent te in expelEventList)
                {
                    // Each expel event fires once, on the first tick past its random time that it
                    // has not yet executed.
                    if(i>te.taskData.randomTime && !te.isExecute)
                        te.OnExecuteEvent(TaskEvent.AwakeType.Time);
                }
                // Pausing first keeps the repeater from triggering OnExploreOver again on later
                // ticks.
                if (i >= data.exploreTime)
                {
                    timeRpt.Pause();

                    OnExploreOver();
                }
            };
        }
        timeRpt.Reset();
        timeRpt.Run();
    }

    /// <summary>
    /// Plays the working animation, then offers ExploreItem tasks and opens the chest for this
    /// point; isPlayWorking blocks a second collection while the animation runs.
    /// </summary>
    private void PlayExploreCreateReward(RewardPoint rewardPoint)
    {
        if(isPlayWorking) return;

        AudioManager.PlaySFX(SoundID.UI_explore_collect, 0f);

        isPlayWorking = true;
        cha.actionController.StartAction(BaseActionController.ActionType.working, () =>
            {           
                isPlayWorking = false;
                cha.actionController.StartIdle();
                AttemptExecuteTask(TaskEvent.AwakeType.ExploreItem);

                // A task that started an event on the step above takes priority over opening the
                // chest.
                if (isEventing)
                    return;

                ExploreRecView exploreView = UIController.instance.GetUI<ExploreRecView>();
                exploreView.OnOpenChest();
                exploreView.bagWidget.chestWidget.CreateWareHouseItemWidget(data, rewardPoint);
            });
    }

    /// <summary>
    /// Runs the main task only once, and only when no other event is running.
    /// </summary>
    public void AttemptExecuteTask(TaskEvent.AwakeType type)
    {
        if(taskEvent != null && !isEventing && !taskEvent.isExecute)
            taskEvent.OnExecuteEvent(type);
    }

    /// <summary>
    /// Sets up the main ruin task, if the task manager returns a nonzero id, and rebuilds the expel
    /// task list with a fresh random time for each.
    /// </summary>
    public void AttemptCreateTask()
    {
        if(isEventing) return;

        int taskId = taskMng.MoveToRuines(data.id);
        if(taskId != 0)
        {
            taskEvent = TaskEvent.GetTaskEvent(taskId);
            taskEvent.OnStartEvent();
        }

        expelEventList.Clear();
        List<int> ids = taskMng.GetExpelTaskId(data.id);
        foreach(int expelTaskId in ids)
        {
            TaskEvent te = TaskEvent.GetTaskEvent(expelTaskId);
            te.OnStartEvent();
            te.taskData.RandomDemandTime();
            expelEventList.Add(te);
        }
    }
    
    /// <summary>
    /// Called when an event finishes so clicks and tasks are accepted again.
    /// </summary>
    public void OnEventEndProcess()
    {
        isEventing = false;
    }
    
    /// <summary>
    /// Picks up loot and, when the bag cannot hold it all, takes what fits and pauses exploration
    /// while the player deals with the rest. Example: 5 units with room for 3 picks up 3 and puts 2
    /// into discard mode.
    /// </summary>
    public void WillPickLootData(LootData lootData)
    {
        // A pickup already waiting in the view blocks new loot until it is resolved.
        if (exploreView.tempPickupLoot != null) return;

        // 有物品放不下了 需要丢弃
        if(isItemFull(lootData.itemId, lootData.itemCount))
        {
            // Capacity here is below itemCount because isItemFull was true; it can be 0, which
            // leaves nothing to pick up directly.
            int itemCanAdd = itemCapacity(lootData.itemId);
            int discardCount = lootData.itemCount - itemCanAdd;

            lootData.itemCount = itemCanAdd;
            
            PauseExplore();

            // The overflow becomes its own loot record; its itemCount is the number left after
            // filling the bag.
            LootData pickLootData = new LootData(lootData.itemId, 1, discardCount);
            exploreView.DiscardMode(pickLootData, ()=>
                    {
                        exploreView.HideBtnAndChat();
                        ResumeExplore();
                        DiscardItemForPoint(pickLootData);
                    }, ()=>
                    {
                        // 如果放不下还是背包满
                        if(isItemFull(pickLootData.itemId, pickLootData.itemCount))
                            exploreView.OnClickBagBtn();
                        else
                        {
                            // Picked up only after a fresh isItemFull check shows the overflow now
                            // fits; otherwise the bag opens so the player can make room.
                            exploreView.PickupItem(pickLootData);
                            ResumeExplore();
                            exploreView.HideBtnAndChat();
                            exploreView.tempPickupLoot = null;
                        }
                    });
        }

		// Returns when capacity was 0, so only the discard prompt remains.
		if (lootData.itemCount == 0)
			return;

        exploreView.PickupItem(lootData);
    }

    /// <summary>
    /// Loads a chat widget under the view's ChaChat child and keeps it in chatWidgetList for later
    /// clearing.
    /// </summary>
    public void ShowChaChat(Fairy fairy, string desc, Action complete = null)
    {
        ExploreChatWidget chatWidget = ResourcesManager.LoadGameWidget<ExploreChatWidget>(exploreView.transform.Find("ChaChat"));
        chatWidget.ShowChat(fairy, desc, complete);
        chatWidgetList.Add(chatWidget);
    }
    
    public void ClaerChatWidget()
    {
        foreach(var chat in chatWidgetList)
            UnityEngine.Object.Destroy(chat.gameObject);  
        chatWidgetList.Clear();
    }
    
    /// <summary>
    /// Reads the saved progress for the current ruin, which InitRewardData must have created first.
    /// </summary>
    public bool CheckRewardNull()
    {
        foreach(var pointData in GameManager.instance.user.gitRuinesDic[data.id].rewards.Values)
            if(pointData.rewards.Count() > 0)
                return false;
        return true;
    }

    /// <summary>
    /// Drops loot at the reward point nearest the character and reactivates that point, so the item
    /// can be collected again there.
    /// </summary>
    public void DiscardItemFromBag(LootData lootData)
    {
		RewardPoint point = null;
		// Keeps the candidate with the smallest distance to the character; the first candidate is
		// taken while point is still null.
		foreach(var candidate in exploreScene.rewardPointList)
		{
			if(point == null || Vector3.Distance(point.transform.localPosition, cha.actionController.transform.localPosition) 
				> Vector3.Distance(candidate.transform.localPosition, cha.actionController.transform.localPosition))
			{
				point = candidate;
			}
		}
		
        GameManager.instance.user.gitRuinesDic[data.id].rewards[point.data.id].AddDiscardLootData(lootData);
        point.Active();
    }

    public void DiscardItemForPoint(LootData lootData)
    {
    }

    /// <summary>
    /// Pauses nest: each PauseExplore adds one and each ResumeExplore removes one.
    /// </summary>
    public bool isPauseExplore { get {return pauseCount > 0; } }

    private int pauseCount = 0;
    /// <summary>
    /// Only the first pause stops the timer and hides rewards; later calls just add to the count.
    /// </summary>
    public void PauseExplore()
    {
        if(!isPauseExplore)
        {
            timeRpt.Pause();
            exploreScene.HideReward();
        }
        pauseCount ++;
        Debug.LogWarning("PauseExplore : " + pauseCount);
    }

    /// <summary>
    /// Does nothing when not paused, so extra resumes cannot push the count below zero; the timer
    /// and rewards come back only when the count reaches zero.
    /// </summary>
    public void ResumeExplore()
    {
        if(isPauseExplore)
        {
            pauseCount --;
            Debug.LogWarning("ResumeExplore : " + pauseCount);

            if(!isPauseExplore)
            {
                timeRpt.Resume();
                exploreScene.ShowReward();
            }
        }
    }

    /// <summary>
    /// Adds a pause level and also freezes every fairy action controller under the scene's
    /// character parent, with its tweens and timers.
    /// </summary>
    public void PauseAllExplore()
    {
        PauseExplore();
        FairyActionController[] controllers = exploreScene.chaParent.GetComponentsInChildren<FairyActionController>();
        foreach(FairyActionController fac in controllers)
        {
            fac.PauseAction();
            iTween.Pause(fac.gameObject);
            Timer.Pause(fac.gameObject, string.Empty);
        }
    }

    public void ResumeAllExplore()
    {
        ResumeExplore();
        FairyActionController[] controllers = exploreScene.chaParent.GetComponentsInChildren<FairyActionController>();
        foreach(FairyActionController fac in controllers)
        {
            fac.ResumeAction();
            iTween.Resume(fac.gameObject);
            Timer.Resume(fac.gameObject, string.Empty);
        }
    }

    public void ResetExploreRpt()
    {
        timeRpt.Reset();
    }

    /// <summary>
    /// Ends exploration once: marks it over, resets the timer, sets Back, walks the character out
    /// and, after the walk-out time, restores day audio, updates ruin progress and ends all tasks.
    /// </summary>
    public void OnExploreOver()
    {
        // Returns while an event runs, so a timer expiry during an event does not end the trip.
        if (isEndExplore || isEventing) return;
        
        cha.stateWidget.Refresh();
        isStartExplore = false;
        isEndExplore = true;
        
        ResetExploreRpt();
        exploreView.OnExploreOver();
        
        isEventing = false;
        // Set through the property, which zeroes schedule for the trip home and does not raise
        // OnChangeState.
        state = ExploreState.Back;

        // ChaMoveOut returns how long the walk-out takes; the follow-up runs after that delay.
        var time = exploreScene.ChaMoveOut();
        Timer.RunTimer(() =>
            {
                if (audioChannel == null)
                    audioChannel = AudioManager.instance.GetChannel(AudioManager.ChannelID.BSFX);
                audioChannel.Stop();
                audioChannel.PlayLoop(GameManager.instance.user.daySfx);

			if (GameManager.instance.user.weatherEffect.Equals ("Null") == false) {
				SceneEffectMangager.instance.PlayWeatherEffect (GameManager.instance.user.weatherEffect);
			}


                CameraController.isLock = false;
                GameManager.instance.user.RefreshRuinesPregress(data.id);
                exploreScene.StartEndExploreView();
                
                if(taskEvent != null)
                    taskEvent.OnExploreOver();
                taskEvent = null;
                
                foreach(TaskEvent te in expelEventList)
                    te.OnExploreOver();
                expelEventList.Clear();
            }, time);
    }

    /// <summary>
    /// Runs the evening before arrival: locks exiting and feeding and lets the scene start its
    /// entry transition.
    /// </summary>
    private void MoveOverEnterExplore()
    {
        isLockExit = true;
        HomePageView.isLockFeed = true;
        UIController.instance.GetUI<HomePageView>().EndFeed();

        exploreScene.MoveOverEnterExplore();
    }

    public bool isLockExit;
    public bool isEndExplore;
    public bool isStartExplore;
    /// <summary>
    /// Runs the evening before arriving home: puts the character back into the home scene, walks it
    /// to the destination and there moves the loot into the inventory and ends the trip.
    /// </summary>
    private void ExploreOverEnterScene()
    {
        isExploreOverOutScene = true;
        GameManager.instance.Pause ();
        exploreScene.ExploreOverEnterScene(() =>
            {
                UIController.instance.GetUI<HomePageView>().HideExploreHourLbl();
                cha.actionController.transform.parent = CollisionModeManager.instance.SceneChaParent;
                cha.actionController.transform.position = DotManager.Instance.BPY[0];
                cha.actionController.transform.localScale = Vector3.one;
                cha.actionController.nav.enabled = true;
                cha.actionController.GetComponent<BoxCollider>().enabled = true;
                cha.actionController.StartIdle();
                cha.actionController.SetChaAlpha(1);

                if(exploreScene.exploreBackGround.currentAlpha != 0)
                    exploreScene.exploreBackGround.SetRendersAlpha(0);

                GameManager.instance.user.complainManager.AttempComplain(cha, ComplainType.ExploreSuccess);
                
                // Sets the character's continueWordHour to the ruin's moveTime.
                cha.continueWordHour = data.moveTime;
                cha.actionController.MoveToTarget(DotManager.Instance.DestinationB, () =>
                    {
						bool isAVP = true;
						// With loot, the AVP task check waits until the loot view closes; without
						// loot it runs at the end of this callback.
						if (items.Count > 0) {
							isAVP = false;
							var lootItems = items.Values.Where(itm => true).ToList();
							UIController.instance.Show<LootItemView>(lootItems, string.Format(Common.L(this, 2), cha.chaData.fristName), new Action(() =>
								{
									GameManager.instance.user.task.AttempCompleteAVPTask();
								}));
						}

						// Loot is handed over before EndExplor, because EndExplor clears cha.
						SaveRewardToInventory();
                        cha.actionController.StartIdle();
                        // Kept in a local because EndExplor sets cha to null before the job state
                        // refresh.
                        Character character = cha;
                        EndExplor();
                        character.stateWidget.RefreshJobState();
						GameManager.instance.Resume ();

						if (isAVP) {
							GameManager.instance.user.task.AttempCompleteAVPTask();
						}
                    });
                
            });
    }
    
    /// <summary>
    /// Start-of-day hook: a Ready character sets off, and a moving or returning one resumes walking
    /// and scrolling after the overnight pause.
    /// </summary>
    public void OnStatrDayAction()
    {
        if (isReady)
        {
            StartExplore();
        }
        else
        if (isMove || isBack) //移动到目标进度中
        {
            if (exploreScene.exploreBackGround.IsPause)
            {
                exploreScene.exploreBackGround.Play();
            }
            if (!cha.actionController.isAction(BaseActionController.ActionType.moving))
            {
                cha.actionController.StartMoving();
            }
        }
    }
    
    private bool isBackComplete
    {
        get { return isBack && !(schedule < data.moveTime); }
    }
    
    private bool isWillBackComplete
    {
        get { return isBack && !(schedule + 1 < data.moveTime); }
    }
    
    /// <summary>
    /// Looks one day ahead of OnEndDayAction's increment. Example: moveTime 3 and schedule 2 give
    /// true, and that night's increment reaches 3 and completes the move.
    /// </summary>
    public bool isWillMoveComplete
    {
        get { return isMove && !(schedule + 1 < data.moveTime); }
    }
    /// <summary>
    /// 探险剩余时间
    /// </summary>
    public int remainingTime
    {
        get
        {
            // While moving, the time left covers the rest of the outward trip plus the full trip
            // back; e.g. moveTime 3 and schedule 1 gives 5.
            if(isMove)
                return data.moveTime + data.moveTime - schedule;
            if(isBack)
                return data.moveTime - schedule;
            return 0;
        }
    }
    
    /// <summary>
    /// Reaching home through the day count only resets the state; the hand-over runs in
    /// ExploreOverEnterScene the evening before.
    /// </summary>
    private void BackHomeComplete()
    {
        ChangeState(ExploreState.None);
    }
    
    /// <summary>
    /// Must run before the end-of-day increment so the will-complete checks see the old schedule.
    /// </summary>
    public void OnAdvanceEndDay()
    {
		if        (isWillMoveComplete) { MoveOverEnterExplore();}
        else if (isWillBackComplete) { ExploreOverEnterScene(); }
    }
    
    /// <summary>
    /// Creating the battle controller makes isBattle true until EndBattle or ExploreFailForChaDie.
    /// </summary>
    public void EnterBattle(Character cha, Fairy fairy, ExploreLogicEvent logic)
    {
        battleController = new ExploreBattleController(cha, fairy, logic);
        battleController.Exeture();
    }

    /// <summary>
    /// Binds the currently chosen character, sets Ready and walks it to the ready point; the trip
    /// starts on the next OnStatrDayAction.
    /// </summary>
    public void ReadyExplore()
    {
        GameManager.instance.chooseCha.CancelChooseDesk();
        ChangeState(ExploreState.Ready);
        cha = GameManager.instance.chooseCha;
        cha.actionController.MoveToTarget(DotManager.Instance.exploreReadyVectory, () =>
            {
                cha.actionController.StartIdle();
                cha.thinkWidget.Show(0, "UI_Go_Out");
            });
    }

    public void ProcessNewChaEnterScene()
    {
    }

    public void ProcessChaEnterScene()
    {
        if (waitJoinCha != null)
        {
            ProcessNewChaEnterScene();
        }
    }

    /// <summary>
    /// Moves every gathered item into the main inventory, shows collection items, then empties the
    /// explore bag.
    /// </summary>
    public void SaveRewardToInventory()
    {
        foreach (Item item in items.Values)
        {
            GameManager.instance.inventory.CreateItem(item.id, item.amount);
            if (item.isCollectItem)
                CollectItemManager.instance.Show(item.id);
        }
        items.Clear();
    }


    /// <summary>
    /// Clears the bound character and flags after the character is home; items must already have
    /// been moved out.
    /// </summary>
    public void EndExplor()
    {
        state = ExploreState.None;
        schedule = 0;
        cha = null;
        isExploreOverOutScene = false;
    }

    /// <summary>
    /// Weighted pick: running totals of ratio are stored and the first total above a random value
    /// in [0, total) wins. Example: ratios 2, 3, 5 give totals 2, 5, 10; a value of 4 picks the
    /// second entry.
    /// </summary>
    private LootData RandomItem(List<LootData> rewards)
    {
        int i = 0;
        List <int> randoms = new List<int>();
        int total = 0;
        for (; i < rewards.Count; i++)
        {
            LootData ld = rewards[i];
            total += ld.ratio;
            randoms.Add(total);
        }
        
        int value = UnityEngine.Random.Range(0, total);
        LootData reward = null;
        for (i = 0; i < randoms.Count; i++)
        {
            if (randoms[i] > value)
            {
                reward = rewards[i].GetCopy();
                break;
            }
        }
        if (reward != null)
        {
            // Unity's integer Random.Range excludes its upper bound, so the count is drawn from 1
            // up to one less than the smaller of 5 and the listed count.
            reward.itemCount = UnityEngine.Random.Range(1, Math.Min(5, reward.itemCount));
        }
        return reward;
    }

    /// <summary>
    /// Moves one unit of an item from the home inventory into the explore bag.
    /// </summary>
    public void AddItemForInventory(int id)
    {
        CreateItem(id, 1);
        GameManager.instance.inventory.RemoveItem(id);
    }


    /// <summary>
    /// Adds units to the bag, merging into an existing entry of the same id.
    /// </summary>
    public Item CreateItem(int itemId, int amount)
    {
        Item item = GameDataManager.instance.objsDic[itemId].GetCopy();
        item.amount = amount;
        if (items.ContainsKey(item.id))
        {
            items[item.id].amount += item.amount;
        }
        else
        {
            items.Add(item.id, item);
        }
        Watchdog.Log("CreateNewItem\t" + item.name + "\t" + amount);
        // On a merge the returned copy only holds the added amount and is not the stored entry.
        return item;
    }

    /// <summary>
    /// Subtracts from the entry and removes it at zero or below; unknown ids are ignored.
    /// </summary>
    public void RemoveItem(int id, int count = 1)
    {
        if (items.ContainsKey(id))
        {
            items[id].amount -= count;

            Watchdog.Log("RemoveItem\t" + items[id].name + "\t" + count);

            if (items[id].amount <= 0)
            {
                items.Remove(id);
            }
        }
    }

    /// <summary>
    /// Raised only from ChangeState, not when the state property is set directly.
    /// </summary>
    public Action <ExploreState> OnChangeState;

    public void ChangeState(ExploreState state)
    {
        this.state = state;
        Watchdog.Log(state.ToString());
        if (OnChangeState != null)
            OnChangeState(state);
    }

    public bool isNone { get { return state == ExploreState.None; } }
    public bool isReady { get{ return state == ExploreState.Ready; } }
    public bool isMove { get { return state == ExploreState.Move; } }
    public bool isExplore { get { return state == ExploreState.Explore; } }
    public bool isBack { get { return state == ExploreState.Back; } }

    /// <summary>
    /// True while the working animation of a collection plays.
    /// </summary>
    bool isPlayWorking;
    public bool isExploring()
    {
        return isMove || isExplore || isBack;
    }

    /// <summary>
    /// Cancels only while this character is still Ready; once the trip has started this returns
    /// without changes.
    /// </summary>
    public void CancelExplore(Character cha)
    {
        if(this.cha == cha)
        {
            if(!isReady)
                return;
            cha.actionController.StopNav();
            ChangeState(ExploreState.None);
            this.cha.thinkWidget.Hide(0);
            cha.ChangeHeadState(true);
            cha.actionController.StartIdle();
            cha.stateWidget.RefreshJobState();
            this.cha = null;
            ReturnItemToInventory();
            ResetExploreController();

            GameManager.instance.PerID = 0;
        }
    }
    
    /// <summary>
    /// Skips empty entries and returns the rest to the home inventory; the loop runs over a list
    /// copy of the values.
    /// </summary>
    public void ReturnItemToInventory()
    {
        if (items.Count > 0)
        {
            foreach (Item item in items.Values.ToList())
            {
                if (item.amount == 0) continue;
                GameManager.instance.inventory.CreateItem(item.id, item.amount);
            }
        }
        items.Clear();
    }

    /// <summary>
    /// Set by Escape to one past the schedule at the moment of escape.
    /// </summary>
    public int escapeHour = 0;
    public void Escape()
    {
        // Read before the state setter below zeroes schedule.
        escapeHour = schedule + 1;
        state = ExploreState.Back;
        EndBattle();
    }

    /// <summary>
    /// Drops the battle, clears the event flag and removes one pause level.
    /// </summary>
    public void EndBattle()
    {
        battleController = null;
        isEventing = false;
        ResumeExplore();
    }

    /// <summary>
    /// Ends the trip after the character dies in battle: removes a pause level, ends the battle and
    /// tasks, switches back to the home camera and UI, resets the controller, then checks for
    /// deaths once the mask hides.
    /// </summary>
    public void ExploreFailForChaDie()
    {
        ResumeExplore();
        battleController.EndBattle();
        exploreView.HideBloodWidget();
        ResetExploreRpt();
        isEventing = false;
        state = ExploreController.ExploreState.None;
        
        if(taskEvent != null)
            taskEvent.OnExploreOver();
        taskEvent = null;
        foreach(TaskEvent te in expelEventList)
            te.OnExploreOver();
        expelEventList.Clear();
        
        CameraManager.instance.exploreCamera.gameObject.SetActive(false);
        CameraController.instance.ResetCameraToZero();
        CameraManager.instance.GO_ingameCam.gameObject.SetActive(true);
        if(!cha.isLeading)
            UIController.instance.Show<HomePageView>();
        ResetExploreController();
        
        MainUI.instance.HideStartMask(0.2f, () =>
        {
            if(GameManager.instance.deathManager.hasDeathCha())
            {
                GameManager.instance.deathManager.CheckDeath();
            }
        });
    }

    #region Serialize
    /// <summary>
    /// Saves the controller as JSON through its ExploreController_s snapshot.
    /// </summary>
    public string SerializValue()
    {
        return JsonUtility.ToJson(new ExploreController_s(this));
    }
    
    /// <summary>
    /// An empty string leaves the controller unchanged; otherwise it restores the character, state,
    /// schedule, ruin data and bag.
    /// </summary>
    public void DeSerializValue(string value)
    {
        if(string.IsNullOrEmpty(value))
            return;
        ExploreController_s saved = JsonUtility.FromJson<ExploreController_s>(value);
        
        cha = GameManager.instance.GetChaById(saved.chaId);
        
        // State is set before schedule because the state setter zeroes schedule.
        state = saved.state;
        schedule= saved.schedule;
        
        if (saved.dataId != 0)
            this.data = GameDataManager.instance.ruinesDic[saved.dataId].GetCopy();
        
        // itemsIds and itemsAmount are parallel lists; each pair goes through CreateItem, so
        // repeated ids add up.
        for(int i = 0; i < saved.itemsIds.Count; i ++)
            CreateItem(saved.itemsIds[i], saved.itemsAmount[i]);
        
        RefreshItemList();
        // With no saved character the trip cannot continue, so all explore state is cleared.
        if(cha != null)
        {
            cha.actionController.GetComponent<BoxCollider>().enabled = false;
            cha.actionController.StartIdle();
        }
        else
            ResetExploreController();
    }
    #endregion

    public bool isExploreOverOutScene = false;
    /// <summary>
    /// Returns the controller, scene and view to an idle state with no character and an empty bag.
    /// </summary>
    public void ResetExploreController()
    {
        isExploreOverOutScene = false;
        exploreScene.Reset();
        items.Clear();
        isEventing = false;
        exploreView.Reset();
        state = ExploreController.ExploreState.None;
        cha = null;
        workingAudio = null;
        isPlayingAudio = false;
        timerForAudio = null;
        isStartExplore = false;
        isEventing = false;
    }

    private AudioSource workingAudio;
    private bool isPlayingAudio = false;
    private bool isClickTimeSpace;

    /// <summary>
    /// Counts exploration time; created by InitRpt and required by PauseExplore, ResumeExplore and
    /// ResetExploreRpt.
    /// </summary>
    private Repeater timeRpt;
    private Timer timerForAudio;
    private AudioChannel audioChannel;

    /// <summary>
    /// The ruin's main task event, or null when the task manager offered none.
    /// </summary>
    public TaskEvent taskEvent;
}

/// <summary>
/// A queued explore event that records whether it has run, so it can be saved and restored.
/// </summary>
public class PendingExploreEvent : ISerializeData
{
    public bool isExecute;
    public ExploreEventData eventData;
    public PendingExploreEvent()
    {
    }
    
    public PendingExploreEvent(ExploreEventData eventData)
    {
        Debug.LogWarning(eventData.id + "\t" + eventData.name + "\t" + eventData.noise);
        this.eventData = eventData;
    }
    
    /// <summary>
    /// Marks the event as run, pauses the game and starts the logic event built from its data.
    /// </summary>
    public void ExcuteEvent()
    {
        isExecute = true;
        GameManager.instance.Pause();
        ExploreLogicEvent logic = ExploreLogicEvent.GetExploreEvent(eventData);
        logic.OnStartEvent();
    }
    
    #region Serialize
    public string SerializValue()
    {
        return JsonUtility.ToJson(new PendingExploreEvent_s(this));
    }
    
    /// <summary>
    /// Restores the flag and looks up the event data by its saved id.
    /// </summary>
    public void DeSerializValue(string value)
    {
        PendingExploreEvent_s saved = JsonUtility.FromJson<PendingExploreEvent_s>(value);
        isExecute = saved.isExecute;
        this.eventData = GameDataManager.instance.exploreEventDic[saved.dataId];
    }
    #endregion
}

/// <summary>
/// Per-ruin saved state: remaining reward points by point id and the percentage explored.
/// </summary>
public class RuinesProgress : ISerializeData
{
    public int ruinesId;
    /// <summary>
    /// Percentage explored, 0 to 100, computed by RefreshExploreRatio.
    /// </summary>
    public int ratio;
    public Dictionary<int, RuinesPointData> rewards = new Dictionary<int, RuinesPointData>();
    
    public RuinesProgress()
    {
    }
    
    /// <summary>
    /// Randomizes the reward positions on the ruin data, then copies each loot point into rewards.
    /// </summary>
    public RuinesProgress(RuinesRewardData data)
    {
        ruinesId = data.id;
        
        rewards.Clear();
        
        data.RandomRewardPos();        
        foreach (KeyValuePair<int, RuinesPointData> kv in data.lootPointList)
        {
            rewards.Add(kv.Key, kv.Value.GetCopy());
        }
    }
    
    public RuinesProgress(int id)
    {
        ruinesId = id;
    }
    
    /// <summary>
    /// Compares reward items left in this progress with the ruin template's full total and stores
    /// the share already taken.
    /// </summary>
    public void RefreshExploreRatio()
    {
        float total = 0;
        foreach (RuinesPointData d in GameDataManager.instance.ruinesDic[ruinesId].lootPointList.Values)
        {
            total += d.RewardItemAmount();
        }
        float remaining = 0;
        foreach (RuinesPointData r in rewards.Values)
        {
            remaining += r.RewardItemAmount();
        }
        
        // A ruin with no rewards at all counts as fully explored.
        if (total == 0)
        {
            ratio = 100;
            return;
        }
        // Example: total 20 and remaining 5 give 25 percent left, so ratio becomes 75; the clamps
        // keep it within 0 to 100.
        ratio = (int)(remaining/total*100);
        ratio = Math.Max(ratio, 0);
        ratio = 100 - Math.Min(ratio, 100);
        
        Debug.Log(remaining + "\t" + total + "\t" + ratio);
    }
    
    #region Serialize
    public string SerializValue()
    {
        return JsonUtility.ToJson(new RuinesProgress_s(this));
    }
    
    /// <summary>
    /// Rebuilds each reward point from its own JSON and adds it to rewards by id.
    /// </summary>
    public void DeSerializValue(string value)
    {
        RuinesProgress_s saved = JsonUtility.FromJson<RuinesProgress_s>(value);
        ruinesId = saved.ruinesId;
        ratio = saved.ratio;
        foreach (string json in saved.rewards)
        {
            RuinesPointData point = new RuinesPointData();
            point.DeSerializValue(json);
            // Dictionary.Add throws on a repeated key, so each saved point id must appear once.
            rewards.Add(point.id, point);
        }
    }
    #endregion
}
