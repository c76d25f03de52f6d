/*
 * Scene desk definitions: a comma list of kept item ids, one recipe pair, an action type and a max
 * count. Check logs any kept id missing from objsDic.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneDeskItem : Item
{
    public List<int> keepList = new List<int>();
    public int actionType;

    public SceneDeskItem(string parameter) : base(parameter)
    {
        keepList.Clear();

        string keepStr = ParseString;
        foreach (var str in keepStr.Split(','))
        {
            // Zeros are kept in this list; Check skips them.
            keepList.Add(ParseInt(str));
        }
        // C# evaluates arguments left to right, so the id column is read before the count.
        create.Add(ParseNextInt, ParseNextInt);
        actionType = ParseNextInt;//动作类型
        maxCount = ParseNextInt;
    }
    public override void Check()
    {
        foreach (var compose in keepList)
        {
            if (compose != 0)
            {
                if (!GameDataManager.instance.objsDic.ContainsKey(compose))
                {
                    Debug.LogError("Can't find SceneDeskItem keep item id >> \t" + compose + '\t' + PrintSelfStr());
                }
            }
        }
    }
}
