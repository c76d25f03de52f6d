/*
 * A point in a ruin with X/Y coordinates and a list of loot rewards. Rewards can be merged,
 * reduced, counted, deep-copied and saved to JSON, where each reward is stored as its own LootData
 * JSON string. Check reports reward ids missing from the item table.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuinesPointData : GameBaseData, ISerializeData
{
    public float pointX;

    public float pointY;

    public List<LootData> rewards = new List<LootData>();

    public RuinesPointData()
    {
    }

    public RuinesPointData(string parameter) : base(parameter)
    {
        pointX = f;
        pointY = f;
        while (index < pars.Length)
        {
            // Every reward built here has ratio 1; entries whose id or count is 0 are dropped.
            var lootData = new LootData(i, 1, i);
            if (lootData.itemId != 0 && lootData.itemCount != 0)
            {
                rewards.Add(lootData);
            }
        }
    }

    public RuinesPointData(RuinesPointData self) : base(self)
    {
        pointX = self.pointX;
        pointY = self.pointY;
        // Each reward is copied, so the copy's counts change independently.
        rewards.Clear();
        foreach (var loot in self.rewards)
        {
            rewards.Add(loot.GetCopy());
        }
    }

    public RuinesPointData GetCopy()
    {
        return new RuinesPointData(this);
    }

    public void RemoveReward(LootData loot)
    {
        LootData matched = null;
        // Every entry with the same id is reduced, but only the last such entry is removed, and
        // only when its count reaches 0 or below. For example, count 3 minus 2 keeps 1, while
        // minus 3 removes it. No match changes nothing.
        foreach (var lootData in rewards)
        {
            if (lootData.itemId == loot.itemId)
            {
                lootData.itemCount -= loot.itemCount;
                matched = lootData;
            }
        }

        if (matched != null && matched.itemCount <= 0)
        {
            rewards.Remove(matched);
        }
    }

    public void AddDiscardLootData(LootData data)
    {
        // Adds to the first entry with the same id; otherwise stores a copy so the caller's object
        // is not shared.
        foreach (var lootData in rewards)
        {
            if (lootData.itemId == data.itemId)
            {
                lootData.itemCount += data.itemCount;
                return;
            }
        }

        rewards.Add(data.GetCopy());
    }

    public int RewardItemAmount()
    {
        int amount = 0;
        foreach (var lootData in rewards)
        {
            amount += lootData.itemCount;
        }

        return amount;
    }

    public string SerializValue()
    {
        return JsonUtility.ToJson(new RuinesPointData_s(this));
    }

    public void DeSerializValue(string value)
    {
        Debug.Log(value);
        var ruinesPointData_s = JsonUtility.FromJson<RuinesPointData_s>(value);
        id = ruinesPointData_s.id;
        pointX = ruinesPointData_s.pointX;
        pointY = ruinesPointData_s.pointY;
        foreach (var json in ruinesPointData_s.rewards)
        {
            var lootData = new LootData();
            lootData.DeSerializValue(json);
            rewards.Add(lootData);
        }
    }

    public override void Check()
    {
        base.Check();
        foreach (var lootData in rewards)
        {
            if (lootData.itemId != 0 && !GameDataManager.instance.objsDic.ContainsKey(lootData.itemId))
            {
                Debug.LogError("Can't find item id , RuinesRewardData " + id);
            }
        }
    }
}
