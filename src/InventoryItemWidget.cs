/*
 * One slot in the item page. SetData stores the item and the click callback, clears the selection
 * sprites and redraws the slot. RefreshWidget shows the icon and count, and a slot whose item
 * amount has reached zero drops the item and shows the default empty sprite. SetLock blocks clicks
 * and shows the disabled sprite. RefreshBuideIcon shows a marker on equipment that the character's
 * chosen desk needs.
 */
using UnityEngine;

/// <summary>
/// The widget appears at the center of item page.
/// 這個是在道具頁中心部分出現的widget。
/// </summary>
public class InventoryItemWidget : MonoBehaviour
{

    /// <summary>
    /// The item icon sprite.
    /// </summary>
    public UISprite itemIconSprite;
    /// <summary>
    /// 物件數量文字顯示
    /// </summary>
    public UILabel itemAmountLabel;
    /// <summary>
    /// 該物件被選中出現的Image
    /// </summary>
    public UISprite selectedSprite;
    /// <summary>
    /// 該物件可被...交互作用? Image
    /// </summary>
    public UISprite modifySprite;
    /// <summary>
    /// 當沒有設置任何Icon的物件格時顯示提示用的Image
    /// </summary>
    public UISprite defaultIconSprite;
    /// <summary>
    /// 當該物件格未解鎖時，顯示該物件格未解鎖的Image
    /// </summary>
    public UISprite disableIconSprite;

    /// <summary>
    /// Only RefreshBuideIcon uses this. It must be assigned, because both of that method's branches
    /// use it.
    /// </summary>
    public UISprite buideIcon;

    /// <summary>
    /// The item.
    /// </summary>
    [HideInInspector]
    public Item item;

    public bool isHideItemCount;

    private System.Action<InventoryItemWidget> onClick;
    private bool isLocked;

    public void SetData(Item item, System.Action<InventoryItemWidget> onClick)
    {
        this.item = item;
        this.onClick = onClick;
        OnDeselected();
        RefreshWidget();
    }

    public void SetLock(bool isLocked)
    {
        this.isLocked = isLocked;
        // The disabled sprite is optional. Without it, only the click-blocking flag changes.
        if (disableIconSprite != null)
        {
            if (isLocked)
            {
                disableIconSprite.enabled = true;
            }
            else
            {
                disableIconSprite.enabled = false;
            }
        }
    }

    public void RefreshBuideIcon(Character cha, InventoryView.InventoryTab currentTab)
    {
        // Every condition must hold. Because && short-circuits, cha is only read on the Equipment
        // tab with a non-null item, so a null cha is tolerated elsewhere.
        if (currentTab == InventoryView.InventoryTab.Equipment && item != null && cha.chooseDesk != null && cha.chooseDesk.isShabby == false &&
            cha.chooseDesk.isIdleState && cha.chooseDesk.isNeedEqu(item.id) && cha.chooseDesk.HasEquipment())
        {
            buideIcon.gameObject.SetActive(true);
        }
        else
        {
            buideIcon.gameObject.SetActive(false);
        }
    }

    public void RefreshWidget()
    {
        // A zero amount clears the item reference for good, so later click callbacks receive this
        // widget with item null.
        if (item != null && item.amount == 0)
        {
            item = null;
        }
        if (item == null)
        {
            itemIconSprite.spriteName = string.Empty;
            itemAmountLabel.text = string.Empty;
            if (defaultIconSprite != null)
            {
                defaultIconSprite.enabled = true;
            }
        }
        else
        {
            itemIconSprite.spriteName = item.Icon();
            itemAmountLabel.text = item.amount.ToString();
            if (defaultIconSprite != null)
            {
                defaultIconSprite.enabled = false;
            }
        }
        // isHideItemCount hides the count label whether or not the slot holds an item.
        itemAmountLabel.gameObject.SetActive(!isHideItemCount);
    }

    public void OnClick()
    {
        // A locked slot only logs a warning and never reaches the callback.
        if (isLocked)
        {
            Debug.LogWarning("TODO: This icon is locked, play sfx here!");
            return;
        }

        if (onClick != null)
        {
            onClick(this);
        }
    }

    [HideInInspector]
    public void OnDeselected()
    {
        selectedSprite.enabled = false;
        modifySprite.enabled = false;
    }

    [HideInInspector]
    public void OnSelected(bool canModify)
    {
        selectedSprite.enabled = true;
        // canModify decides whether the modify sprite appears along with the selection frame.
        modifySprite.enabled = canModify;
    }
}
