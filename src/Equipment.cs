/*
 * Equipment definitions. The row gives a type (1 armor, 2 weapon, 3 bag), bag size, attack,
 * defense, miss ratio, max count and attack range, then crafting demand and recipe. isLongRange
 * and isDig derive flags from the range code and from a fixed id list.
 */
using System.Collections.Generic;

[System.Serializable]
public class Equipment : Item
{
    public enum EquipmentType
    {
        Armor = 1,
        Weapon = 2,
        Bag = 3,
    }

    public EquipmentType equType;
    public int bagCount;
    public int attack;
    public int defense;
    public int attackType;
    public int missRatio;

    public Equipment(Equipment self) : base(self)
    {
        equType = self.equType;
        bagCount = self.bagCount;
        attack = self.attack;
        defense = self.defense;
        attackType = self.attackType;
        missRatio = self.missRatio;
    }
    //1	装备	id	name	能否制作	制作类型	需求时间	等待时间	奖励	消耗	最大数量	 描述 类型(装备:护甲1/武器2，背包3) 背包大小 护甲 武器 miss率 攻击距离(0，近战/1远程)

    public Equipment(string parament) : base(parament)
    {
        // Enum.Parse accepts a member name or its number as text, so "2" gives Weapon.
        equType = (EquipmentType)System.Enum.Parse(typeof(EquipmentType), ParseString);
        bagCount = ParseNextInt;
        attack = ParseNextInt;
        defense = ParseNextInt;
        // The columns are read in this order, which puts maxCount before attackType.
        missRatio = ParseNextInt;
        maxCount = ParseNextInt;
        attackType = ParseNextInt;

        SetCreateDemand();
        SetCreate();
    }

    public override Item GetCopy()
    {
        return new Equipment(this);
    }

    public override void ExcuteItem(Character cha)
    {
        base.ExcuteItem(cha);
    }

    public bool isLongRange
    {
        // Only 1 counts as ranged; every other value gives false.
        get { return attackType == 1; }
    }

    private static List<int> listDigEquIds = new List<int>()
    {
        405,406,416,417,422,427
    };

    public bool isDig
    {
        get
        {
            return listDigEquIds.Contains(id);
        }
    }
}
