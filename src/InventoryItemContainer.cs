/*
 * Lays out a list of items as a grid of InventoryItemWidgets, four per row, and returns the scroll
 * view to its start each time data is set. SetData stores the list and the click callback, and
 * OnUpdateItem binds both to each slot by index.
 */
using UnityEngine;
using System.Collections.Generic;


using System;
using UnityEngine.SceneManagement;

public class InventoryItemContainer : MonoBehaviour {
    public ItemContainer itemContainer;
    List<Item> itemList;
    System.Action<InventoryItemWidget> onClick;

    public UIPanel scrollPanel;
    public UIScrollView myScroll;

    public void SetData(List<Item> itemList, System.Action<InventoryItemWidget> onClick) {
        this.itemList = itemList;

        this.onClick = onClick;

        // Built once with four items per row and 100x90 cells at 0.8 scale; later calls only
        // update the count.
        if (itemContainer == null) {
            itemContainer = new ItemContainer (gameObject, "Prefab/UI/Widget/InventoryItemWidget", 
                itemList.Count, OnUpdateItem , -1);
            itemContainer.lineCount = 4;
            itemContainer.SetSize (100,90);
            itemContainer.SetScale(0.8f);
        }
        else {
            itemContainer.count = itemList.Count;
        }
        itemContainer.ExcuteContainer ();
        // The scroll reset runs after the layout, so the view starts at the beginning of the new
        // items.
        InitDeskScroll();
    }

    public void ResetWidgets()
    {
        // Deselects every spawned widget; needs itemContainer to exist.
        itemContainer.listObj.ForEach (go => {
            InventoryItemWidget item = go.GetComponent<InventoryItemWidget>();
            item.OnDeselected();
        });
    }

    private void OnUpdateItem(int index , GameObject obj) {
        InventoryItemWidget item = obj.GetComponent<InventoryItemWidget>();
        item.SetData(itemList[index],onClick);
    }

    public void InitDeskScroll()
    {
        scrollPanel.clipOffset = Vector2.zero;
        scrollPanel.transform.localPosition = new Vector2(0, 0);
        myScroll.ResetPosition();
    }
}
