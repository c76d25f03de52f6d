/*
 * Describes one character's fixed stats and texts. The constructor fills the scalar fields, then
 * turns four comma-separated strings into ability tables keyed by id. It then replaces the
 * description, speech, grave text and base name with localized values. ReSetName later splits a
 * chosen full name into first and last parts, and isWomen and she take gender from a fixed id
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CharacterData : GameBaseData
{
    public int baseHp;
    public int baseMood;
    public int baseHungry;
    public int hourHungry;
    public int hourMood;
    public string fullName;
    public string fristName;
    public string lastName;
    public int atk;
    public int bag;
    public int kill;
    public int missRatio;
    public string tool;
    public string food;
    public string drug;
    public string collectResource;
    public string description;
    public string speech;
    public string graveDesc;
    public int winterStart;
    public int winterEnd;
    public int winterHungry;
    public int taskNumber;
    public string suicidal;
    public string leave;
    public string baseFullName;
    /// <summary>
    /// The constructor fills these tables with fixed keys, taking the values by position from tool,
    /// food, drug and collectResource.
    /// </summary>
    public Dictionary<int, int> ToolAbility = new Dictionary<int, int>();
    public Dictionary<int, int> FoodAbility = new Dictionary<int, int>();
    public Dictionary<int, int> Drugbility = new Dictionary<int, int>();
    public Dictionary<int, int> CollectDeskReward = new Dictionary<int, int>();
    /// <summary>
    /// Ids that isWomen treats as women; the she text follows from it.
    /// </summary>
    public static List<int> womenList = new List<int> { 1, 4, 7, 8, 9, 10 };
    public CharacterData(string str) : base(str)
    {
        this.baseFullName = s;
        this.baseHp = i;
        this.baseMood = i;
        this.baseHungry = i;
        this.hourHungry = i;
        this.hourMood = i;
        this.atk = i;
        this.bag = i;
        this.tool = s;
        this.food = s;
        this.drug = s;
        this.collectResource = s;
        this.kill = i;
        this.missRatio = i;
        this.winterStart = i;
        this.winterEnd = i;
        this.winterHungry = i;
        this.suicidal = s;
        this.leave = s;
        this.taskNumber = i;
        this.description = s;
        this.speech = s;
        this.graveDesc = s;
        // The first three comma entries go to keys 103, 102 and 101 in that order, so "5,3,1"
        // gives ToolAbility[103]=5, [102]=3 and [101]=1. A string with fewer entries throws on the
        // index, and a non-numeric entry makes int.Parse throw.
        List<int> list = this.tool.Split(new char[] { ',' }).Select(int.Parse).ToList();
        this.ToolAbility[103] = list[0];
        this.ToolAbility[102] = list[1];
        this.ToolAbility[101] = list[2];
        list = this.food.Split(new char[] { ',' }).Select(int.Parse).ToList();
        this.FoodAbility[106] = list[0];
        this.FoodAbility[105] = list[1];
        this.FoodAbility[101] = list[2];
        list = this.drug.Split(new char[] { ',' }).Select(int.Parse).ToList();
        this.Drugbility[111] = list[0];
        this.Drugbility[108] = list[1];
        this.Drugbility[101] = list[2];
        // collectResource needs four entries, and its fourth goes to key 208.
        list = this.collectResource.Split(new char[] { ',' }).Select(int.Parse).ToList();
        this.CollectDeskReward[214] = list[0];
        this.CollectDeskReward[202] = list[1];
        this.CollectDeskReward[209] = list[2];
        this.CollectDeskReward[208] = list[3];
        this.SetLanguageValue("Cha_{0}_Desc", ref this.description);
        this.SetLanguageValue("Cha_{0}_Speech", ref this.speech);
        // The quotation marks are added after localization, so the shown speech is wrapped in
        // quotes.
        this.speech = "\"" + this.speech + "\"";
        this.SetLanguageValue("Cha_{0}_Gravel", ref this.graveDesc);
        // This key is built by joining the id onto the text, while the other calls pass a pattern
        // with a {0} placeholder.
        this.SetLanguageValue("Cha_Name_" + this.id, ref this.baseFullName);
    }

    /// <summary>
    /// The empty override does nothing when a name refresh is called on a character.
    /// </summary>
    public override void RefreshName()
    {
    }

    public bool isWomen
    {
        get
        {
            return womenList.Contains(this.id);
        }
    }

    public string she
    {
        get
        {
            return this.isWomen ? Common.L("CharacterData_1") : Common.L("CharacterData_2");
        }
    }

    /// <summary>
    /// The name must contain the '‧' separator; without it nameParts[1] throws. Only the first two
    /// parts are kept.
    /// </summary>
    public void ReSetName(string fullName)
    {
        this.fullName = fullName;
        string[] nameParts = fullName.Split(new char[] { '‧' });
        this.fristName = nameParts[0];
        this.lastName = nameParts[1];
    }
}
