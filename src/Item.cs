/*
 * Base class for all item definitions. The string constructor reads a description and a type after
 * the base columns. Subclasses then call SetCreateDemand and SetCreate to read crafting time,
 * wait, reward, cost and up to four ingredient pairs. Prototypes live in GameDataManager.objsDic,
 * and GetItem and GetItemByParameter copy one through the virtual GetCopy and set its amount.
 * FactConsume lowers a recipe amount by the character's ability at certain desks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Item : GameBaseData
{
    //按执行顺序分
    public enum ItemType
    {
        Consumeable = 1, //消耗品
        Desk = 2, //工作台
        BluePrint = 3, //图纸
        Equipment = 4, //装备
        SceneItem = 5, //场景交互物体
        Decoration = 6, //声望装饰收集品
    }

    public static string itemPrefabPath = "Prefab/UI/ItemWidget";

    public static string deskPrefabPath = "Prefab/UI/DeskWidget";

    public string desc;
    //数量
    public int amount;

    public bool showRoundAnimation;

    public bool isHide;

    public int demandTime;
    public int waitTime;
    public int rewardCount;
    public int cost;

    //最大制作数
    public int maxCount;

    public int type;
    public int exploreBagMax = 1;

    //可制作的  <物品id,物品数量>
    public Dictionary<int, int> create = new Dictionary<int, int>();
    public List<int> createIds = new List<int>();
    public List<int> createCounts = new List<int>();

    public Item(Item self) : base(self)
    {
        desc = self.desc;
        amount = self.amount;
        showRoundAnimation = self.showRoundAnimation;
        isHide = self.isHide;
        demandTime = self.demandTime;
        waitTime = self.waitTime;
        rewardCount = self.rewardCount;
        cost = self.cost;
        maxCount = self.maxCount;
        // create, createIds and createCounts are shared with the source, not duplicated.
        create = self.create;
        createIds = self.createIds;
        createCounts = self.createCounts;
        type = self.type;

        RefreshDesc(ref desc);
    }

    //consumeable id name 能否制作 制作类型 需求时间 等待时间 奖励 消耗 最大数量 描述 是否户外制作 健康度类型 扣健康度数值 
    //定义方法将物体转换成需要的物体,方便实例化

    public Item(string parameter) : base(parameter)
    {
        desc = ParseString;
        type = ParseNextInt;
    }

    //将数据转换成copy
    public virtual Item GetCopy()
    {
        return new Item(this);
    }

    //定义方法调用复制出来的物品
    public static Item GetItem(int itemId, int count)
    {
        // Throws if itemId is not in objsDic; the copy's class follows the prototype's GetCopy
        // override.
        Item aim = GameDataManager.instance.objsDic[itemId].GetCopy();
        aim.amount = count;
        return aim;
    }

    public static Item GetItemByParameter(string value)
    {
        // Expects "id*count": for example, "101*3" gives a copy of item 101 with amount 3. A
        // missing part or a non-number throws.
        string[] idCount = value.Split('*');
        int id = int.Parse(idCount[0]);
        int count = int.Parse(idCount[1]);

        Item aim = GameDataManager.instance.objsDic[id].GetCopy();
        aim.amount = count;

        return aim;
    }

    public virtual void ExcuteItem(Character cha)
    {

    }

    public virtual string Icon()
    {
        // Pads to three digits: id 7 gives "Item_007", while id 1234 stays "Item_1234".
        return "Item_" + string.Format("{0:000}", id);
    }

    //制作需求
    protected void SetCreateDemand()
    {
        demandTime = ParseNextInt;
        waitTime = ParseNextInt;
        rewardCount = ParseNextInt;
        cost = ParseNextInt;
    }

    //制作配方
    protected void SetCreate()
    {
        // Four id/count pairs, eight columns in all, are always consumed so later columns keep
        // their place.
        int end = 4;

        for (int i = 0; i < end; i++)
        {
            int itemId = ParseNextInt;
            int itemCount = ParseNextInt;

            // Pairs with id 0, a count of 0 or less, or an id already seen are skipped, so the
            // first count for an id wins. createIds and createCounts stay parallel.
            if (itemId != 0)
            {
                if (itemCount > 0)
                {
                    if (!create.ContainsKey(itemId))
                    {
                        create.Add(itemId, itemCount);
                        createIds.Add(itemId);
                        createCounts.Add(itemCount);
                    }
                }
            }
        }
    }

    public bool isCollectItem
    {
        // The value 6 matches ItemType.Decoration.
        get { return type == 6; }
    }

    //实际可以获得的奖励
    public static int FactConsume(Desk desk, Character cha, Item aim, int consumeId)
    {
        // Throws if consumeId is not in aim's recipe.
        int value = aim.create[consumeId];

        // A shabby desk always uses the full recipe amount.
        if (desk.isShabby)
        {
            return value;
        }

        if (desk.deskId == 201)
        {
            if (cha.chaData.ToolAbility.ContainsKey(consumeId))
            {
                value -= cha.chaData.ToolAbility[consumeId];
            }
        }
        else if (desk.deskId == 203)
        {
            if (cha.chaData.FoodAbility.ContainsKey(consumeId))
            {
                value -= cha.chaData.FoodAbility[consumeId];
            }
        }
        else if (desk.deskId == 205)
        {
            if (cha.chaData.Drugbility.ContainsKey(consumeId))
            {
                value -= cha.chaData.Drugbility[consumeId];
            }
        }

        // The result is never below 1: a recipe of 5 with ability 2 gives 3, and with ability 7
        // gives 1. Desks other than 201, 203 and 205 keep the recipe amount.
        return Mathf.Max(1, value);
    }

    public override void Check()
    {
        foreach (var compose in createIds)
        {
            if (compose != 0)
            {
                if (!GameDataManager.instance.objsDic.ContainsKey(compose))
                {
                    Debug.LogError("Can't find item \t" + compose + '\t' + PrintSelfStr());
                }
            }
        }
    }
}
