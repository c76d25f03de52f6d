/*
 * Bar of one desk's consumables that the player drags onto characters to use. SetData fetches the
 * desk's list, centres the container and fills pooled ItemWidgets through an ItemContainer whose
 * Refresh callback binds entries by index. Pressing a widget enlarges it, enables its drag and
 * sets CameraController.isLock; releasing it undoes this. During a drag a clone widget shows the
 * item at the start position. On drop, the world object under the touch or a hovered StateWidget
 * decides whether a UseConsumItem event fires, and an emptied desk ends feeding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemWidgetGroup : MonoBehaviour
{
    public List<ConsumeItem> consumeItemList;

    public GameObject container;

    private ItemContainer itemContainer;

    private int deskId;
    private UIRect[] mRects;

    private Vector3 initPosition = new Vector3(0, -132, 0);

    public void SetData(int deskId)
    {
        this.deskId = deskId;
        gameObject.SetActive(true);
        consumeItemList = GameManager.instance.inventory.GetConsumeByDeskId(deskId);
        // Half the row width at 120 per item, the width given to SetSize. With 4 items, width is
        // 240 and x is -180, so slot centres at -180, -60, 60 and 180 are centred on zero.
        float width = consumeItemList.Count * 1f / 2 * 120f;
        container.transform.localPosition = new Vector3(-width + 60, container.transform.localPosition.y, container.transform.localPosition.z);
        if (itemContainer == null)
        {
            // The pool is created only once, with 9 slots and the Refresh binder; later calls only
            // update its count.
            itemContainer = new ItemContainer(container, "Prefab/UI/Widget/ItemWidget", 9, Refresh);
            itemContainer.SetSize(120,100);
            itemContainer.OnInit = InitWidget;
        }
        else
        {
            itemContainer.count = consumeItemList.Count;
        }
        itemContainer.ExcuteContainer();
        // The clone is created under this transform before RefreshRects, so SetAlpha fades it
        // along with the slots.
        RefreshCloneWidget();
        RefreshRects();

        // Colliders are gathered only on the first SetData, and ChangeBoxsState uses that array.
        if (boxs == null)
        {
            boxs = container.GetComponentsInChildren<BoxCollider>();
        }
    }

    public ItemWidget currentChooseWidget;

    private void OnWidgetPress(ItemWidget widget)
    {
        // Only one widget stays enlarged, because the previous one is released first.
        if (currentChooseWidget != null)
        {
            currentChooseWidget.OnItemRelease();
        }
        currentChooseWidget = widget;
        widget.SetScale(1.3f);
        widget.name.gameObject.SetActive(true);
        widget.GetComponent<UIDragDropItem>().ResetDrag();
        widget.GetComponent<UIDragDropItem>().enabled = true;
        // Set true here and cleared in OnWidgetRelease.
        CameraController.isLock = true;
    }

    private void OnWidgetRelease(ItemWidget widget)
    {
        widget.SetScale(1f);
        widget.name.gameObject.SetActive(false);
        widget.GetComponent<UIDragDropItem>().enabled = false;
        CameraController.isLock = false;
    }

    BoxCollider[] boxs;

    private void InitWidget(GameObject obj)
    {
        ItemWidget widget = obj.GetComponent<ItemWidget>();
        widget.itemPress = OnWidgetPress;
        widget.itemRelease = OnWidgetRelease;

        UIDragDropItem drag = obj.GetComponent<UIDragDropItem>();
        drag.OnDragComplete = OnDragEnd;
        drag.OnStartDrag = OnStartDrag;
        drag.enabled = true;
    }

    public void ChangeBoxsState(bool isEnabled)
    {
        foreach (BoxCollider box in boxs)
        {
            box.enabled = isEnabled;
        }
    }

    private void Refresh(int index, GameObject obj)
    {
        ItemWidget widget = obj.GetComponent<ItemWidget>();
        // Slots beyond the list length are bound to null, so spare pooled slots show no item.
        if (consumeItemList.Count > index)
        {
            widget.SetData(consumeItemList[index]);
        }
        else
        {
            widget.SetData(null, false);
        }
    }

    public GameObject currentDrag;
    private ItemWidget cloneWidget;

    private void OnStartDrag(GameObject obj)
    {
        Watchdog.Log("OnStartDrag", "OnStartDrag\t" + obj.transform.GetInstanceID());
        ItemWidget widget = obj.GetComponent<ItemWidget>();
        if (widget == null)
        {
            return;
        }
        widget.StartDrag();
        RefreshCloneWidget(widget);
        currentDrag = obj;
    }

    private void RefreshCloneWidget(ItemWidget widget = null)
    {
        // The clone is created lazily with its collider off, so it cannot catch the touches meant
        // for real widgets.
        if (cloneWidget == null)
        {
            cloneWidget = ResourcesManager.LoadGameWidget<ItemWidget>(transform);
            cloneWidget.isCloneObj = true;
            cloneWidget.GetComponent<BoxCollider>().enabled = false;
        }
        // With no widget given, the clone is cleared and moved to the origin but still activated.
        if (widget == null)
        {
            cloneWidget.SetData(null);
            cloneWidget.transform.position = Vector3.zero;
        }
        else
        {
            cloneWidget.SetData(widget != null ? widget.item : null);
            cloneWidget.transform.position = widget.transform.position;
        }
        cloneWidget.gameObject.SetActive(true);
    }

    private void OnDragEnd(GameObject obj)
    {
        Watchdog.Log("OnDragEn", "OnDragEnd\t" + obj.transform.GetInstanceID());
        ItemWidget widget = obj.GetComponent<ItemWidget>();
        if (widget == null)
        {
            return;
        }
        widget.OnDragEnd();
        cloneWidget.gameObject.SetActive(false);
        // A drop over "UI Root" counts as not over any widget, so the touch is raycast into the
        // world. Item 101 on "SO_501" fires the event with no character, and objects whose names
        // start with "NO_" supply a character from their CharacterActionController.
        if (UICamera.hoveredObject != null && UICamera.hoveredObject.name.Equals("UI Root"))
        {
            if (GameInput.isEndTouch)
            {
                GameObject hitObject = Common.Raycast(GameInput.touchPosition);
                if (hitObject != null)
                {
                    if (widget.item.id == 101 && hitObject.name.Equals("SO_501"))
                    {
                        EventManager.instance.OnEvent(EventEnum.UseConsumItem, null, obj);
                    }
                    else if (hitObject.name.StartsWith("NO_"))
                    {
                        EventManager.instance.OnEvent(EventEnum.UseConsumItem, hitObject.GetComponent<CharacterActionController>().cha, obj);
                    }
                }
            }
        }
        else if (UICamera.hoveredObject != null && UICamera.hoveredObject.name.StartsWith("StateWidget"))
        {
            // A drop on a StateWidget fires the event unless that character is exploring while an
            // explore is in progress.
            if (!UICamera.hoveredObject.GetComponent<StateWidget>().cha.isExplore || !GameManager.instance.exploreController.isExploring())
                EventManager.instance.OnEvent(EventEnum.UseConsumItem, UICamera.hoveredObject.GetComponent<StateWidget>().cha, obj);
        }
        // The dragged widget always returns to its slot, whether or not the item was used.
        widget.ResetPosition();
        // When this item's amount is zero and the desk has no consumables left, feeding ends and
        // hint 9501 is shown with the desk's name.
        if (widget.item.amount == 0 && GameManager.instance.inventory.GetConsumeByDeskId(deskId).Count == 0)
        {
            UIController.instance.GetUI<HomePageView>().EndFeed();
            Desk desk = CollisionModeManager.instance.GetDeskById(deskId);
            HintWidget.ShowHintWidget(9501, desk.deskData.name);
        }
        // The feed flag is cleared after a 0.01 second timer rather than at once.
        Timer.RunTimer(() => {
            HomePageView.isFeedState = false;
        }, 0.01f);
    }

    private void RefreshRects()
    {
        mRects = GetComponentsInChildren<UIRect>();
    }

    /// <summary>
    /// Applies to the rects collected at the last SetData.
    /// </summary>
    public void SetAlpha(float f)
    {
        foreach (UIRect rect in mRects)
        {
            rect.alpha = f;
        }
    }

    /// <summary>
    /// Unboxes the argument; anything but a boxed float throws InvalidCastException.
    /// </summary>
    public void SetAlpha(object f)
    {
        SetAlpha((float)f);
    }

    /// <summary>
    /// Stops running tweens on this object, snaps the group back to initPosition and disables every
    /// gathered collider.
    /// </summary>
    public void ResetChoose(object obj = null)
    {
        iTween.Stop(this.gameObject);
        transform.localPosition = initPosition;
        ChangeBoxsState(false);
    }

    /// <summary>
    /// Returns the first pooled object whose widget holds an item with this id, or null.
    /// </summary>
    public GameObject GetGuideObj(int itemId)
    {
        foreach(GameObject guideObj in itemContainer.listObj)
        {
            ItemWidget guideWidget = guideObj.GetComponent<ItemWidget>();
            if (guideWidget != null && guideWidget.item != null && guideWidget.item.id == itemId)
            {
                return guideWidget.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Throws if the pool has no objects.
    /// </summary>
    public GameObject GetFrist()
    {
        return itemContainer.listObj[0];
    }

}
