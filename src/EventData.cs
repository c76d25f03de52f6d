/*
 * Holds event reward records and day event records. DayEventData reads its own fields after the
 * shared event fields, then builds an EventResultData and fills part of it. Any reward field it
 * does not set stays at its default. Check on both types checks the referenced ids against the
 * game's data tables and logs errors instead of throwing.
 */
using System;
using UnityEngine;

public class EventResultData
{

    public string hp;//生命值增减
    public string sick;//患病增减
    public string hungry;//饥饿增减
    public string injury;//受伤增减
    public string mood;//信任度增减
    public string receiveChas;
    public int itemId; //物资id
    public int influenceCount;//影响数量（物资Id的数量，食材的数量，干草的数量）
    public int newChaId;//添加角色Id
    public int temperaure;//气温
    public int itemCost;//消耗物资
    public int lootItemId;//搜刮物资
    public int lootItemCount;//搜刮物资数量
    public string rewardConfig;//配置奖励，splite的关系成|（物资:数量；物资:数量）
    public EventResultData()
    {
    }
    public void Check()
    {
        // Zero means no item, so only a nonzero id is looked up in objsDic.
        if (itemId!=0)
        {
            if (GameDataManager.instance.objsDic.ContainsKey(itemId)==false)
            {
                Debug.LogError("Can't find EventResultData item" + "\t" + itemId);
            }
        }

        if (lootItemId != 0)
        {
            if (GameDataManager.instance.objsDic.ContainsKey(lootItemId) == false)
            {
                Debug.LogError("Can't find EventResultData lootItemId" + "\t" + lootItemId);
            }
        }
    }

}
public class DayEventData : BaseEventData
{
    public int degreesHight;//温度上限
    public int degreesBelow;//温度下限
    public int warningId;
    public int action;
    public int inventoryCost; //消耗背包数量
    public int dayAgo;
    public int dayAfter;
    public int itemCost;
    public int historyChatId;
    public int timerType;//时间限制(上午:0、下午:1、全天:2、夜晚:3)
    public int timerRatio;//触发概率
    public int icon=1;
    public DayEventData(string parameter) : base(parameter)
    {
        this.warningId = i;
        this.action = i;
        this.timerType = i;
        this.timerRatio = i;
        this.degreesBelow = i;
        this.degreesHight = i;
        this.itemCost = i;
        this.icon = i;
        // lootItemId and lootItemCount are not filled here and stay 0, so the loot lookup in
        // EventResultData.Check is skipped for day events.
        eventSuccessReward = new EventResultData();
        eventSuccessReward.receiveChas = s;
        eventSuccessReward.hp = s;
        eventSuccessReward.mood = s;
        eventSuccessReward.sick = s;
        eventSuccessReward.injury = s;
        eventSuccessReward.itemId = i;
        eventSuccessReward.influenceCount = i;
        eventSuccessReward.itemCost = i;
        eventSuccessReward.newChaId = i;
        eventSuccessReward.rewardConfig = s;
        eventSuccessReward.temperaure = i;
    }

    public bool isNight
    {
        get
        {
            // Ids above 20000 count as night events, so 20001 is night and 20000 is not.
            return this.id > 20000;
        }
    }
    public override void Check()
    {
        base.Check();
        if (hasChat(warningId) == false)
        {
            Debug.LogError("Can't find warningId" + "\t" + PrintSelfStr());
        }

        // This constructor does not fill historyChatId, so the check runs on whatever value the
        // field holds when Check is called.
        if (this.hasChat(historyChatId) == false)
        {
            Debug.LogError("Can't find historyChatId" + "\t" + PrintSelfStr());
        }

        if (demandId != 0)
        {
            // A negative demandId is looked up by its absolute value, so -5 and 5 both need event
            // 5 in EventDic.
            if (GameDataManager.instance.EventDic.ContainsKey(Math.Abs(demandId)) == false)
            {
                Debug.LogError("Can't find demand event Id" + "\t" + demandId + PrintSelfStr());
            }
        }
        eventSuccessReward.Check();
    }
}
