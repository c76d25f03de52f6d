/*
 * Lets the player browse the inventory in three tabbed lists and move equipment between the
 * inventory and the characters shown in the backpack panel. OnShowSetup picks a character and a
 * tab. Each click handler then goes through SelectCharacter, SelectInventoryItem,
 * SelectCharacterItem, SetEquipment or UnsetEquipment. Equipping and unequipping write to the
 * character GameManager returns for the current character's id and to GameManager's inventory,
 * then rebuild the item lists and redraw both containers. The view keeps one current character, at
 * most one selected item across both panels, and the current tab, and all of these are cleared
 * when hiding finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InventoryView : UIView
{
	/// <summary>
	/// None is the state before a tab is shown and after hiding; SwitchTab does nothing for it.
	/// </summary>
	public enum InventoryTab
	{
		None,
		Consumable,
		Equipment,
		Blueprint
	}

	public InventoryItemContainer inventoryItemContainer;

	public BackpackItemContainer backpackItemContainer;

	public UILabel itemNameLabel;

	public UILabel itemDescriptionLabel;

	public UIWidget consumableTab;

	public UIWidget equipmentTab;
	
	public UIWidget blueprintTab;

	/// <summary>
	/// Snapshots of the inventory by item type, rebuilt together by RefreshInventoryData after
	/// every equip or unequip, and null while the view is hidden.
	/// </summary>
	private List<Item> consumableItemList;

	private List<Item> equipmentItemList;
	
	private List<Item> blueprintItemList;

	private Character currentCharacter;

	/// <summary>
	/// Item picked in the inventory list; a second click on the same equipment equips it. At most
	/// one of this and selectedCharacterItem is non-null.
	/// </summary>
	private Item selectedInventoryItem;

	/// <summary>
	/// Item picked in the character's equipment slots; a second click on it unequips it.
	/// </summary>
	private Item selectedCharacterItem;

	public UISprite mask;

	private InventoryTab currentTab = InventoryTab.None;

	private bool isEquipmentPage
	{
		get
		{
			return currentTab == InventoryTab.Equipment;
		}
	}

	/// <summary>
	/// True only while OnShowSetup runs, so SelectCharacter skips the selection sound during setup.
	/// </summary>
	private bool isShowSetup = false;

	/// <summary>
	/// When set, Back hides this view instead of showing the home page, and OnHideDone runs this
	/// once and clears it.
	/// </summary>
	private Action onHideView;

	public override void OnShowSetup(params object[] obj)
	{
		Character character = null;

		// Callers that pass any arguments must pass both the hide callback at index 0 and the
		// character at index 1, since obj[1] is read unconditionally.
		if (obj.Length > 0)
		{
			onHideView = (Action)obj[0];
			character = (Character)obj[1];
		}
		// Anchors the mask to the main UI with each edge pushed 20 units outward, and re-evaluates
		// the anchors every update.
		mask.SetAnchor(MainUI.instance.gameObject.transform);
		mask.topAnchor.absolute = 20;
		mask.leftAnchor.absolute = -20;
		mask.rightAnchor.absolute = 20;
		mask.bottomAnchor.absolute = -20;
		mask.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		
		isShowSetup = true;

		selectedInventoryItem = null;
		RefreshInventoryItemInfo();

		backpackItemContainer.SetData(GameManager.instance.user.chas, OnClick_CharacterIconWidget, OnClick_BackpackEquipmentWidget);
		// The given character's head widget is matched by reference and selected, and the view
		// opens on the Equipment tab; if no widget matches, currentCharacter is left as it was.
		if (character != null)
		{
			foreach (GameObject listItem in backpackItemContainer.itemContainer.listObj)
			{
				CharacterHeadItemWidget characterHeadItemWidget = listItem.GetComponent<CharacterHeadItemWidget>();
				if (characterHeadItemWidget.character == character)
				{
					OnClick_CharacterIconWidget(characterHeadItemWidget);
					break;
				}
			}
			
			RefreshInventoryData(InventoryTab.Equipment);
			SetCharacterEquipmentLock();
		}
		else
		{
			// Null selects the first character in the list. This runs before RefreshInventoryData,
			// so on a fresh show SelectCharacter still sees currentTab as None; the tab switch
			// that follows refreshes the backpack hints with the real tab.
			OnClick_CharacterIconWidget(null);
			RefreshInventoryData(InventoryTab.Consumable);
		}
		
		isShowSetup = false;
	}

	protected override void OnWillShow()
	{
		base.OnWillShow();
		AudioManager.PlaySFX(SoundID.UI_open);
	}

	protected override void OnWillHide()
	{
	}

	/// <summary>
	/// Clearing currentCharacter matters because OnClick_CharacterIconWidget only selects a widget
	/// whose character differs from it, so the next show reselects and refreshes even the same
	/// character.
	/// </summary>
	protected override void OnHideDone()
	{
		consumableItemList = null;
		equipmentItemList = null;
		blueprintItemList = null;
		currentCharacter = null;
		selectedInventoryItem = null;
		selectedCharacterItem = null;
		currentTab = InventoryTab.None;

		if (onHideView != null)
		{
			onHideView();
			onHideView = null;
		}
		// OnClick_Back sets isPass to true; it is set back to false here once hiding has finished.
		CameraController.instance.isPass = false;
	}
	
	public override void OnBackPressed()
	{
		OnClick_Back();
	}
	
	public void OnClick_Back()
	{
		if (!CanClick)
		{
			return;
		}

		CameraController.instance.isPass = true;

		// Without a callback, the view plays the close sound and goes to the home page. With one,
		// it only hides itself so that OnHideDone can run the callback.
		if (onHideView == null)
		{
			AudioManager.PlaySFX(SoundID.UI_close);
			UIController.instance.Show<HomePageView>();
		}
		else
		{
			UIController.instance.Hide<InventoryView>();
		}
	}
	
	/// <summary>
	/// The isCallByMethod defaults differ: this method and OnClick_BlueprintTab default to true,
	/// which is silent, while OnClick_EquipmentTab defaults to false. Only callers passing false
	/// get the select sound.
	/// </summary>
	public void OnClick_ConsumableTab(bool isCallByMethod = true)
	{
		if(!isCallByMethod)
			AudioManager.PlaySFX(SoundID.UI_select_c);

		currentTab = InventoryTab.Consumable;
		inventoryItemContainer.SetData(consumableItemList, OnClick_InventoryItemWidget);
		// The active tab is marked by scaling it to 1.1 and setting the others back to 1.
		consumableTab.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f); 
		equipmentTab.transform.localScale = new Vector3(1f, 1f, 1f); 
		blueprintTab.transform.localScale = new Vector3(1f, 1f, 1f); 
		// Switching tabs clears the inventory selection and empties the name and description
		// labels.
		SelectInventoryItem(null);
		SetCharacterEquipmentLock();
		backpackItemContainer.RefreshEquipmentBuide(currentCharacter, currentTab);
	}
	
	/// <summary>
	/// SwitchTab passes true explicitly because the false default here would play the sound.
	/// </summary>
	public void OnClick_EquipmentTab(bool isCallByMethod = false)
	{
		if(!isCallByMethod)
			AudioManager.PlaySFX(SoundID.UI_select_c);

		currentTab = InventoryTab.Equipment;
		inventoryItemContainer.SetData(equipmentItemList, OnClick_InventoryItemWidget);
		consumableTab.transform.localScale = new Vector3(1f, 1f, 1f); 
		equipmentTab.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);  
		blueprintTab.transform.localScale = new Vector3(1f, 1f, 1f); 
		SelectInventoryItem(null);
		SetCharacterEquipmentLock();
		backpackItemContainer.RefreshEquipmentBuide(currentCharacter, currentTab);
	}
	
	public void OnClick_BlueprintTab(bool isCallByMethod = true)
	{
		if(!isCallByMethod)
			AudioManager.PlaySFX(SoundID.UI_select_c);
		
		currentTab = InventoryTab.Blueprint;
		inventoryItemContainer.SetData(blueprintItemList, OnClick_InventoryItemWidget);
		consumableTab.transform.localScale = new Vector3(1f, 1f, 1f); 
		equipmentTab.transform.localScale = new Vector3(1f, 1f, 1f); 
		blueprintTab.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);  
		SelectInventoryItem(null);
		SetCharacterEquipmentLock();
		backpackItemContainer.RefreshEquipmentBuide(currentCharacter, currentTab);
	}

	public void OnClick_CharacterIconWidget(CharacterHeadItemWidget widget = null)
	{
		if (widget == null)
		{
			// Assumes the backpack list holds at least one character widget.
			widget = backpackItemContainer.itemContainer.listObj[0].GetComponent<CharacterHeadItemWidget>();
		}
		if (widget.character != currentCharacter)
		{
			backpackItemContainer.ResetHeadIcons();
			widget.SetSelected(true);
			SelectCharacter(widget.character);
		}
	}

	/// <summary>
	/// A first click on a different item selects it. A second click on the selected item equips it
	/// if it is Equipment; other item types are only ever selected.
	/// </summary>
	private void OnClick_InventoryItemWidget(InventoryItemWidget widget)
	{
		if (widget.item != selectedInventoryItem)
		{
			inventoryItemContainer.ResetWidgets();
			widget.OnSelected(widget.item is Equipment);
			SelectInventoryItem(widget.item);
		}
		else if (widget.item is Equipment)
		{
			Equipment equipment = (Equipment)widget.item;
			// Slot types for which jobNeedEqu returns true cannot be changed from this view.
			if (currentCharacter.jobNeedEqu(equipment.equType))
			{
				return;
			}

			// Confirmation is asked only when the game is waiting and the chosen desk is not
			// shabby, is idle, and needs equipment of this slot type that is not this item.
			// Confirming equips the item anyway, drops the desk choice and returns the character
			// to idle.
			if (GameManager.instance.isWait && currentCharacter.chooseDesk != null && !currentCharacter.chooseDesk.isShabby && currentCharacter.chooseDesk.isIdleState && currentCharacter.chooseDesk.needEquId != 0 && currentCharacter.chooseDesk.needEquType == equipment.equType && !currentCharacter.chooseDesk.isNeedEqu(equipment.id))
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("message", Common.L("InventoryView_1"));
				dictionary.Add("icon", "NO_" + string.Format("{0:000}", currentCharacter.id));
				dictionary.Add("onConfirm", (Action)delegate
				{
					// widget.item is read when the dialog is confirmed, not when it was opened.
					SetEquipment((Equipment)widget.item);
					currentCharacter.CancelChooseDesk();
					currentCharacter.actionController.StartIdle();
					AudioManager.PlaySFX(SoundID.UI_select_d);
				});
				dictionary.Add("onCancel", (Action)delegate
				{
					AudioManager.PlaySFX(SoundID.UI_select_d);
				});
				dictionary.Add("shouldShowMask", true);
				dictionary.Add("iconScale", 1f);
				UIController.instance.Show<PublicDialogView>(dictionary);
			}
			else
			{
				SetEquipment(equipment);
				AudioManager.PlaySFX(SoundID.UI_select_d);
			}
		}
	}

	/// <summary>
	/// Empty slots are ignored. A first click selects the worn item, and a second click unequips it
	/// unless jobNeedEqu reserves that slot type.
	/// </summary>
	private void OnClick_BackpackEquipmentWidget(InventoryItemWidget widget)
	{
		if (widget.item == null)
		{
			return;
		}
		if (widget.item != selectedCharacterItem)
		{
			backpackItemContainer.ResetEquipmentWidgets(currentCharacter);
			widget.OnSelected(true);
			SelectCharacterItem(widget.item);
		}
		else if (widget.item is Equipment)
		{
			Equipment equipment = (Equipment)widget.item;
			if (currentCharacter.jobNeedEqu(equipment.equType))
			{
				return;
			}
			UnsetEquipment(equipment.equType);
			AudioManager.PlaySFX(SoundID.UI_select_d);
		}
	}

	private void SwitchTab(InventoryTab tab)
	{
		switch (tab)
		{
		case InventoryTab.Consumable:
			OnClick_ConsumableTab();
			break;
		case InventoryTab.Equipment:
			OnClick_EquipmentTab(true);
			break;
		case InventoryTab.Blueprint:
			OnClick_BlueprintTab();
			break;
		}
	}

	/// <summary>
	/// Clearing selectedCharacterItem keeps a slot of the previous character from staying selected.
	/// </summary>
	private void SelectCharacter(Character character)
	{
		currentCharacter = character;
		selectedCharacterItem = null;
		RefreshBackpackCharacterData();
		SetCharacterEquipmentLock();
		backpackItemContainer.RefreshEquipmentBuide(currentCharacter, currentTab);
		if (character != null && !isShowSetup)
		{
			AudioManager.PlaySFX(SoundID.UI_select_c);
		}
	}

	/// <summary>
	/// SelectInventoryItem and SelectCharacterItem clear each other. For example, selecting an
	/// inventory item calls SelectCharacterItem(null), which stores null and does not call back
	/// because its argument is null, then refreshes. Each non-null selection plays the item sound.
	/// </summary>
	private void SelectInventoryItem(Item item)
	{
		selectedInventoryItem = item;
		if (item != null)
		{
			SelectCharacterItem(null);
			AudioManager.PlaySFX(SoundID.UI_select_b);
		}
		RefreshInventoryItemInfo();
	}

	private void SelectCharacterItem(Item item)
	{
		selectedCharacterItem = item;
		if (item != null)
		{
			SelectInventoryItem(null);
			AudioManager.PlaySFX(SoundID.UI_select_b);
		}
		RefreshSelectItemInfo();
	}

	/// <summary>
	/// Equipment slots are locked on every tab except Equipment.
	/// </summary>
	private void SetCharacterEquipmentLock()
	{
		backpackItemContainer.SetEquipmentLock(!isEquipmentPage, currentCharacter);
	}

	/// <summary>
	/// The order matters. For example, equipping sword B in a weapon slot that holds sword A first
	/// force-unequips A, which returns one A to the inventory with no desk dialog. Then one B is
	/// removed, and the GetCopy result, not the clicked list entry, goes into the slot.
	/// </summary>
	private void SetEquipment(Equipment equipment)
	{
		equipment = (Equipment)equipment.GetCopy();
		UnsetEquipment(equipment.equType, true);
		GameManager.instance.inventory.RemoveItem(equipment.id, 1);
		GameManager.instance.GetChaById(currentCharacter.id).WearEquipmentDic[equipment.equType] = equipment;
		RefreshInventoryData(InventoryTab.Equipment);
		RefreshInventoryItemInfo();
		RefreshBackpackCharacterData();
		RefreshSelectItemInfo();
	}

	/// <summary>
	/// An empty slot does nothing. Without isForce, removing an item that the idle, non-shabby
	/// chosen desk needs while the game waits asks for confirmation first. Confirming cancels the
	/// desk choice, returns the character to idle and calls this method again, which checks the
	/// conditions again.
	/// </summary>
	private void UnsetEquipment(Equipment.EquipmentType equipmentType, bool isForce = false)
	{
		Equipment equipment = GameManager.instance.GetChaById(currentCharacter.id).WearEquipmentDic[equipmentType];
		if (equipment == null)
		{
			return;
		}

		if (!isForce && GameManager.instance.isWait && currentCharacter.chooseDesk != null && !currentCharacter.chooseDesk.isShabby && currentCharacter.chooseDesk.isIdleState && currentCharacter.chooseDesk.isNeedEqu(equipment.id))
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("message", Common.L("InventoryView_2"));
			dictionary.Add("icon", "NO_" + string.Format("{0:000}", currentCharacter.id));
			dictionary.Add("onConfirm", (Action)delegate
			{
				currentCharacter.CancelChooseDesk();
				currentCharacter.actionController.StartIdle();
				UnsetEquipment(equipmentType);
				AudioManager.PlaySFX(SoundID.UI_select_d);
			});
			dictionary.Add("onCancel", (Action)delegate
			{
				AudioManager.PlaySFX(SoundID.UI_select_d);
			});
			dictionary.Add("shouldShowMask", true);
			dictionary.Add("iconScale", 1f);
			UIController.instance.Show<PublicDialogView>(dictionary);
		}
		else
		{
			_UnsetEquipment(equipment);
		}
	}
	
	/// <summary>
	/// Clears the slot and returns one of the item's id to the inventory. Unlike SetEquipment, it
	/// also refreshes the backpack hints for the current tab.
	/// </summary>
	private void _UnsetEquipment(Equipment equ)
	{
		GameManager.instance.GetChaById(currentCharacter.id).WearEquipmentDic[equ.equType] = null;
		GameManager.instance.inventory.CreateItem(equ.id, 1);
		RefreshInventoryData(InventoryTab.Equipment);
		RefreshInventoryItemInfo();
		RefreshBackpackCharacterData();
		RefreshSelectItemInfo();
		backpackItemContainer.RefreshEquipmentBuide(currentCharacter, currentTab);
	}

	/// <summary>
	/// Re-reads all three lists even though only one tab is shown; equip and unequip always come
	/// back to the Equipment tab through here. The assignment after SwitchTab only changes anything
	/// for None, which SwitchTab leaves untouched.
	/// </summary>
	private void RefreshInventoryData(InventoryTab refreshTab)
	{
		consumableItemList = GameManager.instance.inventory.GetItems<ConsumeItem>();
		equipmentItemList = GameManager.instance.inventory.GetItems<Equipment>();
		blueprintItemList = GameManager.instance.inventory.GetItems<DesignsItem>();
		SwitchTab(refreshTab);
		currentTab = refreshTab;
	}

	private void RefreshInventoryItemInfo()
	{
		if (selectedInventoryItem == null)
		{
			itemNameLabel.text = string.Empty;
			itemDescriptionLabel.text = string.Empty;
		}
		else 
		{
			// Blueprints the user has learned get a localized suffix after their name.
			if (selectedInventoryItem is DesignsItem && GameManager.instance.user.learnDesignsItemId.Contains(selectedInventoryItem.id)) {
				// 已解鎖
				itemNameLabel.text = selectedInventoryItem.name + " " + Common.L("WarehouseWidget_1");
			} else {
				// 未解鎖
				itemNameLabel.text = selectedInventoryItem.name;
			}
			itemDescriptionLabel.text = selectedInventoryItem.desc;
		}
	}

	/// <summary>
	/// Passes the character GameManager returns for the id, so the panel shows the equipment just
	/// written by SetEquipment or _UnsetEquipment.
	/// </summary>
	private void RefreshBackpackCharacterData()
	{
		backpackItemContainer.SetCharacter(GameManager.instance.GetChaById(currentCharacter.id), currentTab);
	}

	private void RefreshSelectItemInfo()
	{
		Debug.Log("RefreshBackpackItemInfo");
		// Removes leftover highlights: hides the character equipment icon when no slot item is
		// selected, and resets the inventory widgets when no inventory item is selected.
		if (selectedCharacterItem == null)
		{
			backpackItemContainer.HideChaEquIcon();
		}
		if (selectedInventoryItem == null)
		{
			inventoryItemContainer.ResetWidgets();
		}
	}
}
