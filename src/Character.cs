/*
 * Models a playable character on top of Fairy: its live stats, worn equipment, chosen desk job,
 * pending medicine courses and save/load. The constructor looks up CharacterData by id, seeds the
 * stats, widgets and effects, and then idles. After that, StartDayAction and EndDayAction drive
 * each time step: they start or resume work, count continuous work hours, and apply drug timers,
 * mood, HP, hunger and infection in a fixed order. DurgData holds a delayed consume item that
 * fires when its hour count runs out. BattleController moves a Fairy to its target, plays the
 * attack and resolves miss, damage and status chances. ChaGradeData parses grade/usage-count pairs
 * for a complaint type.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Character state is shared with ExploreController (through isExplore and exploreController.cha),
/// with Desk (through Choose and CancelChooseCha) and with DurgData, which finds its owner again by
/// id.
/// </summary>
public class Character : Fairy , ISerializeData
{
	/// <summary>
	/// Holds the same object as fairyActionController, cast in the constructor, so both names drive
	/// one controller.
	/// </summary>
	public CharacterActionController  actionController;

	// 角色头顶状态画板
	public StateWidget  stateWidget;
	
	public ThinkWidget thinkWidget;
	
	// 角色连续工作小时
	public int continueWordHour = 0;

	// 角色装备词典
	public Dictionary<Equipment.EquipmentType, Equipment> WearEquipmentDic = new Dictionary<Equipment.EquipmentType, Equipment>()
	{
		{ Equipment.EquipmentType.Weapon , null},
		{ Equipment.EquipmentType.Armor , null},
		{ Equipment.EquipmentType.Bag , null}
	};
    public ComplainType lastComplainType;

	/// <summary>
	/// Comes from GameDataManager by id and supplies base stats, name, bag size, hourMood and
	/// hourHungry.
	/// </summary>
	public CharacterData chaData;

	// 角色(载体内)特效控制
	public CharacterLifefEffectController chaEffectCon;

	// 角色状态特效控制
	public CharacterStatusEffectController chaStatusEffectCon;


	// 当前角色选中的桌子
	public Desk chooseDesk;

	// 角色锁定
	public bool isLock = false;
	
	// 角色失效参数
	public Dictionary<LivePara, int> invalidingDic = new Dictionary<LivePara, int>()
	{
		{ LivePara.sick, 0 } ,
		{ LivePara.injury, 0 },
	};
	// 药品时效
	public List<DurgData> durgList = new List<DurgData>();

	// 是否正在食用消耗品
	public bool isUseConsumeItem = false;


	// 大于0 表示是特定的死亡类型 id为chatdata里的值
	public int accidentDie = 0;

	/// <summary>
	/// Does no setup, so chaData, actionController and the widgets stay null; Clear tolerates this
	/// by returning when actionController is null.
	/// </summary>
	public Character()
	{
	}

	/// <summary>
	/// 角色初始化
	/// </summary>
	/// <param name="id"></param>
	/// <param name="v3"></param>
	public Character(int id, Vector3 v3) : base(id, v3)
	{
		chaData = GameDataManager.instance.chaDataDic[id];
		name = chaData.name;
		description = chaData.description;
		// The explicit cast throws InvalidCastException if the base constructor built some other
		// controller type.
		actionController = (CharacterActionController) fairyActionController;
		actionController.cha = this;
		// stateWidget is not set here; it arrives later through initStateWidget, and
		// changeLivePar, CancelChooseDesk and ChangeHeadState all dereference it.
		initLiveParas();
		initChat();
		initThink();
		initEffect();
		// Idle starts last, after the controller's cha points back at this character and the
		// effects are bound.
		actionController.StartIdle();
	}

	// 武器
	public Equipment Weapon { get { return WearEquipmentDic[Equipment.EquipmentType.Weapon]; } }
	
	// 护甲
	public Equipment Armor { get { return WearEquipmentDic[Equipment.EquipmentType.Armor]; } }
	
	// 包
	public Equipment Bag { get { return WearEquipmentDic[Equipment.EquipmentType.Bag]; } }


    public bool HasEquipment(int equipmentId)
    {
	    // Empty slots hold null and are skipped, so only equipment actually worn can match the id.
	    return WearEquipmentDic.Values.Where(eq => eq != null && eq.id == equipmentId).Count() > 0;
    }

	// 角色最大包容量
	public int maxBagCount
	{
		get
		{
			// Example: chaData.bag 4 with a worn bag of bagCount 6 gives 10; with no bag it stays
			// 4.
			int chaBag = chaData.bag;
			if (WearEquipmentDic[Equipment.EquipmentType.Bag] != null)
			{
				chaBag += WearEquipmentDic[Equipment.EquipmentType.Bag].bagCount;
			}
			return chaBag;
		}
	}

	public bool isLeading
	{
		get
		{
			return id == GameManager.instance.user.leadId;
		}
	}
	
	/// <summary>
	/// 初始化角色数值
	/// </summary>
	void initLiveParas()
	{
		liveParas[LivePara.hp] = chaData.baseHp;
		liveParas[LivePara.hungry] = chaData.baseHungry;
		liveParas[LivePara.mood] = chaData.baseMood;
		liveParas[LivePara.atk] = chaData.atk;
		liveParas[LivePara.missRatio] = chaData.missRatio;
	}
	
	// 消耗性物品改变
	public void _UseConsumeItem(ConsumeItem item)
	{
		// actType and actNumber are parallel lists paired by index, so actNumber must be at least
		// as long as actType.
		for (int i = 0; i < item.actType.Count; i++)
		{
			LivePara type = item.actType[i];
			int number = item.actNumber[i];
            changeLivePar(type, number);
        }
    }

	/// <summary>
	/// 1.血条修改 2.死亡
	/// </summary>
	/// <param name="type"></param>
	/// <param name="value"></param>
	public override void changeLivePar(LivePara type, int value)
	{
        // A dead character ignores further changes, so the death handling below runs once, on the
        // call that moves isAlive from true to false.
        if (!isAlive)
        {
            return;
        }
        base.changeLivePar(type, value);
		// A zero change skips the widget refresh, but the death check and blood effect below still
		// run.
		if (value != 0)
		{
			stateWidget.Refresh();

            if (isExplore && GameManager.instance.exploreController.isExplore)
            {
				GameManager.instance.exploreController.exploreView.RefreshStateWidget();
			}
		}

		// isAlive is read again after the base change to find out whether this call caused the
		// death.
		if (!isAlive)
		{
            // In winter mode death is resolved at once; otherwise a leader's death pauses the
            // game, locks the home page and centres the camera, and deathManager.Death waits for
            // the die animation's callback.
            if (ComicViewController.WinterMode)
            {
	            GameManager.instance.deathManager.Death(this);
            }
            else
            {

	            if (isLeading)
	            {
		            GameManager.instance.Pause(false);
		            GameManager.isLockHomePage = true;
		            MainUI.instance.HideScreenEffect();
		            CameraController.instance.LookPos(fairyActionController.transform.position);
	            }

	            MainUI.instance.ShowDeathMask();
	            actionController.StartAction(BaseActionController.ActionType.die, () =>
	            {
		            MainUI.instance.HideDeathMask();
		            GameManager.instance.deathManager.Death(this);
	            });
            }
        }
        // The blood effect fires on any hp change of the leader, whatever the sign of value.
        if (isLeading && type == LivePara.hp)
        {
	        MainUI.instance.ShowBloodEffect();
        }
    }
	
	/// <summary>
	/// 初始化气泡消息
	/// </summary>
	public void initThink()
	{
		thinkWidget = ResourcesManager.LoadGameWidget<ThinkWidget>(MainUI.instance.thinkParent);
		thinkWidget.Init(this);
	}
	
	/// <summary>
	/// 赋值状态(UI)
	/// </summary>
	/// <param name="stateWidget"></param>
	public void initStateWidget(StateWidget stateWidget)
	{
		this.stateWidget = stateWidget;
	}

	/// <summary>
	/// 初始化载体内特效
	/// </summary>
	void initEffect()
	{
		chaEffectCon = new CharacterLifefEffectController();
		chaEffectCon.Init(actionController);
		
		chaStatusEffectCon = new CharacterStatusEffectController();
		chaStatusEffectCon.Init(actionController);
    }
	
	
	/// <summary>
	/// 随机一个角色位置
	/// </summary>
	public void RandomSetPosition()
	{
		SetPosition(GameManager.instance.RandomPosition());
	}
	
	
	/// <summary>
	/// 载体的资源名
	/// </summary>
	/// <returns></returns>
	public override string prefabPath()
	{
		// Example: id 7 gives "Prefab/Cha/NO_007".
		return "Prefab/Cha/" + headIcon;
	}
	
	/// <summary>
	/// 头顶资源名
	/// </summary>
	/// <returns></returns>
	public string headIcon
	{
		get
		{
			// The 000 format pads to at least three digits, so id 42 gives "NO_042" and id 1234
			// gives "NO_1234".
			return "NO_" + string.Format("{0:000}", id);
		}
	}


    /// <summary>
    /// 是否需要装备（武器盔甲工具包）
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool jobNeedEqu(Equipment.EquipmentType type)
    {
        // During active exploration every slot counts as needed; otherwise the slot must be filled
        // and a desk chosen, and the desk then decides by equipment id unless it is shabby, under
        // construction, or a full desk while the game is waiting.
        if (isExplore && GameManager.instance.exploreController.isExploring())
        {
            return true;
        }
        Equipment equ = WearEquipmentDic[type];

        if (equ != null && chooseDesk != null)
        {
            if (chooseDesk.isShabby)
            {
                return false;
            }
            if (chooseDesk.isCreateState)
            {
                return false;
            }
            if (!(chooseDesk.isSemiDesk) && GameManager.instance.isWait)
            {
                return false;
            }
            return chooseDesk.isNeedEqu(equ.id);
        }
        return false;
    }
    
    /// <summary>
    /// 有没有工作
    /// </summary>
    /// <returns></returns>
    public bool  hasJob => isExplore || (chooseDesk != null);

    /// <summary>
    /// 角色选择一个桌子
    /// </summary>
    /// <param name="desk"></param>
    public void ChooseDesk(Desk desk)
	{
		// Order matters: a locked character ignores the request, and choosing the current desk
		// again (or null while none is chosen) is a no-op. The previous desk is released before
		// any exploration is cancelled and the new desk is bound.
		if (isLock)
		{
			return;
		}

        if (desk == chooseDesk)
        {
            return;
        }

		if (chooseDesk != null)
		{
			CancelChooseDesk();
		}
		
		// Runs unconditionally, so choosing a desk always pulls this character out of exploration.
		GameManager.instance.exploreController.CancelExplore(this);
		
		chooseDesk = desk;
		// desk must be non-null here; a null desk that differs from chooseDesk reaches Choose.
		chooseDesk.Choose(this);

		actionController.MoveToTarget(() =>
		{
			actionController._MoveToTarget();
		});
        thinkWidget.Show(0, string.Empty);

		Watchdog.Log("ExcuteHandle", "------------\t" + name + "\t" + chooseDesk.name);
    }
	
    /// <summary>
    /// 修改显示位置
    /// </summary>
	public void ProcessContinueGameChooseDesk()
	{
		if (chooseDesk==null)
		{
			return;
		}
		// Snaps the character to the spot the desk computes from the current position, so a loaded
		// game shows the character at its job.
		Vector3 pos = chooseDesk.cratePosition(fairyActionController.gameObject.transform.position).position;
		SetPosition(pos);
	}
	
	/// <summary>
	/// 取消选择的桌子
	/// </summary>
	public void CancelChooseDesk()
	{
		if (chooseDesk != null)
		{
			// RefreshJobState runs even when no desk was chosen, so the widget is resynced either
			// way.
			chooseDesk.CancelChooseCha();
			thinkWidget.Hide(0);
		}
		chooseDesk = null;
		stateWidget.RefreshJobState();
	}

	/// <summary>
	/// 是否处于探索状态
	/// </summary>
	public bool isExplore
	{
		get
		{
			// Compares by reference, so only this exact instance counts as the explorer, and only
			// while the controller is not in its none state.
			return GameManager.instance.exploreController.isNone == false && ReferenceEquals(GameManager.instance.exploreController.cha, this);
		}
	}
	
	/// <summary>
	/// 角色当日开始工作
	/// </summary>
	public void StartDayAction()
	{
        // 连续工作小时
        if (chooseDesk == null || chooseDesk.isRecess)
		{
			// A missing desk or a desk in recess resets the streak; any other working step adds
			// one hour, which CheckMood compares with jobHours.
			continueWordHour = 0;
		}else
		{
			continueWordHour++;
		}
		
		// 0 开始建造 1 拆除  2 半成品    3 自由操作
        if (chooseDesk != null)
        {
	        // Resolve-state desks start working directly. Semi desks either restart working (under
	        // construction or shabby, with the ruins effect), start their own action once
	        // (isSampleAction), or resume. Full desks start the action, notify the desk and lock
	        // the character.
	        if (chooseDesk.isResolveState)
			{
				actionController.StartWorking();			    
	        } else if (chooseDesk.isSemiDesk)
	        {
		        if (chooseDesk.isCreateState || chooseDesk.isShabby)
		        {
			        if (chooseDesk.ruins != null)
			        {
				        chooseDesk.ruins.PlayEffect();
			        }
			        if (actionController.isPause)
				    {
					    actionController.ResumeAction();
				    }else
				    {
					    actionController.StartAction(BaseActionController.ActionType.working, true);
				    }
		        }else if(actionController.isSampleAction)
		        {
			        // Desk id 211 is the only desk that starts its action with false as the second
			        // argument.
			        if (chooseDesk.deskId == 211)
			        {
				        actionController.StartAction(chooseDesk.actionType, false);
			        }
			        else
			        {
				        actionController.StartAction(chooseDesk.actionType, true);
			        }

					// Cleared so later steps take the resume branch instead of restarting the desk
					// action.
					actionController.isSampleAction = false;
		        }
		        else
		        {
			        actionController.ResumeAction();
		        }
	        }
	        else{
				actionController.StartAction();		       
				chooseDesk.StartActionForCha();
				// Once locked, ChooseDesk ignores requests until Unlock is called.
				EnterLock();
			}
        }
        else if(!isExplore)
		{
			// Idle characters wander and gain 1 mood per step, which is the only mood recovery
			// shown in this class.
			actionController.RandomWlak();
			
			// 如果没有桌子那么会休息
			changeMood(1);

			// 重置连续工作时间
			continueWordHour = 0;
		}
        
        ChangeHeadState();
		
		// The bubble stays up only while the character is still walking to its job.
		if (!isMovingWork)
		{
			thinkWidget.Hide(0);
		}
	}

	
	/// <summary>
	/// 是否正在移动去工作
	/// </summary>
	public bool isMovingWork
	{
		get
		{
			return actionController.isMovingWork;
		}
	}

    /// <summary>
    /// 更改头顶状态
    /// </summary>
    /// <param name="hideSelection"></param>
    public void ChangeHeadState(bool hideSelection = true)
	{
        // Passing false shows the arrow and plays the selected effect; the default true hides
        // both.
        stateWidget.SetArrowTopState(!hideSelection);
        if (!hideSelection)
        {
            chaStatusEffectCon.PlayEffect(CharacterStatusEffectController.statusEffect.selected, 1.35f);
		}
		else
		{
			chaStatusEffectCon.StopEffect(CharacterStatusEffectController.statusEffect.selected);
		}
	}

    public void WillEndDayAction()
    {
    }

	
	/// <summary>
	/// 角色结束当天工作
	/// </summary>
	public void EndDayAction()
	{
		// Order matters: drug timers run before RefreshHP, so a course that completes this step
		// lowers sick or injury before damage is computed. RefreshHP also runs before
		// RefreshHungry, so damage uses the hunger value from before this step's drop. Infection
		// accrual comes last.
		RefreshChooseDesk();
		RefreshDurgList();
		RefreshMood();
		RefreshHP();
		RefreshHungry();
		actionController.EndDayAction();

		AddInvaliding(LivePara.sick);
		AddInvaliding(LivePara.injury);
	}
	

	/// <summary>
	/// 锁定
	/// </summary>
	public void EnterLock()
	{
		isLock = true;
	}

	
	/// <summary> 
	/// 解除锁定
	/// </summary>
	public void Unlock()
	{
		isLock = false;
	}
	
    /// <summary>
    ///  存活度
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float liveRatio(LivePara type)
    {
        // Maps a stat to a 0–1 scale by dividing by 100, e.g. 50 gives 0.5; a zero value returns 0
        // directly.
        if (liveParas[type] != 0)
        {
            return liveParas[type] / 100f;
        }
        return 0;
    }
    
	

	/// <summary>
	/// 增加感染量
	/// </summary>
	/// <param name="para"></param>
	void AddInvaliding(LivePara para)
	{
		// Accrues only while the ailment is above 0 and no drug for it is active. Every fourth
		// accrual resets the counter and raises the ailment by 1, e.g. sick 1 becomes 2 after four
		// end-of-day calls without medicine; using a cure item resets the counter to 0.
		if (liveParas[para] > 0 && durgList.Where(dt => dt.durg.actMainType == para).Count() == 0)
		{
			invalidingDic[para]++;
			if (invalidingDic[para] >= 4)
			{
				invalidingDic[para] = 0;
				changeLivePar(para, 1);
			}
		}
	}
	
	/// <summary>
	/// 重置拖拽输入
	/// </summary>
	void ResetDragWidget()
	{
		if (!isExplore)
		{
			// Releases the dragged item and ends feeding on the home page, because the item was
			// refused; nothing is reset during exploration.
			UIController.instance.GetUI<HomePageView>().deskInventoryWidget.choose.currentChooseWidget.OnItemRelease();
			UIController.instance.GetUI<HomePageView>().EndFeed();
		}
	}

	/// <summary>
	/// 吃消耗物品
	/// </summary>
	/// <param name="item"></param>
	public bool UseConsumeItem(ConsumeItem item)
	{
		// A dead character reports true without applying anything.
		if (!isAlive)
		{
			return true;
        }
		// Validation applies only to items with no hp effect that do touch sick or injury. They
		// are refused when the main ailment is already 0 or a drug with the same main type is
		// still running.
		if (item.actType.Contains(LivePara.hp) == false)
		{
			
			if (item.actType.Contains(LivePara.sick) || item.actType.Contains(LivePara.injury))
			{
				if (item.actMainType == LivePara.sick)
				{
					if (GetLivePara(item.actMainType) == 0)
					{
						// 已经没有疾病了
						HintWidget.ShowHintWidget(400, 3);
						ResetDragWidget();
						return false;
					}
				}
				if (item.actMainType == LivePara.injury)
				{
					if (GetLivePara(item.actMainType) == 0)
					{
						// 已经没有伤口了
						HintWidget.ShowHintWidget(402, 3);
						ResetDragWidget();
						return false;
					}
				}
			
				if (item.actType.Contains(LivePara.sick))
				{
					foreach (var info in durgList)
					{
						if (info.durg.actMainType == item.actMainType)
						{
							HintWidget.ShowHintWidget(401, 3);
							ResetDragWidget();
							return false;
						}
					}	
				}
			
				if (item.actType.Contains(LivePara.injury))
				{
					foreach (var info in durgList)
					{
						if (info.durg.actMainType == item.actMainType)
						{
							HintWidget.ShowHintWidget(403, 3);
							ResetDragWidget();
							return false;
						}
					}	
				}
			}
		}
		// The flag stays set for 0.1 seconds through a timer, not until any effect finishes.
		isUseConsumeItem = true;
		Timer.RunTimer(() => { isUseConsumeItem = false; }, 0.1f);
		
		// 探索界面下播放动画
		if(GameManager.instance.exploreController.isExplore)
		{
			GameManager.instance.exploreController.exploreView.stateWidget.PlayUseConsumeItemEffect(item, false);	       
		}
		
		stateWidget.PlayUseConsumeItemEffect(item, true);
        // Item 149 is executed at once and also shows the magic scene effect, ahead of the hp
        // check.
        if (item.id == 149)
        {
            item.ExcuteItem(this);
	        SceneEffectMangager.instance.ShowMagicEffect(actionController.transform);
        }
		// 回血实时生效
		else if(item.actType.Contains(LivePara.hp))
		{
			item.ExcuteItem(this);
		}
		// 减疾病需要延时
		else if (item.actType.Contains(LivePara.sick) || item.actType.Contains(LivePara.injury))
		{
			// When the ailment is present the cure is queued as a DurgData and applied only when
			// its hours run out; when the ailment is already 0 the item executes immediately.
			invalidingDic[item.actMainType] = 0;
			if (GetLivePara(item.actMainType) > 0)
			{
				DurgData dt = new DurgData(id, item);
				durgList.Add(dt);
			}
			else
			{
				item.ExcuteItem(this);
			}
			
			// 刷新头顶状态
			stateWidget.Refresh();
			
			if (chaEffectCon != null)
			{
				// The effect plays at 0.2 instead of 1 while this character is the one actively
				// exploring.
				chaEffectCon.PlayEffect(item.actType, GameManager.instance.exploreController.cha == this && GameManager.instance.exploreController.isExploring() ? 0.2f : 1);
			}
		}
		else
		{
			item.ExcuteItem(this);
		}
		// During the guide, any successful use advances the guide step.
		if (GameManager.isGuideState)
		{
			EventManager.instance.OnEvent(EventEnum.GuideComplete, null, "Next");
		}
		return true;

	}

	/// <summary>
	/// 刷新药品时效
	/// </summary>
	void RefreshDurgList()
	{
		// OnDayHoursEnd executes the drug when hours reach 0, then the entry is removed, and i--
		// keeps the next entry from being skipped. Example: [A(1), B(3)] runs A, removes it, and
		// still decrements B to 2.
		for (int i = 0; i < durgList.Count; i++)
		{
			var info = durgList[i];
			info.OnDayHoursEnd();
			if (info.hours < 1)
			{
				durgList.Remove(info);
				i--;
            }
		}
	}
	
	void RefreshChooseDesk()
	{
		if (chooseDesk != null)
		{
			// A job that will not complete pauses the action and shows the bubble, except for a
			// build-state desk in recess, which is left as is; a job about to complete sends the
			// character to idle.
			if (!chooseDesk.isWillComplete())
			{
				if (chooseDesk.isRecess && chooseDesk.isBuildState)
				{
					
				}else
				{
					actionController.PauseAction();
					thinkWidget.Show(0, string.Empty);
				}
			}
			else
			{
				actionController.StartIdle();
			}
		}
	}

    void RefreshMood()
	{
		if ((chooseDesk != null && !chooseDesk.isRecess) || isExplore)
		{
			// Working at a desk that is not in recess, or exploring, costs hourMood each step.
			changeMood(chaData.hourMood * -1);
        }
    }
	
	/// <summary>
	/// 饥饿值计算
	/// </summary>
	void RefreshHungry()
	{
		changeHungry(chaData.hourHungry * -1);
	}
	
	/// <summary>
	/// 每小时健康状况修改
	/// </summary>
	void RefreshHP()
	{
		// Damage is the sum of the stage damages for hunger, sickness and injury from DelLivePar.
		int damage = 0;

		damage += DelLivePar(LivePara.hungry, hungry);
        damage += DelLivePar(LivePara.sick, sick);
		damage += DelLivePar(LivePara.injury, injury);

        // While exploring, damage is capped so hp stays at least 1, e.g. hp 5 and damage 8 becomes
        // 4, leaving hp 1.
        if (isExplore && damage >= hp)
		{
			damage = hp - 1;
		}

        // Returns before changeHP when hp is already 0, so no damage is applied.
        if (hp == 0)
        {
            return;
        }
		changeHP(damage * -1);
    }

    /// <summary>
    /// 属性等级 warning 饥饿 心情
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int LiveParGrade(LivePara type)
    {
		// Counts the stages reached: hunger and mood reach a stage at or below its key, other
		// stats at or above it. Example: stage keys 30 and 60 with hunger 20 give 2.
		int value = liveParas[type];
        int result = 0;
		foreach (KeyValuePair<int, int> kv in GameDataManager.instance.liveParaStage[type])
        {
            if (type == LivePara.hungry || type == LivePara.mood)
            {
	            if (value <= kv.Key)
	            {
		            result++;
	            }
            }else
            {
	            if (value >= kv.Key)
	            {
		            result++;
	            }
            }
        }
        return result;
    }

	/// <summary>
	/// 属性扣血
	/// </summary>
	/// <param name="type"></param>
	/// <param name="currentValue"></param>
	/// <returns></returns>
	public static int DelLivePar(LivePara type, int currentValue)
	{
		// The same matching rule as LiveParGrade, but the Value of the last matching entry in
		// enumeration order is returned, and 0 is returned when nothing matches. Example: entries
		// {10:5, 50:2} with hunger 8 match both and return 2.
		int damage = 0;
		foreach (var kv in GameDataManager.instance.liveParaStage[type])
		{
			if (type == LivePara.hungry || type == LivePara.mood)
			{
				if (currentValue <= kv.Key)
				{
					damage = kv.Value;
				}
			}
			else
			{
				if (currentValue >= kv.Key)
				{
					damage = kv.Value;
				}
			}
		}
		return damage;
	}

	/// <summary>
	/// 是否能工作，心情值是否满足
	/// </summary>
	/// <param name="nextJobHours"></param>
	/// <param name="isExplor"></param>
	/// <param name="hideView"></param>
	/// <returns></returns>
	public bool CheckMood(int nextJobHours = 0, bool isExplor = false, bool hideView = true)
	{
		int limitHour = jobHours;
		Watchdog.Log(nextJobHours + "\t" + continueWordHour + "\t" + limitHour + "\t" + mood + "\t" + isExplor + "\t" + hideView);
		// Fails when the streak has already reached the limit or the next job would exceed it,
		// e.g. limit 4, streak 2 and next 3 gives 4 < 5, so the check fails.
		if (continueWordHour >= limitHour || limitHour < continueWordHour + nextJobHours)
		{
			var text = isExplor ? Common.L(this, 1) : Common.L(this, 2);
			HintWidget.ShowHintWidget(text, 3);

			// The start button is disabled for 2 seconds, and the home page is shown with the
			// reason.
			if (hideView)
			{
				var homePageView = UIController.instance.GetUI<HomePageView>();
				homePageView.SetDisableButtonMessage(text);
				homePageView.SetStartBtnClickable(false);
				Timer.DelayTrigger(2, () => { homePageView.SetStartBtnClickable(true); });
				UIController.instance.Show<HomePageView>();
			}
			return false;
		}

		return true;
	}

	public int jobHours
	{
		get
		{
			// The mood stage's damage value is reused as an hour limit; a mood that matches no
			// stage gives int.MaxValue, which means unlimited.
			var hour = DelLivePar(LivePara.mood, mood);
			if (hour == 0)
			{
				return int.MaxValue;
			}
			return hour;
		}
	}

    public override void Clear()
    {
	    Debug.Log(chaData.name);
	    // Characters built with the empty constructor have no controller and are skipped entirely.
	    if (actionController == null)
	    {
		    return;
	    }

        actionController.Clear();
        // The desk reference is dropped directly, not through CancelChooseDesk.
        chooseDesk = null;
        thinkWidget.Clear();
        base.Clear();
    }

    public override BaseActionController.ActionType attackType()
    {
        // Long range takes priority over dig, and having no weapon gives the plain attack.
        if (Weapon != null && Weapon.isLongRange)
        {
            return BaseActionController.ActionType.attack_yuancheng;
        }
        else if (Weapon != null && Weapon.isDig)
        {
            return BaseActionController.ActionType.dig;
        }
        return BaseActionController.ActionType.attack;
    }

    public string dieDesc
	{
		get
		{
			// A non-zero accidentDie selects its own chat text. Otherwise the checks run in this
			// order: exploring, sick at 4, injury at 4, hunger below 10, then the default. Each
			// text is formatted with the full name as {0} and the pronoun as {1}.
			if (accidentDie != 0)
			{
				return string.Format(GameDataManager.instance.chatDataDic[accidentDie].task, chaData.fullName, chaData.she);
			}
			
			int textIndex = 0;
            if (isExplore)
            {
                textIndex = 9605;
            }
            else if(sick == 4)
			{
				textIndex = 9602;
			}
			else if(injury == 4)
			{
				textIndex = 9603;
			}
			else if(hungry < 10)
            {
                textIndex = 9601;
            }else
            {
                textIndex = 9606;
            }
			string text = GameDataManager.instance.chatDataDic[textIndex].task;
			text = string.Format(text, chaData.fullName, chaData.she);
			return text;
		}
	}
	
	
	public string SerializValue()
	{
		return JsonUtility.ToJson(new Character_s(this));
	}

	public void PreDeSerializValue(string value)
	{
		// Restores only the stats; DeSerializValue repeats this and restores everything else.
		Character_s character = JsonUtility.FromJson<Character_s>(value);
		liveParas.Clear();
		for (int i = 0; i < character.liveParasKeys.Count; i++)
		{
			// Keys and values are saved as parallel lists and paired by index.
			liveParas.Add(character.liveParasKeys[i], character.liveParasValues[i]);
		}
	}

	public void DeSerializValue(string value)
	{
		Character_s character = JsonUtility.FromJson<Character_s>(value);
		liveParas.Clear();
		for (int i = 0; i < character.liveParasKeys.Count; i++)
		{
			liveParas.Add(character.liveParasKeys[i], character.liveParasValues[i]);
		}
		SetPosition(character.postion);
		fairyActionController.ChangeDirection(character.direction);
			
		// The desk is assigned directly without Choose, so this method does not touch the desk's
		// own state.
		chooseDesk = CollisionModeManager.instance.GetDeskByGlobalId(character.chooseDeskGlobalId);
		continueWordHour = character.continueWordHour;
        durgList.Clear();
		foreach (var durg in character.durgList)
		{
			var durgData = new DurgData();
			durgData.DeSerializValue(durg);
			durgList.Add(durgData);
		}

		// The saved keys replace the defaults entirely, so only keys present in the save remain.
		invalidingDic.Clear();
		for (int i = 0; i < character.invalidingDicKeys.Count; i++)
		{
			invalidingDic.Add(character.invalidingDicKeys[i], character.invalidingDicValues[i]);
		}

		// An id of 0 marks an empty slot and leaves the current slot unchanged. A non-zero id gets
		// a fresh copy from the catalogue with amount 1.
		if (character.armorId != 0)
		{
			Equipment armor = (Equipment) GameDataManager.instance.equipmentDic[character.armorId].GetCopy();
			armor.amount = 1;
			WearEquipmentDic[Equipment.EquipmentType.Armor] = armor;
		}
		
		if (character.weaponId != 0)
		{
			Equipment weapon = (Equipment) GameDataManager.instance.equipmentDic[character.weaponId].GetCopy();
			weapon.amount = 1;
			WearEquipmentDic[Equipment.EquipmentType.Weapon] = weapon;
		}
		
		if (character.bagId != 0)
		{
			Equipment bag = (Equipment) GameDataManager.instance.equipmentDic[character.bagId].GetCopy();
			bag.amount = 1;
			WearEquipmentDic[Equipment.EquipmentType.Bag] = bag;
		}
	}
}

/// <summary>
/// Delays a cure item: the course lasts as many end-of-day steps as the ailment level when it is
/// created, but at least 1, and the item executes when the count reaches 0.
/// </summary>
public class DurgData : ISerializeData
{
	public int chaId;
	public ConsumeItem durg;
	public int hours;

	public DurgData()
	{
		
	}
	
	public DurgData(int chaId, ConsumeItem item)
	{
		this.chaId = chaId;
		durg = item;
		// Example: sick 3 gives 3 steps; sick 0 still gives 1.
		hours = Math.Max(1, GameManager.instance.GetChaById(chaId).GetLivePara(item.actMainType));
	}

	public void OnDayHoursEnd()
	{
		hours--;
		// Fires only at exactly 0; RefreshDurgList removes the entry right after.
		if (hours == 0)
		{
			durg.ExcuteItem(GameManager.instance.GetChaById(chaId));
		}
	}

	/// <summary>
	/// Applies the item at once without changing hours or removing the entry from any list.
	/// </summary>
	public void ForceExcuteItem()
	{
		durg.ExcuteItem(GameManager.instance.GetChaById(chaId));
	}
	
	
	public string SerializValue()
	{
		return JsonUtility.ToJson(new DurgData_s(this));
	}

	public void DeSerializValue(string value)
	{
		DurgData_s durgData_s = JsonUtility.FromJson<DurgData_s>(value);
		chaId = durgData_s.chaId;
		// The item is looked up again in the catalogue by saved id.
		durg = GameDataManager.instance.consumeItemDic[durgData_s.durgId];
		hours = durgData_s.hours;
	}
}

/// <summary>
/// Each Fairy owns one of these; the miss effect object is created once in the constructor and
/// reused for every miss.
/// </summary>
public class BattleController
{
	public bool isMoveToBattle = false;
	bool _isInBattle = false;

	public bool isWillDeath = false;

	public Fairy fairy;

	EffectsController missEffect;
	public BattleController(Fairy fairy)
	{
		this.fairy = fairy;
		InitMissEffect();
    }

    public bool isInBattle
    {
        get
        {
            return _isInBattle;
        }
        set
        {
            _isInBattle = value;
        }
    }

	void InitMissEffect()
	{
		missEffect = ResourcesManager.LoadGameObject("Prefab/Effect/Miss_Effect").GetComponent<EffectsController>();
		missEffect.transform.localPosition = Vector3.zero;
		missEffect.gameObject.SetActive(true);
    }

    public void PlayMissEffect(float r = 0)
    {

		missEffect.transform.position = (fairy.fairyActionController.transform.position);
		// r is a yaw angle in degrees; the effect is placed at the fairy's current position each
		// time.
		missEffect.transform.eulerAngles = new Vector3(0, r, 0);
		missEffect.Play();
    }
	
	public void Attack(Fairy victim, Action<Fairy> OnReceiveDamage = null, Action moveBack = null , bool isCheckMiss = true)
	{
		// Melee walks up to the victim, attacks, turns around and walks back before idling and
		// calling moveBack. Ranged attacks in place and passes true so the hit roll applies.
		if (fairy.attackType() != BaseActionController.ActionType.attack_yuancheng)
		{
			Vector3 selfPos = fairy.fairyActionController.gameObject.transform.position;
			Vector3 targetPos = victim.fairyActionController.gameObject.transform.position;
			// The stop point is 2 units to the side of the victim. Example: victim at x 10 gives x
			// 12 when the victim is the exploring character, otherwise x 8.
			Vector3 vec = targetPos - new Vector3(GameManager.instance.exploreController.cha == victim? -2: 2, 0, 0);
			
			// Characters use StartMoving and other fairies StartWalk for the same approach tween.
			if (fairy is Character)
			{
				fairy.fairyActionController.StartMoving();
			}else
			{
				fairy.fairyActionController.StartWalk();
			}
			TweenCenter.Move(fairy.fairyActionController.gameObject, vec, 0.5f,
				(obj) =>
				{
					_Attack(victim, OnReceiveDamage, () =>
					{
						fairy.fairyActionController.ChangeFaceDirection();

						if (fairy is Character)
						{
							fairy.fairyActionController.StartMoving();
						}
						else
						{
							fairy.fairyActionController.StartWalk();
						}
						TweenCenter.Move(
							fairy.fairyActionController.gameObject, selfPos,
							0.3f, (ob) =>
							{
								fairy.fairyActionController.ChangeFaceDirection();
								fairy.fairyActionController.StartIdle();
								if (moveBack != null)
								{
									moveBack();
								}

							});
					}, false);
				});
		}
		else
		{
			_Attack(victim,OnReceiveDamage,()=>{
				if (moveBack != null)
				{
					moveBack();
				}
			},true);
		}
	}

	void _Attack(Fairy victim, Action<Fairy> OnReceiveDamage = null, Action action = null , bool isYuancheng = false)
	{
		fairy.fairyActionController.StartBattleAction(fairy.attackType(), () =>
		{
			// A ranged attack misses with probability 1 - hit before the victim's own dodge is
			// rolled; a miss plays the victim's miss effect and skips OnReceiveDamage.
			if (isYuancheng && Common.RandomHit(1- fairy.hit))
			{
				victim.battleController.PlayMissEffect();
				return;
			}

			// Only a living victim can dodge.
			if (victim.isAlive && Common.RandomHit(victim.miss))
			{
				victim.battleController.PlayMissEffect();
				return;
			}

			victim.battleController.ReceiveDamage(fairy.attack);
			// Ratios are percentages, e.g. atkInjuryRatio 25 gives a 0.25 chance to add one
			// injury.
			if (fairy.GetLivePara(Fairy.LivePara.atkInjuryRatio) > 0 && Common.RandomHit(fairy.GetLivePara(Fairy.LivePara.atkInjuryRatio) / 100f))
			{
				victim.changeInjury(1);
			}
			if (fairy.GetLivePara(Fairy.LivePara.atkSickRatio) > 0 && Common.RandomHit(fairy.GetLivePara(Fairy.LivePara.atkSickRatio) / 100f))
			{
				victim.changeSick(1);
			}

			// The hit reaction and blood refresh play only if the victim survived the damage.
			if (victim.isAlive)
			{
				victim.fairyActionController.StartAction(
					BaseActionController.ActionType.beiji, BaseActionController.ActionType.idle);
				if (victim.bloodWidget != null)
				{
					victim.bloodWidget.RefreshBlood();
				}
			}

			if (OnReceiveDamage != null)
			{
				OnReceiveDamage(victim);
			}
		}, action);
	}

	public int ReceiveDamage(int damage)
	{
		// Defense is subtracted, but at least 1 damage always lands, e.g. attack 3 against defense
		// 5 deals 1, and attack 10 against defense 4 deals 6.
		damage = Math.Max(1, damage - fairy.defense);
		fairy.changeHP(damage * -1);
		return damage;
	}

	public void Clear()
	{
		missEffect.Clear();
	}

}


public class ChaGradeData : GameBaseData
{
	// < 慵懒，队员，叛逆>
	// < 偷吃，聊天，脱逃，睡觉，怒怼，横眉冷对>
	public ComplainType type;

	/// <summary>
	/// 等级配对 等级1需要使用多少次抱怨 等级2 ......
	/// </summary>
	public Dictionary<int, int> gradeDic = new Dictionary<int, int>();

	public ChaGradeData(string param)
	{
		ProcessParameter(param);
		
		// Enum.Parse throws ArgumentException when the text is not a ComplainType name.
		type = (ComplainType) Enum.Parse(typeof(ComplainType), s);
		
		// Up to four grade/times pairs are read. A grade of 0 skips its pair, and a repeated grade
		// makes Dictionary.Add throw.
		for (int i = 0; i < 4; i++)
		{
			int grade = this.i;
			int times = this.i;
			if (grade != 0)
			{
				gradeDic.Add(grade, times);
			}
		}
	}
}
