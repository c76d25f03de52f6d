using System;
using UnityEngine;

/// <summary>
/// One item in a row or over a desk: icon, count and a name shown while the item is held. In a
/// desk's feed row it is pressed and dragged onto a character, and the drop uses one of it.
/// In explore mode (harvest marker, pickup marker) it only shows the item and reports clicks.
/// </summary>
public class ItemWidget : MonoBehaviour, IEventHandler
{
    public UISprite icon;
    public UILabel count;
    public new UILabel name;

    [NonSerialized]
    public Item item;

    [HideInInspector]
    public bool isCloneObj;

    public Action<ItemWidget> itemPress;
    public Action<ItemWidget> itemRelease;
    public Action OnClickWiget;

    private bool isExploreMode;
    private bool isDraging;
    private Vector3 dragStartPosition;

    void Start()
    {
        EventManager.instance.AddEventListener(EventEnum.UseConsumItem, this);
    }

    void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(EventEnum.UseConsumItem, this);
    }

    /// <summary>
    /// A null item empties the widget; isShow false hides it (a slot past the end of the row).
    /// </summary>
    public void SetData(Item item, bool isShow = true, bool isShowCount = true)
    {
        this.item = item;
        gameObject.SetActive(isShow);
        if (item == null)
        {
            icon.spriteName = string.Empty;
            count.text = string.Empty;
            name.text = string.Empty;
            return;
        }
        icon.spriteName = item.Icon();
        name.text = item.name;
        count.text = item.amount.ToString();
        count.gameObject.SetActive(isShowCount);
    }

    public void SetExploreMode()
    {
        isExploreMode = true;
        name.gameObject.SetActive(false);
    }

    public void SetScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// NGUI press: a row item is raised by its group while held, and lowered when the finger lifts.
    /// </summary>
    public void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            OnItemRelease();
            return;
        }
        if (isExploreMode || isCloneObj || isDraging || item == null)
        {
            return;
        }
        if (itemPress != null)
        {
            itemPress(this);
        }
    }

    /// <summary>
    /// NGUI click.
    /// </summary>
    public void OnClick()
    {
        if (OnClickWiget != null)
        {
            OnClickWiget();
        }
    }

    public void OnItemRelease()
    {
        if (itemRelease != null)
        {
            itemRelease(this);
        }
    }

    /// <summary>
    /// Feeding lasts while the item is dragged, so the scene desks stop taking taps and the drop
    /// reaches the character under it.
    /// </summary>
    public void StartDrag()
    {
        isDraging = true;
        dragStartPosition = transform.localPosition;
        HomePageView.isFeedState = true;
    }

    /// <summary>
    /// The drop ends the hold too: the drop hides a used-up item's slot, and a hidden object gets
    /// no press release.
    /// </summary>
    public void OnDragEnd()
    {
        isDraging = false;
        OnItemRelease();
    }

    /// <summary>
    /// Back to the slot, showing what is left; a used-up item leaves its slot empty.
    /// </summary>
    public void ResetPosition()
    {
        transform.localPosition = dragStartPosition;
        SetData(item, item != null && item.amount > 0);
    }

    /// <summary>
    /// An item dropped on a character is used by that character; wood dropped on the furnace (no
    /// character) feeds it. Either use takes one from the inventory, and a refused use takes none.
    /// </summary>
    public void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        if (e != EventEnum.UseConsumItem || (obj as GameObject) != gameObject)
        {
            return;
        }
        ConsumeItem consume = (ConsumeItem)item;
        if (character != null)
        {
            if (!character.UseConsumeItem((ConsumeItem)consume.GetCopy()))
            {
                return;
            }
        }
        else
        {
            consume.ExcuteItemCommond(null);
        }
        GameManager.instance.inventory.RemoveItem(consume.id, 1);
    }
}
