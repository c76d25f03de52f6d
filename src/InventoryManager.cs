/*
 * Keeps the held items in a dictionary keyed by item id, with one Item per id whose amount is the
 * running total. Additions and removals go through CreateItem and RemoveItem. Both log each change
 * and raise RefreshMood whenever item 101, the item WoodAmount counts, changes. Templates and
 * their create maps come from GameDataManager.objsDic and drive consumption, refunds and
 * decomposition. The cost helpers pick random items until a cost target is met, and the state
 * round-trips as JSON through InventoryManager_s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;

public class InventoryManager : ISerializeData
{
    private Dictionary<int, Item> items = new Dictionary<int, Item>();

    public Dictionary<int, Item> GetItems()
    {
        return items;
    }

    public bool HasFood()
    {
        return items.Values.Where(i => i is ConsumeItem && ((ConsumeItem)i).isFood()).Select(i => (i as ConsumeItem)).Count() > 0;
    }

    public int WoodAmount()
    {
        return getItemCountById(101);
    }

    public int FoodAmount()
    {
        List<ConsumeItem> foods = items.Values.Where(i => i is ConsumeItem && ((ConsumeItem)i).isFood()).Select(i => (i as ConsumeItem)).ToList();
        int foodAmount = 0;

        foreach (var food in foods)
        {
            foodAmount += food.amount;
        }

        return foodAmount;
    }

    public void NewGameInitInventory()
    {
        // The resource string is comma-separated id*amount pairs, e.g. "3*2,7*1" adds 2 of item 3
        // and 1 of item 7. An entry without a number on each side of * makes int.Parse throw or
        // idAmount[1] go out of range.
        string[] pairs = GameDataManager.instance.initChaResource[GameManager.instance.chaIds[0]].Split(',');
        foreach (var pair in pairs)
        {
            string[] idAmount = pair.Split('*');
            int itemid = int.Parse(idAmount[0]);
            int amount = int.Parse(idAmount[1]);
            CreateItem(itemid, amount);
        }
    }

    public List<Item> GetItems<T>() where T : Item
    {
        // Only entries of type T with a positive amount are returned, as a List<Item> rather than
        // a List<T>.
        return items.Values.Where(itm => itm is T && itm.amount > 0).ToList();
    }

    public List<Item> GetItems<T>(Func<Item, bool> f) where T : Item
    {
        return items.Values.Where(itm => itm is T && itm.amount > 0 && f(itm)).ToList();
    }

    public List<ConsumeItem> GetConsumeByDeskId(int sceneDeskItemId)
    {
        SceneDeskItem sceneDesk = GameDataManager.instance.sceneDeskDic[sceneDeskItemId];
        // Unlike GetItems, this does not filter on amount.
        return items.Values.Where(itm => itm is ConsumeItem && sceneDesk.keepList.Contains(itm.id)).Select(itm => (ConsumeItem)itm).ToList();
    }

    public bool hasAex
    {
        get { return hasItem(406); }
    }

    public bool hasBucket
    {
        get { return hasItem(421); }
    }

    public void ConsumeByItemId(Desk desk, int consumeId, int continueous = 1)
    {
        Item consume = GameDataManager.instance.objsDic[consumeId];

        foreach (var item in consume.create)
        {
            // The removed amount comes from Item.FactConsume for this desk and the chosen
            // character, not from the create value, times the repeat count: FactConsume 2 with
            // continueous 3 removes 6.
            int amount = Item.FactConsume(desk, GameManager.instance.chooseCha, consume, item.Key) * continueous;
            RemoveItem(item.Key, amount);
        }
    }

    public void DecomposeItemByItemId(int id)
    {
        Item consume = GameDataManager.instance.objsDic[id];
        foreach (var item in consume.create)
        {
            // Each ingredient comes back at half its create value rounded up: 5 gives 3, 1 gives
            // 1. The decomposed item itself is not removed here.
            CreateItem(item.Key, (int)Math.Ceiling(item.Value / 2f));
        }
    }

    public void RefundDeskCreate(int deskId, Character cha)
    {
        Item consume = GameDataManager.instance.objsDic[deskId];
        foreach (var item in consume.create)
        {
            // FactConsume is evaluated against desk 201 and the given character.
            int amount = Item.FactConsume(CollisionModeManager.instance.GetDeskById(201), cha, consume, item.Key);
            CreateItem(item.Key, amount);
        }
    }

    public void RefundItemByItemId(Desk desk, int aimId, int continueous = 1)
    {
        Item refund = GameDataManager.instance.objsDic[aimId];
        foreach (var item in refund.create)
        {
            int amount = Item.FactConsume(desk, desk.currentCha, refund, item.Key) * continueous;
            CreateItem(item.Key, amount);
        }
    }

    public Item CreateItem(int id, int amount = 1)
    {
        // An unknown id throws KeyNotFoundException from the objsDic indexer.
        Item newItem = GameDataManager.instance.objsDic[id].GetCopy();
        newItem.amount = amount;

        if (items.ContainsKey(newItem.id))
        {
            // When the id is already held, the stored entry grows, and newItem is returned holding
            // only the added amount, not the total.
            items[newItem.id].amount += newItem.amount;
        }
        else
        {
            items.Add(newItem.id, newItem);
        }

        if (id == 101)
            EventManager.instance.OnEvent(EventEnum.RefreshMood, null);

        Watchdog.Log("CreateNewItem\t" + newItem.name + "\t" + amount);
        return newItem;
    }

    public Dictionary<int, int> GetItemByCost(int cost)
    {
        // A negative cost is treated as its magnitude.
        cost = Math.Abs(cost);
        Dictionary<int, int> ret = new Dictionary<int, int>();

        // Candidates are held ConsumeItems with a positive cost and type 1.
        List<Item> canChooseItems = GetItems<ConsumeItem>().Where(it => it.cost > 0 && it.type == 1).ToList();

        int totalCost = 0;
        int chooseCount = 0;

        // A picked item stays a candidate and can be chosen again; it is dropped only when it
        // would overshoot cost by more than 5. E.g. cost 10 with candidates costing 8 and 4: 8 is
        // taken (total 8), 8 again would make 16 > 15 and is dropped, 4 is taken (total 12) and
        // the loop ends.
        while (totalCost < cost && canChooseItems.Count > 0)
        {
            Item item = canChooseItems[UnityEngine.Random.Range(0, canChooseItems.Count)];
            if (totalCost + item.cost > cost + 5)
            {
                canChooseItems.Remove(item);
            }
            else
            {
                totalCost += item.cost;
                if (ret.ContainsKey(item.id))
                {
                    ret[item.id]++;
                }
                else
                {
                    ret.Add(item.id, 1);
                }
                chooseCount++;
            }
        }
        return ret;
    }

    public List<Item> AddItemByCost(int cost)
    {
        List<Item> ret = new List<Item>();
        // Candidates here are all known ConsumeItems cheaper than the target, held or not; a zero
        // or negative cost gives no candidates and an empty list.
        List<ConsumeItem> canChooseItems = GameDataManager.instance.consumeItemDic.Values.Where(it => it.cost > 0 && it.cost < cost).ToList();
        int totalCost = 0;

        while (totalCost < cost && canChooseItems.Count > 0)
        {
            ConsumeItem item = canChooseItems[UnityEngine.Random.Range(0, canChooseItems.Count)];

            if (totalCost + item.cost > cost + 2)
            {
                canChooseItems.Remove(item);
            }
            else
            {
                totalCost += item.cost;
                // Each pick adds one unit to the inventory and a separate copy to the result, so
                // repeats appear as separate entries.
                ret.Add(CreateItem(item.id).GetCopy());
            }
        }

        return ret;
    }

    public List<Item> LoseItemByCost(int cost)
    {
        List<Item> ret = new List<Item>();
        Dictionary<int, int> idAmount = GetItemByCost(cost);

        foreach (KeyValuePair<int, int> val in idAmount)
        {
            // Chosen items are removed, then returned as fresh template copies carrying the
            // removed amount.
            RemoveItem(val.Key, val.Value);

            Item item = GameDataManager.instance.objsDic[val.Key].GetCopy();
            item.amount = val.Value;
            ret.Add(item);
        }

        return ret;
    }

    public int getItemCountById(int id)
    {
        if (hasItem(id))
        {
            return items[id].amount;
        }
        return 0;
    }

    public bool hasItem(int id, int count = 1)
    {
        if (items.ContainsKey(id))
        {
            return items[id].amount >= count;
        }
        return false;
    }

    public int InventoryCost()
    {
        int val = 0;

        List<Item> consumes = GetItems<ConsumeItem>();
        foreach (var item in consumes)
        {
            val += item.cost * item.amount;
        }

        return val;
    }

    public void RemoveItem(int id, int count = 1)
    {
        if (items.ContainsKey(id))
        {
            Watchdog.Log("RemoveItem \t" + items[id].name + "\t" + count);

            // A missing id is ignored, and removal never leaves an entry at zero or below.
            items[id].amount -= count;

            if (items[id].amount <= 0)     // 移除item
            {
                items.Remove(id);
            }

            if (id == 101) //if Wood
                EventManager.instance.OnEvent(EventEnum.RefreshMood, null);
        }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("");
        foreach (var item in items.Values)
        {
            sb.AppendLine("id:" + item.id + "\tname:" + item.name + "\tamount:" + item.amount);
        }
        return sb.ToString();
    }

    public void ClearItem()
    {
        items.Clear();
        // RefreshMood is raised unconditionally because item 101 may be among the cleared entries.
        EventManager.instance.OnEvent(EventEnum.RefreshMood, null);
    }

    public void AddAllItem(int count = 50)
    {
        int i = 0;
        foreach (var item in GameDataManager.instance.objsDic.Values)
        {
            if (item is DeskActionItem || item is SceneDeskItem)
            {
                continue;
            }
            i++;
            CreateItem(item.id, count);
        }
    }

    public string SerializValue()
    {
        return JsonUtility.ToJson(new InventoryManager_s(this));
    }

    public void DeSerializValue(string value)
    {
        InventoryManager_s data = JsonUtility.FromJson<InventoryManager_s>(value);
        // Items are added on top of whatever is already held. The two lists are read by the same
        // index, so itemsAmountList must be at least as long as itemsIdList.
        for (int i = 0; i < data.itemsIdList.Count; i++)
        {
            CreateItem(data.itemsIdList[i], data.itemsAmountList[i]);
        }
    }
}
