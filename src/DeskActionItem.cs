/*
 * Desk actions parsed from a data row. The row gives a stat kind and amount and a hide flag, then
 * a base list of item ids and an extension list that are merged into composeList. Crafting demand,
 * recipe, action type, max count, equipment id and hint id follow. Check logs any composeList id
 * missing from objsDic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DeskActionItem : Item
{
    public Fairy.LivePara liveParsType;

    public int liveParsNumer;

    public List<int> composeList = new List<int>();
    public List<int> baseComposeList = new List<int>();
    public List<int> extendComposeList = new List<int>();

    public int actionType;

    public int equipmentId;
    public int hintId;

    /// <summary>
    /// Copies share composeList with the source; baseComposeList and extendComposeList keep their
    /// empty initial lists.
    /// </summary>
    public DeskActionItem(DeskActionItem self) : base(self)
    {
        type = self.type;
        liveParsType = self.liveParsType;
        liveParsNumer = self.liveParsNumer;
        composeList = self.composeList;
        actionType = self.actionType;
        equipmentId = self.equipmentId;
        hintId = self.hintId;
    }

    public DeskActionItem(string parameter) : base(parameter)
    {
        //1	Desk	223	营火	opuc	500	100000	1	200	?
        string liveParsTypeStr = ParseString;
        // An empty stat column leaves liveParsType at its default; any other text must name a
        // Fairy.LivePara member.
        if (!string.IsNullOrEmpty(liveParsTypeStr))
            liveParsType = (Fairy.LivePara)System.Enum.Parse(typeof(Fairy.LivePara), liveParsTypeStr);

        liveParsNumer = ParseNextInt;

        //隐藏
        isHide = ParseBool;

        composeList.Clear();
        baseComposeList.Clear();
        extendComposeList.Clear();
        foreach (var str in ParseString.Split(','))
        {
            int id = ParseInt(str);
            // Ids that parse to 0 are dropped.
            if (id != 0)
                baseComposeList.Add(id);
        }

        composeList.AddRange(baseComposeList);

        // The extension column is read for every row so later columns stay aligned, but rows 204
        // and 206 ignore its contents.
        string extendParameter = ParseString;
        // 装备教学扩展，所有装备都可以装备进去
        if (id == 204)
        {
            // This takes every equipment id not already in the base list, so equipmentDic must be
            // filled before this row is parsed; row 206 does the same with designsDic.
            extendComposeList = GameDataManager.instance.equipmentDic.Values.Select(equ => equ.id)
            .Where(equId => !baseComposeList.Contains(equId)).ToList();
        }
        // 图纸教学扩展
        else if (id == 206)
        {
            extendComposeList = GameDataManager.instance.designsDic.Values.Select(dsg => dsg.id)
           .Where(dsgId => !baseComposeList.Contains(dsgId)).ToList();
        }
        else
        {
            foreach (var str in extendParameter.Split(','))
            {
                int id = ParseInt(str);
                if (id != 0)
                {
                    extendComposeList.Add(id);
                }
            }
        }

        // composeList holds the base ids first, then the extension ids.
        composeList.AddRange(extendComposeList);

        SetCreateDemand();
        SetCreate();
        actionType = ParseNextInt;
        maxCount = ParseNextInt;
        equipmentId = ParseNextInt;
        hintId = ParseNextInt;
    }

    public override Item GetCopy()
    {
        return new DeskActionItem(this);
    }

    public override void Check()
    {
        foreach (var compose in composeList)
        {
            if (compose != 0)
            {
                if (!GameDataManager.instance.objsDic.ContainsKey(compose))
                {
                    Debug.LogError("Can't find Desk complete item id >> \t" + compose + '\t' + PrintSelfStr());
                }
            }
        }
    }
}
