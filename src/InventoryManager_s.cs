/*
 * Stores the inventory as two index-aligned lists, item ids and their amounts, both read from the
 * GetItems dictionary.
 */
using System.Linq;
using System.Collections.Generic;

public class InventoryManager_s {
	public List<int> itemsIdList = new List<int>();
	public List<int> itemsAmountList = new List<int>();

	public InventoryManager_s(InventoryManager im){
		itemsIdList = im.GetItems().Keys.ToList();
		itemsAmountList = im.GetItems().Values.Select (s => s.amount).ToList();
	}
}
