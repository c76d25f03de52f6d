/*
 * Drives the desk crafting panel. OnShowSetup stores the chosen desk, the requested item id and
 * job count, and whether the selection must reset. OnWillShow then applies the stored mode and
 * calls Init, which builds the compose list for that desk and fills the slot grid through the
 * Refresh callback. Choosing a slot sets currentWidget, hands the item to DeskInfo and
 * re-evaluates the bottom buttons through RefreshNotice and RefreshConfirmBtn, which check
 * remaining day hours, placement space, material counts and desk limits. OnClickCreate then
 * assigns the chosen character to the desk, asks the player to equip a missing tool, or enters
 * placement mode for desk items, which OnClickConfirm or OnClickCancel ends.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// 家具制作界面
/// </summary>
public class DeskCreateView : UIView
{
  #region 参数

  public GameObject stateWidgetContainer;
  public GameObject grid;
  private ItemContainer itemContainer;
  [HideInInspector]
  public StateWidget stateWidget;

  public DeskInfo deskInfo;

  public GameObject createPanel;
  public GameObject createBtnGroup;
  public GameObject btnPlayMusic;
  public GameObject btnCreate;
  public GameObject btnRepair;
  public GameObject btnLearm;
  public UISprite trash;

  public UILabel deskName;
  public FollowGameObject follow;
  [HideInInspector]
  public DeskActionItem deskItem;

  private Desk desk;
  private List<int> composeList;
  public UILabel notice;

  public UILabel TipsLabel;

  public GameObject objArrow;
  public GameObject blackBtn;

  /// <summary>
  /// Desk ids for which Init hides the trash icon.
  /// </summary>
  public static List<int> notResolveIdList = new List<int>()
  {
        201,
        202,
        209,
        212,
        213,
        214,
        215,
        216
    };

  [HideInInspector]
  public DeskCreateUISmallpartWidget currentWidget;
  /// <summary>
  /// Shabby state seen at the previous OnShowSetup; if the same desk comes back with a different
  /// state, the selection is reset.
  /// </summary>
  private bool lastShabby;
  /// <summary>
  /// Static, so the mode outlives a hide and show of this view; OnWillShow reapplies it and
  /// OnBackPressed uses it to choose between cancelling placement and leaving.
  /// </summary>
  static public bool isCreateDeskMode = false;
  /// <summary>
  /// Set by OnShowSetup; when true, Init selects the first slot instead of keeping the current one.
  /// </summary>
  private bool isRefresh = true;

  /// <summary>
  /// Item id requested by the caller; zero means none was requested.
  /// </summary>
  private int initItemId;
  /// <summary>
  /// Job count from OnShowSetup, defaulting to 1; it is the number handed to DeskInfo whenever a
  /// slot is chosen.
  /// </summary>
  private int initJobNumber = 1;

  #endregion

  #region init

  //初始化窗口界面
  void Init()
  {
    gameObject.SetActive(true);
    deskItem = GameDataManager.instance.deskDataDic[desk.deskId];

    // For desk 206 the list keeps only compose entries with at least one unit in the inventory
    // whose id is not yet in learnDesignsItemId, so an entry leaves the list once it has been
    // learned.
    if (desk.deskId == 206)
    {
      composeList = new List<int>();
      composeList.AddRange(deskItem.composeList.Where(id => GameManager.instance.inventory.hasItem(id, 1) && !GameManager.instance.user.learnDesignsItemId.Contains(id)).ToList());
    }
    else if (desk.isShabby)
    {
      // A shabby desk offers a single entry, its own desk data id, which the repair checks and
      // consumption use.
      composeList = new List<int>();
      composeList.Add(deskItem.id);
    }
    else
    {
      composeList = GameManager.instance.user.DeskComposeList(deskItem);
    }

    // The state widget is loaded once and reused, with its collider off so it takes no clicks.
    if (stateWidget == null)
    {
      stateWidget = ResourcesManager.LoadGameWidget<StateWidget>(stateWidgetContainer.transform);
      stateWidget.GetComponent<BoxCollider>().enabled = false;
    }

    stateWidget.SetData(GameManager.instance.chooseCha, true, false, true, false);

    deskName.transform.parent.gameObject.SetActive(!desk.isShabby);
    deskName.text = deskItem.name;
    trash.gameObject.SetActive(!notResolveIdList.Contains(desk.deskId));

    // With nothing to offer, the tip label replaces the info area and grid, and every action
    // button is hidden; only desks 213 and 206 set their own tip text here.
    if (composeList.Count <= 0)
    {
      if (desk.deskId == 213)
      {
        TipsLabel.text = Common.L("DeskCreateView_1");
      }
      else if (desk.deskId == 206)
      {
        TipsLabel.text = Common.L("DeskCreateView_2");
      }

      TipsLabel.gameObject.SetActive(true);
      deskInfo.gameObject.SetActive(false);
      grid.gameObject.SetActive(false);
      HideRightBtns();
      SetNotice(string.Empty);
    }
    else
    {
      TipsLabel.gameObject.SetActive(false);
      deskInfo.gameObject.SetActive(true);
      grid.gameObject.SetActive(true);
      if (itemContainer == null)
      {
        // The container is created on first use; later shows only update its count before
        // ExcuteContainer runs, and each slot is filled through Refresh.
        itemContainer = new ItemContainer(grid, "Prefab/UI/DeskCreateUISmallpartWidget", composeList.Count, Refresh, 5);
        itemContainer.SetSize(135, 100);
      }
      else
      {
        itemContainer.count = composeList.Count;
      }
      itemContainer.ExcuteContainer();
      // A requested item takes priority over keeping the previous selection. The widget is matched
      // by item id among the built slots; an item no longer listed falls back to the first.
      if (initItemId != 0)
      {
        deskInfo.InitDeskScroll();
        DeskCreateUISmallpartWidget chosenWidget = itemContainer.GetFrist().GetComponent<DeskCreateUISmallpartWidget>();
        foreach (DeskCreateUISmallpartWidget widget in itemContainer.listObj.Select(obj=>obj.GetComponent<DeskCreateUISmallpartWidget>()).ToList())
        {
          if (widget != null && widget.item.id == initItemId)
          {
            chosenWidget = widget;
            break;
          }
        }
        OnChooseWidget(chosenWidget, initJobNumber);
      }
      else if (currentWidget == null || isRefresh)
      {
        // With no requested item, a fresh show or a missing selection starts at the first slot;
        // otherwise the earlier currentWidget stays selected.
        deskInfo.InitDeskScroll();
        OnChooseWidget(itemContainer.GetFrist().GetComponent<DeskCreateUISmallpartWidget>(), initJobNumber);
      }
      // OnChooseWidget already calls RefreshNotice; this call covers the case where the earlier
      // selection was kept and no choice ran.
      RefreshNotice();
    }
    // The arrow appears only when the list outgrows one row of five, e.g. 6 entries show it and 5
    // hide it.
    objArrow.gameObject.SetActive(composeList.Count > 5);
  }

  private bool isMaxDeskCount(int deskId)
  {
      // Counts the placed desks with this id and compares the count with that id's maxCount; e.g.
      // maxCount 2 with two placed returns true.
      return CollisionModeManager.instance.deskList.Where(dsk => dsk.deskId == deskId).Count() >= GameDataManager.instance.deskDataDic[deskId].maxCount;
  }
  #endregion

  #region refresh

  //刷新底部按钮
  private void RefreshNotice()
  {
    // Every branch starts from all four buttons hidden and then shows exactly one of them.
    HideRightBtns();
    if (desk.isShabby)
    {
      btnRepair.gameObject.SetActive(true);
      SetNotice(string.Empty);
    }
    else if (desk.deskId == 206)
    {
      btnLearm.gameObject.SetActive(true);
      SetNotice(string.Empty);
    }
    else if (desk.deskId == 201)    //售卖台
    {
      btnCreate.gameObject.SetActive(true);
      SetLabelName(desk.deskId);
      // For desk 201, the max-count notice takes precedence over the no-space notice;
      // currentWidget must already be set.
      if (isMaxDeskCount(currentWidget.item.id))
      {
         SetNotice(Common.L("DeskCreateView_3"));
      }
      else
      {
         SetNotice(hasSpace() ? string.Empty : Common.L("DeskCreateView_4"));
      }
    }
    else if (desk.deskId == 213)
    {
      btnPlayMusic.gameObject.SetActive(true);
      SetNotice(string.Empty);
      SetLabelName(desk.deskId);
    }
    else
    {
      btnCreate.gameObject.SetActive(true);
      SetNotice(string.Empty);
      SetLabelName(desk.deskId);
    }
    // Enables or greys out whichever button was just shown.
    RefreshConfirmBtn();

    deskInfo.RefreshTime();
  }

  public void SetNotice(string str = "")
  {
    // A null or empty string hides the notice label.
    notice.text = str;
    notice.gameObject.SetActive(!string.IsNullOrEmpty(str));
  }

  public bool isMaxCreate(Item itm)
  {
    // Only desk items carry a placement limit; any other item returns false.
    if (itm is DeskActionItem)
    {
      return CollisionModeManager.instance.GetDeskCountById(itm.id) >= itm.maxCount;
    }
    return false;
  }

  //是否可改造
  public bool CanCreateItem(int id)
  {
    Item currentItem = GameDataManager.instance.objsDic[id];
    foreach (KeyValuePair<int, int> kv in currentItem.create)
    {
      // Required amount is the factual consumption times the chosen number; e.g. 3 per job with
      // number 2 needs 6 in the inventory. The first shortfall returns false, and an item with no
      // materials returns true.
      int count = Item.FactConsume(desk, GameManager.instance.chooseCha, currentItem, kv.Key) * deskInfo.numberSetWidget.currentNumber;

      if (!GameManager.instance.inventory.hasItem(kv.Key, count))
      {
        return false;
      }
    }
    return true;
  }

  private void SetLabelName(int id)
  {
    // The text sits on a child named "Label" under btnCreate; ids not listed fall back to
    // UI_Create.
    UILabel lbl = btnCreate.transform.Find("Label").GetComponent<UILabel>();
    if (lbl != null)
    {
      switch (id) {
        case 202:
        case 209:
        case 214:
          lbl.text = Common.L("UI_Collect");
          break;
        case 213:
          lbl.text = Common.L("UI_PlayMusic");
          break;
        case 211:
          lbl.text = Common.L("UI_Idle");
          break;
        case 203:
        case 204:
        case 205:
          lbl.text = Common.L("UI_Make");
          break;
        case 206:
          lbl.text = Common.L("UI_Leaming");
          break;
        default:
          lbl.text = Common.L("UI_Create");
          break;
        }
    }

  }

  #endregion

  #region container

  private void HideRightBtns()
  {
    btnLearm.gameObject.SetActive(false);
    btnRepair.gameObject.SetActive(false);
    btnCreate.gameObject.SetActive(false);
    btnPlayMusic.gameObject.SetActive(false);
  }

  //刷新制作列表
  private void Refresh(int index, GameObject obj)
  {
    DeskCreateUISmallpartWidget widget = obj.GetComponent<DeskCreateUISmallpartWidget>();
    // Each slot gets a copy of the item data at the same index in composeList.
    widget.SetData(GameDataManager.instance.objsDic[composeList[index]].GetCopy(), this);

    // Backgrounds cycle 1 to 5 by slot index, e.g. index 7 gets background 3.
    widget.SetBackground((index % 5) + 1);
    widget.OnChoose = OnChooseWidget;
  }

  //改变物品选中状态
  private void OnChooseWidget(DeskCreateUISmallpartWidget widget, int jobNumber)
  {
    // The previous slot is deselected first, so only one slot shows as chosen.
    if (currentWidget != null)
    {
      currentWidget.ChangeChooseState(false);
    }
    currentWidget = widget;
    currentWidget.ChangeChooseState(true);

    deskInfo.SetDeskInfo(currentWidget.item, desk, initJobNumber);

    // Runs after SetDeskInfo so the button checks see the new item and the number widget it set
    // up.
    RefreshNotice();
  }

  #endregion

  #region 操作

  //刷新按钮
  public void RefreshConfirmBtn()
  {
    if (desk.isShabby)
    {
      // Repair is enabled only when no character already holds the desk, there is time left, and
      // the materials for the desk's own id are available.
      UIWidgetTools.ChangeObjectEnable(!isSelect() && hasTime() && CanCreateItem(desk.deskId), btnRepair);
    }
    else if (desk.deskId == 201)
    {
      // Desk 201 also needs free map space and must not be at its placement limit.
      UIWidgetTools.ChangeObjectEnable(hasTime() && hasSpace() && CanCreateItem(currentWidget.item.id) && !isMaxCreate(currentWidget.item), btnCreate);
    }
    else if (desk.deskId == 206)
    {
      UIWidgetTools.ChangeObjectEnable(hasTime() && CanCreateItem(currentWidget.item.id), btnLearm);
    }
    else if (desk.deskId == 213 || desk.deskId == 211)
    {
      // Desks 213 and 211 check time only, with no material or space requirement.
      UIWidgetTools.ChangeObjectEnable(hasTime(), btnCreate);
    }
    else
    {
      UIWidgetTools.ChangeObjectEnable(hasTime() && hasSpace() && CanCreateItem(currentWidget.item.id), btnCreate);
    }
  }


  public override void OnShowSetup(params object[] obj)
  {
    // Parameter order is desk, item id (default 0), job count (default 1); the equipment dialog in
    // OnClickCreate reopens this view in the same order.
    Desk selectedDesk = this.ParseParams<Desk>(obj, 0);
    initItemId = this.ParseParams<int>(obj, 1, 0);
    initJobNumber = this.ParseParams<int>(obj, 2, 1);
    // Evaluated before desk and lastShabby are overwritten: true on the first show, for a
    // different desk, or when the same desk changed shabby state.
    isRefresh = (desk == null) || (desk != selectedDesk) || (desk == selectedDesk && lastShabby != selectedDesk.isShabby);
    desk = selectedDesk;
    lastShabby = desk.isShabby;
  }

  protected override void OnWillShow()
  {
    base.OnWillShow();
    // RefreshMode runs before Init so the panels match the stored mode before content is filled.
    RefreshMode(isCreateDeskMode);
    Init();
    AudioManager.PlaySFX(SoundID.UI_open);

    if (GameManager.isGuideState)
    {
      EventManager.instance.OnEvent(EventEnum.GuideComplete, null, "Next");
    }
  }

  protected override void OnWillHide()
  {
    AudioManager.PlaySFX(SoundID.UI_close);
  }


  protected override void OnHideDone()
  {
    base.OnHideDone();
    // Clearing the selection makes the next Init start from the first slot unless an item is
    // requested.
    if (currentWidget != null)
    {
      currentWidget.ChangeChooseState(false);
    }

    currentWidget = null;
    CameraController.instance.isPass = false;
  }

  //返回键执行退出
  public override void OnBackPressed()
  {
    // During placement, back returns to the panel; otherwise it leaves the view.
    if (isCreateDeskMode)
    {
      OnClickCancel();
    }
    else
    {
      OnClickReturen();
    }
  }

  //进入制作模式
  public void EnterCreateMode()
  {
    UIController.instance.Hide<BlackMaskView>();
    AudioManager.PlaySFX(SoundID.UI_close);
    RefreshMode(true);
  }

  //刷新模式
  private void RefreshMode(bool isCreateMode)
  {
    isCreateDeskMode = isCreateMode;
    createPanel.gameObject.SetActive(!isCreateDeskMode);
    createBtnGroup.gameObject.SetActive(isCreateDeskMode);
    // The camera is locked while the panel is open and free only during placement.
    CameraController.isLock = !isCreateMode;
  }

  public bool isSelect()
  {
    // True when a character is already assigned to the desk.
    return desk.currentCha != null;
  }

  //是否有时间
  public bool hasTime()
  {
    if (desk.isRecess && !desk.isShabby)
    {
      // Recess desks that are not shabby use the desk's recessTime; every other case uses the
      // selected item's demandTime. Either is multiplied by the number and compared with the hours
      // left before dayEndHour; e.g. 4 hours left, demandTime 2: number 2 passes, number 3 fails.
      return GameManager.dayEndHour - GameManager.instance.currentHour >= desk.recessTime * deskInfo.numberSetWidget.currentNumber;
    }
    else
    {
      // Without a selected slot there is no duration to check, so the answer is false.
      if (currentWidget == null) return false;
      return GameManager.dayEndHour - GameManager.instance.currentHour >= currentWidget.item.demandTime * deskInfo.numberSetWidget.currentNumber;
    }
  }

  //是否有空间
  private bool hasSpace()
  {
    if (currentWidget == null)
    {
      return false;
    }
    // Only desk items need space, meaning at least one free point on the map for that id; other
    // items always pass.
    if (currentWidget.item is DeskActionItem)
    {
      return CollisionModeManager.instance.mapManager.RightMapPointCount(currentWidget.item.id) > 0;
    }
    return true;
  }

  //点击制作按钮
  public void OnClickCreate()
  {
    // Nothing happens without time or without a chosen character.
    if (!hasTime() || GameManager.instance.chooseCha == null) return;

    // Mood is checked only for non-recess desks; a desk item counts as one job whatever the number
    // is set to.
    if (!desk.isRecess)
    {
      int number = 0;
      if (currentWidget.item is DeskActionItem)
      {
        number = 1;
      }
      else
      {
        number = deskInfo.numberSetWidget.currentNumber;
      }

      if (GameManager.instance.chooseCha != null && !GameManager.instance.chooseCha.CheckMood(currentWidget.item.demandTime * number, false, false))
      {
        return;
      }
    }

    // Without the desk's equipment, a dialog offers the inventory and reopens this view
    // afterwards. Item id and number are copied first so the reopened view restores the choice
    // made at click time.
    if (!desk.hasEquipment)
    {
      int chooseID = currentWidget.item.id;
      int chooseNumber = deskInfo.numberSetWidget.currentNumber;
      Dictionary<string, object> param = new Dictionary<string, object>();
      param.Add("message", Common.L("UI_NeedEqu") + "「" + desk.needEquipmentName + "」");
      param.Add("icon", GameDataManager.instance.equipmentDic[(desk.deskData as DeskActionItem).equipmentId].Icon());
      param.Add("onConfirmLabel", Common.L("UI_Equ"));
      param.Add("onConfirm", new System.Action(() =>
      {
        UIController.instance.Show<InventoryView>(new System.Action(() =>
          {
            UIController.instance.Show<DeskCreateView>(desk, chooseID, chooseNumber);
          }), GameManager.instance.chooseCha);
      }));
      param.Add("onCancelLabel", Common.L("UI_Back"));
      param.Add("onCancel", new System.Action(() =>
      {

      }));
      param.Add("shouldShowMask", true);
      param.Add("iconScale", 0.8f);
      UIController.instance.Show<PublicDialogView>(param);
    }
    else
    {
      if (GameManager.instance.chooseCha != null)
      {
        // Releases any desk the character held before taking this one.
        GameManager.instance.chooseCha.CancelChooseDesk();
      }

      // Recess desks only set the target and assign the character; nothing is consumed.
      if (desk.isRecess)
      {
        desk.createAim = currentWidget.item.id;
        GameManager.instance.chooseCha.ChooseDesk(desk);
        UIController.instance.Show<HomePageView>();
        GameManager.instance.CancelChooseCha();
      }
      else
      {
        if (currentWidget.item is DeskActionItem)
        {
          // Desk items go to placement mode; the character is not assigned and nothing is consumed
          // here.
          EnterCreateMode();
          deskInfo.CreateDeskShowPrefab(currentWidget.item);
        }
        else if (desk.isCollectDesk)
        {
          desk.createAim = currentWidget.item.id;
          GameManager.instance.inventory.ConsumeByItemId(desk, desk.createAim, deskInfo.numberSetWidget.currentNumber);
          GameManager.instance.chooseCha.ChooseDesk(desk);
          UIController.instance.Show<HomePageView>();

          GameManager.instance.CancelChooseCha();
        }
        else if (desk.isShabby)   //维修
        {
          desk.createAim = currentWidget.item.id;
          // Repair consumes by the desk id rather than by createAim.
          GameManager.instance.inventory.ConsumeByItemId(desk, desk.deskId, deskInfo.numberSetWidget.currentNumber);
          GameManager.instance.chooseCha.ChooseDesk(desk);
          UIController.instance.Show<HomePageView>();

          GameManager.instance.CancelChooseCha();
        }
        else
        {
          desk.createAim = currentWidget.item.id;
          GameManager.instance.inventory.ConsumeByItemId(desk, desk.createAim, deskInfo.numberSetWidget.currentNumber);
          GameManager.instance.chooseCha.ChooseDesk(desk);
          UIController.instance.Show<HomePageView>();

          GameManager.instance.CancelChooseCha();
        }
      }
      // Stored on every equipped path, including the placement path.
      desk.continuousWork = deskInfo.numberSetWidget.currentNumber;
    }
  }

  //点击确认按钮
  public void OnClickConfirm()
  {
    CameraController.instance.isPass = true;
    AudioManager.PlaySFX(SoundID.UI_station_b);
    isCreateDeskMode = false;
    // Ends placement and clears the static mode directly instead of going through RefreshMode.
    deskInfo.currentDeskSetPosition.OverCreate();
    UIController.instance.Show<HomePageView>();
    follow.gameObject.SetActive(false);
  }

  //点击取消按钮
  public void OnClickReturen()
  {
    CameraController.instance.isPass = true;
    UIController.instance.Show<HomePageView>();

    if (GameManager.instance.chooseCha != null)
    {
      // A character that holds a desk and is not doing moving work is put back into the ready
      // state.
      if (!GameManager.instance.chooseCha.isMovingWork && GameManager.instance.chooseCha.chooseDesk != null)
      {
        GameManager.instance.chooseCha.actionController.StartReady();
      }

      if (GameManager.instance.chooseCha.isExplore)
      {
        // An exploring character walks to the explore ready point and idles once it arrives.
        GameManager.instance.chooseCha.actionController.MoveToTarget(DotManager.Instance.exploreReadyVectory, () =>
        {
          GameManager.instance.chooseCha.actionController.StartIdle();
        });
      }
    }
    follow.gameObject.SetActive(false);
  }

  //点击取消，返回选择界面
  public void OnClickCancel()
  {
    // Undoes EnterCreateMode: the mask comes back, the map is hidden, the panel returns, and the
    // placement object is cancelled and released.
    UIController.instance.Show<BlackMaskView>();

    AudioManager.PlaySFX(SoundID.UI_open);
    CollisionModeManager.instance.mapManager.HideMap();
    RefreshMode(false);
    deskInfo.currentDeskSetPosition.CancelCreate();
    deskInfo.currentDeskSetPosition = null;
  }

  //家具重建
  public void OnClickRepair()
  {
    // Without a character the method returns before the guide event is sent.
    if (GameManager.instance.chooseCha == null)
    {
      return;
    }
    if (CheckMood(desk.deskData.demandTime))
    {
      GameManager.instance.chooseCha.ChooseDesk(desk);
      UIController.instance.Show<HomePageView>();
      // Repair consumes one unit for the desk id, whatever the number widget shows.
      GameManager.instance.inventory.ConsumeByItemId(desk, desk.deskId, 1);
      GameManager.instance.CancelChooseCha();
    }

    // The guide step is reported even when the mood check failed.
    if (GameManager.isGuideState)
    {
      EventManager.instance.OnEvent(EventEnum.GuideComplete, null, "Repair");
    }
  }

  //拆除家具
  public void OnClickDestroy()
  {
    UIController.instance.Show<ResolveView>(desk);
  }

  //学习家具
  public void OnClickLeram()
  {
    // Learning uses the same path as creating.
    OnClickCreate();
  }

  #endregion

  private bool CheckMood(int jobHour)
  {
    // Recess desks skip the mood check.
    if (desk.isRecess)
    {
      return true;
    }
    return GameManager.instance.chooseCha.CheckMood(jobHour, false, false);
  }


}
