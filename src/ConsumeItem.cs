/*
 * Consumable item definitions parsed from a data row. After the base Item columns it reads a
 * command and its parameter, comma-separated stat kinds with matching amounts, a bag limit, a hide
 * flag, the crafting demand and recipe, and a max count. Using the item runs the character's
 * consume handler when any stat kind is listed, then runs the row's command. That command can
 * either fuel desk 501 as a Furnace or roll a chance of sickness.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ConsumeItem : Item
{
    //扣健康度
    public List<Fairy.LivePara> actType = new List<Fairy.LivePara>();
    public List<int> actNumber = new List<int>();
    public Fairy.LivePara actMainType;

    public int deskId = 0;

    public string commond = "";
    public string commondPars = "";

    /// <summary>
    /// Copies share the actType and actNumber list objects with the source, so editing one item's
    /// lists changes every copy.
    /// </summary>
    public ConsumeItem(ConsumeItem self) : base(self)
    {
        type = self.type;
        actType = self.actType;
        actNumber = self.actNumber;
        exploreBagMax = self.exploreBagMax;
        deskId = self.deskId;
        commond = self.commond;
        commondPars = self.commondPars;
        actMainType = self.actMainType;
    }

    //1	消耗品	id	name	能否制作	制作类型	需求时间	等待时间	奖励	消耗	最大数量	 描述	 扣健康度类型	 健康数值	指令	指令参数

    public ConsumeItem(string parameter) : base(parameter)
    {
        commond = ParseString;
        commondPars = ParseString;

        // Each name must match a Fairy.LivePara member exactly; Enum.Parse throws on any other
        // text.
        string consumeValueStr = ParseString;
        if (!string.IsNullOrEmpty(consumeValueStr))
        {
            string[] strParas = consumeValueStr.Split(',');

            foreach (string str in strParas)
            {
                Fairy.LivePara conValue = (Fairy.LivePara)System.Enum.Parse(typeof(Fairy.LivePara), str);
                actType.Add(conValue);
                // actMainType takes the first entry parsed while it still equals None, so later
                // entries never replace it.
                if (actMainType == Fairy.LivePara.None)
                {
                    actMainType = conValue;
                }
            }
        }

        string consumeNumStr = ParseString;
        if (!string.IsNullOrEmpty(consumeNumStr))
        {
            // Amounts pair with actType by position: kinds "hungry,sick" with amounts "20,-5" give
            // hungry 20. int.Parse throws on non-numeric entries.
            actNumber = consumeNumStr.Split(',').Select(int.Parse).ToList();
        }

        exploreBagMax = ParseNextInt;

        isHide = ParseBool;

        // Demand and recipe columns sit between the hide flag and the max count, so these calls
        // must stay in this order.
        SetCreateDemand();
        SetCreate();
        maxCount = ParseNextInt;
    }

    public bool isDurg()
    {
        return actType.Contains(Fairy.LivePara.sick) || actType.Contains(Fairy.LivePara.injury);
    }

    public bool isFood()
    {
        return actType.Contains(Fairy.LivePara.hungry) && actNumber[actType.IndexOf(Fairy.LivePara.hungry)] > 0;
    }

    public int foodValue()
    {
        // Precondition: actType must contain hungry; otherwise IndexOf gives -1 and the list index
        // throws.
        return actNumber[actType.IndexOf(Fairy.LivePara.hungry)];
    }

    public override void ExcuteItem(Character cha)
    {
        base.ExcuteItem(cha);

        if (isForCharacter)
        {
            // Both branches call _UseConsumeItem; only non-drug items also play the stat effect.
            if (isDurg())
                cha._UseConsumeItem(this);
            else
            {
                cha._UseConsumeItem(this);
                if (cha.chaEffectCon != null)
                {
                    cha.chaEffectCon.PlayEffect(actType, 1f);
                }
            }
        }

        // The command runs even when actType is empty and the character handler was skipped.
        ExcuteItemCommond(cha);
    }

    public void ExcuteItemCommond(Character cha)
    {
        // Both a command and a parameter are required; if either is empty, no command effect
        // happens.
        if (string.IsNullOrEmpty(commond) || string.IsNullOrEmpty(commondPars))
            return;

        if (commond.Equals("SO_501"))
        {
            // The desk id comes from the command text: "SO_501" becomes 501, and that desk is cast
            // to Furnace.
            Furnace furnace = (Furnace)CollisionModeManager.instance.GetDeskById(int.Parse(commond.Replace("SO_", string.Empty)));
            furnace.AddFuel(int.Parse(commondPars));

            if (GameManager.isGuideState)
                EventManager.instance.OnEvent(EventEnum.GuideComplete, null, "Next");
        }
        else if (commond.Equals("sick"))
        {
            // The parameter is a percentage: "30" gives a 0.3 hit chance.
            if (Common.RandomHit(int.Parse(commondPars) / 100f))
            {
                // Item 106 never adds sickness while the user is wintering, even after a hit.
                if (id == 106 && GameManager.instance.user.isWintering)
                    return;

                cha.changeSick(1);
            }
        }
    }

    public override Item GetCopy()
    {
        return new ConsumeItem(this);
    }

    public string printInfo
    {
        get { return "id : " + id + "\t name : " + name; }
    }

    public bool isForCharacter
    {
        get { return actType.Count > 0; }
    }
}
