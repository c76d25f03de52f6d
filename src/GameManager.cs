/*
 * Runs one game session as a scene singleton. Awake picks the language, and Start runs a staggered
 * init coroutine that builds the per-session managers and the dayRepeat ticker; StartGame then
 * moves the state from Wait to Run. Each in-game hour is one pass of dayRepeat: DayRepeatTrigger
 * fires scheduled complaints and weather checks, and at tick 60 calls EndDayAction. That method
 * settles characters and desks, then either starts the next hour or hands over to EndDay, which
 * branches to night, the winter sequence or game completion. Random day, meeting and weather
 * events all pass through filterDayEvent and the priority-tiered ChooseEvent, most state lives on
 * user, and play time is banked in SerializeData under the TimeNode and GameTime keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Text;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Rendering.PostProcessing;



/// <summary>
/// This singleton is the high-level component responding to user action.
/// It manages changing of game states, game timing and some game data.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// Set once in Awake, from the saved choice or from the system language; isZHCN, isZHTW and
    /// isEN compare against it.
    /// </summary>
    public static LanguageType language;
    /// <summary>
    /// When true, selecting a character in ChooseStageWidget also raises EventEnum.GuideComplete
    /// with "Head".
    /// </summary>
    public static bool isGuideState = false;
    /// <summary>
    /// Assigned in Awake. Static members such as the dayActionTimer setter reach the scene object
    /// through it, so they need Awake to have run first.
    /// </summary>
    public static GameManager instance;
    /// <summary>
    /// Becomes true only at the end of init, after every manager and dayRepeat exist.
    /// </summary>
    public static bool isEnterGame = false;
    /// <summary>
    /// Handle passed to Timer.Pause, Timer.Resume and Timer.Stop when the game pauses, resumes or
    /// is cleared.
    /// </summary>
    public GameObject timerGameObj;

    public static GameConfig gameConfig = new GameConfig();

    /// <summary>
    /// Event ids listed here are always rejected by filterDayEvent, so random selection never picks
    /// them. They can still run through nextEventId, which skips the filter.
    /// </summary>
    public List<int> specialEvent = new List<int>()
    {
        10099
    };

    [HideInInspector]
    public int actionTimer;
    [HideInInspector]
    public Repeater dayRepeat;

    [HideInInspector]
    public List<RepeatEvent> repeatEventList;

    [HideInInspector]
    public TemperatureManager temperature;

    [HideInInspector]
    public DeathManager deathManager;


    [HideInInspector]
    public User user;

    [HideInInspector]
    public int PerID;

    /// <summary>
    /// Created in init. Each new day it is repositioned, and it is started on every day except the
    /// lead's winterEnd day.
    /// </summary>
    public MeetingManager meeting;



    /// <summary>
    /// Lazily created registries. The register methods skip duplicates, and the remove methods do
    /// nothing while the list is still null.
    /// </summary>
    List<ProgressWidget> progressList;
    List<IAlphaChange> alphaChangeList;
    /// <summary>
    /// Set in EndDayAction when a non-lead character dies and is removed. While it is set, the hour
    /// neither continues automatically nor ends the day; it is cleared again near the end of
    /// EndDayAction.
    /// </summary>
    public bool hasDid = false;
    /// <summary>
    /// Mirrors the latest dayRepeat tick count and is zeroed when an hour ends.
    /// </summary>
    public int currentSecond;

    /// <summary>
    /// Set back to true at the start of each day action and at each new day.
    /// </summary>
    public bool isShowAVPChat = true;



    static bool _isLockHomePage = false;

    /// <summary>
    /// True while the new-day transition plays and false once its day effect finishes; the winter
    /// sequence also clears it. Every assignment is logged.
    /// </summary>
    public static bool isLockHomePage
    {
        get
        {
            return _isLockHomePage;
        }
        set
        {
            _isLockHomePage = value;
            Debug.Log(_isLockHomePage);
        }
    }



    /// <summary>
    /// Runs before Start, so instance and language are ready before init's coroutine begins. A
    /// saved language wins. Otherwise Chinese or Chinese Simplified maps to zhcn, Chinese
    /// Traditional to zhtw, and every other system language to en.
    /// </summary>
    void Awake()
    {
        Debug.Log("GameManager");

        instance = this;



        // Forces the lowest quality level before anything else is set up.
        AutoSetQualityLevel();

        if (!SerializeData.instance.hasLanguage())
        {
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                language = LanguageType.zhcn;
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                language = LanguageType.zhtw;
            }
            else
            {
                language = LanguageType.en;
            }
        }
        else
        {
            language = SerializeData.instance.Language();
        }
    }

    /// <summary>
    /// Splits play time into spans: going to the background banks the open span through
    /// SaveGameTime, and coming back opens a new span with SaveTimeNode. Nothing is recorded while
    /// the main menu view is showing, so time spent there is not counted.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (UIController.instance.GetUI<MainMenuView>() != null && UIController.instance.GetUI<MainMenuView>().isShowing)
        {
            return;
        }

        if (pauseStatus)
        {
            SaveGameTime();
        }
        else
        {
            SaveTimeNode();
        }

    }

    /// <summary>
    /// Banks the open span on quit. If no TimeNode is stored, SaveGameTime changes nothing.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveGameTime();
    }

    /// <summary>
    /// Wipes both the running total and the open span, so play time counts from zero again;
    /// StartNewGame calls it as its last step.
    /// </summary>
    public void ClearTimeNode()
    {
        SerializeData.instance.ClearKey("TimeNode");

        SerializeData.instance.ClearKey("GameTime");
    }
    /// <summary>
    /// Stores the current UTC time as text. SaveGameTime parses it back and measures the span
    /// against DateTime.UtcNow.
    /// </summary>
    public void SaveTimeNode()
    {
        SerializeData.instance.SaveReach("TimeNode", DateTime.UtcNow.ToString());
    }

    /// <summary>
    /// Adds the seconds since the last TimeNode to the stored GameTime total and clears TimeNode,
    /// so a span is banked once and the next span starts at the next SaveTimeNode. A non-numeric
    /// GameTime makes int.Parse throw.
    /// </summary>
    public void SaveGameTime()
    {

        var timeNodeStr = SerializeData.instance.GetValue("TimeNode");

        DateTime time;

        if (!string.IsNullOrEmpty(timeNodeStr) && DateTime.TryParse(timeNodeStr, out time))
        {
            var deltaData = DateTime.UtcNow - time;

            var gameTimeStr = SerializeData.instance.GetValue("GameTime");

            var gameTime = string.IsNullOrEmpty(gameTimeStr) ? 0 : int.Parse(gameTimeStr);

            gameTime += (int)deltaData.TotalSeconds;

            SerializeData.instance.SaveReach("GameTime", gameTime.ToString());
            SerializeData.instance.ClearKey("TimeNode");
            Debug.Log($"SaveGameTime  {gameTime}");
        }
    }

    public bool isZHCN()
    {
        return language == LanguageType.zhcn;
    }

    public bool isZHTW()
    {
        return language == LanguageType.zhtw;
    }
    public bool isEN()
    {
        return language == LanguageType.en;
    }

    /// <summary>
    /// Starts analytics with an app key and a channel name, then launches the staggered init
    /// coroutine.
    /// </summary>
    void Start()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Tap Tap");
        StartCoroutine(init());
    }

    void FacebookInitCallback()
    {
    }

    void FacebookOnHideUnity(bool isGameShown)
    {
    }

    /// <summary>
    /// Always selects quality level 0 and logs the level actually applied.
    /// </summary>
    void AutoSetQualityLevel()
    {
        QualitySettings.SetQualityLevel(0);
        Watchdog.LogWarning("Quality Settings", "Applied Quality Settings: " + QualitySettings.GetQualityLevel().ToString());
    }

    #endregion

    #region game data value


    /// <summary>
    /// Defaults to 5. The setter pushes a new value into dayRepeat at once, so it must not be set
    /// before init has created dayRepeat; otherwise RefrshRepeat dereferences null.
    /// </summary>
    static int _dayActionTimer = 5;
    public static int dayActionTimer
    {
        get
        {
            return _dayActionTimer;
        }
        set
        {
            _dayActionTimer = value;
            instance.RefrshRepeat();
        }
    }

    /// <summary>
    /// Reset to false at each new day.
    /// </summary>
    public static bool nextToNight = false;
    /// <summary>
    /// One-shot override. When it is non-zero, the next CreateDaytimeEvent runs this event without
    /// filtering and sets it back to 0.
    /// </summary>
    public static int nextEventId = 0;


    public static int dayTime = 16;
    /// <summary>
    /// isFristHour compares the hour with nightTime, and 8 is also the hour StartNewDay sets.
    /// </summary>
    public static int nightTime = 8;


    /// <summary>
    /// Hours run from 8 up to this value. EndDayAction ends the day once currentHour reaches 20, so
    /// a day has 12 playable hours (8 through 19); isLastHour uses it to keep the start button off.
    /// </summary>
    public static int dayEndHour = 20;


    public static bool isDebug = false;

    [HideInInspector]
    public int currentHour
    {
        get
        {
            return user.currentHour;
        }
    }

    public int currentDay
    {
        get
        {
            return user.currentDay;
        }
    }


    [HideInInspector]
    public List<Character> playChaList
    {
        get { return user.chas; }
    }

    [HideInInspector]
    public ExploreController exploreController
    {
        get { return user.exploreController; }
    }


    [HideInInspector]
    public InventoryManager inventory
    {
        get { return user.inventory; }
    }

    [HideInInspector]
    public NoteManager noteManager
    {
        get { return user.noteManager; }
    }

    /// <summary>
    /// Builds a new list of ids on every call, so a caller can keep it while user.chas changes.
    /// </summary>
    public List<int> chaIds
    {
        get
        {
            return user.chas.Select<Character, int>(c => c.id).ToList();
        }
    }

    /// <summary>
    /// The save data is wiped before LoadChas and the inventory and note resets, so the new run
    /// starts from empty storage. ClearTimeNode comes last so play time counts from zero. Only the
    /// lead character is placed, and the guide starts before the lighting and the normal scene are
    /// applied.
    /// </summary>
    public void StartNewGame()
    {
        CollisionModeManager.instance.StartNewGame();

        SetupInGameScene();




        UIController.instance.Hide<BlackMaskView>();



        MainUI.instance.HideStartMask(0f);
        instance.exploreController.exploreScene.HideExploreScene();

        SerializeData.instance.Clear();


        LoadChas(true);

        SceneEffectMangager.instance.RefreshGrave();


        temperature.ResetTemper();

        inventory.NewGameInitInventory();
        noteManager.OnNewGame();

        GuideDramaManager.instance.StartGuide();



        if (LightEffectManager.instance != null)
            LightEffectManager.instance.SetLightEffect(instance.user.currentHour);

        SceneController.instance.SetNormalScene();

        ClearTimeNode();
    }

    public void SetupInGameScene()
    {
        CameraManager.instance.ShowCamera(CameraManager.cameraType.InGameCam);
        SceneController.instance.ShowSceneBackground(SceneController.SceneBackgroundType.InGame);
    }

    /// <summary>
    /// A new game adds only the lead, at guilePlayV3[0]. Otherwise each id from chaIds gets a
    /// character at a random entry of randomPos, and each picked spot is removed from freePos so no
    /// two characters share one. With more ids than positions, Random.Range(0, 0) returns 0 and
    /// indexing the empty list throws.
    /// </summary>
    public void LoadChas(bool isNewGame = false)
    {
        if (isNewGame)
        {
            user.chas.Add(new Character(user.leadId, DotManager.Instance.guilePlayV3[0]));
        }
        else
        {
            var freePos = new List<Vector3>();

            freePos.AddRange(randomPos);

            foreach (var v in chaIds)
            {
                var tempV3 = freePos[UnityEngine.Random.Range(0, freePos.Count)];
                user.chas.Add(new Character(v, tempV3));
                freePos.Remove(tempV3);
            }
        }
    }

    /// <summary>
    /// Spreads setup over several 0.1 s waits, in this order: translations, scaling, death manager,
    /// achievements and meeting, temperature, then dayRepeat. repeatCount takes dayActionTimer and
    /// repeatInterval takes dayActionTimer / 60f, so the default 5 gives an interval of about
    /// 0.083. isEnterGame and MainUI.InitScene come only after all of this, so code started there
    /// can rely on these objects.
    /// </summary>
    IEnumerator init()
    {
        yield return new WaitForSeconds(0.1f);

        TranslationManager.instance.Init();

        yield return new WaitForSeconds(0.1f);

        ChangeScal.Init();

        yield return new WaitForSeconds(0.1f);

        RefreshMark();


        yield return new WaitForSeconds(0.1f);

        deathManager = new DeathManager();

        yield return new WaitForSeconds(0.1f);

        GameAchievementManager.instance.ActiveAchievement();

        meeting = new MeetingManager();

        yield return new WaitForSeconds(0.1f);

        temperature = new TemperatureManager();

        yield return new WaitForSeconds(0.1f);


        dayRepeat = Repeater.Create(this.gameObject, "DayRepeat");

        dayRepeat.repeatCount = dayActionTimer;
        dayRepeat.repeatInterval = dayActionTimer / 60f;
        dayRepeat.onTrigger = DayRepeatTrigger;
        repeatEventList = new List<RepeatEvent>();
        yield return new WaitForSeconds(0.1f);

        isEnterGame = true;
        Debug.Log("GameManager Init---------------------------");
        MainUI.instance.InitScene();
    }

    /// <summary>
    /// Adds a bar once; registering the same instance again is ignored.
    /// </summary>
    public void RegisterProgressBar(ProgressWidget progressBar)
    {
        if (progressList == null)
        {
            progressList = new List<ProgressWidget>();
        }
        if (!progressList.Contains(progressBar))
        {
            progressList.Add(progressBar);
        }
    }

    public void RemoveRegisterProgressBar(ProgressWidget progressBar)
    {
        if (progressList == null)
        {
            return;
        }

        if (progressList.Contains(progressBar))
        {
            progressList.Remove(progressBar);
        }
    }

    /// <summary>
    /// Adds a listener once; registering the same instance again is ignored.
    /// </summary>
    public void RegisterAlphaChange(IAlphaChange ac)
    {
        if (alphaChangeList == null)
        {
            alphaChangeList = new List<IAlphaChange>();
        }

        if (!alphaChangeList.Contains(ac))
        {
            alphaChangeList.Add(ac);
        }

    }


    public void RemoveRegisterAlphaChange(IAlphaChange ac)
    {
        if (alphaChangeList == null)
        {
            return;
        }

        if (alphaChangeList.Contains(ac))
        {
            alphaChangeList.Remove(ac);
        }
    }

    /// <summary>
    /// Pushes one alpha value to every registered IAlphaChange, in registration order. Does nothing
    /// before the first registration.
    /// </summary>
    public void RefreshAplha(float alpha)
    {
        if (alphaChangeList == null)
        {
            return;
        }
        foreach (var v in alphaChangeList)
        {

            v.ChangeAlpha(alpha);
        }
    }


    #endregion


    #region game core Logic


    /// <summary>
    /// Ignored unless the state is Wait, so repeated presses while an hour runs have no effect.
    /// </summary>
    public void StartGame()
    {
        if (!isWait)
        {
            return;
        }

        StartDayAction();
    }

    /// <summary>
    /// Static and shared; emptied at each StartDayAction.
    /// </summary>
    public static List<Vector3> chooseV3 = new List<Vector3>();

    // random Position
    public Vector3 RandomPosition(List<Vector3> posList)
    {
        var index = UnityEngine.Random.Range(0, posList.Count);
        return posList[index];
    }

    /// <summary>
    /// Keeps the randomPos entries that whereAction accepts (a null filter keeps all) and picks
    /// uniformly among them. A filter that rejects every position leaves nothing to index, and the
    /// call throws.
    /// </summary>
    public Vector3 RandomPosition(Func<Vector3, bool> whereAction = null)
    {
        var newpos = new List<Vector3>();

        newpos.AddRange(randomPos.Where(v =>
        {
            return whereAction == null || whereAction(v);
        }).ToList());

        var index = UnityEngine.Random.Range(0, newpos.Count);
        return newpos[index];
    }

    /// <summary>
    /// Fixed world positions used by LoadChas and RandomPosition. The comments inside group them by
    /// area, and the y value is 0 or -1.2 depending on the group.
    /// </summary>
    public static List<Vector3> randomPos = new List<Vector3>()
    {
        //LakePos
        new Vector3(-9.9f,0,1.4f),

        //ForestPos
        new Vector3(-7.8f,-1.2f,2.1f),
        new Vector3(-7.1f,-1.2f,2.8f),
        new Vector3(-6.4f,-1.2f,3.5f),
        new Vector3(-5.7f,-1.2f,4.2f),
        new Vector3(-4.9f,-1.2f,4.9f),

        //ForestPos
        new Vector3(-9.2f,-1.2f,-3.5f),
        new Vector3(-8.5f,-1.2f,-2.8f),
        new Vector3(-7.8f,-1.2f,-2.1f),
        new Vector3(-7.1f,-1.2f,-1.4f),
        new Vector3(-6.4f,-1.2f,-0.7f),
        new Vector3(-5.7f,-1.2f,0),

        new Vector3(-8.5f,-1.2f,-4.2f),
        new Vector3(-7.8f,-1.2f,-3.5f),
        new Vector3(-7.1f,-1.2f,-2.8f),
        new Vector3(-6.4f,-1.2f,-2.1f),
        new Vector3(-5.7f,-1.2f,-1.4f),
        new Vector3(-4.9f,-1.2f,-0.7f),

         new Vector3(-4.2f,-1.2f,-1.4f),
        new Vector3(-3.5f,-1.2f,-0.7f),
        new Vector3(-2.8f,-1.2f,0),
        new Vector3(-2.1f,-1.2f,0.7f),
        new Vector3(-1.4f,-1.2f,1.4f),

         new Vector3(-1.4f,-1.2f,0),
         new Vector3(-1.4f,-1.2f,-1.4f),


        //LakeSidePos
        new Vector3(0.5f,-1.2f,-2.05f),
        new Vector3(1.4f,-1.2f,-1.4f),
        new Vector3(2.1f,-1.2f,-0.7f),
        new Vector3(2.1f,-1.2f,-2.1f),
        new Vector3(2.8f,-1.2f,-1.4f),
        new Vector3(2.8f,-1.2f,-2.8f),
        new Vector3(3.5f,-1.2f,-2.1f),
        new Vector3(4.2f,-1.2f,-1.4f),
        new Vector3(4.9f,-1.2f,-0.7f),
        new Vector3(5.7f,-1.2f,0f),

        new Vector3(3.5f,-1.2f,-3.5f),
        new Vector3(4.2f,-1.2f,-2.8f),
        new Vector3(4.2f,-1.2f,-4.2f),
        new Vector3(4.9f,-1.2f,-3.5f),
        new Vector3(3.5f,-1.2f,-4.9f),

        new Vector3(2.8f,-1.2f,-5.7f),
        new Vector3(2.1f,-1.2f,-6.4f),
        new Vector3(1.4f,-1.2f,-7.1f),
        new Vector3(0.7f,-1.2f,-7.8f),
        new Vector3(0f,-1.2f,-7.1f),

        new Vector3(0.7f,-1.2f,-6.4f),
        new Vector3(1.4f,-1.2f,-5.7f),

        new Vector3(-0.7f,-1.2f,-6.4f),
        new Vector3(0f,-1.2f,-5.7f),
        new Vector3(0.7f,-1.2f,-4.9f),

        new Vector3(-1.4f,-1.2f,-5.7f),
        new Vector3(-0.7f,-1.2f,-4.9f),
        new Vector3(0,-1.2f,-4.2f),

        new Vector3(-2.1f,-1.2f,-4.9f),
        new Vector3(-1.4f,-1.2f,-4.2f),
        new Vector3(-0.7f,-1.2f,-3.5f),


        new Vector3(-7.8f,-1.2f,-4.9f),
        new Vector3(-7.1f,-1.2f,-4.2f),
        new Vector3(-6.4f,-1.2f,-3.5f),
        new Vector3(-5.7f,-1.2f,-2.8f),
        new Vector3(-4.9f,-1.2f,-2.1f),

        new Vector3(-7.1f,-1.2f,0f),
        new Vector3(-7.8f,-1.2f,-0.7f),
        new Vector3(-8.5f,-1.2f,-1.4f),
        new Vector3(-9.2f,-1.2f,-2.1f),
        new Vector3(-9.9f,-1.2f,-2.8f),

        new Vector3(2.1f,0f,-10.6f),
        new Vector3(2.8f,0f,-9.9f),
        new Vector3(3.5f,0f,-9.2f),
        new Vector3(4.2f,0f,-8.5f),
        new Vector3(4.9f,0f,-7.8f),
        new Vector3(5.7f,0f,-7.1f),
        new Vector3(6.4f,0f,-6.4f),
        new Vector3(7.1f,0f,-5.7f),
        new Vector3(7.8f,0f,-6.4f),
        new Vector3(7.1f,0f,-7.1f),
        new Vector3(6.4f,0f,-7.8f),
        new Vector3(5.7f,0f,-8.5f),
        new Vector3(4.9f,0f,-9.2f),
        new Vector3(4.2f,0f,-9.9f),
        new Vector3(3.5f,0f,-10.6f),
        new Vector3(2.8f,0f,-11.3f),
        new Vector3(3.5f,0f,-12f),
        new Vector3(4.2f,0f,-11.3f),
        new Vector3(4.9f,0f,-10.6f),
        new Vector3(5.7f,0f,-9.9f),
        new Vector3(6.4f,0f,-9.2f),
        new Vector3(7.1f,0f,-8.5f),
        new Vector3(7.8f,0f,-7.8f),
        new Vector3(8.5f,0f,-7.1f),


    };



    /// <summary>
    /// Leaves early in desk-creation mode or when not in Wait. CreateDaytimeEvent runs before
    /// lastDayEventId is zeroed, so events with a positive demandId are still compared with the id
    /// left over from before this hour. The state switches to Run before characters and desks
    /// start, so anything they check already sees Run.
    /// </summary>
    public void StartDayAction()
    {
        isShowAVPChat = true;

        if (DeskCreateView.isCreateDeskMode)
        {
            return;
        }

        if (!isWait)
        {
            return;
        }
        dayRepeat.Run();


        CreateDaytimeEvent();

        user.lastDayEventId = 0;

        chooseV3.Clear();

        exploreController.OnStatrDayAction();

        Debug.Log("StartDayAction");

        ChangeState(GameState.Run);
        foreach (var cha in playChaList)
        {
            cha.StartDayAction();
        }
        // A desk counts as used only when it has an occupant and is not shabby, resolving or being
        // created. Each such desk completes the UseDesk_<deskId> achievement and notifies the
        // complaint manager.
        foreach (var desk in CollisionModeManager.instance.deskList)
        {
            desk.StartDayAction();
            if (desk.currentCha != null && !desk.isShabby && !desk.isResolveState && !desk.isCreateState)
            {
                GameAchievementManager.instance.CompleteAchivement("UseDesk_" + desk.deskId);
                instance.user.complainManager.OnUseDesk(desk
                    .deskId);
            }
        }

        UIController.instance.StartDayAction();
        instance.chooseCha = null;

        // Recomputes lastActiveJobHour from the new desk assignments.
        RefreshChangeEedTimeColor();
        if (instance.PerID != 0 && !instance.user.gitRuinesRoadList.Contains(instance.PerID))
            instance.user.gitRuinesRoadList.Add(instance.PerID);

        instance.PerID = 0;

        AnimalManager.instance.OnStartDayAction();

    }

    /// <summary>
    /// Called from DayRepeatTrigger at tick 57, three ticks before the hour closes, so characters,
    /// desks and the explore controller can wrap up before EndDayAction.
    /// </summary>
    public void WillEndDayAction()
    {
        foreach (var cha in playChaList)
        {
            cha.WillEndDayAction();
        }

        foreach (var desk in CollisionModeManager.instance.deskList)
        {
            desk.OnWillEndChaJob();
        }

        exploreController.OnAdvanceEndDay();
    }

    /// <summary>
    /// With isStartGame true, the hour is not saved and ShowStartMask gets 0 instead of 1. The rest
    /// runs in nested callbacks: audio stops and the winter comic plays with BGM_5. When it ends,
    /// the winter scene is set, user.EndWinter runs and the home page unlocks; once the comic
    /// hides, the next day starts at the lead's winterEnd rather than the following day.
    /// </summary>
    public void StartWinterNight(bool isStartGame = false)
    {
        if (!isStartGame)
        {
            SerializeData.instance.SaveCurrentHour(true);
        }


        MainUI.instance.ShowStartMask(isStartGame ? 0 : 1, () =>
         {
             AudioManager.instance.StopAll();
             MainUI.instance.HideStartMask(0.2f);

             UIController.instance.Show<ComicView>(GameDataManager.instance.winterGameComicDic, new Action(() =>
             {
                 UIController.instance.Hide<BlackMaskView>();
                 SceneController.instance.SetWinteScene();
                 user.EndWinter();

                 isLockHomePage = false;

                 UIController.instance.Hide<ComicView>(new Action(() =>
                 {
                     // A non-zero day jumps straight there. With winterStart 12 and winterEnd 15,
                     // day 11 is followed directly by day 15.
                     instance.StartNewDay(instance.user.LeadCha.chaData.winterEnd);
                 }));

             }), "BGM_5", true);
         });
    }


    /// <summary>
    /// The meeting is skipped on day 0, and weather is chosen from the night pool before the mask
    /// appears. CameraController.isLock is set first. After the mask is shown, a 1 s timer saves
    /// the hour, advances the day by one and hides the mask.
    /// </summary>
    void StartNight()
    {
        AudioManager.instance.StopAll();
        var isFrist = currentDay == 0;

        if (!isFrist)
        {
            ChooseMeeting();
        }

        Watchdog.Log("EndDayAction");

        AudioManager.ChooseDayAudioData();

        ChooseWeather();
        user.complainManager.OnStartNight();

        CameraController.isLock = true;

        MainUI.instance.ShowStartMask(GuideDramaManager.isSkip ? 0 : 1, () =>
        {


            CameraController.instance.ResetCameraToZero();



            Timer.RunTimer(() =>
            {
                SerializeData.instance.SaveCurrentHour(true);
                instance.StartNewDay();

                MainUI.instance.HideStartMask(0.2f);

            }, 1f);
        });
    }


    /// <summary>
    /// Reached from EndDay on day 29 or later. ShowNewChaDialog is written only the first time this
    /// lead completes, checked before the list below changes. The pipe-separated CompleteCharacter
    /// list gains the lead at most once: saved "3|7" with lead 9 becomes "3|7|9", while lead 7
    /// leaves it unchanged.
    /// </summary>
    void StartCompleteGame()
    {
        MainUI.instance.HideScreenEffect();
        if (!IsCharacterComplete(user.leadId))
        {
            SerializeData.instance.SaveReach("ShowNewChaDialog", user.leadId.ToString());
        }


        string completeChas = string.Empty;


        if (SerializeData.instance.hasKey("CompleteCharacter"))
        {
            completeChas = SerializeData.instance.GetValue("CompleteCharacter");
            if (!IsCharacterComplete(user.leadId))
            {
                completeChas = completeChas + "|" + user.leadId.ToString();
            }

        }
        else
        {
            completeChas = user.leadId.ToString();
        }

        SerializeData.instance.SaveReach("CompleteCharacter", completeChas);


        //Mission num record
        var completeMissionKey = "CompleteMissionNum_" + user.leadId.ToString();

        // Keeps the highest mission count per lead: with 4 saved, a current 6 stores 6 and a
        // current 3 keeps 4. A non-numeric saved value makes int.Parse throw.
        var currentCompleteMissionNum = user.task.GetCompleteMissionNumByCompleteTask();

        if (SerializeData.instance.hasKey(completeMissionKey))
        {
            var savedCompleteMissionNum = int.Parse(SerializeData.instance.GetValue(completeMissionKey));

            if (currentCompleteMissionNum > savedCompleteMissionNum)
                SerializeData.instance.SaveReach(completeMissionKey, currentCompleteMissionNum.ToString());
        }
        else
        {
            SerializeData.instance.SaveReach(completeMissionKey, currentCompleteMissionNum.ToString());
        }

        var manager = new CompleteGameManager();
        manager.StartGameComplete();

        // Banks play time at the end of the run, before the leaderboard post.
        SaveGameTime();

        GameAchievementManager.instance.PostLeaderboard("Complate_" + user.leadId);
    }



    /// <summary>
    /// Day 29 or later finishes the game. Otherwise, if tomorrow is the lead's winterStart the
    /// winter sequence plays, and any other day goes through the normal night.
    /// </summary>
    public void EndDay()
    {
        UIController.instance.OnStartNight();

        if (currentDay >= 29)
        {
            StartCompleteGame();
        }
        else if (currentDay + 1 == user.LeadCha.chaData.winterStart)
        {
            StartWinterNight();
        }
        else
        {
            StartNight();
        }
    }

    /// <summary>
    /// Runs when the hour's tick count reaches 60. It advances the hour, returns to Wait and drops
    /// this hour's events. It then settles characters, desks, temperature, exploring and UI, and
    /// finally decides what comes next. With no characters it does nothing at all.
    /// </summary>
    public void EndDayAction()
    {
        if (playChaList.Count == 0)
        {
            return;
        }

        // The hour advances first, so every check below sees the new hour.
        user.currentHour++;
        currentSecond = 0;

        ChangeState(GameState.Wait);
        hasDid = false;


        ClearRepeatEvent();


        // Dead non-lead characters are removed in place, and i-- keeps the loop from skipping the
        // one that shifts into the freed slot. A dead lead turns off the start button and returns
        // at once, skipping desks, temperature, exploring, the next-hour decision and the task
        // updates.
        for (int i = 0; i < playChaList.Count; i++)
        {
            var cha = playChaList[i];
            cha.EndDayAction();

            if (!cha.isAlive)
            {
                if (!cha.isLeading)
                {
                    playChaList.Remove(cha);
                    i--;
                    hasDid = true;
                }
                else
                {
                    UIController.instance.GetUI<HomePageView>().SetStartBtn(false);
                    return;
                }



            }
        }

        if (hasDid)
        {
            UIController.instance.GetUI<HomePageView>().SetStartBtn(false);
            user.RefreshTeams();
            UIController.instance.GetUI<HomePageView>().RefreshStateWidget();

        }


        // The i-- assumes a true CheckResolve has taken this desk out of deskList, as ResolveDesk
        // does. CheckChaAlive still runs on the desk afterwards.
        for (int i = 0; i < CollisionModeManager.instance.deskList.Count; i++)
        {
            var desk = CollisionModeManager.instance.deskList[i];
            desk.EndDayAction();
            if (desk.CheckResolve())
            {
                i--;
            }

            desk.CheckChaAlive();
        }

        temperature.EndDayAction();

        exploreController.OnEndDayAction();

        UIController.instance.EndDayAction();
        UIController.instance.GetUI<HomePageView>().RefreshExploreHourLbl();


        // Before dayEndHour and after day 0, the hour is saved, and the next hour starts
        // automatically only when nobody died and every character is busy. At or past dayEndHour,
        // or on day 0, EndDay runs unless someone died. For example, ending hour 19 makes
        // currentHour 20, so EndDay follows.
        if (currentHour < dayEndHour && user.currentDay > 0)
        {
            Watchdog.Log("EndHourAction");
            SerializeData.instance.SaveCurrentHour(false);
            if (!hasDid && isAllChaWorking())
            {
                StartGame();
            }

        }
        else if (!hasDid)
        {
            EndDay();
        }

        if (LightEffectManager.instance != null)
            LightEffectManager.instance.SetLightEffect(currentHour);

        hasDid = false;

        // After the first hour of day 1 ends (currentHour is now 9), the feeding guide starts if
        // the guide is not yet complete.
        if (currentDay == 1 && currentHour == 9 && !GameReach.instance.isCompleteGuide())
        {
            MainUI.instance.guide.StartGuide(GuideWidget.GuideType.Guide_Feed);
        }

        user.task.OnEndDayAction();
        user.complainManager.OnEndDayAction();
    }

    /// <summary>
    /// An explorer counts as busy only while the explore controller is moving or returning;
    /// everyone else needs a chosen desk. An empty character list returns true.
    /// </summary>
    public bool isAllChaWorking()
    {
        foreach (var cha in playChaList)
        {
            if (cha.isExplore)
            {
                if (!exploreController.isMove && !exploreController.isBack)
                {
                    return false;
                }
            }
            else if (cha.chooseDesk == null)
            {
                return false;
            }


        }

        return true;
    }

    /// <summary>
    /// Clears each event before emptying the list.
    /// </summary>
    void ClearRepeatEvent()
    {
        for (var i = 0; i < repeatEventList.Count; i++)
        {
            repeatEventList[i].Clear();
        }
        repeatEventList.Clear();
    }

    /// <summary>
    /// Returns true when an event may be picked now. Checks run in order and the first failure
    /// rejects; a zero field generally means no constraint. isDaytime must match the event's
    /// isNight flag.
    /// </summary>
    bool filterDayEvent(DayEventData data, bool isDaytime = true)
    {
        if (isDaytime && data.isNight)
            return false;

        if (!isDaytime && !data.isNight)
            return false;

        // maxChooseCount 0 never passes. A positive value caps how high the id's count in
        // eventFilterDic may go. A negative value means no cap, since the later check requires it
        // to be above 0.
        if (data.maxChooseCount == 0)
            return false;

        if (specialEvent.Contains(data.id))
            return false;

        // timerType 0 ignores winter. Type 2 passes only after winter, and every other non-zero
        // type only before it.
        if (data.timerType != 0)
        {
            if (user.isWinterAfter && data.timerType != 2)
                return false;

            if (!user.isWinterAfter && data.timerType == 2)
                return false;

            // After winter, timerRatio is a percentage of the remaining stretch. With winterEnd
            // 15, wholeDay is 14; on day 20 targetDay is 20 - 13 = 7, giving a ratio of 0.5, so
            // timerRatio 60 rejects and 50 passes.
            if (user.isWinterAfter && data.timerRatio != 0)
            {
                float wholeDay = 29 - user.LeadCha.chaData.winterEnd;

                float targetDay = currentDay - (user.LeadCha.chaData.winterEnd - 2);

                var ratio = targetDay / wholeDay;

                if (ratio < data.timerRatio / 100f)
                    return false;

            }

            // Before winter the ratio is currentDay over winterStart - 2. With winterStart 12, day
            // 5 gives 5 / 10 = 0.5, so timerRatio 40 passes and 60 rejects.
            if (!user.isWinterAfter && data.timerRatio != 0)
            {
                var ratio = currentDay / (float)(user.LeadCha.chaData.winterStart - 2);

                if (ratio < data.timerRatio / 100f)
                {
                    return false;
                }

            }

        }

        // An id already in dayChooseEventId, or a non-zero type already in dayChooseEventType, is
        // rejected. CreateDaytimeEvent adds to both lists when it picks.
        if (user.dayChooseEventId.Contains(data.id))
            return false;

        if (data.type != 0 && user.dayChooseEventType.Contains(data.type))
            return false;

        // degreesHight needs degree at or above it, and degreesBelow needs degree at or below it.
        // Because 0 turns each bound off, 0 itself cannot serve as a threshold.
        if (data.degreesHight != 0 && temperature.degree < data.degreesHight)
            return false;


        if (data.degreesBelow != 0 && temperature.degree > data.degreesBelow)
            return false;

        // dayAgo admits only days strictly before it, and dayAfter only days strictly after it:
        // dayAfter 3 first allows day 4.
        if (data.dayAgo != 0 && currentDay >= data.dayAgo)
            return false;

        if (data.dayAfter != 0 && currentDay <= data.dayAfter)
            return false;

        // A negative demandId requires eventFilterDic to hold key |demandId|; for example, -105
        // needs key 105. A positive demandId must equal user.lastDayEventId.
        if (data.demandId != 0)
        {
            if (data.demandId < 0 && !user.eventFilterDic.ContainsKey(Math.Abs(data.demandId)))
            {
                return false;
            }
            else if (data.demandId > 0 && user.lastDayEventId != data.demandId)
            {
                return false;
            }
        }

        // Events that recruit are blocked once four characters are in play; further down, they are
        // also blocked when the recruit is already in teams.
        if (data.eventSuccessReward.newChaId != 0 && playChaList.Count >= 4)
            return false;

        if (data.maxChooseCount > 0 && user.eventFilterDic.ContainsKey(data.id) && user.eventFilterDic[data.id] >= data.maxChooseCount)
        {
            return false;
        }

        // A non-zero itemCost must not exceed what inventory.InventoryCost reports.
        if (data.itemCost != 0 && data.itemCost > instance.inventory.InventoryCost())
        {
            return false;
        }




        // Candidates for the action and createChas checks: living characters other than the one
        // the explore controller holds.
        var list = playChaList.Where(c => c.isAlive && exploreController.cha != c).ToList();

        // Action 1 passes if anyone is at a desk, -1 if anyone has no desk, and 2 if anyone is at
        // a collect desk. Any other value passes if anyone is at the desk with that id. Desks
        // being created or resolved do not count.
        if (data.action != 0)
        {
            var passFilter = false;
            foreach (var cha in list)
            {
                if (cha.chooseDesk != null)
                {
                    if (cha.chooseDesk.isCreateState || cha.chooseDesk.isResolveState)
                        continue;

                    if (data.action == 1)
                    {
                        passFilter = true;
                        break;
                    }
                    else if (data.action == cha.chooseDesk.deskId)
                    {
                        passFilter = true;
                        break;
                    }
                    else if (data.action == 2 && cha.chooseDesk.isCollectDesk)
                    {
                        passFilter = true;
                        break;
                    }
                }
                else if (data.action == -1)
                {
                    passFilter = true;
                    break;
                }
            }

            if (!passFilter)
            {
                return false;
            }


        }

        // createChas forms, checked in order. "desk<id>" needs a working, non-exploring occupant
        // at that desk. "any" adds nothing. "-D<item>" rejects once that design is learned. "-3,5"
        // rejects if character 3 or 5 is a candidate. "any3" needs three candidates. "3,5" needs
        // both 3 and 5 as candidates. A single id with no comma and no prefix adds no condition.
        if (data.createChas != string.Empty)
        {
            if (data.createChas.StartsWith("desk"))
            {

                var deskId = int.Parse(data.createChas.Replace("desk", string.Empty));

                // Desk 209 is judged by its own state instead: it passes only when ripe or waiting
                // to be collected, whoever sits there.
                if (deskId == 209)
                {
                    if (!CollisionModeManager.instance.GetDeskById(209).isRipeState && !CollisionModeManager.instance.GetDeskById(209).isWaitGain)
                    {
                        return false;
                    }
                }
                else if (instance.user.chas.Count(c => !c.isExplore && c.chooseDesk != null && !c.chooseDesk.isResolveState && !c.chooseDesk.isShabby && c.chooseDesk.deskId == deskId) < 1)
                {
                    return false;
                }

            }
            else if (data.createChas == "any")
            {

            }
            else if (data.createChas.StartsWith("-"))
            {

                if (data.createChas.StartsWith("-D"))
                {
                    var itemId = int.Parse(data.createChas.Replace("-D", string.Empty));

                    if (user.learnDesignsItemId.Contains(itemId))
                        return false;
                }
                else
                {
                    var ids = data.createChas.Replace("-", string.Empty).Split(',').Select(int.Parse).ToList();

                    foreach (var cha in list)
                    {
                        if (ids.Contains(cha.id))
                        {
                            return false;
                        }
                    }
                }
            }
            else if (data.createChas.StartsWith("any"))
            {
                var num = int.Parse(data.createChas.Replace("any", string.Empty));

                if (list.Count < num)
                {
                    return false;
                }
            }
            else if (data.createChas.Contains(","))
            {
                var ids = data.createChas.Split(',').Select(int.Parse).ToList();

                var listId = list.Select(ca => ca.id).ToList();

                foreach (var id in ids)
                {
                    if (!listId.Contains(id))
                        return false;
                }
            }

        }

        if (user.teams.Contains(data.eventSuccessReward.newChaId))
            return false;

        // On day 29 at hour 19, these two event classes are held back.
        if (isLastDay() && currentHour == 19)
        {
            if (data.classKey == "PYEvent" || data.classKey == "AirborneEvent")
                return false;
        }


        return true;
    }

    /// <summary>
    /// Context-menu tool. It draws TestEventCount single-event picks from the day or night pool
    /// chosen by TestIsDay and logs how often each name plus id came up. The pool is rebuilt every
    /// round, so removals inside RandomChoose do not carry over, and user state is only read.
    /// </summary>
    [ContextMenu("TestEvent")]
    public void TestEvent()
    {
        var count = TestEventCount;

        var rsult = new Dictionary<string, int>();
        while (count > 0)
        {
            count--;
            var evt = GameDataManager.instance.dayEventDic.Values.Where(dt => filterDayEvent(dt,TestIsDay)).ToList();

            var choose = ChooseEvent(1, evt.Select(dt => (BaseEventData)dt).ToList()).Select(e => (DayEventData)e).ToList();


            foreach (var v in choose)
            {
                var key = v.name + v.id;
                if (rsult.ContainsKey(key))
                {
                    rsult[key] = rsult[key] + 1;
                }
                else
                {
                    rsult.Add(key, 1);
                }

            }



        }

        foreach (var v in rsult)
        {


            Debug.Log(v.Key + "\t" + v.Value);
        }
    }
    /// <summary>
    /// Picks at most one event for the starting hour. A forced nextEventId runs directly, skips
    /// filterDayEvent, and returns. No event comes when the lead is the only character and is
    /// exploring, nor on day 1 at hour 8. Otherwise the pool is every non-weather day event that
    /// passes the daytime filter.
    /// </summary>
    void CreateDaytimeEvent()
    {

        if (nextEventId != 0)
        {
            var evt = new RepeatEvent(DayLogicEvent.GetEvent(GameDataManager.instance.dayEventDic[nextEventId]), 0);

            evt.Run();
            repeatEventList.Add(evt);
            instance.user.AddEventFilter(nextEventId);
            nextEventId = 0;

            return;
        }


        if (instance.user.chas.Count == 1 && instance.user.LeadCha.isExplore)
        {
            return;
        }


        if (currentDay == 1 && currentHour == 8)
        {
            return;
        }
        else
        {

            var data = GameDataManager.instance.dayEventDic.Values.Where(dt => dt.classKey != "WeatherEvent" && filterDayEvent(dt)).ToList();


            var count = 1;

            var choose = ChooseEvent(count, data.Select(dt => (BaseEventData)dt).ToList()).Select(evt => (DayEventData)evt).ToList();



            Debug.Log("CreateStuddenlyEvent Count \t" + choose.Count + "/" + data.Count);

            foreach (var evt in choose)
            {
                // A null event is only recorded in dayChooseEventId, which blocks it from being
                // picked again. It is not run, its type is not recorded and it gets no
                // eventFilterDic count.
                if (evt.isNullEvent)
                {
                    user.dayChooseEventId.Add(evt.id);
                }
                else
                {
                    evt.PrintSelf();

                    if (evt.type != 0)
                    {
                        user.dayChooseEventType.Add(evt.type);
                    }


                    user.dayChooseEventId.Add(evt.id);

                    // Runs at once and is kept in repeatEventList, so hour-end clearing, Pause and
                    // Resume reach it.
                    var repeatEvent = new RepeatEvent(DayLogicEvent.GetEvent(evt), 0);

                    repeatEvent.Run();

                    instance.user.AddEventFilter(evt.id);

                    repeatEventList.Add(repeatEvent);
                }

            }
        }
    }
    /// <summary>
    /// Fills count slots from priority 1 first, then 2, then 3; random choice happens only inside
    /// the tier that would overflow. With count 1, a priority-1 candidate beats all others; if
    /// there is none, one priority-2 candidate is taken, then one priority-3. Other priority values
    /// are never picked, and the result is shorter than count when the tiers run out. Each tier is
    /// a fresh Where().ToList(), so RandomChoose's removals leave listEvents untouched.
    /// </summary>
    public List<BaseEventData> ChooseEvent(int count, List<BaseEventData> listEvents)
    {
        List<BaseEventData> listChooseEvents = new List<BaseEventData>();
        List<BaseEventData> listSameTypeHigestEvents = listEvents.Where(dt => dt.priority == 1).ToList();
        if (listSameTypeHigestEvents.Count >= count)
        {
            listChooseEvents.AddRange(RandomChoose(count, listSameTypeHigestEvents));
            return listChooseEvents;
        }
        else
        {
            listChooseEvents.AddRange(listSameTypeHigestEvents);
            List<BaseEventData> listSameTypeHigherEvents = listEvents.Where(dt => dt.priority == 2).ToList();
            if (listChooseEvents.Count + listSameTypeHigherEvents.Count >= count)
            {
                listChooseEvents.AddRange(RandomChoose(count - listChooseEvents.Count, listSameTypeHigherEvents));
                return listChooseEvents;
            }
            else
            {
                listChooseEvents.AddRange(listSameTypeHigherEvents);
                List<BaseEventData> listSameTypeEvents = listEvents.Where(dt => dt.priority == 3).ToList();
                if (listChooseEvents.Count + listSameTypeEvents.Count >= count)
                {
                    listChooseEvents.AddRange(RandomChoose(count - listChooseEvents.Count, listSameTypeEvents));
                    return listChooseEvents;
                }
                else
                {
                    listChooseEvents.AddRange(listSameTypeEvents);
                    return listChooseEvents;
                }
            }

        }
    }

    /// <summary>
    /// Keeps a random subset of size count by deleting list.Count - count random entries in place.
    /// It returns the same list in its original order; for example, 5 entries with count 2 loses 3.
    /// When count is at least the size, nothing is removed.
    /// </summary>
    List<BaseEventData> RandomChoose(int count, List<BaseEventData> list)
    {
        count = list.Count - count;
        for (; count > 0; count--)
        {
            list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
        }
        return list;
    }

    /// <summary>
    /// Inspector settings read only by TestEvent.
    /// </summary>
    public int TestEventCount = 100;

    public bool TestIsDay = true;

    #endregion


    #region timer and call back






    /// <summary>
    /// Maps a tick to a character id for this hour's planned complaints and AVP feedback; rebuilt
    /// at tick 10.
    /// </summary>
    Dictionary<int, int> randomAttempComplain = new Dictionary<int, int>();

    Dictionary<int, int> randomAttempAVPComplain = new Dictionary<int, int>();


    /// <summary>
    /// Gives each character a distinct tick from 11 to 39 (Random.Range's integer upper bound is
    /// exclusive), and that tick plus 15, from 26 to 54, for AVP feedback. A taken tick is redrawn;
    /// with 29 possible ticks, more characters than that would leave the loop with no free value.
    /// </summary>
    void RandomPanlComplain()
    {
        randomAttempComplain.Clear();

        randomAttempAVPComplain.Clear();
        foreach (var cId in chaIds)
        {
            var rValue = 0;

            while (rValue == 0)
            {
                rValue = UnityEngine.Random.Range(11, 40);

                if (!randomAttempComplain.ContainsKey(rValue))
                {
                    randomAttempComplain.Add(rValue, cId);
                    randomAttempAVPComplain.Add(rValue + 15, cId);
                }
                else
                {
                    rValue = 0;
                }
            }
        }

    }

    /// <summary>
    /// count is the tick within the hour. Tick 1 brings the AVP last-hour chat, 10 plans
    /// complaints, 11 to 54 fire the planned ones, 12 checks weather and 57 calls WillEndDayAction.
    /// At 60 or more, dayRepeat resets and EndDayAction runs. Desks refresh progress on every tick.
    /// </summary>
    void DayRepeatTrigger(int count, Repeater rpt)
    {
        currentSecond = count;
        // The timer's warning flag turns on when 59 - count is at most 10, that is from tick 49
        // on.
        if (UIController.instance.GetUI<HomePageView>().isShowing)
            UIController.instance.GetUI<HomePageView>().SetTimer(count, (59 - count) <= 10);

        foreach (var desk in CollisionModeManager.instance.deskList)
        {
            desk.DeskRefreshProgress(count);
        }

        if (count == 1)
        {
            instance.user.complainManager.ShowAVPLastHourChat();
        }


        if (count == 10)
        {
            RandomPanlComplain();
        }

        // GetChaById returns null for a character removed since the plan was made, and that null
        // is passed on.
        if (randomAttempComplain.ContainsKey(count))
        {
            instance.user.complainManager.AttempChaComplain(GetChaById(randomAttempComplain[count]));
        }


        if (randomAttempAVPComplain.ContainsKey(count))
        {
            instance.user.complainManager.AttempShowAVPFeedback(GetChaById(randomAttempAVPComplain[count]));
        }

        if (count == 12)
        {
            temperature.CheckWeatherEvent();
        }

        if (count == 57)
        {
            WillEndDayAction();
        }

        if (count >= 60)
        {
            dayRepeat.Reset();
            Watchdog.Log("DayRepeatTrigger\t" + count);

            EndDayAction();
        }

        // The clock sound plays on ticks 1, 7, 13 and so on up to 55.
        if (count % 6 == 1 && count < 60)
        {
            AudioManager.PlaySFX("UI_clock");
        }
    }




    #endregion

    #region role and gamemode manager

    [HideInInspector]
    public Character _chooseCha;

    [HideInInspector]
    public Character chooseCha
    {
        get { return _chooseCha; }
        set { _chooseCha = value; }
    }


    /// <summary>
    /// Handles a tap on a character's state widget. While running, or in Wait for a semi desk, it
    /// shows the remaining desk time if positive; while running it then only shows the think
    /// bubble. In Wait, locked characters, semi-desk workers and an ongoing exploration are
    /// ignored. Tapping the selected character again (not a long press) deselects it, and tapping
    /// another switches silently.
    /// </summary>
    public void ChooseStageWidget(StateWidget widget)
    {
        if (widget.cha.chooseDesk != null)
        {
            if (instance.isRun || (widget.cha.chooseDesk.isSemiDesk && instance.isWait))
            {

                var time = widget.cha.chooseDesk.RemainingTime();



                if (time > 0)
                {
                    HintWidget.ShowHintWidget(string.Format(Common.L("HintWidget_1"), time));
                }
            }
        }

        if (instance.isRun)
        {
            widget.cha.thinkWidget.Show(1, string.Empty);
            return;
        }

        if (widget.cha.isLock)
        {
            return;
        }
        if (widget.cha.chooseDesk != null && widget.cha.chooseDesk.isSemiDesk)
        {
            return;
        }

        if (widget.cha.chooseDesk != null && widget.cha.chooseDesk.isSemiDesk)
            return;

        if (widget.cha.isExplore)
        {
            if (exploreController.isExploring())
                return;
        }

        CameraController.instance.isPass = true;


        if (chooseCha != null)
        {
            if (!CameraController.instance.isLongPress)
            {
                if (chooseCha == widget.cha)
                {
                    CancelChooseCha();

                    return;

                }
                else
                {
                    CancelChooseCha(false);
                }
            }
        }



        // A character walking to work is never selected; if it has no desk it is stopped and set
        // idle instead.
        if (widget.cha.isMovingWork)
        {
            if (widget.cha.chooseDesk == null)
            {
                widget.cha.actionController.StopMoveing();
                widget.cha.actionController.StartIdle();
            }
            return;
        }



        // Selection turns the head state off, shows think widget 0, raises the hands and plays the
        // select sound.
        chooseCha = widget.cha;
        chooseCha.ChangeHeadState(false);
        chooseCha.thinkWidget.Show(0, string.Empty);
        chooseCha.actionController.StartHandsUp();

        AudioManager.PlaySFX(SoundID.UI_select_model_a);

        if (isGuideState)
            EventManager.instance.OnEvent(EventEnum.GuideComplete, null, "Head");



    }

    /// <summary>
    /// Restores the head state and, unless the character is moving to work or exploring, its pose:
    /// ready at a desk, hands down if the hands are up, otherwise idle with the think bubble
    /// hidden. playCancelSound is false when switching straight to another character.
    /// </summary>
    public void CancelChooseCha(bool playCancelSound = true)
    {
        if (chooseCha == null)
        {
            return;
        }


        chooseCha.ChangeHeadState(true);

        if (!chooseCha.isMovingWork && !chooseCha.isExplore)
        {
            if (chooseCha.chooseDesk != null)
            {
                chooseCha.actionController.StartReady();
            }
            else if (chooseCha.actionController.isAction(BaseActionController.ActionType.hands_up))
            {
                chooseCha.actionController.StartHandsDown();
            }
            else
            {
                chooseCha.actionController.StartIdle();
                chooseCha.thinkWidget.Hide();
            }

        }

        chooseCha = null;

        if (playCancelSound)
            AudioManager.PlaySFX(SoundID.UI_select_model_b);
    }

    /// <summary>
    /// Drops the selected character's desk on both the character and its action controller,
    /// deselects with sound, and zeroes PerID.
    /// </summary>
    public void CancelChaJob()
    {
        if (chooseCha == null)
        {
            return;
        }


        chooseCha.CancelChooseDesk();
        chooseCha.actionController.CancelChooseDesk();
        CancelChooseCha();
        instance.PerID = 0;
    }
    #endregion



    #region state manager

    [Serializable]
    public enum GameState { Wait, Run };

    GameState _state = GameState.Wait;

    GameState state
    {
        get { return _state; }
        set { _state = value; }
    }

    public bool isRun { get { return isState(GameState.Run); } }
    public bool isWait { get { return isState(GameState.Wait); } }
    bool isState(GameState state)
    {
        return this.state == state;
    }
    /// <summary>
    /// Every state change refreshes the start button: it is enabled only in Wait and before
    /// dayEndHour.
    /// </summary>
    void ChangeState(GameState state)
    {
        this.state = state;
        UIController.instance.GetUI<HomePageView>().SetStartBtn(state == GameState.Wait && !instance.isLastHour());
        RefreshMark();
    }


    void RefreshMark()
    {
    }
    #endregion

    #region new day
    /// <summary>
    /// Resets each character for the day: complaint type and continueWordHour cleared, idle pose,
    /// and pending drugs forced to execute and then cleared. From day 2 on, mood drops by 10 if
    /// AttempChaLeaveOrDie reported a leave or death and rises by 20 otherwise, and HP gains 5.
    /// Weather is applied last.
    /// </summary>
    public void PreStartNewDay()
    {
        CameraController.instance.Init();

        UIController.instance.GetUI<HomePageView>().ResetTimer();

        SceneEffectMangager.instance.RefreshGrave();

        var isLeaveOrDie = user.AttempChaLeaveOrDie();


        foreach (var cha in playChaList)
        {
            cha.lastComplainType = ComplainType.None;



            cha.continueWordHour = 0;
            if (user.currentDay > 1)
            {

                if (isLeaveOrDie)
                {
                    cha.changeMood(-10);
                }
                else
                {
                    cha.changeMood(20);
                }

                cha.changeHP(5);

                cha.changeHungry(0);
            }

            cha.actionController.StartIdle();





            foreach (var d in cha.durgList)
            {
                d.ForceExcuteItem();
            }

            cha.durgList.Clear();
        }



        meeting.SetPosition();

        AudioManager.ExecuteDayAudio();

        InitWeather();

    }

    /// <summary>
    /// One night-filtered, non-weather event becomes the stored meeting id, or 0 when none
    /// qualifies.
    /// </summary>
    void ChooseMeeting()
    {
        var listEvents = GameDataManager.instance.dayEventDic.Values.Where(dt => dt.classKey != "WeatherEvent" && filterDayEvent(dt,false)).ToList();


        var count = 1;

        var parameterEvent = listEvents.Select(dt => (BaseEventData)dt).ToList();

        var choose = ChooseEvent(count, parameterEvent).Select(evt => (DayEventData)evt).ToList();




        if (choose.Count > 0)
        {

            user.meetingEventId = choose[0].id;
        }
        else
        {
            user.meetingEventId = 0;
        }
        Watchdog.Log("ChooseMeeting\t" + user.meetingEventId);
    }
    /// <summary>
    /// Same pool rules, but only WeatherEvent classes. The id is stored for InitWeather at the next
    /// new day, or 0 when none qualifies.
    /// </summary>
    void ChooseWeather()
    {
        var listEvents = GameDataManager.instance.dayEventDic.Values.Where(dt => dt.classKey == "WeatherEvent" && filterDayEvent(dt,false)).ToList();


        var count = 1;

        var parameterEvent = listEvents.Select(dt => (BaseEventData)dt).ToList();

        var choose = ChooseEvent(count, parameterEvent).Select(evt => (DayEventData)evt).ToList();


        if (choose.Count > 0)
        {
            instance.user.dayWeatherId = choose[UnityEngine.Random.Range(0, choose.Count)].id;
        }
        else
        {
            instance.user.dayWeatherId = 0;
        }
        Watchdog.Log("ChooseMeeting\t" + user.dayWeatherId);
    }

    /// <summary>
    /// A non-zero nextWeatherId replaces the chosen weather once and is then cleared. The weather
    /// event fires a single trigger with 0 instead of Run and is not added to repeatEventList, so
    /// hour-end clearing, Pause and Resume do not reach it.
    /// </summary>
    public void InitWeather()
    {
        if (nextWeatherId != 0)
        {
            instance.user.dayWeatherId = nextWeatherId;
            nextWeatherId = 0;
        }

        if (instance.user.dayWeatherId != 0)
        {

            var weatherEvent = GameDataManager.instance.dayEventDic[instance.user.dayWeatherId];

            var evt = new RepeatEvent(DayLogicEvent.GetEvent(weatherEvent), 0);

            evt.OnRptTrigge(0);

            instance.user.AddEventFilter(weatherEvent.id);

            Debug.LogWarning(weatherEvent.id + "\t" + weatherEvent.name + "\tWeather ____");
        }

    }



    /// <summary>
    /// One-shot weather override, consumed by InitWeather.
    /// </summary>
    public static int nextWeatherId = 0;
    /// <summary>
    /// Day 0 means advance by one, and any other value jumps to that day, as after winter. The hour
    /// resets to 8 and is saved before the shared setup in _StartNewDay.
    /// </summary>
    public void StartNewDay(int day = 0)
    {
        if (day != 0)
        {
            user.currentDay = day;

        }
        else
        {
            user.currentDay++;
        }

        user.currentHour = 8;

        UIController.instance.GetUI<HomePageView>().RefreshDay();
        SerializeData.instance.SaveCurrentHour(true);
        _StartNewDay();
    }

    public void _StartNewDay()
    {
        nextToNight = false;

        instance.isShowAVPChat = true;

        // The AVP time-travel complaint is set three days before winterStart, for example on day 9
        // when winterStart is 12.
        if (user.currentDay == user.LeadCha.chaData.winterStart - 3)
        {
            instance.user.complainManager.SetNewDayComplain(ComplainType.AVP_TimeTravel);
        }

        if (user.weatherEffect != string.Empty)
        {
            SceneEffectMangager.instance.StopWeatherEffect(user.weatherEffect);
        }

        // user.StartNewDay runs before PreStartNewDay's character pass and weather.
        user.StartNewDay();

        instance.PreStartNewDay();


        CameraController.instance.isShowDayEffect = true;
        // The home page stays locked from here until the day-effect callback finishes.
        isLockHomePage = true;
        // After 0.1 s, desks and temperature start the day and the state returns to Wait, then the
        // day effect plays. On the winterEnd day, success complaints replace the meeting.
        Timer.RunTimer(() =>
        {
            UIController.instance.Hide<NoteBookView>();

            CollisionModeManager.instance.mapManager.HideMap();
            temperature.StartNewDay();

            foreach (var desk in CollisionModeManager.instance.deskList)
            {
                desk.StartNewDay();
            }


            ChangeState(GameState.Wait);



            SceneEffectMangager.instance.Play30DayEffect(() =>
            {
                UIController.instance.Show<HomePageView>();

                GameAchievementManager.instance.CompleteAchivement($"PassedDay_{user.currentDay}");

                if (isLastDay())
                {
                    instance.user.complainManager.AttempComplain(user.chas, ComplainType.LastDay);
                    instance.user.complainManager.AttempAVPComplain(ComplainType.AVP_LastDay);
                }

                if (currentDay == user.LeadCha.chaData.winterEnd)
                {
                    instance.user.complainManager.AttempComplain(instance.user.chas, ComplainType.ShultSuccess);
                    instance.user.complainManager.AttempAVPComplain(ComplainType.AVP_ShultSuccess);
                }
                else
                {

                    meeting.StartMeeting();
                }

                user.complainManager.OnRunNewDayComplain();



                isLockHomePage = false;
            });
        }, 0.1f);
    }

    /// <summary>
    /// Order: the inventory decomposes the item whose id equals the desk id, the occupant is
    /// unlocked and taken off the desk, and the desk is removed from deskList and cleared. It needs
    /// an occupant, since currentCha is used without a null check.
    /// </summary>
    public void ResolveDesk(Desk desk)
    {
        inventory.DecomposeItemByItemId(desk.deskId);
        desk.currentCha.Unlock();
        desk.currentCha.CancelChooseDesk();
        CollisionModeManager.instance.deskList.Remove(desk);
        desk.Clear();
    }

    public void CreateDeskItem(Desk desk)
    {
        // Passes the desk with id 201, this desk's id and 1 to ConsumeByItemId.
        inventory.ConsumeByItemId(CollisionModeManager.instance.GetDeskById(201), desk.deskId, 1);
    }

    /// <summary>
    /// lastActiveJobHour becomes true as soon as one character has no desk or has a desk whose job
    /// will complete. It stays false only when every character sits at a desk that will not
    /// complete.
    /// </summary>
    void RefreshChangeEedTimeColor()
    {
        foreach (var cha in playChaList)
        {
            if (cha.chooseDesk == null || cha.chooseDesk.isWillComplete())
            {
                lastActiveJobHour = true;
                return;
            }
        }
        lastActiveJobHour = false;
    }

    public bool lastActiveJobHour;

    /// <summary>
    /// Adds a recruit to both chas and teams, and teams then blocks repeat recruit events in
    /// filterDayEvent. The join is logged to history and notes: under the exploration's name while
    /// exploring, otherwise as a home result. newChaId is stored so OnExploreOverShowWindows can
    /// focus the camera on the recruit.
    /// </summary>
    public void JoinCha(Character cha)
    {
        newChaId = cha.id;

        instance.user.AddHistoryEvent(cha.chaData.fullName + " " + Common.L(this, 1));

        user.chas.Add(cha);
        user.teams.Add(cha.id);

        UIController.instance.GetUI<HomePageView>().RefreshStateWidget();

        instance.user.complainManager.AttempComplain(cha, ComplainType.Join);

        if (exploreController.isExplore)
        {
            instance.user.noteManager.AddTaskRequestResult(exploreController.data.name, cha.chaData.fullName + " " + Common.L(this, 1));
        }
        else
        {
            instance.user.noteManager.AddHomeTaskRequestResult(cha.chaData.fullName + " " + Common.L(this, 1));
        }

        GameAchievementManager.instance.CompleteAchivement("JoinCha");
    }

    /// <summary>
    /// Splits the pipe list and compares numerically: "3|7" with 7 returns true. No key returns
    /// false, and a non-numeric piece throws.
    /// </summary>
    public bool IsCharacterComplete(int itemID)
    {
        if (SerializeData.instance.hasKey("CompleteCharacter"))
        {
            var completeChas = SerializeData.instance.GetValue("CompleteCharacter");

            var ids = completeChas.Split('|');

            foreach (var id in ids)
            {
                if (int.Parse(id) == itemID)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion


    #region timer

    /// <summary>
    /// Uses the same formulas as init: count equals the timer value and interval equals timer / 60.
    /// </summary>
    public void RefrshRepeat()
    {
        dayRepeat.repeatCount = dayActionTimer;
        dayRepeat.repeatInterval = dayActionTimer / 60f;
    }

    /// <summary>
    /// Nesting depth of Pause calls; the game counts as paused while it is above 0.
    /// </summary>
    int pause = 0;

    public bool isPause { get { return pause > 0; } }


    /// <summary>
    /// Counts nested pauses, but only in Run; in Wait the call is ignored. Each counted call pauses
    /// dayRepeat, timers and this hour's events again, and also the characters when hasCha is true.
    /// </summary>
    public void Pause(bool hasCha = false)
    {
        if (isRun)
        {
            pause++;
            Debug.LogWarning("GamePause :" + pause + " for\t" + DateTime.Now);
            dayRepeat.Pause();
            Timer.Pause(timerGameObj);

            foreach (var v in repeatEventList)
            {
                v.Pause();
            }

            if (hasCha)
            {
                foreach (var v in user.chas)
                {
                    v.actionController.PauseAction();
                }
            }


        }
    }
    /// <summary>
    /// Decrements while positive, and resumes timers, dayRepeat and events only when the count
    /// returns to 0: two Pauses and one Resume leave the game paused. Characters resume on every
    /// call with hasCha, whatever the count.
    /// </summary>
    public void Resume(bool hasCha = false)
    {
        if (isPause)
        {
            pause--;
            Debug.LogWarning("GameResume :" + pause + " for\t" + System.DateTime.Now);
            if (pause == 0)
            {


                Timer.Resume(timerGameObj);
                dayRepeat.Resume();
                {
                    foreach (var v in repeatEventList)
                    {


                        v.Resume();
                    }
                }
            }

            if (hasCha)
            {
                foreach (var v in user.chas)
                {



                    v.actionController.ResumeAction();
                }
            }
        }
    }
    #endregion



    /// <summary>
    /// Context-menu tool that counts the lines of every .cs file under a fixed folder, recursively,
    /// and logs the total.
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        var ptPath = @"D:/Unity Projects/Project-30day/Assets/GameScript";


        var path = new List<string>();


        GetAdr(ref path, ptPath);

        var count = 0;

        foreach (var v in path)
        {
            count += row(v);
        }

        Debug.Log(count);


    }

    /// <summary>
    /// Depth-first: each folder's files are added before its subfolders are visited.
    /// </summary>
    void GetAdr(ref List<string> result, string path)
    {

        var dir = new DirectoryInfo(path);

        var files = dir.GetFiles();

        foreach (var f in files)
        {
            if (f.FullName.EndsWith(".cs"))
            {
                result.Add(f.FullName);
            }


        }

        var dirs = dir.GetDirectories();

        foreach (var d in dirs)
        {
            GetAdr(ref result, d.ToString());
        }

    }

    /// <summary>
    /// Counts the pieces produced by splitting on '\n', so a file ending in a newline counts one
    /// extra line.
    /// </summary>
    int row(string path)
    {
        using (StreamReader reader = new StreamReader(path, Encoding.Default))
        {
            return reader.ReadToEnd().Split('\n').Length;
        }
    }


    #region helper
    /// <summary>
    /// Linear search over playChaList; returns null when no character has the id.
    /// </summary>
    public Character GetChaById(int id)
    {
        foreach (var v in playChaList)
        {
            if (id == v.id)
            {
                return v;
            }
        }

        return null;
    }


    /// <summary>
    /// EndDay completes the game when this day ends.
    /// </summary>
    public bool isLastDay()
    {
        return user.currentDay == 29;
    }

    public bool isFristDay()
    {
        return user.currentDay == 1;
    }

    /// <summary>
    /// True from hour 20 on, which keeps the start button off.
    /// </summary>
    public bool isLastHour()
    {
        return user.currentHour >= dayEndHour;
    }

    public bool isFristHour()
    {
        return user.currentHour == nightTime;
    }

    #endregion


    #region reset and clear
    /// <summary>
    /// Full teardown after a run ends. Timers stop, ticks reset and the selection is cancelled;
    /// characters, desks and events are cleared, along with weather, audio, UI and collectibles.
    /// The pause counter is zeroed without resuming anything, and the state returns to Wait.
    /// </summary>
    public void Clear()
    {
        isWildEvent = false;

        Timer.Stop(timerGameObj);

        dayRepeat.Reset();

        currentSecond = 0;

        CancelChooseCha();

        foreach (var v in user.chas)
        {
            v.Clear();
        }
        pause = 0;

        CollisionModeManager.instance.GameOverClearDesk();

        foreach (var v in repeatEventList)
        {
            v.evt.Clear();
        }

        SceneEffectMangager.instance.StopWeatherEffect(user.weatherEffect);

        AudioManager.instance.Clear();


        MainUI.instance.signWidget.gameObject.SetActive(false);

        MainUI.instance.escapeBtn.gameObject.SetActive(false);

        MainUI.instance.ForceHideScreenEffect();

        UIController.instance.Clear();

        CollectItemManager.instance.Clear();

        AnimalManager.instance.Clear();


        ChangeState(GameState.Wait);
    }

    /// <summary>
    /// A lighter reset. It sets the state directly, bypassing ChangeState, so it turns the start
    /// button on itself and resets the home page.
    /// </summary>
    public void ResetGameManager()
    {
        state = GameState.Wait;

        dayRepeat.Reset();
        currentSecond = 0;

        hasDid = false;


        UIController.instance.GetUI<HomePageView>().SetStartBtn(true);
        UIController.instance.GetUI<HomePageView>().ResetHomePage();
    }


    #endregion


    #region GameOver
    /// <summary>
    /// Posts a failure report with the platform (android, ios or unknown), a timestamp and the day
    /// of death. A death on day 1 also wipes all save data before Clear.
    /// </summary>
    public void GameOver()
    {
        var request = HTTPRequest.Create();
        request.url = "http://api.game.example/api/gameFail";
        request.wwwForm = new WWWForm();
        request.wwwForm.AddField("platform", Application.platform == RuntimePlatform.Android ? "android" : Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "unknown");
        request.wwwForm.AddField("timestamp", DateTimeUtility.unifiedTimestamp);
        request.wwwForm.AddField("deathDay", currentDay);
        request.SendRequest();

        if (currentDay == 1)
        {
            SerializeData.instance.Clear();
        }

        Clear();
    }

    /// <summary>
    /// Forces the reward on every desk that is waiting to be collected.
    /// </summary>
    public void CreateDeskReward()
    {
        foreach (var desk in CollisionModeManager.instance.deskList)
        {
            if (desk.isWaitGain)
            {
                desk.ForceCreateDeskReward();
            }
        }
    }
    #endregion

    #region
    public void StartBgm()
    {



    }

    #endregion


    /// <summary>
    /// Set by JoinCha and consumed once by OnExploreOverShowWindows.
    /// </summary>
    public int newChaId;

    /// <summary>
    /// Reset to false by Clear.
    /// </summary>
    public bool isWildEvent = false;

    public bool isExperienceBattleEvent;

    /// <summary>
    /// Moves the camera to the newest recruit once, then zeroes newChaId; with newChaId at 0
    /// nothing happens.
    /// </summary>
    public void OnExploreOverShowWindows()
    {
        if (newChaId != 0)
        {


            CameraController.instance.LookPos(GetChaById(newChaId).fairyActionController.gameObject.transform.position);

            newChaId = 0;
        }
    }

    /// <summary>
    /// If everyone is busy, the next hour starts through StartGame. Otherwise, after 0.1 s, the
    /// camera moves to a new recruit if there is one.
    /// </summary>
    public void ExploreRunGame()
    {
        if (isAllChaWorking())
        {
            StartGame();
        }
        else
        {
            Timer.RunTimer(() =>
            {
                OnExploreOverShowWindows();
            }, 0.1f);
        }
    }

}
