/*
 * Drives the exploration bag panel. It has a grid of item widgets filled from the explore
 * controller's item list, three equipment slots, a discard mode and a use/discard action bar. Init
 * and RefreshBag reload the controller's list, clear the discard picks and rebuild the grid.
 * Equipping stores the item in the controller's WearEquipmentDic and shows it in a slot widget
 * that is created on first use. In discard mode, picked items are removed from the controller when
 * the confirm button is pressed, and listeners are told through OnDiscardLootData and
 * OnEndDelMode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ExploreBagWidget : MonoBehaviour 
{
    public GameObject grid;
    public GameObject DeleteGrop;
    public GameObject Btn_Delete;
    public GameObject Btn_Gou;
    public GameObject TipLabel;
    public bool isCanDeleteItems;
	public ItemContainer itemContainer;
	public UnityEngine.Transform stateWidgetContainer;
    public UILabel lblBagCount; 
    /// <summary>
    /// Holds no list of its own: every read goes to the explore controller, so changes made there
    /// show up here at once.
    /// </summary>
    public List<Item> itemList
    {
        get 
        {
            return GameManager.instance.exploreController.itemList;
        }
    }
    
    /// <summary>
    /// Items picked for discard; AddToDeleteItemList skips items already present.
    /// </summary>
    public List<Item> GoutItemList = new List<Item>();
	
	//武器栏位
	public GameObject Weapon;
	//防具栏位
	public GameObject Armor;
	//背包栏位
	public GameObject Extendbackpack;

	//Name lbl
	public UILabel lblItemName;

	public GameObject executeGameObj;
	public GameObject useGameObj;
	public GameObject discardGameObj;

	public ExploreRuinChestWidget chestWidget;

	bool m_isOpenChest;
	/// <summary>
	/// Showing or hiding the chest widget happens before the flag is stored.
	/// </summary>
	public bool isOpenChest {
		get { return m_isOpenChest; }
		set { 

			SetChest(value);
			m_isOpenChest = value;
		}
	}

	/// <summary>
	/// Each slot starts as null; RefreshEquipmentIcon loads the widget for a slot the first time it
	/// is drawn and keeps it here.
	/// </summary>
	public Dictionary<Equipment.EquipmentType, EquitmentItemWidget> EquipmentWidgetDic = new Dictionary<Equipment.EquipmentType, EquitmentItemWidget>()
	{
		{Equipment.EquipmentType.Weapon, null},
		{Equipment.EquipmentType.Armor, null},
		{Equipment.EquipmentType.Bag, null}
	};

	public System.Action OnStartDelMode;
	public System.Action OnEndDelMode;
	public System.Action<List<Item>> OnDiscardLootData;

	public bool hasEqu(Equipment equ)
	{
		// False when the slot widget has not been created yet, even before asking it.
		return EquipmentWidgetDic[equ.equType] != null && EquipmentWidgetDic[equ.equType].hasEqu();
	}

	public bool WearEquipment(Equipment.EquipmentType type, Equipment equ)
	{
		// From here on the method works on what GetCopy returns, not on the passed object.
		equ = (Equipment)equ.GetCopy();
		// Whatever is already in the slot is taken off first; if it cannot be taken off because
		// the bag is full, it stays worn and nothing is put on.
		TakeOffEquipment(GameManager.instance.exploreController.WearEquipmentDic[type]);
		if (GameManager.instance.exploreController.WearEquipmentDic[type] != null)
			return false;
		Debug.Log(equ.amount);
		// Stored under the type argument, not under equ.equType.
		GameManager.instance.exploreController.WearEquipmentDic[type] = equ;
		RefreshEquipmentIcon(type, equ);
		return true;
	}

	/// <summary>
	/// Picks the slot object for the type, reuses or creates its widget, and hands it the
	/// equipment, or null for an empty slot.
	/// </summary>
	void RefreshEquipmentIcon(Equipment.EquipmentType type, Equipment equ)
	{
		GameObject grop = null;
		if(type == Equipment.EquipmentType.Weapon)
		{
			grop = Weapon;
		}else if(type == Equipment.EquipmentType.Armor)
		{
			grop = Armor;
		}else if(type == Equipment.EquipmentType.Bag)
		{
			grop = Extendbackpack;
		}

		EquitmentItemWidget widget = null;
		if(EquipmentWidgetDic[type] != null)
		{
			widget = EquipmentWidgetDic[type];
		}else
		{
			widget = ResourcesManager.LoadGameWidget<EquitmentItemWidget>(grop.transform);
			EquipmentWidgetDic[type] = widget;
		}
		widget.SetData(equ);
		widget.bagWidget = this;
		
		// The BGG child is shown only while the slot is empty.
		grop.transform.Find("BGG").gameObject.SetActive(equ == null);
	}

	/// <summary>
	/// Refuses with a dialog, leaving the item worn, when the controller reports no room for one
	/// more of this id. A bag is also refused when the character's bag capacity is not above the
	/// current item count, for example capacity 10 with 10 items. Otherwise it clears the worn
	/// entry and the slot widget, then adds the item to the exploration bag while exploring, or
	/// else to the inventory.
	/// </summary>
	public void TakeOffEquipment(Equipment equ)
	{
		if(equ == null)
			return;

		if(GameManager.instance.exploreController.isItemFull(equ.id, 1))
		{
			UIController.instance.Show<PublicDialogView>(Common.L("ExploreBagWidget_Clear_BG"));
			return;
		}

		if(equ.equType == Equipment.EquipmentType.Bag && GameManager.instance.exploreController.cha.chaData.bag <= GameManager.instance.exploreController.itemList.Count)
		{
			UIController.instance.Show<PublicDialogView>(Common.L("ExploreBagWidget_Clear_BG"));
			return;
		}

		GameManager.instance.exploreController.WearEquipmentDic[equ.equType] = null;

		EquipmentWidgetDic[equ.equType].SetData(null);

		if(GameManager.instance.exploreController.isExploring())
			GameManager.instance.exploreController.CreateItem(equ.id, 1);
		else
			GameManager.instance.inventory.CreateItem(equ.id, 1);

		RefreshEquipmentIcon(equ.equType, null);
	}

	public void ShowDeleteGroup(bool isShow = false)
	{
	}
    
    /// <summary>
    /// Order matters: the list is refreshed before its count sizes the grid, and the discard state
    /// is reset before the panel is shown. The grid is built once with three per line and a 100 by
    /// 80 cell size, then reused.
    /// </summary>
    public void Init()
    {
        GameManager.instance.exploreController.RefreshItemList();
        ClearGouItemList();
        
		if(itemContainer == null)
        {
			itemContainer = new ItemContainer(grid, "Prefab/UI/Widget/WarehouseItemWidget", itemList.Count, OnUpdateItem);
			itemContainer.lineCount = 3;
			itemContainer.SetSize(100, 80);
		}
		
		itemContainer.count = itemList.Count;
		itemContainer.ExcuteContainer();
		
		RefreshBagTitle();
        ShowDeleteGroup(false);
		RefreshBagEquipment();

        gameObject.SetActive(true); 
		ResetExecuteGameObj();
    }

	public void RefreshBagEquipment()
	{
		// Redraws every slot from the worn table, empty ones included, and clears the name label.
		foreach (var item in GameManager.instance.user.exploreController.WearEquipmentDic) {
			RefreshEquipmentIcon(item.Key, item.Value);
		}
		RefreshNamtLbl(null);
	}

	public bool isItemFull
	{
		get
		{
			// Counts entries, not amounts: 12 entries with a maximum of 12 is full.
			return itemList.Count >= GameManager.instance.exploreController.maxBagCount;
		}
	}
	
	/// <summary>
	/// Looks only at the first entry with this id. With amount 5 and maxCount 5 it returns true;
	/// with no such entry it returns false.
	/// </summary>
	public bool isItemPileFull(int itemId)
	{
		foreach (var item in itemList) {
			if(itemId == item.id)
			{
				return item.amount >= item.maxCount;
			}
		}
		return false;
	}

	/// <summary>
	/// True when any ConsumeItem stack of this id is below its exploreBagMax, for example amount 3
	/// with a maximum of 5. An absent id or a non-consumable gives false.
	/// </summary>
	public bool CanAddItem(int itemId)
	{
		foreach (var item in itemList) {
			if(item.id != itemId)
				continue;

			if(item is ConsumeItem)
			{
				var citem = (ConsumeItem)item;
				if(item.amount < citem.exploreBagMax)
					return true;
			}
		}
		return false;
	}
    
    private void RefreshBagTitle()
    {
        // Shows the localized label followed by count/max, such as 4/12.
        lblBagCount.text = Common.L("InventoryView_Space") + " " + itemList.Count + "/" + GameManager.instance.exploreController.maxBagCount; 
    }
    
	private void OnUpdateItem(int index, GameObject obj)
	{
		var widget = obj.GetComponent<WarehouseItemWidget>();
		widget.SetData(itemList[index]);
        // Every fill clears the check mark, so picks are not shown after a rebuild.
        widget.SetGou( false );
		widget.OnClickAction = OnClickItem;
	}

	public void RefreshNamtLbl(Item item = null)
	{
		lblItemName.text = item != null ? item.name : string.Empty;
	}

	public void ExtendBackpack()
	{
        Debug.LogError("You click on the extension backpack");
	}
    
    /// <summary>
    /// True means discard mode is off, so the next delete click turns it on.
    /// </summary>
    bool SwichBtn = true;
    
    public void OnClick_btn_Delete()
    {
        if(SwichBtn)
        {
            AudioManager.PlaySFX(SoundID.UI_open, 0);
            isCanDeleteItems = true;           
            TipLabel.SetActive(true);
            lblBagCount.gameObject.SetActive(false);	
            
            SwichBtn = false;
            
            
            if(OnStartDelMode != null)
                OnStartDelMode();
        }else
        {
            AudioManager.PlaySFX(SoundID.UI_close, 0);
            isCanDeleteItems = false;    
            TipLabel.SetActive(false);
            lblBagCount.gameObject.SetActive(true);	
             
            SwichBtn = true;
            
            if(OnEndDelMode != null)
                OnEndDelMode();
        }
    }
    
    /// <summary>
    /// Nothing happens when no item is picked. OnDiscardLootData gets the list before RefreshBag
    /// clears that same list, so a listener that needs the items later must copy them during the
    /// call.
    /// </summary>
    public void OnClick_btn_Gou()
    {                          
        if(GoutItemList.Count > 0)
        {
			foreach(var loot in GoutItemList)
			{
				GameManager.instance.exploreController.RemoveItem(loot.id, loot.amount);
			}

			if(OnDiscardLootData != null)
				OnDiscardLootData(GoutItemList);

			RefreshBag();

			if(OnEndDelMode != null)
				OnEndDelMode();
        }
    }
    
    /// <summary>
    /// Leaves discard mode visually and resets the toggle, but does not raise OnEndDelMode.
    /// </summary>
    public void ClearGouItemList()
    {
        GoutItemList.Clear();
        
        isCanDeleteItems = false;       
        TipLabel.SetActive(false);
        lblBagCount.gameObject.SetActive(true);	
        
        SwichBtn = true;
    }
    
    public void ChangeDeleteToGou()
    {
    }
    
    public void ChangeGouToDelete()
    {
    }
    
    /// <summary>
    /// Needs itemContainer, which Init creates.
    /// </summary>
    public void RefreshBag()
    {
		GameManager.instance.exploreController.RefreshItemList();
        ClearGouItemList();
        itemContainer.count = itemList.Count;
        itemContainer.ExcuteContainer();            
        RefreshBagTitle();
		ResetExecuteGameObj();
    }
    
    public void AddToDeleteItemList(Item item)
    {
        if(!GoutItemList.Contains(item))
            GoutItemList.Add(item);
    }
    
    public void RemoveDeleteItemList(Item item)
    {
        if(GoutItemList.Contains(item))
            GoutItemList.Remove(item);    
    }

	/// <summary>
	/// OnUpdateItem copies this delegate into each widget when the widget is filled, so a handler
	/// set later reaches widgets only after the next Init or RefreshBag.
	/// </summary>
	public System.Action<WarehouseItemWidget> OnClickItem;


	public void ResetExecuteGameObj()
	{
		executeGameObj.gameObject.SetActive(false);
	}

	System.Action useAction;
	System.Action discardAction;
	
	/// <summary>
	/// Each call replaces both callbacks; a null one makes its button do nothing.
	/// </summary>
	public void SetExecuteAction(System.Action use, System.Action discard)
	{
		useAction = use;
		discardAction = discard;
	}

	public void OnClickUse()
	{
		if(useAction != null)
		{
			useAction();
		}
	}

	public void OnClickDiscard()
	{
		if(discardAction != null)
		{
			discardAction();
		}
	}

	/// <summary>
	/// The use button is enabled for consumables marked isForCharacter and for every Equipment, and
	/// disabled for any other item. The bar is shown in all cases.
	/// </summary>
	public void SetExecuteMode(Item item)
	{
		if(item is ConsumeItem)
        {
			var ci = (ConsumeItem)item;
			UIWidgetTools.ChangeObjectEnable(ci.isForCharacter, useGameObj);
        }else if(item is Equipment){
            
			UIWidgetTools.ChangeObjectEnable(true, useGameObj);
        }else{

			UIWidgetTools.ChangeObjectEnable(false, useGameObj);
		}
        executeGameObj.gameObject.SetActive(true);
	}
	
	public UIPanel scrollPanel;
	
	/// <summary>
	/// Clears the clip offset and puts the panel back at a fixed local position.
	/// </summary>
	public void ResetScroll()
	{
		this.scrollPanel.clipOffset = UnityEngine.Vector2.zero;
		this.scrollPanel.transform.localPosition = new Vector3(0, -20, 0);
	}

	public void SetChest(bool b)
	{
		chestWidget.gameObject.SetActive(b);
	}

}
