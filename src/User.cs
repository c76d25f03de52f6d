/*
 * Holds the player's whole game state: day and hour, characters, desks, ruin progress, learned
 * designs, event counters and the sub-managers created in Init. SerializValue saves it by packing
 * it into a User_s and turning that into JSON. DeSerializValue does a full restore: it loads
 * private data for the lead, then rebuilds desks, characters and sub-managers. PreDeSerializValue
 * restores only the day fields and the characters. After a full load, RefreshContinueGame pushes
 * the restored state back into the scene, UI, audio and explore view, then picks one day-start
 * path. ViewUser is a lighter preview that holds the day and the character list in a '|', '#', ';'
 * text format.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class User : ISerializeData
{
    /// <summary>
    /// LeadCha finds the lead in chas by this id, and DeSerializValue passes the saved value to
    /// LoadPrivateData before anything else is restored.
    /// </summary>
    public int leadId;//Lead Cha
    public int lastDayEventId;//Lead Cha last event
    public int currentDay;//The current day
    /// <summary>
    /// ResetToNewDay puts the hour back to this same value, 8.
    /// </summary>
    public int currentHour = 8;//The current hour
    /// <summary>
    /// AddHistoryEvent appends to this as tab-separated text, and StartNewDay empties it.
    /// </summary>
    public string history= string.Empty;
    public int meetingEventId;//Event number before going to bed
    public string nightNote= string.Empty;//After the event at night, additional notes will be added to the manuscript screen
    public string weatherEffect= string.Empty;//New Day New Events
    public ExploreController exploreController;

    public int degreeChange; //1 Increase  2 Decrease  3 Front Increase Back Decrese 
    public int degreeChangeTime;

    public string dayBgm;
    public string daySfx;
    public int bgmHour;
    public int sfxHour;
    public int dayWeatherId;
    public int deathCount;
    public int schedule;//Each round of progress takes 1H
    public InventoryManager inventory;
    public TaskManager task;
    public NoteManager noteManager;
    public ComplainManager complainManager;

    public ComplainType nightComplainType;//Last night reminder type
    public string nightMessage;//Last night message prompt


    public List<int> chaDeathDay = new List<int> ();
    /// <summary>
    /// Starts at 15 and is overwritten by the saved value on load.
    /// </summary>
    public int degree = 15;
    /// <summary>
    /// Counts how many times AddEventFilter was called for each event id. It is saved as two
    /// parallel lists, one of keys and one of values.
    /// </summary>
    public Dictionary<int, int> eventFilterDic = new Dictionary<int, int>();
    /// <summary>
    /// Keyed by ruins id. AddNewRuinesData uses Dictionary.Add, so adding an id that is already
    /// present throws ArgumentException.
    /// </summary>
    public Dictionary<int, RuinesProgress> gitRuinesDic = new Dictionary<int, RuinesProgress>();
    public List<int> learnDesignsItemId = new List<int>();
    public List<int> dayChooseEventType = new List<int>();
    public List<int> dayChooseEventId = new List<int>();
    public List<int> gitRuinesRoadList = new List<int>();
    /// <summary>
    /// Init fills this with the Desk components found under the scene's desk parent.
    /// DeSerializValue appends any saved desk it cannot find in the scene.
    /// </summary>
    public List<Desk> deskList = new List<Desk>();
    public List<Character> chas = new List<Character>();
    public List<int> teams = new List<int>();

    public User()
    {
        Init();
    }

    /// <summary>
    /// Both constructors run Init, which reads CollisionModeManager.instance, so that scene object
    /// must exist before a User is built.
    /// </summary>
    public User(int leadId)
    {
        this.leadId = leadId;
        Init();
    }

    /// <summary>
    /// Both properties read the lead's winter range, with winterStart inclusive and winterEnd
    /// exclusive. For example, with start 10 and end 15, days 10 to 14 are wintering and day 15
    /// onward is after winter.
    /// </summary>
    public bool isWinterAfter { get { return currentDay >= LeadCha.chaData.winterEnd; } }
    public bool isWintering { get { return currentDay >= LeadCha.chaData.winterStart && currentDay < LeadCha.chaData.winterEnd; } }
    public Character LeadCha
    {
        // Throws ArgumentOutOfRangeException when no character has leadId. If several match, the
        // first one in chas order is returned.
        get { return chas.Where(c => c.id == leadId).ToList()[0]; }
    }

    /// <summary>
    /// Calls changeSick(1) on every character. It then drops all ruin progress and empties both
    /// task lists, the ones in progress and the ones about to complete.
    /// </summary>
    public void EndWinter()
    {
        foreach (Character cha in chas)
        {
            cha.changeSick(1);
        }
        gitRuinesDic.Clear();
        task.progressTask.Clear();
        task.willCompleteTask.Clear();
    }

    public void RefreshTeams()
    {
        List<int> newTeam = new List<int>();
        // Acts on GameManager's user, not necessarily this instance. Ids not in GameManager.chaIds
        // move to the front and ids in it go to the back, each group keeping its order. For
        // example, teams [3,1,2] with chaIds holding 1 becomes [3,2,1].
        newTeam.AddRange(GameManager.instance.user.teams.Where(id => !GameManager.instance.chaIds.Contains(id)));
        newTeam.AddRange(GameManager.instance.user.teams.Where(id => GameManager.instance.chaIds.Contains(id)));
        GameManager.instance.user.teams = newTeam;
    }

    void Init()
    {
        Debug.Log("User \t\tInit");

        inventory = new InventoryManager();
        exploreController = new ExploreController();
        task = new TaskManager();
        noteManager = new NoteManager();

        complainManager = new ComplainManager();
        deskList.AddRange(CollisionModeManager.instance.SceneDeskParent.GetComponentsInChildren<Desk>());
        Debug.Log("User \t\tInit End");
    }

    /**
     * ruinID Awakening of the ruins
     * Only those whose ruins are awakened by the User are allowed to enter the ruins
     */
    public bool isAwakeRuins(int ID)
    {
        //Console Commands Entering the Ruins Permissions
        if (GameManager.isDebug)
        {
            // In debug mode every ruin counts as awake.
            return true;
        }
        // Looks in the game data's ruin table, not in gitRuinesDic. An id missing from the table
        // gives false.
        if (GameDataManager.instance.ruinesDic.ContainsKey(ID))
        {
            return GameDataManager.instance.ruinesDic[ID].isAwake();
        }
        else
        {
            return false;
        }
    }

    //Determine if a cha will leave or commit suicide
    public bool AttempChaLeaveOrDie()
    {
        // Set before the roll, so it stays true even when nobody leaves and the method returns
        // false.
        GameManager.instance.isShowAVPChat = true;
        //Characters that are not the leader
        List<Character> allChas = new List<Character>();
        // The leader is never a candidate.
        allChas.AddRange(chas.Where(c => !c.isLeading));
        List<Character> attempLeaveChas = new List<Character>();
        List<Character> attempDeadChas = new List<Character>();
        //ancestor suicide condition conversion
        foreach (Character cha in allChas)
        {
            // suicidal is read as "hp,mood,percent". For "30,20,50", a character with hp at most
            // 30 and mood at most 20 then has a 50% chance. A non-numeric part makes int.Parse
            // throw.
            int[] paraList = cha.chaData.suicidal.Split(',').Select(int.Parse).ToArray();
            int hp = paraList[0];
            int mood = paraList[1];
            float ratio = paraList[2] / 100f;
            if (cha.hp <= hp && cha.mood <= mood && Common.RandomHit(ratio))
            {
                attempDeadChas.Add(cha);
            }
        }
        //Ancestor leaving condition conversion
        foreach (Character cha in allChas)
        {
            // leave is read as "mood,percent". Each character is rolled on its own, so one
            // character can land in both lists.
            int[] paraList = cha.chaData.leave.Split(',').Select(int.Parse).ToArray();
            int mood = paraList[0];
            float ratio = paraList[1] / 100f;
            if (cha.mood <= mood && Common.RandomHit(ratio))
            {
                attempLeaveChas.Add(cha);
            }
        }

        // One candidate is picked uniformly from each list, because Random.Range with int
        // arguments excludes the upper bound.
        Character deadCha = null;
        if (attempDeadChas.Count > 0)
            deadCha = attempDeadChas[UnityEngine.Random.Range(0, attempDeadChas.Count)];
        Character leaveCha = null;
        if (attempLeaveChas.Count > 0)
            leaveCha = attempLeaveChas[UnityEngine.Random.Range(0, attempLeaveChas.Count)];
        //Both met, pick one at random
        Character finalCha = null;
        // When both a leaver and a suicide were picked, a 50% roll decides which of them happens.
        // Only one character is removed per call.
        if (leaveCha != null && deadCha != null)
        {
            if (Common.RandomHit(0.5f))
            {
                finalCha = leaveCha;
                nightComplainType = ComplainType.Leave;
            }
            else
            {
                finalCha = deadCha;
                nightComplainType = ComplainType.Suicide;
            }
        }
        //Meet one will leave one
        else if (leaveCha != null)
        {
            finalCha = leaveCha;
            nightComplainType = ComplainType.Leave;
        }
        //Encounter committing suicide, committing suicide
        else if (deadCha != null)
        {
            finalCha = deadCha;
            nightComplainType = ComplainType.Suicide;
        }
        //Nobody is leaving
        if (finalCha == null)
        {
            return false;
        }
        else
        {
            // The message is fetched while the character is still in chas. After that comes
            // removal, the AVP complaint, the UI refresh and a note naming the character.
            nightMessage = GameManager.instance.user.complainManager.GetRatioData(finalCha, nightComplainType, 1);
            RemoveLeave(finalCha);
            GameManager.instance.user.complainManager.SetNewDayComplain(ChangeToAVPType(nightComplainType), finalCha);
            UIController.instance.GetUI<HomePageView>().RefreshStateWidget();
            if (nightComplainType == ComplainType.Suicide)
            {
                GameManager.instance.user.noteManager.AddHomeTaskRequestResult(string.Format(Common.L("Character_Suiside"), finalCha.chaData.fullName),false);
            }
            else if (nightComplainType == ComplainType.Leave)
            {
                GameManager.instance.user.noteManager.AddHomeTaskRequestResult(string.Format(Common.L("Character_Leave"), finalCha.chaData.fullName),false);
            }
        }
        return true;
    }

    public ComplainType ChangeToAVPType(ComplainType type){
        // Builds the enum name by prefixing "AVP_". For example, Leave becomes AVP_Leave.
        // Enum.Parse throws ArgumentException if no member has that name.
        return (ComplainType)Enum.Parse(typeof(ComplainType), "AVP_" + type.ToString());
    }
    public void RemoveLeave(Character cha)
    {
        // Removes the character from chas before clearing its own state.
        chas.Remove(cha);
        cha.Clear();
    }

    public void LearnItem(int dsgId)
    {
        // Duplicate ids are not filtered, so the same design can be listed twice.
        learnDesignsItemId.Add(dsgId);
    }

    /// <summary>
    /// Returns the base compose ids plus each extended id that appears in the compose list of any
    /// learned design. For example, extend [5,6] with a learned design composing [6] gives base
    /// plus 6. The break stops one id from being added once per matching design. A learned id
    /// missing from designsDic throws.
    /// </summary>
    public List<int> DeskComposeList(DeskActionItem item)
    {
        List<int> composeList = new List<int>();
        composeList.AddRange(item.baseComposeList);
        foreach (int id in item.extendComposeList)
        {
            foreach (int itemId in learnDesignsItemId)
            {

                if (GameDataManager.instance.designsDic[itemId].composeList.Contains(id))
                {
                    composeList.Add(id);
                    break;
                }
            }
        }
        return composeList;
    }

    public void StartNewDay()
    {
        // Clears only per-day choices and texts. currentDay and currentHour are left as they are.
        noteManager.OnStartNewDay();
        dayChooseEventType.Clear();
        dayChooseEventId.Clear();
        lastDayEventId = 0;
        nightNote = string.Empty;
        history = string.Empty;
        weatherEffect = string.Empty;
    }

    public void DeathCha()
    {
        ++deathCount;
    }

    public void AddNewRuinesData(RuinesRewardData data)
    {
        gitRuinesDic.Add(data.id, new RuinesProgress(data));
    }

    /// <summary>
    /// A ruin with no progress entry reports 0.
    /// </summary>
    public int GetRuinesExploreRatio(int ruinesId)
    {
        if (gitRuinesDic.ContainsKey(ruinesId))
        {
            return gitRuinesDic[ruinesId].ratio;
        }
        return 0;
    }

    /// <summary>
    /// An id that is not tracked is silently ignored.
    /// </summary>
    public void RefreshRuinesPregress(int ruinesId)
    {
        if (gitRuinesDic.ContainsKey(ruinesId))
        {
            gitRuinesDic[ruinesId].RefreshExploreRatio();
        }
    }

    public void AddEventFilter(int eventId)
    {
        if (eventFilterDic.ContainsKey(eventId))
        {
            eventFilterDic[eventId] += 1;
        }
        else
        {
            eventFilterDic.Add(eventId, 1);
        }
    }

    /// <summary>
    /// The preview shares this User's chas list rather than a copy.
    /// </summary>
    public ViewUser RreviewInfo()
    {
        return new ViewUser(this);
    }

    public void AddHistoryEvent(string chat)
    {
        // Every entry ends with a tab, so a non-empty history always ends with a trailing tab.
        history = history + chat + "\t";
    }

    public void AddHistoryEvent(int chatId)
    {
        // Adds the task text of the chat entry. An unknown chatId makes the dictionary lookup
        // throw.
        AddHistoryEvent(GameDataManager.instance.chatDataDic[chatId].task);
    }

    public string SerializValue()
    {
        return JsonUtility.ToJson(new User_s(this));
    }


    /// <summary>
    /// A light load: it restores day, hour, lead, history and characters, but not desks, managers,
    /// weatherEffect or private data. Each character gets its chaData from chaDataDic before its
    /// own PreDeSerializValue runs.
    /// </summary>
    public void PreDeSerializValue(string value)
    {
        User_s uS = JsonUtility.FromJson<User_s>(value);
        lastDayEventId = uS.lastDayEventId;
        currentDay = uS.currentDay;
        currentHour = uS.currentHour;
        meetingEventId = uS.meetingEventId;
        nightNote = uS.nightNote;
        leadId = uS.leadId;
        history = uS.history;

        chas.Clear();
        foreach (string aChaS in uS.chas)
        {
            Character_s chaS = JsonUtility.FromJson<Character_s>(aChaS);
            Character cha = new Character();
            cha.id = chaS.chaId;
            cha.chaData = GameDataManager.instance.chaDataDic[chaS.chaId];
            cha.PreDeSerializValue(aChaS);
            chas.Add(cha);
        }
    }

    public void DeSerializValue(string value)
    {
        // A null or empty save leaves the current state untouched.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        User_s uS = JsonUtility.FromJson<User_s>(value);
        // Runs with the saved lead id before any field is overwritten or any character is rebuilt.
        GameDataManager.instance.LoadPrivateData(uS.leadId);
        schedule = uS.schedule;
        degree = uS.degree;
        lastDayEventId = uS.lastDayEventId;
        currentDay = uS.currentDay;
        currentHour = uS.currentHour;
        meetingEventId = uS.meetingEventId;
        nightNote = uS.nightNote;
        leadId = uS.leadId;
        history = uS.history;
        weatherEffect = uS.weatherEffect;
        this.degreeChange = uS.degreeChange;
        this.degreeChangeTime = uS.degreeChangeTime;
        this.deathCount = uS.deathCount;

        this.dayBgm = uS.dayBgm;
        this.bgmHour = uS.bgmHour;
        this.daySfx = uS.daySfx;
        this.sfxHour = uS.sfxHour;
        this.dayWeatherId = uS.dayWeatherId;

        // Fills eventFilterDic from the parallel key and value lists.
        SerializeData.instance.SetSerializeKVListToDic(uS.eventFilterDicKeys, uS.eventFilterDicValues, eventFilterDic);
        // Rebuilt from scratch. Each entry is keyed by the ruinesId read back from its own JSON.
        gitRuinesDic.Clear();
        foreach (string rS in uS.gitRuinesDicValues)
        {
            RuinesProgress rp = new RuinesProgress();
            rp.DeSerializValue(rS);
            gitRuinesDic.Add(rp.ruinesId, rp);
        }
        // These lists are taken over from the deserialized User_s by reference, not copied.
        this.learnDesignsItemId = uS.learnDesignsItemId;
        this.dayChooseEventId = uS.dayChooseEventId;
        this.dayChooseEventType = uS.dayChooseEventType;
        this.gitRuinesRoadList = uS.gitRuinesRoadList;

        foreach (string deskStr in uS.deskList)
        {
            Desk_s dS = JsonUtility.FromJson<Desk_s>(deskStr);
            int deskId = dS.deskId;
            int globalId = dS.globalId;

            // A saved desk is matched to a scene desk by globalId. If there is no match, it is
            // loaded by deskId, initialised and added to deskList before its state is applied.
            // Scene desks that are not in the save are left as they are.
            Desk desk = CollisionModeManager.instance.GetDeskByGlobalId(globalId);
            if (desk == null)
            {
                GameObject deskObj = ResourcesManager.LoadDesk(deskId);
                desk = deskObj.GetComponent<Desk>();
                desk.InitDesk();
                deskList.Add(desk);
            }
            desk.DeSerializValue(deskStr);
        }

        // Characters are rebuilt by id at Vector3.zero and then given their saved state.
        chas.Clear();
        foreach (string aChaS in uS.chas)
        {
            Character_s chaS = JsonUtility.FromJson<Character_s>(aChaS);
            int chaId = chaS.chaId;
            Character cha = new Character(chaId, Vector3.zero);
            cha.DeSerializValue(aChaS);
            chas.Add(cha);
        }

        inventory.DeSerializValue(uS.inventory);
        task.DeSerializValue(uS.task);
        // User_s leaves explore null when the save was made in the Explore state. In that case
        // exploreController keeps its fresh state.
        if (uS.explore != null)
        {
            exploreController.DeSerializValue(uS.explore);
        }
        this.teams = uS.teams;
        this.chaDeathDay= uS.chaDeathDay;
        noteManager.DeSerializValue(uS.note);
        complainManager.DeSerializValue(uS.complain);
    }

    /// <summary>
    /// Meant for after DeSerializValue. It refreshes characters, desks, camera, explore view, time
    /// labels, mood, temperature, scene and effects. It then, unless exploring, chooses exactly one
    /// day path.
    /// </summary>
    public void RefreshContinueGame()
    {
        UIController.instance.GetUI<HomePageView>().RefreshStateWidget();
        foreach (Character cha in chas)
        {
            RefreshCha(cha);
        }
        foreach (Desk desk in deskList)
        {
            RefreshDesk(desk);
        }

        CameraController.instance.ResetCameraToZero();
        RefreshExplore();
        GameManager.instance.ResetGameManager();
        UIController.instance.GetUI<HomePageView>().RefreshTime();
        UIController.instance.GetUI<HomePageView>().RefreshExploreHourLbl();
        EventManager.instance.OnEvent(EventEnum.RefreshMood, null, null);
        GameManager.instance.temperature.RefreshDegree();
        CollectItemManager.instance.Refresh();
        SceneController.instance.RefreshScene();
        SceneEffectMangager.instance.RefreshGrave();
        MainUI.instance.ShowIceEffect();
        bool isDayStart = false;
        bool isWinterStart = false;
        if (!GameManager.instance.exploreController.isExplore)
        {
            // Checked in this order. The last hour of day 29 gets the 30-day effect. The last hour
            // of the day before winterStart starts the winter night. Any other last hour, or day
            // 0, starts a new day. The first hour runs _StartNewDay. Anything else only plays the
            // effect and unlocks the home page.
            if (GameManager.instance.currentDay == 29 && GameManager.instance.isLastHour())
            {
                SceneEffectMangager.instance.Play30DayEffect(() =>
                {
                    GameManager.isLockHomePage = false;
                    UIController.instance.Show<HomePageView>();
                });
            }
            else if (GameManager.instance.isLastHour() && GameManager.instance.user.currentDay == (GameManager.instance.user.LeadCha.chaData.winterStart - 1))
            {
                GameManager.instance.StartWinterNight(true);
                isWinterStart = true;
            }
            else if (GameManager.instance.isLastHour() || GameManager.instance.user.currentDay == 0)
            {
                GameManager.instance.StartNewDay(0);
                isDayStart = true;
            }
            else if (GameManager.instance.isFristHour())
            {
                GameManager.instance._StartNewDay();
                isDayStart = true;
            }
            else
            {
                SceneEffectMangager.instance.Play30DayEffect(() =>
                {
                    GameManager.isLockHomePage = false;
                    UIController.instance.Show<HomePageView>();
                });
            }
            MainUI.instance.ShowBloodEffect();
        }

        // Weather and day audio are set up here only when neither a new day nor a winter night was
        // started above, which includes every load made while exploring.
        if (!isDayStart && !isWinterStart)
        {
            GameManager.instance.InitWeather();
            AudioManager.ExecuteDayAudio();
        }
    }

    /// <summary>
    /// Re-links a desk to its character. It plays the working action while the desk is being built
    /// or is shabby, and otherwise the desk's own action. The desk's progress widget is made
    /// invisible.
    /// </summary>
    void RefreshCha(Character cha)
    {
        if (cha.chooseDesk != null)
        {
            cha.chooseDesk.currentCha = cha;
            cha.ProcessContinueGameChooseDesk();
            if (cha.chooseDesk.isCreateState || cha.chooseDesk.isShabby)
            {
                cha.actionController.SampleAction(BaseActionController.ActionType.working, true);
            }
            else
            {
                cha.actionController.SampleAction(cha.chooseDesk.actionType, true);
            }
            cha.chooseDesk.progressWidget.ChangeAlpha(0);
            cha.chooseDesk.DeskRefreshProgress(0);
        }
        cha.stateWidget.RefreshJobState();

        if (cha.isExplore)
        {
            exploreController.exploreScene.UpdateChaPos();
        }

        // On the first hour, characters without a desk are given a random position.
        if (GameManager.instance.isFristHour() && cha.chooseDesk == null)
        {
            //In order to add a continuation of the new day after the change of CHA
            cha.RandomSetPosition();
        }
    }
    /// <summary>
    /// Ruins are shown while the desk is under construction or shabby and hidden otherwise. Desk
    /// 209 plays its effect only when it is not shabby.
    /// </summary>
    void RefreshDesk(Desk desk)
    {
        if (desk.ruins != null)
        {
            if (desk.isCreateState || desk.isShabby)
            {
                desk.ruins.ShowRuins();
            }
            else
            {
                desk.ruins.HideRuins();
            }
        }
        if (desk.isWaitGain)
        {
            desk.ripeController.Show();
        }
        if (desk.deskId == 209 && !desk.isShabby)
        {
            desk.effect.Play();
        }

        desk.DeskRefreshProgress(0);
        desk.InitShabby();
    }

    /// <summary>
    /// exploreController flags are checked in this priority order: isExplore, then isBack, then
    /// isMove, and otherwise the explore scene is hidden.
    /// </summary>
    void RefreshExplore()
    {
        if (GameManager.instance.exploreController.isExplore)
        {
            UIController.instance.Hide<HomePageView>();
            UIController.instance.Hide<BlackMaskView>();
            UIController.instance.Show<ExploreRecView>();
            ExploreScene.instance.ContinueGameInitExploreScene_Explore();
            // Exit stays locked until the dialog's callback runs. That callback unlocks exit,
            // calls InitRpt, marks exploring as started and runs EnterScene tasks.
            exploreController.isLockExit = true;
            // Uses the task text of chat entry 321 as a format string, filled with the exploring
            // character's last name and the ruin name.
            string explore = string.Format(GameDataManager.instance.chatDataDic[321].task, GameManager.instance.exploreController.cha.chaData.lastName, GameManager.instance.exploreController.data.name);
            GameManager.instance.exploreController.AttemptCreateTask();

            UIController.instance.Show<PublicDialogView>((explore), GameManager.instance.exploreController.cha.headIcon, (Action)(() =>
                {
                    exploreController.isLockExit = false;
                    GameManager.instance.exploreController.InitRpt();
                    GameManager.instance.exploreController.isStartExplore = true;
                    AudioManager.PlaySFX(SoundID.UI_close, 0f);
                    GameManager.instance.exploreController.AttemptExecuteTask(TaskEvent.AwakeType.EnterScene);
                })
            );
            //Restart is not continued in the original process
            AudioChannel bsfx = AudioManager.instance.GetChannel(AudioManager.ChannelID.BSFX);

            // Stops the BSFX and ENV channels, then loops the ruin's audio on BSFX.
            bsfx.Stop(false);
            AudioManager.instance.GetChannel(AudioManager.ChannelID.ENV).Stop(false);
            bsfx.PlayLoop(exploreController.data.audioName, true);

        }
        else if (GameManager.instance.exploreController.isBack)
        {
            ExploreScene.instance.ContinueGameInitExploreScene_Black();
        }
        else if (GameManager.instance.exploreController.isMove)
        {
            ExploreScene.instance.ContinueGameInitExploreScene_Move();
        }
        else
        {
            ExploreScene.instance.HideExploreScene(0, null, true);
        }
    }

    /// <summary>
    /// Only the hour is reset; the day counter is untouched.
    /// </summary>
    public void ResetToNewDay()
    {
        currentHour = 8;
    }
    /// <summary>
    /// Clears the chosen day music and sound along with their hours.
    /// </summary>
    public void ResetChooseSound()
    {
        bgmHour = 0;
        dayBgm = string.Empty;
        sfxHour = 0;
        daySfx = string.Empty;
    }
}

