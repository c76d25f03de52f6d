/*
 * One warehouse tab: shows its item list in an ItemContainer grid and routes each slot's click to
 * the owning WarehouseWidget.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarehousePageWidget : MonoBehaviour {

	public GameObject container;

	private ItemContainer itemContainer;
	
	private List<Item> itemList = null;

	private WarehouseWidget warehouse;

	public void Init(WarehouseWidget warehouse, List<Item> itemList)
	{
		this.warehouse = warehouse;
		this.itemList = itemList;

		// The container is built only on the first Init, with 3 per line and SetSize(210, 65);
		// later calls just update the count before executing.
		if (itemContainer == null)
		{
			itemContainer = new ItemContainer(container, "Prefab/UI/Widget/WarehouseItemWidget", itemList.Count, OnUpdateItem);
			itemContainer.lineCount = 3;
			itemContainer.SetSize(210, 65);
		}
		else
		{
			itemContainer.count = itemList.Count;
			
		}
			itemContainer.ExcuteContainer(); 
	}

	private void OnUpdateItem(int index, GameObject obj)
	{
		var widget = obj.GetComponent<WarehouseItemWidget>();
		widget.SetData(this.itemList[index]);
		widget.OnClickAction = warehouse.SetChooseItem;
	}
}
