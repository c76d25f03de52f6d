/*
 * Screen where the chosen character's explore bag is packed before an explore. Init loads the
 * small inventory, explore bag and state widgets on first show, then reinitialises them on every
 * show. Clicking an explore bag item selects it, and clicking the same item again moves one unit
 * back to the inventory. Back calls ReturnItemToInventory and shows the map. Start begins the
 * explore only when a ruin is chosen and the character passes CheckMood for that ruin's move time.
 */
using UnityEngine;

public class ExploreInventorySelectView : UIView
{
    public Transform smallBagPos, exploreBagPos;
    public GameObject container;

    private ItemContainer itemContainer;
    [HideInInspector]
    public SmallInventoryWidget masllBag;
    [HideInInspector]
    public ExploreBagWidget exploreBag;
    [HideInInspector]
    public StateWidget stateWidget;
    public WarehouseItemWidget widget;

    public override void OnShowSetup(params object[] obj)
    {
        Init();
    }

    protected override void OnWillShow()
    {
        base.OnWillShow();
        AudioManager.PlaySFX(SoundID.UI_open);
    }

    public override void OnBackPressed()
    {
        OnClick_Btn_Back();
    }

    public void Init()
    {
        // Each widget is loaded once and reused, but it is re-initialised every time the view is
        // shown.
        if (masllBag == null)
        {
            masllBag = ResourcesManager.LoadGameWidget<SmallInventoryWidget>(smallBagPos);
        }
        masllBag.Init();
        if (exploreBag == null)
        {
            exploreBag = ResourcesManager.LoadGameWidget<ExploreBagWidget>(exploreBagPos);
            // The click handler is attached only when the bag is created, so it is never added
            // twice.
            exploreBag.OnClickItem = OnChooseWidget;
        }
        exploreBag.Init();
        exploreBag.ResetScroll();
        if (stateWidget == null)
        {
            stateWidget = ResourcesManager.LoadGameWidget<StateWidget>(container.transform);
        }
        stateWidget.SetData(GameManager.instance.chooseCha, true, false, true);
    }


    public void OnClick_Btn_Back()
    {
        GameManager.instance.exploreController.ReturnItemToInventory();
        UIController.instance.Show<MapView>();
    }
    #region 开始探索
    public void OnClick_Btn_Start()
    {
        // The checks short-circuit in order. A chooseId of 0 means no ruin is chosen, so ruinesDic
        // is only indexed and CheckMood only called when a ruin and a character are both set.
        if (UIController.instance.GetUI<MapView>().chooseId != 0 && GameManager.instance.chooseCha != null && GameManager.instance.chooseCha.CheckMood(GameDataManager.instance.ruinesDic[UIController.instance.GetUI<MapView>().chooseId].moveTime))
        {
            GameManager.instance.exploreController.ReadyExplore();
            UIController.instance.Show<HomePageView>();
            AudioManager.PlaySFX(SoundID.UI_close);
            GameManager.instance.CancelChooseCha();
        }
    }
    #endregion
    void OnChooseWidget(WarehouseItemWidget widget)
    {
        exploreBag.RefreshNamtLbl(widget != null ? widget.item : null);
        if (widget.item == null || widget.item.amount == 0)
        {
            return;
        }
        // The select sound plays only when a different widget is picked, not on the second click
        // that transfers an item.
        if (this.widget != widget)
        {
            AudioManager.PlaySFX(SoundID.UI_select_b);
        }
        // Clears any selection in the small bag so only one side shows a chosen item.
        if (masllBag.widget != null)
        {
            masllBag.widget.ResetSize();
            masllBag.widget.chooseHandller.CancelSelectWidget();
            masllBag.name.text = string.Empty;
            masllBag.desc.text = string.Empty;
            masllBag.widget = null;
        }
        // A second click on the same widget adds one unit to the inventory and removes one from
        // the explore controller. If that id then drops out of its items, the name label is
        // cleared.
        if (this.widget == widget)
        {
            GameManager.instance.inventory.CreateItem(widget.item.id, 1);
            masllBag.RefreshCurrentPage();
            GameManager.instance.exploreController.RemoveItem(widget.item.id, 1);
            exploreBag.RefreshBag();
            if (!GameManager.instance.exploreController.items.ContainsKey(widget.item.id))
            {
                exploreBag.RefreshNamtLbl(null);
            }
            AudioManager.PlaySFX(SoundID.UI_select_d);
        }

        // Remembering the widget makes the next click on it a transfer, and each later click
        // transfers again.
        this.widget = widget;
    }
}
