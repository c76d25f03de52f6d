/*
 * Warehouse display with consumable, equipment and blueprint tabs that share one name and
 * description panel. Init loads each page from the inventory and opens the consumable tab
 * silently. Each tab handler shows exactly one page, enlarges its button to 1.3 and clears the
 * panel, and item clicks reach SetChooseItem from the pages' slots.
 */
using UnityEngine;

public class WarehouseWidget : MonoBehaviour {

    //three button
    public WarehousePageWidget consumable;
    public WarehousePageWidget equipment;
    public WarehousePageWidget bluePrint;

    public Transform consumableBtn;
    public Transform equipmentBtn;
    public Transform bluePrintBtn;
    public UILabel name;
    public UILabel desc;
	
	public void Init()
	{
		consumable.Init(this, GameManager.instance.inventory.GetItems<ConsumeItem>());
		equipment.Init(this, GameManager.instance.inventory.GetItems<Equipment>());
		bluePrint.Init(this, GameManager.instance.inventory.GetItems<DesignsItem>());
		
		// Passing true skips the select sound during setup.
		OnClickShowConsumablePage(true);
		
	}
	
	public void OnClickShowConsumablePage(bool mute = false)
	{
	    if (!mute)	AudioManager.PlaySFX (SoundID.UI_select_c);
	    consumable.gameObject.SetActive(true);
	    equipment.gameObject.SetActive(false);
	    bluePrint.gameObject.SetActive(false);

	    consumableBtn.localScale = new Vector3(1.3f, 1.3f, 1.3f);
	    equipmentBtn.localScale = Vector3.one;
	    bluePrintBtn.localScale = Vector3.one;

	    name.text = string.Empty;
	    desc.text = string.Empty;
	}
	
	public void OnClickShowEquipmentPage()
	{
			AudioManager.PlaySFX (SoundID.UI_select_c);
	    consumable.gameObject.SetActive(false);
	    equipment.gameObject.SetActive(true);
	    bluePrint.gameObject.SetActive(false);

	    consumableBtn.localScale = Vector3.one;
	    equipmentBtn.localScale = new Vector3(1.3f, 1.3f, 1.3f); 
	    bluePrintBtn.localScale = Vector3.one;

	    name.text = string.Empty;
	    desc.text = string.Empty;
	}
	
	public void OnClickShowBluePrintPage()
	{
			AudioManager.PlaySFX (SoundID.UI_select_c);
	    consumable.gameObject.SetActive(false);
	    equipment.gameObject.SetActive(false);
	    bluePrint.gameObject.SetActive(true);

	    consumableBtn.localScale = Vector3.one;
	    equipmentBtn.localScale = Vector3.one;
	    bluePrintBtn.localScale = new Vector3(1.3f, 1.3f, 1.3f);

	    name.text = string.Empty;
	    desc.text = string.Empty;
	}
	
	public void SetChooseItem(WarehouseItemWidget widget)
	{
		// A blueprint whose id is in the user's learned list gets a localized suffix after its
		// name.
		if (widget.item is DesignsItem && GameManager.instance.user.learnDesignsItemId.Contains(widget.item.id))
		{
		    name.text = widget.item.name + Common.L("WarehouseWidget_1");
		}
		else
		{
		    name.text = widget.item.name;
		}
	    
	    desc.text = widget.item.desc;
	    
	    // Every click replays the select sound, even on the item already shown.
	    AudioManager.PlaySFX (SoundID.UI_select_b);
	}
}
