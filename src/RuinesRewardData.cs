/*
 * Describes a ruin: its text, move time, audio name, and two sets of loot points, one used before
 * and one after the user's isWinterAfter switch. The point sets are built from comma-separated id
 * lists by copying entries from GameDataManager's ruinesPointDic. That table must therefore be
 * loaded first, and per-ruin changes such as shuffled positions stay out of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RuinesRewardData : GameBaseData
{
    public string desc;

    public int moveTime;

    public string winterAgo;

    public string winterAfter;

    public string audioName;

    public Dictionary<int, RuinesPointData> agoDic = new Dictionary<int, RuinesPointData>();

    public Dictionary<int, RuinesPointData> afterDic = new Dictionary<int, RuinesPointData>();

    public RuinesRewardData(RuinesRewardData self) : base(self)
    {
        desc = self.desc;
        moveTime = self.moveTime;
        winterAgo = self.winterAgo;
        winterAfter = self.winterAfter;
        audioName = self.audioName;
        // Points are copied per entry, so the copy's positions and rewards are independent.
        foreach (var keyValuePair in self.agoDic)
        {
            agoDic.Add(keyValuePair.Key, keyValuePair.Value.GetCopy());
        }

        foreach (var keyValuePair in self.afterDic)
        {
            afterDic.Add(keyValuePair.Key, keyValuePair.Value.GetCopy());
        }
    }

    public RuinesRewardData(string parameter) : base(parameter)
    {
        int tempID;
        agoDic = new Dictionary<int, RuinesPointData>();
        afterDic = new Dictionary<int, RuinesPointData>();
        desc = s;
        moveTime = i;
        winterAgo = s;
        winterAfter = s;
        audioName = s;
        // Removes every carriage return, e.g. "wind\r" becomes "wind".
        audioName = audioName.Replace("\r", string.Empty);
        // Empty segments are dropped and non-numeric ones become 0, e.g. "3,,x,7" gives 3, 0, 7.
        // Ids not in ruinesPointDic are skipped, and a repeated kept id makes Dictionary.Add
        // throw.
        foreach (var pointId in 
            (from str in winterAgo.Split(',') where !string.IsNullOrEmpty(str) select (!int.TryParse(str, out tempID) ? 0 : tempID)).ToList())
        {
            if (GameDataManager.instance.ruinesPointDic.ContainsKey(pointId))
            {
                agoDic.Add(pointId, GameDataManager.instance.ruinesPointDic[pointId].GetCopy());
            }
        }

        foreach (var pointId in 
            (from str in winterAfter.Split(',') where !string.IsNullOrEmpty(str) select (!int.TryParse(str, out tempID) ? 0 : tempID)).ToList())
        {
            if (GameDataManager.instance.ruinesPointDic.ContainsKey(pointId))
            {
                afterDic.Add(pointId, GameDataManager.instance.ruinesPointDic[pointId].GetCopy());
            }
        }

        // Looks up localized text under keys built from id, e.g. id 4 uses Ruines_4_Name and
        // RuinesData_4_Value.
        SetPrivateLanguageValue("Ruines_" + id + "_Name", ref name);
        SetPrivateLanguageValue("RuinesData_" + id + "_Value", ref desc);
    }

    public int exploreTime => int.MaxValue;
    /// <summary>
    /// Reads isWinterAfter on each access, so the set switches as soon as the flag does.
    /// </summary>
    public Dictionary<int, RuinesPointData> lootPointList => (!GameManager.instance.user.isWinterAfter) ? agoDic : afterDic;

    private void RefreshLanguage()
    {
    }

    public override void RefreshName()
    {
    }

    /// <summary>
    /// True when the currently selected point set has at least one point.
    /// </summary>
    public bool isAwake()
    {
        return (!GameManager.instance.user.isWinterAfter) ? (agoDic.Count > 0) : (afterDic.Count > 0);
    }

    public void RandomRewardPos()
    {
        using (var enumerator = lootPointList.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var ruinesPointData = enumerator.Current;
                // Candidates exclude points sharing this point's X; a point with none keeps its place.
                var candidates = (from pt in lootPointList.Values
                    where pt.pointX != ruinesPointData.pointX
                    select pt).ToArray();
                if (candidates.Length == 0)
                    continue;
                // Swaps coordinates with one random candidate, e.g. A at (1,2) and B at (3,4)
                // become A (3,4) and B (1,2). Later iterations see the moved coordinates.
                var randomData = candidates[UnityEngine.Random.Range(0, candidates.Length)];
                var pointX = randomData.pointX;
                var pointY = randomData.pointY;
                randomData.pointX = ruinesPointData.pointX;
                randomData.pointY = ruinesPointData.pointY;
                ruinesPointData.pointX = pointX;
                ruinesPointData.pointY = pointY;
            }
        }
    }

    public RuinesRewardData GetCopy()
    {
        return new RuinesRewardData(this);
    }

    /// <summary>
    /// Twice moveTime, e.g. 30 gives 60.
    /// </summary>
    public int allTime => moveTime * 2;

    public void RemoveItem(int id, int count = 1)
    {
        Debug.Log(onlyId);
    }

    public override void Check()
    {
        base.Check();
        // Only the currently selected point set is checked, by point id.
        foreach (var ruinesPointData in lootPointList.Values)
        {
            if (!GameDataManager.instance.ruinesPointDic.ContainsKey(ruinesPointData.id))
            {
                Debug.LogError("Can't find ruines point data " + ruinesPointData.id);
            }
        }
    }
}
