/*
 * Runs one placeable desk in a Unity scene as a small state machine (Create, Build, Ripe,
 * WaitGain, Resolve, Idle). Its progress is the integer schedule, which EndDayAction and
 * StartNewDay advance and which is checked against the demand or wait times of deskData or of the
 * target item createAim. A click passes through ExcuteHandle, canExcuteDesk and ExcuteDesk to open
 * a view. Assigning a character and calling StartActionForCha moves an idle desk into Build, and
 * _EndDayAction carries it on through StartJob, OnJobComplete and CreateDeskReward back to Idle.
 * The state setter zeroes schedule and drives the progress widget, so each stage counts from 0.
 * InitDesk builds the ruins, effects, progress widget and ripe-item controller once, and
 * SerializValue and DeSerializValue save and restore the progress fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Per-desk component; the per-id behaviour below comes from the static id lists and from literal
/// desk ids checked inside the methods.
/// </summary>
public class Desk : BaseDesk, ISerializeData
{
    /// <summary>
    /// Desk ids read by isRecess; these desks apply consumables in CreateDeskReward instead of
    /// creating inventory items.
    /// </summary>
    public static List<int> recessDesk = new List<int> { 211, 212, 213 };
    public static List<int> autoJobDesk = new List<int> { 202 };
    /// <summary>
    /// Desk ids read by isCollectDesk; at StartJob they add the working character's
    /// CollectDeskReward bonus to the reward count.
    /// </summary>
    public static List<int> collectDesk = new List<int> { 214, 202, 209, 208};
    /// <summary>
    /// Desk ids for which isSerializeDesk is false.
    /// </summary>
    public static List<int> notSerializeDesk = new List<int> { 214,213,506,507,501,508 };

    public int globalId;
    [HideInInspector]
    public bool isWatingDel;
    public int deskId;
    public string deskName;
    public Character currentCha;
    public bool isShowInventory;
    public bool isShabby;
    /// <summary>
    /// Backing field; assign through state so that schedule, continuousWork and the progress bar
    /// are reset along with it.
    /// </summary>
    private DeskState _state = DeskState.Idle;
    public Transform[] movePoints = new Transform[0];
    public BaseActionController.ActionType actionType;
    public bool isActionLoop;
    public OutlineController outlineController;
    [HideInInspector]
    public Ruins ruins;
    [HideInInspector]
    public EffectsController effect;
    [HideInInspector]
    public ProgressWidget progressWidget;
    [HideInInspector]
    public EffectsController selectPlaceEffect;
    [HideInInspector]
    public DeskRipeItemController ripeController;

    private BaseActionController _actionControoler;
    public AudioSource AS_workAudio;
    /// <summary>
    /// Loop sound per desk id, played by StartDayAction; a desk whose id is missing here plays no
    /// working loop.
    /// </summary>
    public Dictionary<int, SoundID> workingAudioName = new Dictionary<int, SoundID> { { 202, SoundID.WORKING_202 }, { 203, SoundID.WORKING_203 }, { 204, SoundID.WORKING_204 }, { 205, SoundID.WORKING_205 }, { 209, SoundID.WORKING_209 }, { 210, SoundID.WORKING_210 } };
    /// <summary>
    /// Suffix appended to deskName by showName while the desk is shabby.
    /// </summary>
    private string shabbyName = "的残骸";
    /// <summary>
    /// Collect bonus captured in StartJob and consumed, then zeroed, in CreateDeskReward.
    /// </summary>
    private int nearAddCount;

    [HideInInspector]
    private int _continuousWork = 1;
    public MapPoint mapPoint;
    [HideInInspector]
    public bool isPending;

    private Item _deskData;
    private string _needEquipmentName = "-";
    private int _createAim;
    private bool isInit;
    public int schedule;
    public int equReward;

    public enum DeskState
    {
        Create,
        Build,
        Ripe,
        Idle,
        Resolve,
        WaitGain,
    }

    /// <summary>
    /// Lazily fetched action controller on the same GameObject; it stays null if the desk has none,
    /// so callers check it.
    /// </summary>
    private BaseActionController actionControoler
    {
        get
        {
            if (_actionControoler == null)
            {
                _actionControoler = GetComponent<BaseActionController>();
            }
            return _actionControoler;
        }
    }

    public int continuousWork
    {
        get
        {
            return _continuousWork;
        }
        set
        {
            _continuousWork = value;
        }
    }

    public int recessTime
    {
        get {  return 1; }
    }

    public string showName {
        get
        {
            if (isShabby)
            {
                return deskName + shabbyName;
            }
            return deskName;
        }
    }

    /// <summary>
    /// Every assignment, including a repeat of the same state, sets schedule to 0. Idle also resets
    /// continuousWork to 1, and the progress bar is shown in every state except Idle and WaitGain.
    /// </summary>
    public DeskState state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            schedule = 0;
            if (isIdleState)
            {
                continuousWork = 1;
            }
            if (progressWidget != null)
            {
                if (!isIdleState && !isWaitGain)
                {
                    progressWidget.Show();
                }
                else
                {
                    progressWidget.HideProgressBar();
                }
            }
        }
    }

    /// <summary>
    /// Static data for this desk type, looked up by deskId on first use and cached; a later change
    /// of deskId is not picked up.
    /// </summary>
    public Item deskData {
        get
        {
            if (_deskData == null)
            {
                _deskData = GameDataManager.instance.objsDic[deskId];
            }
            return _deskData;
        }
   }

    /// <summary>
    /// Item the desk is producing, read fresh from objsDic each time; null when createAim is 0.
    /// </summary>
    public Item deskAimItem {
        get
        {
            if (createAim == 0)
            {
                return null;
            }
            return GameDataManager.instance.objsDic[createAim];
        }
    }

    /// <summary>
    /// Item whose times define the current job: the desk's own data while repairing, pending,
    /// resolving, being built or for recess desks, otherwise the target item.
    /// </summary>
    public Item planItem {
        get
        {
            if (isShabby || isPending || isResolveState || isCreateState || isRecess)
            {
                return deskData;
            }
            return deskAimItem;
        }
    }
    
    /// <summary>
    /// True when a repair, construction, build or dismantle has made some progress (schedule above
    /// 0).
    /// </summary>
    public bool isSemiDesk {
        get
        {
            if (isShabby || isCreateState || isBuildState || isResolveState)
            {
                return schedule > 0;
            }
            return false;
        }
    }

    public Equipment.EquipmentType needEquType {
        get
        {
            return GameDataManager.instance.equipmentDic[((DeskActionItem)deskData).equipmentId].equType;
        }
    }

    public int needEquId
    {
        get
        {
            return ((DeskActionItem)deskData).equipmentId;
        }
    }

    /// <summary>
    /// Cached with "-" as the not-yet-computed marker; becomes an empty string when the desk data
    /// has equipment id 0.
    /// </summary>
    public string needEquipmentName {
        get
        {
            if (_needEquipmentName == "-")
            {
                if (((DeskActionItem)deskData).equipmentId != 0)
                {
                    _needEquipmentName = GameDataManager.instance.equipmentDic[((DeskActionItem)deskData).equipmentId].name;
                }
                else
                {
                    _needEquipmentName = string.Empty;
                }
            }
            return _needEquipmentName;
        }
    }
    
    /// <summary>
    /// Tells whether equipment id suits this desk. Desk 214 accepts 406 or 427 whatever its
    /// configured id, as long as that id is non-zero; a desk with equipment id 0 needs none and
    /// returns false.
    /// </summary>
    public bool isNeedEqu(int id) {
        if (((DeskActionItem)deskData).equipmentId != 0)
        {
            if (deskId == 214)
            {
                return id == 406 || id == 427;
            }
            return ((DeskActionItem)deskData).equipmentId == id;
        }
        return false;
    }

    /// <summary>
    /// Checks the desk's assigned character (currentCha), and returns true when no equipment is
    /// required; currentCha must be set whenever equipment is required.
    /// </summary>
    public bool HasEquipment() {
        if (((DeskActionItem)deskData).equipmentId != 0)
        {
            if (deskId == 214)
            {
                return currentCha.HasEquipment(406) || currentCha.HasEquipment(427);
            }
            return currentCha.HasEquipment(((DeskActionItem)deskData).equipmentId);
        }
        return true;
    }

    /// <summary>
    /// Same rule as HasEquipment, but checks the globally chosen character instead of the assigned
    /// one.
    /// </summary>
    public bool hasEquipment {
        get
        {

            if (((DeskActionItem)deskData).equipmentId != 0)
            {
                if (deskId == 214)
                {
                    return GameManager.instance.chooseCha.HasEquipment(406) || GameManager.instance.chooseCha.HasEquipment(427);
                }
                return GameManager.instance.chooseCha.HasEquipment(((DeskActionItem)deskData).equipmentId);
            }
            return true;
        }
    }

    public bool isAtFrist {
        get
        {
            return schedule == 0;
        }
    }

    public bool isCollectDesk {
        get
        {
            return collectDesk.Contains(deskId);
        }
    }

    public bool isToolDesk
    {
        get
        {
            return deskId == 201;
        }
    }

    public bool isCabinetDesk
    {
        get
        {
            return deskId == 203;
        }
    }

    /// <summary>
    /// Returns the desk to an idle, unassigned state; ripeController and progressWidget must
    /// already exist, so call it only after InitDesk.
    /// </summary>
    public virtual void ResetDesk()
    {
        ripeController.HideRipeItemWidget();
        progressWidget.HideProgressBar();
        // The setter already zeroes schedule and continuousWork here; the explicit resets below
        // repeat that.
        state = DeskState.Idle;
        schedule = 0;
        isWatingDel = false;
        currentCha = null;
        continuousWork = 1;
    }

    [HideInInspector]
    public int createAim
    {
        get
        {
            return _createAim;
        }
        set
        {
            _createAim = value;
        }
    }

    /// <summary>
    /// Only flags the desk as shabby; a later click then goes down the repair path in canExcuteDesk
    /// and CancelChooseCha.
    /// </summary>
    public virtual void OnWreck()
    { 
        isShabby = true;
    }

    public void SetDeskInfo(int id, string name)
    {
        deskId = id;
        deskName = name;
    }

    protected override void OnStart()
    {
        base.OnStart();
        InitDesk();
    }

    /// <summary>
    /// Puts desks 201, 202 and 209 back into the shabby state and, if the desk was already set up,
    /// shows and clears its ruins and reruns InitDesk.
    /// </summary>
    public void ResetBaseDesk()
    {
        if (deskId == 201 || deskId == 202 || deskId == 209)
        {
            isShabby = true;
            if (deskId == 209)
            {
                effect.Stop();
            }
        }
        if (isInit)
        {
            if (ruins != null)
            {
                ruins.ShowRuins();
                ruins.Clear();
            }
            // Cleared so that InitDesk passes its guard and rebuilds the widgets and the shabby
            // outline state.
            isInit = false;
            InitDesk();
        }
    }

    /// <summary>
    /// One-time setup guarded by isInit; the order places ruins and effects before the widgets,
    /// with InitShabby last so it sees the final isShabby value.
    /// </summary>
    public void InitDesk()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        SetDeskMode();
        CreatEffect();
        initProgress();
        initRipeWidgetController();
        InitShabby();
    }

    /// <summary>
    /// Hides the outline renderers of a shabby desk; desk 209 keeps its outline.
    /// </summary>
    public void InitShabby()
    {
        if (isShabby && deskId != 209)
        {
            foreach (MeshRenderer render in outlineController.outlineRenderer)
            {
                render.enabled = false;
            }
        }
    }

    /// <summary>
    /// Adds the ripe-item controller once and gives it CreateDeskReward as the callback, so the
    /// ripe widget can collect the reward.
    /// </summary>
    public void initRipeWidgetController()
    {
        if (ripeController == null)
        {
            ripeController = this.gameObject.AddComponent<DeskRipeItemController>();
            ripeController.SetDesk(this, CreateDeskReward);
        }
    }

    /// <summary>
    /// Loads the progress widget under the main UI's progress parent once and starts it hidden; the
    /// state setter shows it later.
    /// </summary>
    public void initProgress()
    {
        if (progressWidget == null)
        {
            progressWidget = ResourcesManager.LoadGameWidget<ProgressWidget>(MainUI.instance.progressParent);
            progressWidget.SetDesk(this);
            progressWidget.HideProgressBar();
        }
    }

    /// <summary>
    /// Attaches the ruins visuals once: a small, medium or special ruin prefab chosen by desk id,
    /// plus the ruin and construction effects. Ids outside these lists get no ruins, and ruins
    /// stays null.
    /// </summary>
    public void InitRuines(int type)
    {
        if (ruins != null)
        {
            return;
        }

        GameObject ruinprefab = null;
        if (deskId == 204 || deskId == 207 || deskId == 208 || deskId == 210 || deskId == 206)
        {
            ruinprefab = ResourcesManager.LoadGameObject("Prefab/Scene/Ruin_s");
        }
        else if (deskId == 203 || deskId == 205 || deskId == 211 || deskId == 212 || deskId == 201)
        {
            ruinprefab = ResourcesManager.LoadGameObject("Prefab/Scene/Ruin_m");
        }
        else if (deskId == 202)
        {
            ruinprefab = ResourcesManager.LoadGameObject("Prefab/Scene/SO_215");
        }

        if (ruinprefab != null)
        {
            ruinprefab.transform.parent = transform;
            ruinprefab.transform.localScale = Vector3.one;
            ruinprefab.transform.localPosition = Vector3.zero;
            ruinprefab.SetActive(false);
            GameObject ruinEffect = ResourcesManager.LoadGameObject("Prefab/Effect/RuinsEffect");
            ruinEffect.transform.parent = transform;
            ruinEffect.transform.localScale = Vector3.one;
            ruinEffect.transform.localPosition = Vector3.zero;
            EffectsController ruineffectController = ruinEffect.GetComponent<EffectsController>();
            GameObject ruinJZEffect = ResourcesManager.LoadGameObject("Prefab/Effect/RuinsJZEffect");
            ruinJZEffect.transform.parent = transform;
            ruinJZEffect.transform.localScale = Vector3.one;
            ruinJZEffect.transform.localPosition = Vector3.zero;
            EffectsController ruinJZEffectController = ruinJZEffect.GetComponent<EffectsController>();
            EffectsController removeEffectController = null;
            // Type 1 comes from StartDayAction when dismantling starts and also adds the dismantle
            // effect; with an existing ruins component the early return above skips this.
            if (type == 1)
            {
                GameObject removeEffect = ResourcesManager.LoadGameObject("Prefab/Effect/DismantleEffect");
                removeEffect.transform.parent = transform;
                removeEffect.transform.localScale = Vector3.one;
                removeEffect.transform.localPosition = Vector3.zero;
                removeEffectController = removeEffect.GetComponent<EffectsController>();
            }
            // Desk 202 uses its own offset for the ruin effect.
            if (deskId == 202)
            {
                ruinEffect.transform.localPosition = new Vector3(1.1f,0.46f,-0.67f);
            }
            ruins = gameObject.AddComponent<Ruins>();
            ruins.outlineRenderer = transform.GetComponent<OutlineController>().outlineRenderer;
            ruins.RuinsObj = ruinprefab;
            ruins.RuinsEffectCon = ruineffectController;
            ruins.RuinsJZEffectCon = ruinJZEffectController;
            ruins.DismatleEffectCon = removeEffectController;
            // Desks 201 and 202 show their ruins as soon as they are created.
            if (deskId == 202 || deskId == 201)
            {
                ruins.ShowRuins();
            }
        }
    }

    /// <summary>
    /// Loads the desk-specific effect, named from the desk id, and the placement effect, parents
    /// each to the desk and leaves it stopped.
    /// </summary>
    void InitOhterEffect() {
        GameObject effectprefab = null;
        if (effect == null)
        {
            effectprefab = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/{0}Effect", deskId.ToString()));
        }
        if (effectprefab != null)
        {
            effect = effectprefab.GetComponent<EffectsController>();
            effect.transform.parent = transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;
            effect.Stop();
        }
        if (selectPlaceEffect == null)
        {
            effectprefab = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/Jianzaoluodi", deskId.ToString()));
        }
        if (effectprefab != null)
        {
            selectPlaceEffect = effectprefab.GetComponent<EffectsController>();
            selectPlaceEffect.transform.parent = transform;
            selectPlaceEffect.transform.localScale = Vector3.one;
            selectPlaceEffect.transform.localPosition = Vector3.zero;
            selectPlaceEffect.Stop();
        }
    }

    protected void CreatEffect(int type = 0)
    {
        InitRuines(type);
        InitOhterEffect();
    }

    /// <summary>
    /// Ignores clicks on indoor desks while the camera distance is under 20. A click on this desk's
    /// own object while it is in WaitGain collects the reward; any other click tries to start the
    /// desk.
    /// </summary>
    protected override void ExcuteHandle(object obj)
    {
        if (CameraController.instance.currentDistance < 20 && !BaseDesk.outdoorDesk.Contains(deskId))
        {
            return;
        }
        if (obj is GameObject && (GameObject)obj == gameObject && isWaitGain)
        {
            CreateDeskReward();
            return;
        }
        ExcuteDesk();
    }

    /// <summary>
    /// Undoes a pending assignment by state: refunds a repair, drops a dismantle back to Idle,
    /// refunds and destroys a desk still being built, or refunds continuousWork units of a target
    /// not yet produced.
    /// </summary>
    public void CancelChooseCha() {
        if (isShabby)
        {
            GameManager.instance.inventory.RefundItemByItemId(this, deskId, 1);
        }
        else if (isResolveState)
        {
            state = DeskState.Idle;
        }
        else if (isCreateState)
        {
            GameManager.instance.inventory.RefundDeskCreate(deskId, currentCha);
            CollisionModeManager.instance.RemoveDesk(this);
            Clear();
        }
        else if (createAim != 0 && !isWaitGain && !isRipeState)
        {
            GameManager.instance.inventory.RefundItemByItemId(this, createAim, continuousWork);
        }
        currentCha = null;
        // A desk in WaitGain keeps continuousWork because CreateDeskReward multiplies the reward
        // by it.
        if (!isWaitGain)
        {
            continuousWork = 1;
        }
    }

    /// <summary>
    /// A desk under construction cannot take a new character through this method.
    /// </summary>
    public void Choose(Character cha) {
        if (isCreateState)
        {
            return;
        }
        currentCha = cha;
    }

    /// <summary>
    /// Runs each gate in order and stops at the first failure, showing a hint or dialog for most of
    /// them. Only an idle desk can start; during run mode only desks of type 5 can start; a shabby
    /// desk needs a chosen character.
    /// </summary>
    bool canExcuteDesk() {
        if (!isIdleState)
        {
            // Remaining time is shown only when positive, so a busy desk with nothing left reports
            // nothing.
            int time = RemainingTime();
            if (time > 0)
            {
                HintWidget.ShowHintWidget(string.Format(Common.L("HintWidget_1"), time), 3f);
            }
            return false;
        }
        if (GameManager.instance.isRun && !isRuningDesk())
        {
            return false;
        }
        if (GameManager.instance.chooseCha == null && isShabby)
        {
            HintWidget.ShowHintWidget(7014, 3.0f);
            return false;
        }

        if (isWaitingDesk() && currentCha == null && GameManager.instance.chooseCha == null)
        {
            HintWidget.ShowHintWidget(((DeskActionItem)deskData).hintId, 3.0f);
            return false;
        }
        if (!isShabby && !isReady()) {
            return false;
        }
        if (deskId == 501)
        {
            HintWidget.ShowHintWidget(7018, 3.0f);
            return false;
        }
        // Desk 206 needs at least one compose item that is in the inventory with count 1 or more
        // and not yet learned; if there is none, a dialog is shown and the desk does not start.
        if (deskId == 206)
        {
            List<int> list = new List<int>();
            list.AddRange(GameDataManager.instance.deskDataDic[deskId].composeList.Where(id => GameManager.instance.inventory.hasItem(id, 1) && !GameManager.instance.user.learnDesignsItemId.Contains(id)));
            if (list.Count == 0)
            {
                UIController.instance.Show<PublicDialogView>(new object[] {new Dictionary<string, object>
                {
                    { "message", Common.GetChat(7020) },
                    { "onConfirmLabel", Common.L("UI_Sure") },
                    { "onConfirm", new System.Action(()=>
                    {
                        AudioManager.PlaySFX(SoundID.UI_close);
                    })}
                }
            });
                return false;
            }
        }
        // Desk 213 needs a non-empty compose list for the user.
        if (deskId == 213)
        {
            if (GameManager.instance.user.DeskComposeList(GameDataManager.instance.deskDataDic[deskId]).Count == 0)
            {
                UIController.instance.Show<PublicDialogView>(new object[] {new Dictionary<string, object>
                {
                    { "message", Common.GetChat(7019) },
                    { "onConfirmLabel", Common.L("UI_Sure") },
                    { "onConfirm", new System.Action(()=>
                    {
                        AudioManager.PlaySFX(SoundID.UI_close);
                    })}
                }
                   });
                return false;
            }
        }
        return true;
    }

    public virtual void PlayExcuteAction() { }
    public virtual void PlayCancelAction() { }

    /// <summary>
    /// Final checks after canExcuteDesk: the chosen character must not already be on this desk,
    /// must be allowed by isCanChoose and, for ordinary work, must pass CheckMood(0). Then opens
    /// the feed view for inventory desks or the create view for the others.
    /// </summary>
    private void ExcuteDesk()
    {
        if (!canExcuteDesk()) {
            return;
        }
        if (GameManager.instance.chooseCha != null && GameManager.instance.chooseCha.chooseDesk == this) {
            HintWidget.ShowHintWidget(Common.L("HintWidget_2"), 3f);
            return;
        }
        if (!isCanChoose(GameManager.instance.chooseCha)) {
            if (GameManager.instance.chooseCha != null && currentCha != null && currentCha != GameManager.instance.chooseCha)
            {
                HintWidget.ShowHintWidget(Common.L("HintWidget_2"), 3f);
            }
            return;
        }
        if (GameManager.instance.chooseCha != null && !isRecess && !isShowInventory && !GameManager.instance.chooseCha.CheckMood(0))
        {
            return;
        }
        if (isShowInventory)
        {
            UIController.instance.GetUI<HomePageView>().EnterFeed(this);
        }
        else
        {
            UIController.instance.Show<DeskCreateView>(new object[] { this });
        }
    }

    public void StartCreateDesk()
    {
        state = DeskState.Create;
    }

    /// <summary>
    /// One progress tick: pauses effects, advances schedule for any non-idle desk and then lets
    /// _EndDayAction decide whether the stage is complete. An idle working desk stops its
    /// animation, and on the last hour a desk in WaitGain collects its reward.
    /// </summary>
    public void EndDayAction()
    {
        if (ruins != null)
        {
            ruins.PauseEffect();
        }
        if (effect != null)
        {
            effect.Pause();
        }
        if (!isIdleState)
        {
            schedule++;
        }
        _EndDayAction();
        if (!isShowInventory && !isShabby &&  isIdleState && actionControoler != null)
        {
            actionControoler.StopAction();
        }
        if (GameManager.instance.isLastHour() && isWaitGain)
        {
            CreateDeskReward();
        }
    }

    /// <summary>
    /// Hands a desk flagged by MakeResolveDesk to the game manager for removal and tells the caller
    /// whether it did.
    /// </summary>
    public bool CheckResolve() {
        if (isWatingDel) {
            GameManager.instance.ResolveDesk(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Releases a desk whose assigned character has died; a desk still under construction is
    /// removed from the collision manager and destroyed instead of going back to Idle.
    /// </summary>
    public void CheckChaAlive() {
        if (currentCha != null && !currentCha.isAlive) {
            if (isCreateState)
            {
                ruins.RemoveSelf();
                CollisionModeManager.instance.deskList.Remove(this);
                Clear();
            }
            else {
                state = DeskState.Idle;
            }
            currentCha = null;
            schedule = 0;
            progressWidget.HideProgressBar();
        }
    }

    /// <summary>
    /// Starts the visuals and audio for a tick. While dismantling, schedule 0 adds the dismantle
    /// effect, and schedule equal to demandTime/4 shows the ruins after a delay of 5 on the timer;
    /// for example, demandTime 8 switches at schedule 2.
    /// </summary>
    public virtual void StartDayAction()
    {
        if (isResolveState)
        {
            if (schedule == 0)
            {
                CreatEffect(1);
                if (ruins != null)
                {
                    ruins.PlayEffect();
                }
            }
            else if (schedule == deskData.demandTime / 4)
            {
                if (ruins != null)
                {
                    ruins.PlayEffect();
                }
                Timer.RunTimer(() =>
                {
                    if (ruins != null)
                    {
                        ruins.ShowRuins();
                        ruins.PlayJZEffect(1);
                    }
                }, 5);
            }
            else if (ruins != null)
            {
                ruins.PlayEffect();
            }
        }
        else if (!isShowInventory && !isShabby && currentCha != null)
        {
            if (actionControoler != null)
            {
                actionControoler.StartAction(BaseActionController.ActionType.desk_a, true);
            }
            // The working loop starts only for desks with a mapped sound, not during construction
            // and not when already playing; it needs run mode or no idle characters.
            if (workingAudioName.ContainsKey(deskId) && _state != DeskState.Create && AS_workAudio == null)
            {
                if (GameManager.instance.isRun || !hasFreeCharacter())
                {
                    AS_workAudio = AudioManager.LoopEnv(workingAudioName[deskId]);
                }
            }
        }
        if (!isShabby && isBuildState && effect != null)
        {
            effect.Play();
        }

        // The construction sound plays only on the first tick of building or repairing.
        if (schedule == 0)
        {
            if (isCreateState || (isShabby && currentCha != null))
            {
                AS_workAudio = AudioManager.PlayENV(SoundID.House_build_on_process);
            }
        }
    }

    /// <summary>
    /// Called before a character's job ends. A dismantle about to finish hides the ruins with the
    /// dismantle effect; otherwise a job about to finish, or any recess job, notifies the
    /// character's action controller.
    /// </summary>
    public void OnWillEndChaJob()
    {
        if (isResolveState && isWillComplete())
        {
            if (ruins != null)
            {
                ruins.RemoveRuinsEffect();
                ruins.PlayDisEffect(0.3f);
                ruins.HideRuinsAndModel();
            }
        }
        else if (!isIdleState && !isRipeState && !isWaitGain)
        {
            if (isWillComplete() || isRecess)
            {
                currentCha.actionController.OnWillEndChaJob();
            }
        }
    }

    /// <summary>
    /// True when the next schedule increment will reach the stage target; for example, a build of
    /// demandTime 3 with continuousWork 2 reports true at schedule 5.
    /// </summary>
    public bool isWillComplete() {
        if (isShabby || isCreateState)
        {
            return schedule + 1 >= deskData.demandTime;
        }
        else if (isBuildState)
        {
            return schedule + 1 >= deskAimItem.demandTime * continuousWork;
        }
        else if (isResolveState)
        {
            return schedule + 1 >= ResolveTime;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Total length of the current stage in schedule units; recess lasts continuousWork units and
    /// any remaining stage lasts planItem.demandTime times continuousWork.
    /// </summary>
    public int JobTime()
    {
        if (isCreateState || isShabby)
        {
            return deskData.demandTime;
        }
        else if (isResolveState)
        {
            return ResolveTime;
        }
        else if (isRipeState)
        {
            return planItem.waitTime;
        }
        else if (isRecess)
        {
            return continuousWork;
        }
        else
        {
            return planItem.demandTime * continuousWork;
        }
    }
    /// <summary>
    /// Stage target minus schedule, or 0 when idle or when a build has no target item; for example,
    /// demandTime 3, continuousWork 2 and schedule 4 give 2.
    /// </summary>
    public int RemainingTime()
    {
        if (!isIdleState)
        {
            if (isShabby || isCreateState)
            {
                return deskData.demandTime - schedule;
            }
            else if (isBuildState)
            {
                if (deskAimItem != null)
                    return deskAimItem.demandTime * continuousWork - schedule;
            }
            else if (isRipeState)
            {
                return deskAimItem.waitTime - schedule;
            }
            else if (isResolveState)
            {
                return ResolveTime - schedule;
            }
        }
        return 0;
    }

    /// <summary>
    /// Checks completion after schedule has been advanced: repair, construction, build, ripening
    /// and dismantle each finish once schedule reaches their target. On the last hour a desk left
    /// in WaitGain is collected. The working sound stops when the desk is idle, waiting to be
    /// collected, or in wait mode with a free character.
    /// </summary>
    public void _EndDayAction()
    {
        isPending = false;
        if (!isShabby)
        {
            DeskActionEnd();
        }
        if (!isIdleState)
        {
            if (isShabby)
            {
                if (schedule >= deskData.demandTime)
                {
                    OnRepairDesk();
                    AudioManager.PlayENV(SoundID.House_build_finish);
                }
            }
            else if (isCreateState)
            {
                if (schedule >= deskData.demandTime)
                {
                    OnCreateDesk();
                    AudioManager.PlayENV(SoundID.House_build_finish);
                }
            }
            else if (isBuildState)
            {
                if (deskAimItem != null && schedule >= deskAimItem.demandTime * continuousWork)
                {
                    StartJob();
                }
            }
            else if (isRipeState)
            {
                if (schedule >= deskAimItem.waitTime)
                {
                    OnJobComplete();
                }
            }
            else if (isResolveState)
            {
                if (ruins != null)
                {
                    ruins.PauseEffect();
                }
                if (schedule >= ResolveTime)
                {
                    OnResolveComplete();
                }
            }
            if (GameManager.instance.isLastHour())
            {
                ForceCreateDeskReward();
                progressWidget.HideProgressBar();
            }
        }

        if (AS_workAudio != null)
        {
            if (state == DeskState.WaitGain || state == DeskState.Idle || (GameManager.instance.isWait && hasFreeCharacter()))
            {
                // Desk 214 and desks that still have a character stop the environment channel at
                // once; the others fade out their own loop.
                if (deskId == 214 || currentCha != null)
                {
                    AudioManager.instance.GetChannel(AudioManager.ChannelID.ENV).Stop();
                }
                else
                {
                    AudioManager.instance.GetChannel(AudioManager.ChannelID.ENV).FadeStop(AS_workAudio);
                }
                AS_workAudio = null;
            }
        }
    }

    /// <summary>
    /// True if any of the user's characters has no job.
    /// </summary>
    private bool hasFreeCharacter()
    {
        bool found = false;
        foreach (Character c in GameManager.instance.user.chas)
        {
            if (!c.hasJob)
            {
                found = true;
                break;
            }
        }
        return found;
    }

    public void ForceCreateDeskReward() {
        if (isWaitGain) {
            CreateDeskReward();
        }
    }

    /// <summary>
    /// Recess ends once schedule reaches continuousWork.
    /// </summary>
    public bool recessComplete()
    {
        return schedule >= continuousWork;
    }

    /// <summary>
    /// Half the desk's demand time, rounded up by integer division: demandTime 5 gives 3 and
    /// demandTime 4 gives 2.
    /// </summary>
    public int ResolveTime
    {
        get
        {
            return (deskData.demandTime + 1) / 2;
        }
    }

    /// <summary>
    /// Catches up 8 ticks at once by calling _EndDayAction after each increment; this skips the
    /// effect pausing and the animation stop done in EndDayAction.
    /// </summary>
    public virtual void StartNewDay()
    {
        if (!isIdleState)
        {
            for (int i = 0; i < 8; i++)
            {
                schedule++;
                _EndDayAction();
            }
        }
    }

    protected virtual void DeskActionEnd() { }
    protected virtual void OnResolveComplete()
    {
        MakeResolveDesk();
    }
    /// <summary>
    /// Desk 214 adds one extra item per repeat when the character has equipment 427. If the explore
    /// controller reports isWillMoveComplete the reward is given at once; otherwise the desk waits
    /// in WaitGain, showing the ripe widget unless it is a recess desk.
    /// </summary>
    protected virtual void OnJobComplete()
    {
        if (deskId == 214)
        {
            if (currentCha.HasEquipment(427))
            {
                equReward = continuousWork;
            }
        }
        if (GameManager.instance.exploreController.isWillMoveComplete)
        {
            CreateDeskReward();
        }
        else
        {
            state = DeskState.WaitGain;
            if (!isRecess)
            {
                ripeController.Show();
            }
        }
        if (effect != null)
        {
            effect.Stop();
        }
    }

    /// <summary>
    /// Completes a repair: the desk is no longer shabby, goes Idle, frees its character and
    /// completes the achievement for its desk id.
    /// </summary>
    protected virtual void OnRepairDesk()
    {
        isShabby = false;
        ShowCompleteEffect();
        state = DeskState.Idle;
        currentCha.Unlock();
        currentCha.CancelChooseDesk();
        GameAchievementManager.instance.CompleteAchivement("RepairDesk_" + deskId);
    }

    /// <summary>
    /// createAim is cleared first so that no target item is tied to a desk being dismantled.
    /// </summary>
    public void OnResolveDesk() {
        createAim = 0;
        state = DeskState.Resolve;
    }

    void OnCreateDesk() {
        state = DeskState.Idle;
        currentCha.Unlock();
        currentCha.CancelChooseDesk();
        ShowCompleteEffect();
        GameManager.instance.user.complainManager.OnBuildDesk(deskId);
    }

    /// <summary>
    /// Plays the completion effect and hides the ruins after 0.3. Desks 201, 202 and 209 keep their
    /// ruins component for ResetBaseDesk; for any other desk it is removed and destroyed after 1.
    /// </summary>
    void ShowCompleteEffect() {
        if (deskId == 209 || ruins == null)
        {
            return;
        }
        if (deskId == 202)
        {
            ruins.PlayJZEffect(2);
        }
        else
        {
            ruins.PlayJZEffect(1);
        }
        Timer.RunTimer(()=>
        {
            ruins.HideRuins();
        }, 0.3f);
        if (deskId == 201 || deskId == 202 || deskId == 209)
        {
            ruins.StopJZEffect();
            ruins.StopEffect();
            return;
        }
        ruins.RemoveRuinsEffect();
        Timer.RunTimer(() =>
        {
            ruins.RemoveSelf();
            GameObject.Destroy(ruins);
            ruins = null;
            }, 1f);
    }

    /// <summary>
    /// Starts a build only from Idle, so a second call during a job does nothing.
    /// </summary>
    public void StartActionForCha() {
        if (isIdleState)
        {
            state = DeskState.Build;
        }
    }

    /// <summary>
    /// Desk 504 is never choosable, and a shabby desk 201 that already has a character is closed to
    /// everyone; otherwise only the assigned character, or anyone when none is assigned, may choose
    /// it.
    /// </summary>
    public bool isCanChoose(Character cha) {
        if (deskId == 201 && isShabby && currentCha != null || deskId == 504)
        {
            return false;
        }
        if (currentCha != null)
        {
            return cha == currentCha;
        }
        return true;
    }

    /// <summary>
    /// Runs when a build finishes: a recess desk is collected at once, a target with waitTime 0
    /// completes at once, and any other build moves to Ripe. The character is then unlocked and
    /// detached.
    /// </summary>
    void StartJob()
    {
        if (isCollectDesk)
        {
            // The bonus is read here, while currentCha is still set, because CompleteJobCancelDesk
            // below clears it.
            if (currentCha.chaData.CollectDeskReward.ContainsKey(deskId))
            {
                nearAddCount = currentCha.chaData.CollectDeskReward[deskId];
            }
        }
        if (isRecess)
        {
            CreateDeskReward();
            if (effect != null)
            {
                effect.Stop();
            }
        }
        else if (planItem.waitTime == 0)
        {
            OnJobComplete();
        }
        else if (isBuildState)
        {
            state = DeskState.Ripe;
        }
        schedule = 0;

        currentCha.Unlock();
        CompleteJobCancelDesk();
    }

    /// <summary>
    /// Hides the character's thought bubble, clears its desk link and refreshes its job state;
    /// currentCha is null after this.
    /// </summary>
    void CompleteJobCancelDesk() {
        currentCha.thinkWidget.Hide(0f);
        currentCha.chooseDesk = null;
        currentCha.stateWidget.RefreshJobState();
        currentCha = null;
    }

    public bool isRuningDesk()
    {
        return deskData.type == 5;
    }

    public bool isWaitingDesk()
    {
        return deskData.type == 2;
    }

    public bool isCreateState
    {
        get
        {
            return state == DeskState.Create;
        }
    }
    public bool isRipeState
    {
        get
        {
            return state == DeskState.Ripe;
        }
    }

    public bool isResolveState
    {
        get
        {
            return state == DeskState.Resolve;
        }
    }

    public bool isIdleState
    {
        get
        {
            return state == DeskState.Idle;
        }
    }

    public bool isBuildState
    {
        get
        {
            return state == DeskState.Build;
        }
    }

    public bool isWaitGain
    {
        get
        {
            return state == DeskState.WaitGain;
        }
    }

    /// <summary>
    /// Gives the result of a finished job. Recess desk 213 applies a copy of the consumable to
    /// every character that is not exploring, and other recess desks apply continuousWork copies to
    /// the assigned character. Desk 206 teaches the design, and any other desk creates (rewardCount
    /// + bonus) * continuousWork + equReward items; for example, 2, 1, 3 and 3 give 12. Afterwards
    /// the desk is Idle.
    /// </summary>
    protected virtual void CreateDeskReward()
    {
        if (isRecess)
        {
            if (deskId == 213)
            {
                foreach (var cha in GameManager.instance.user.chas)
                {
                    if (!cha.isExplore)
                    {
                        cha.UseConsumeItem((ConsumeItem)deskAimItem.GetCopy());
                    }
                }
            }
            else
            {
                for (int i = 0; i < continuousWork; i++)
                {
                    currentCha.UseConsumeItem((ConsumeItem)deskAimItem.GetCopy());
                }
            }
        }
        else
        {
            // deskAimItem is read before the createAim check, so a target item must exist whenever
            // this is called on a non-recess desk.
            int rewardCount = deskAimItem.rewardCount;
            int id = createAim;
            if (id != 0)
            {
                if (deskId == 206)
                {
                    GameManager.instance.user.LearnItem(id);
                    // The design dialog is skipped on the last hour.
                    if (!GameManager.instance.isLastHour())
                    {
                        DesignsItem item = GameDataManager.instance.designsDic[id];
                        UIController.instance.Show<PublicDialogView>(new object[] {new Dictionary<string, object>
                    {
                        { "message", item.GetTitle() },
                        { "icon", item.Icon() },
                        {"iconScale", 0.7f }
                    }});
                    }
                }
                else
                {
                    if (isCollectDesk)
                    {
                        rewardCount += nearAddCount;
                        nearAddCount = 0;
                    }
                    GameManager.instance.inventory.CreateItem(id, rewardCount * continuousWork + equReward);
                }
            }
        }
        state = DeskState.Idle;
        equReward = 0;
        ripeController.MoveUp();
    }

    public bool isRecess {
        get
        {
            return recessDesk.Contains(deskId);
        }
    }

    private Renderer[] renders;

    public void ChangeColor()
    {
        ChangeColor(Color.red);
    }

    public void ResetColor()
    {
        ChangeColor(Color.white);
    }

    /// <summary>
    /// Caches the renderers of the desk and its children on first use and tints every material, red
    /// for ChangeColor and white for ResetColor.
    /// </summary>
    void ChangeColor(Color color)
    {
        if (renders == null)
        {
            renders = GetComponentsInChildren<Renderer>();
        }
        foreach (Renderer render in renders)
        {
            foreach (Material material in render.materials)
            {
                material.color = color;
            }
        }
    }

    public void MakeResolveDesk()
    {
        isWatingDel = true;
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so ripeController can still be cleared after
    /// these calls.
    /// </summary>
    public void Clear()
    {
        progressWidget.Clear();

        Destroy(this);
        Destroy(gameObject);
        ripeController.Clear();
    }
    
    public virtual bool isReady()
    {
        return true;
    }

    /// <summary>
    /// Picks the move point closest to chaPos among those with ground below them, and falls back to
    /// the desk's own transform when none has ground.
    /// </summary>
    public Transform cratePosition(Vector3 chaPos) {
        Transform pos = null;
        for (int i = 0; i < movePoints.Length; i++)
        {
            if (!Common.HasGround(movePoints[i].position))
            {
                continue;
            }
            if (pos == null)
            {
                pos = movePoints[i];
            }
            else if (Vector3.Distance(chaPos, movePoints[i].position) < Vector3.Distance(chaPos, pos.position))
            {
                pos = movePoints[i];
            }
        }

        if (pos == null)
        {
            return gameObject.transform;
        }
        else
        {
            return pos;
        }
    }

    public void SetMapPoint(MapPoint point) {
        mapPoint = point;
    }

    /// <summary>
    /// Progress is (schedule * 60 + count) / (JobTime * 60); for example, JobTime 4, schedule 1 and
    /// count 30 give 90 / 240 = 0.375.
    /// </summary>
    public void DeskRefreshProgress(int count = 0)
    {
        if (isIdleState)
        {
            return;
        }
        float time = JobTime() * 60f;
        float progress = (schedule * 60f + count) / time;
        progressWidget.SetProgress(progress);
    }

    public void ChangeMarkState(bool showMark) {
    }
    public virtual Vector3 TurnPos()
    {
        return this.gameObject.transform.position;
    }

    /// <summary>
    /// Desks 209 and 501 are skipped; dismantling or constructing desks get false. Otherwise the
    /// mark is true for non-inventory desks in wait mode and for inventory desks in run mode.
    /// </summary>
    public void RefreshMark()
    {
        if (deskId == 209 || deskId == 501)
        {
            return;
        }
        bool showMark = false;
        if (isResolveState || isCreateState)
        {
            ChangeMarkState(showMark);
            return;
        }
        if (GameManager.instance.isWait && !isShowInventory)
        {
            showMark = true;
        }
        else if (GameManager.instance.isRun && isShowInventory)
        {
            showMark = true;
        }
        ChangeMarkState(showMark);
    }

    [ContextMenu("Test")]
    public void TestMove()
    {
        ripeController.Show();
    }

    public bool isSerializeDesk => !notSerializeDesk.Contains(deskId);

    /// <summary>
    /// Comma-separated fields in this order: createAim, globalId, state as int, schedule, "0" if
    /// shabby or "1" otherwise, map point id or 0, continuousWork, equReward.
    /// </summary>
    public string SerializValue()
    {
        string value = createAim + "," + globalId + "," + (int)state + "," + schedule +
            "," + (isShabby ? "0" : "1") + "," + (mapPoint != null ? mapPoint.mapPointId.ToString() : "0");
        value += "," + continuousWork + "," + equReward;
        return value;
    }

    /// <summary>
    /// Parses the saved JSON into Desk_s and restores the fields; a map point id of 0 means the
    /// desk is not placed on a map point.
    /// </summary>
    public void DeSerializValue(string value)
    {
        Desk_s saved = JsonUtility.FromJson<Desk_s>(value);
        createAim = saved.createAim;
        globalId = saved.globalId;
        // The state setter zeroes schedule and, for Idle, continuousWork, so both are assigned
        // after it.
        state = saved.state;
        schedule = saved.schedule;
        isShabby = saved.isShabby;
        if (saved.mapPointId != 0)
        {
            mapPoint = CollisionModeManager.instance.mapManager.GetMapPoint(saved.mapPointId);
            gameObject.transform.position = mapPoint.transform.position;
            mapPoint.SetDesk(this);
        }
        continuousWork = saved.continuousWork;
        equReward = saved.equReward;
    }
}
