/*
 * Compact inventory with consumable, equipment and blueprint tabs, used beside an
 * ExploreInventorySelectView to move items into the explore bag. Init fills each page from the
 * inventory and opens the consumable tab; RefreshCurrentPage reloads only the visible tab,
 * applying that tab's filter. SetChooseItem takes two clicks: the first selects a widget and shows
 * its name and description, and a second on the same widget moves one of that item into the bag
 * and refreshes both sides.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SmallInventoryWidget : MonoBehaviour {

	public Bp_WarehousePageWidget consumable;
	public Bp_WarehousePageWidget equipment;
	public Bp_WarehousePageWidget bluePrint;
	
	/// <summary>
	/// currentPage and currentBtn are always set together, so currentBtn is non-null whenever
	/// currentPage is.
	/// </summary>
	Bp_WarehousePageWidget currentPage;
	Transform currentBtn;
	
	public Transform consumableBtn;
	public Transform equipmentBtn;
	public Transform bluePrintBtn;
	
	public UILabel name;
	public UILabel desc;
	
	public WarehouseItemWidget widget;
	
	void RefreshLanguage()
    {
        // Includes inactive children, so labels on hidden tabs are refreshed too.
        UILabel[] all = this.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel lb in all)
        {
            Language lang = lb.GetComponent<Language>();
            if (lang != null)
            {
                lang.RefreshLanguage();
            }
        }
    }
    
    public void Init()
    {
    	consumable.Init(this, GameManager.instance.inventory.GetItems<ConsumeItem>());
    	equipment.Init(this, GameManager.instance.inventory.GetItems<Equipment>());
    	bluePrint.Init(this, GameManager.instance.inventory.GetItems<DesignsItem>());
    	OnChooseConsumePage(consumable, consumableBtn);
    	
    	RefreshLanguage();
    }
    
    public void RefreshCurrentPage()
    {
    	if (currentPage != null)
    	{
    		if (currentPage == consumable)
    		{
    			currentPage.RefreshItemContainer(GameManager.instance.inventory.GetItems<ConsumeItem> (CheckConsumeItem));
    		}
    		else if (currentPage == equipment)
    		{
    			currentPage.RefreshItemContainer(GameManager.instance.inventory.GetItems<Equipment>());
    		}
    		else if (currentPage == bluePrint)
    		{
    			// Blueprints that are the aim item of any character's chosen desk with id 206 are
    			// left out of this tab.
    			List<int> ids = GameManager.instance.user.chas.Where(c => c.chooseDesk != null && c.chooseDesk.deskId == 206).Select(c => c.chooseDesk.deskAimItem.id).ToList();
    			currentPage.RefreshItemContainer(GameManager.instance.inventory.GetItems<DesignsItem>().Where(itm => !ids.Contains(itm.id)).ToList());
    		}
    	}
    }
    
    private bool CheckConsumeItem(Item itm)
	{
		// Only items with a positive explore bag limit and a type other than 6 or 7 appear on the
		// consumable tab.
		return itm.exploreBagMax > 0 && itm.type != 6 && itm.type != 7;
	}
	
	/// <summary>
	/// Works for any of the three tabs: it hides the old page and restores its button scale, shows
	/// the new page with its button enlarged to 1.3, and clears the selection.
	/// </summary>
	public void OnChooseConsumePage(Bp_WarehousePageWidget page, Transform btn)
	{
		if (currentPage != null)
		{
			currentPage.gameObject.SetActive(false);
			currentBtn.localScale = Vector3.one;
		}
		
		currentPage = page;
		currentBtn = btn;
		
		RefreshCurrentPage();
		
		currentPage.gameObject.SetActive(true);
		currentBtn.localScale = new Vector3(1.3f,1.3f,1.3f);
		
		desc.text = string.Empty;
		name.text = string.Empty;
		
		widget = null;
		
		AudioManager.PlaySFX (SoundID.UI_select_c);
	}
	
	public void SetChooseItem(WarehouseItemWidget widget)
	{
		var view = UIController.instance.GetUI<ExploreInventorySelectView>();
		// A click on a different widget, or a null argument, changes the selection; a repeat click
		// on the selected widget falls through to the move branch below.
		if (this.widget != widget || widget == null)
		{
			if (this.widget != null)
			{
				this.widget.ResetSize();
			}
			
			this.widget = widget;
			
			if (this.widget == null)
			{
				name.text = string.Empty;
				desc.text = string.Empty;
			}
			else
			{
				name.text = widget.item.name;
				desc.text = widget.item.desc;
				
				// Only one side may hold a selection, so the explore view's selected widget is
				// shrunk and cleared.
				if (view.widget != null)
				{
	                view.widget.ResetSize();
	                view.widget = null;
				}
							
				AudioManager.PlaySFX (SoundID.UI_select_b);
			}
		}
		else
		{
			if (view.widget != null)
			{
                view.widget.ResetSize();
                view.widget.chooseHandller.CancelSelectWidget();
			}
			
			// move Item
			if (name.text == widget.item.name)
			{
			    // Equipment the bag does not hold yet is worn directly; equipment already held
			    // falls through to the normal add path.
			    if (widget.item is Equipment)
			    {
			        Equipment equ = (Equipment)(widget.item);
			        if (!view.exploreBag.hasEqu(equ))
			        {
        				view.exploreBag.WearEquipment(equ.equType, equ);
        				GameManager.instance.inventory.RemoveItem(widget.item.id, 1);
        			    if (!GameManager.instance.inventory.hasItem(widget.item.id, 1))
        				{
        					SetChooseItem(null);
        				}
        				view.exploreBag.RefreshBag();
        				widget.RefreshWidget();
        				RefreshCurrentPage();
        				AudioManager.PlaySFX (SoundID.UI_select_d);
        			    return;
			        }
			    }
			    
			    // Blueprints that are the aim of a desk 206 are never moved.
			    if (GameManager.instance.user.chas.Any(c => c.chooseDesk != null && c.chooseDesk.deskId == 206 && c.chooseDesk.deskAimItem.id == widget.item.id))
			    {
			        return;
			    }
				// A full bag still accepts an item that CanAddItem allows.
				if (view.exploreBag.isItemFull && !view.exploreBag.CanAddItem(widget.item.id))
				{
				    return;
				}
				GameManager.instance.exploreController.AddItemForInventory(widget.item.id);
				// When the last copy leaves the inventory, the selection is cleared.
				if (!GameManager.instance.inventory.hasItem(widget.item.id, 1))
				{
					SetChooseItem(null);
					view.masllBag.RefreshCurrentPage();
				}
				view.exploreBag.RefreshBag();
				widget.RefreshWidget();
                AudioManager.PlaySFX (SoundID.UI_select_d);
			}
		}
	}
}
