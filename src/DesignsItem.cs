using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DesignsItem : Item
{
    public enum DesignsGrade
    {
        A = 1,
        B = 2,
        S = 3
    }

    public List<int> composeList = new List<int>();
    public DesignsGrade grade;

    public int titleDesc;

    public DesignsItem(DesignsItem self) : base(self)
    {
        // The copy shares composeList with its source.
        composeList = self.composeList;
        grade = self.grade;
        demandTime = self.demandTime;
        titleDesc = self.titleDesc;
    }

    //图纸	id	name	能否制作	制作类型	需求时间	等待时间	奖励 消耗　最大数量　描述　开发需求　序号
    //7	图纸	101	熏衣草图纸	0	1	0	0	0	0	0	图纸	id	name	能否制作	制作类型	需求时间	等待时间	奖励	消耗	最大数量	 描述	 等级

    public DesignsItem(string parameter) : base(parameter)
    {
        composeList.Clear();
        // Entries that parse to 0, such as blanks, are skipped.
        foreach (var str in ParseString.Split(','))
        {
            int id = ParseInt(str);
            if (id != 0)
            {
                composeList.Add(id);
            }      
        }

        // The text must be A, B or S, or a number. Any other name throws.
        grade = (DesignsItem.DesignsGrade)System.Enum.Parse(typeof(DesignsItem.DesignsGrade), ParseString);

        // This class reads demandTime itself after the grade. It does not call SetCreateDemand.
        demandTime = ParseNextInt;
        titleDesc = ParseNextInt;
    }

    //图纸	id	name	能否制作	制作类型	需求时间	等待时间	奖励 消耗　最大数量　描述　开发需求　序号
    //7	图纸	101	熏衣草图纸	0	1	0	0	0	0	0	图纸	id	name	能否制作	制作类型	需求时间	等待时间	奖励	消耗	最大数量	 描述	 等级
    public override Item GetCopy()
    {
        return new DesignsItem(this);
    }

    public string GetTitle()
    {
        // This throws if titleDesc has no chat data entry.
        return GameDataManager.instance.chatDataDic[titleDesc].task;
    }

    public override void Check()
    {
        foreach (var compose in composeList)
        {
            if (compose != 0)
            {
                if (!GameDataManager.instance.objsDic.ContainsKey(compose))
                {
                    Debug.LogError("Can't find Designs complete item id >> \t" + compose + '\t' + PrintSelfStr());
                }
            }
        }
    }
}
