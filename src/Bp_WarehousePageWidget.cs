/*
 * Shows a list of items in a three-column grid of warehouse item widgets and sends clicks on them
 * to the warehouse widget. Init stores the warehouse and list, then sizes and runs the grid.
 * RefreshItemContainer only swaps the list and reruns the grid, so Init must run first.
 * OnUpdateItem fills each widget from the list by its index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Bp_WarehousePageWidget : MonoBehaviour
{
	public GameObject container;
	
	private List<Item> itemList;
	
	private ItemContainer itemContainer;
	
	private SmallInventoryWidget warehouse;
	

	public void Init(SmallInventoryWidget warehouse, List<Item> itemList)
	{
		this.warehouse = warehouse;
		this.itemList = itemList;
		
		// The grid is built on the first Init only; later calls reuse it with the new count.
		if(itemContainer == null)
		{
			itemContainer = new ItemContainer(container, "Prefab/UI/Widget/WarehouseItemWidget", itemList.Count, OnUpdateItem);
			itemContainer.lineCount = 3;
			itemContainer.SetSize(130, 80);
		}
		
		
		itemContainer.count = itemList.Count;
		itemContainer.ExcuteContainer();
	}

	public void RefreshItemContainer(List<Item> itemList)
	{
		this.itemList = itemList;

		itemContainer.count = itemList.Count;
		itemContainer.ExcuteContainer();
	}
	
	
	private void OnUpdateItem(int index, GameObject obj)
	{
		var widget = obj.GetComponent<WarehouseItemWidget>();
		widget.SetData(itemList[index]);
		widget.OnClickAction = warehouse.SetChooseItem;
	}
}
