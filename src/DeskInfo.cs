/*
 * Fills the detail area of the crafting panel for the item DeskCreateView selects. SetDeskInfo
 * stores the item and desk, prepares the number widget, fills the material slots, picks the name
 * and description text and shows one of three extra layers. The number widget's callbacks refill
 * the materials, the time and the view's confirm button, so amounts and hours stay scaled to the
 * chosen number. It also spawns the placement prefab for desk items and keeps the DeskSetPosition
 * that the view later confirms or cancels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DeskInfo : MonoBehaviour
{
  #region param
  //container
  public GameObject container;
  public UILabel desc;
  public Transform timerContainer;
  public Transform waitContainer;
  [HideInInspector]
  public TimeCostWidget timer;
  [HideInInspector]
  public TimeCostWidget wait;
  public UILabel name;

  private Item item;
  private Desk desk;
  private ItemContainer itemContainer;

  public DeskCreateView view;


  //extra desc
  public GameObject deskLayer;      //普通家具和道具
  public GameObject learnLayer;     //学习图纸中间剪头和材料
  public GameObject descLayer;      //作坊
  public UILabel extraDesc;     //只有特殊家具正在制作和作坊才会有描述
  /// <summary>
  /// Layer shown by the last SetDeskInfo; it is hidden before the next one is picked, so at most
  /// one layer is visible.
  /// </summary>
  private GameObject currentLayer;

  //学习
  public GameObject learnContainerParent;       //图纸学习材料
  private ItemContainer learnContainer;
  private List<int> learnList;

  //其他一定要有的
  public UIPanel scrollPanel;
  private SpringPanel springPanel;

  //数量加减
  [HideInInspector]
  public NumberSetWidget numberSetWidget;

  //特殊的家具
  private Dictionary<int, string> SpecialDeskContextDic;
  /// <summary>
  /// Desks listed here get localized "name|description" text instead of the item's own.
  /// </summary>
  private Dictionary<int, string> SpecialDeskDescDic;

  [HideInInspector]
  public DeskSetPosition currentDeskSetPosition;

  [HideInInspector]
  public OutlineController outLine;       //轮廓控制

  [HideInInspector]
  public EffectsController ec;    // 家具动画特效控制
  [HideInInspector]
  public EffectsController JZec;    // 家具动画特效控制

  #endregion

  #region init

  public DeskInfo()
  {
    // Both lookup tables map desk ids to localization keys that are passed to Common.L.
    learnList = new List<int>();

    SpecialDeskContextDic = new Dictionary<int, string>(){
            {202, "DeskInfo_1"},      //点击可洗澡角色角色会暂停当前事件,从烘干架上收集干的抹布
            {211, "DeskInfo_2"},      //摆上装饰品，可让附近心情小于 10 的角色以特殊状态存在 3 小时。该状态不可进入记录云。
            {213, "DeskInfo_3"},      //播放音乐中,音乐播放期间，附近心情小于 10 的角色 3 小时内都不会感到心情低落。旋律状态持续时间取决于店内工作的角色 EQ。
            {214, "DeskInfo_4"}       //烘干抹布
        };

    SpecialDeskDescDic = new Dictionary<int, string>()
        {
            {211, "DeskInfo_5"}
        };
  }

  private void InitNumberSetWIdget()
  {
    // Loaded once under this transform and reused for every selection.
    if (numberSetWidget == null)
    {
      numberSetWidget = ResourcesManager.LoadGameWidget<NumberSetWidget>(this.transform);
      numberSetWidget.OnAdd = OnClickAdd;
      numberSetWidget.OnReduce = OnClickAdd;
    }
  }

  public void InitDeskScroll()
  {
    // Clip offset, position and spring target are all reset together, so the spring does not pull
    // the list back to an old offset.
    scrollPanel.clipOffset = Vector2.zero;
    scrollPanel.transform.localPosition = new Vector2(0, 20);

    if (springPanel == null)
    {
      springPanel = scrollPanel.GetComponent<SpringPanel>();
    }
    springPanel.target = new Vector2(0, 20);
  }

  //初始化窗口
  public void SetDeskInfo(Item item, Desk desk, int number)
  {
    this.item = item;
    this.desk = desk;

    InitNumberSetWIdget();
    // The number widget is set before ProcessWidget because RefreshItem multiplies each amount by
    // its current number.
    RefreshNumberSetWidget(number, desk);
    ProcessWidget();


    if (SpecialDeskDescDic.ContainsKey(desk.deskId))
    {
      // Element 0 is the name and element 1 the description, so the localized text must contain a
      // '|'.
      string[] nameAndDesc = Common.L(SpecialDeskDescDic[desk.deskId]).Split('|');
      name.text = nameAndDesc[0];
      desc.text = nameAndDesc[1];
    }
    else
    {
      name.text = item.name;
      desc.text = item.desc;
    }

    //额外描述部分
    if (currentLayer != null) currentLayer.gameObject.SetActive(false);
    // Shabby desks use the plain layer, desks 202, 214, 213 and 211 the description layer with
    // their context text, desk 206 the learn layer, and all others the plain layer.
    if (desk.isShabby)
    {
      currentLayer = deskLayer;
    }
    else if (desk.deskId == 202 || desk.deskId == 214 || desk.deskId == 213 || desk.deskId == 211)
    {
      currentLayer = descLayer;
      extraDesc.text = Common.L(SpecialDeskContextDic[desk.deskId]);
    }
    else if (desk.deskId == 206)
    {
      currentLayer = learnLayer;
      learnList = (item as DesignsItem).composeList;
      if (learnContainer == null)
      {
        // Three slots are built once; later selections only refresh them against the new
        // learnList.
        learnContainer = new ItemContainer(learnContainerParent, "Prefab/UI/Widget/ShowItemWidget", 3, RefreshLearn, -1);
        learnContainer.SetSize(150, 50);
        learnContainer.ExcuteContainer();
      }
      else
      {
        learnContainer.Refresh();
      }
    }
    else
    {
      currentLayer = deskLayer;
    }
    currentLayer.SetActive(true);
  }

  //加一个按钮事件
  private void OnClickAdd(int number)
  {
    // Materials and time are refreshed before the view's button so its checks use the new number.
    itemContainer.Refresh();
    RefreshTime();
    view.RefreshConfirmBtn();
  }

  //减一个按钮事件
  private void OnClickReduce(int number)
  {
    itemContainer.Refresh();
    RefreshTime();
    view.RefreshConfirmBtn();
  }

  //刷新加减框
  private void RefreshNumberSetWidget(int number, Desk desk)
  {
    numberSetWidget.SetItem(item, number);

    // The counter is shown only for Equipment or ConsumeItem, and never for desk 213 or shabby
    // desks.
    if (desk.deskId != 213 && !desk.isShabby)
    {
      if (item is Equipment || item is ConsumeItem)
      {
        numberSetWidget.gameObject.SetActive(true);
      }
      else
      {
        numberSetWidget.gameObject.SetActive(false);
      }
    }
    else
    {
      numberSetWidget.gameObject.SetActive(false);;
    }
    if (desk.isRecess)
    {
      numberSetWidget.SetLbl(Common.L("DeskInfo_6"));
    }
    else
    {
      numberSetWidget.SetLbl(Common.L("DeskInfo_7"));
    }
  }

  //刷新图纸查看
  private void RefreshLearn(int index, GameObject obj)
  {
    ShowItemWidget widget = obj.GetComponent<ShowItemWidget>();
    if (index >= learnList.Count)
    {
      // Slots past the end of learnList are cleared.
      widget.SetData(null);
    }
    else
    {
      widget.SetData(GameDataManager.instance.objsDic[learnList[index]]);
    }
  }

  //创建另一个窗口
  private void ProcessWidget()
  {
    // Desk 206, when not shabby, shows the learn layer instead of the material grid.
    if (desk.deskId == 206 && !desk.isShabby) return;
    if (itemContainer == null)
    {
      itemContainer = new ItemContainer(container, "Prefab/UI/Widget/NumberItemWidget", 4, RefreshItem);
      itemContainer.SetSize(150, 70);
      itemContainer.lineCount = 4;
      itemContainer.ExcuteContainer();
    }
    else
    {
      itemContainer.Refresh();
    }
  }

  //刷新下面的道具窗口
  private void RefreshItem(int index, GameObject obj)
  {
    NumberItemWidget widget = obj.GetComponent<NumberItemWidget>();
    // Slots past the item's material count are cleared; the others show factual consumption times
    // the number, e.g. 2 per job at number 3 shows 6.
    if (index >= item.create.Count)
    {
      widget.SetData(null);
    }
    else
    {
      Item fact = GameDataManager.instance.objsDic[item.createIds[index]];
      widget.SetData(fact,Item.FactConsume(desk,GameManager.instance.chooseCha,item,fact.id) * numberSetWidget.currentNumber);
    }
  }

  //刷新时间
  public void RefreshTime()
  {
    // Both time widgets are loaded on first use; the wait widget gets its wait icon once.
    if (timer == null)
    {
      timer = ResourcesManager.LoadGameWidget<TimeCostWidget>(timerContainer);
    }
    if (wait == null)
    {
      wait = ResourcesManager.LoadGameWidget<TimeCostWidget>(waitContainer);
      wait.SetWaitIcon();
    }

    // The wait time appears only when the selected item has one.
    if (view.currentWidget != null && view.currentWidget.item.waitTime > 0)
    {
      wait.gameObject.SetActive(true);
      wait.SetTime(view.currentWidget.item.waitTime, true);
    }
    else
    {
      wait.gameObject.SetActive(false);
    }

    // Total hours are demandTime times the number; the flag passes whether those hours still fit
    // in the day.
    timer.SetTime(item.demandTime * numberSetWidget.currentNumber, view.hasTime());
  }

  #endregion

  public void CreateDeskShowPrefab(Item newItem)
  {
    // Shows the placement map for the item, spawns its prefab, attaches the DeskSetPosition the
    // view later confirms or cancels, turns off the desk's mark and points the view's follow
    // marker at the new object.
    CollisionModeManager.instance.mapManager.ShowMap(newItem.id);
    GameObject prefabObj = ResourcesManager.LoadDesk(newItem.id);
    prefabObj.transform.localPosition = new Vector3(1000, 0, 0);

    outLine = prefabObj.GetComponent<OutlineController>();
    currentDeskSetPosition = prefabObj.AddComponent<DeskSetPosition>();
    prefabObj.GetComponent<Desk>().ChangeMarkState(false);
    view.follow.SetAim(prefabObj);
    view.follow.gameObject.SetActive(true);
    view.follow.SetMovePos(new Vector3(0, 3.5f, 0));
  }
}