public class ViewUser : ISerializeData
{
    public int day;
    public List<Character> chaList;

    public ViewUser(User user)
    {
        day = user.currentDay;
        // chaList is the User's own list, so changes show up in both places.
        chaList = user.chas;
    }

    public string SerializValue()
    {
        // Writes GameManager's current day rather than the day field, then one "id#data;" entry
        // per character. For example, with id 3 the result reads "12|3#...;".
        string str = GameManager.instance.currentDay + "|";
        foreach (Character cha in chaList)
        {
            str += cha.id + "#" + cha.SerializValue() + ";";
        }
        return str;
    }

    public void DeSerializValue(string preView)
    {
        // Splitting on ';' leaves an empty last piece after the trailing separator, and the loop
        // skips it.
        string[] pro = preView.Split('|');
        day = int.Parse(pro[0]);
        string[] chaStrs = pro[1].Split(';');
        foreach (string chaStr in chaStrs)
        {
            if (chaStr == string.Empty)
            {
                continue;
            }
            string[] chaStrPro = chaStr.Split('#');
            Character cha = new Character();
            cha.id = int.Parse(chaStrPro[0]);
            // An id missing from chaDataDic throws KeyNotFoundException.
            cha.chaData = GameDataManager.instance.chaDataDic[cha.id];
            string[] chaSerStr = chaStrPro[1].Split(',');
            // The first five comma-separated values are read in this order: hp, sick, hungry,
            // injury, mood.
            cha.liveParas[Fairy.LivePara.hp] = int.Parse(chaSerStr[0]);
            cha.liveParas[Fairy.LivePara.sick] = int.Parse(chaSerStr[1]);
            cha.liveParas[Fairy.LivePara.hungry] = int.Parse(chaSerStr[2]);
            cha.liveParas[Fairy.LivePara.injury] = int.Parse(chaSerStr[3]);
            cha.liveParas[Fairy.LivePara.mood] = int.Parse(chaSerStr[4]);
            // Appends without clearing first, so on a ViewUser built from a User this adds to that
            // User's chas.
            chaList.Add(cha);
        }
    }
}
