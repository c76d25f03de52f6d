/// <summary>
/// An explore event that adds noise, a point string, completion bounds and the enemy's hp, attack,
/// injury ratio, attack type and miss ratio to the shared event fields. Its success reward fills
/// the loot item and count, a new character id and the four stat-change strings, and leaves itemId
/// at 0. Check validates both the event and that reward.
/// </summary>
public class ExploreEventData : BaseEventData
{
    public int noise;
    public string point;
    /// <summary>
    /// 完成进度上限
    /// </summary>
    public int completeDegreeUp;
    public int completeDegreeDown;
    public int enemyId;
    public int enemyHP;
    public int enemyAtk;
    public int enemyInjuryRatio;
    public int attackType;
    public int missRatio;
    public ExploreEventData(string para) : base(para)
    {
        this.noise = i;
        this.point = s;
        this.completeDegreeUp = i;
        this.completeDegreeDown = i;
        this.enemyId = i;
        this.enemyHP = i;
        this.enemyAtk = i;
        this.enemyInjuryRatio = i;
        this.attackType = i;
        this.missRatio = i;
        eventSuccessReward = new EventResultData();
        eventSuccessReward.lootItemId = i;
        eventSuccessReward.lootItemCount = i;
        eventSuccessReward.newChaId = i;
        eventSuccessReward.hp = s;
        eventSuccessReward.mood = s;
        eventSuccessReward.sick = s;
        eventSuccessReward.injury = s;
    }

    public override void Check()
    {
        base.Check();
        eventSuccessReward.Check();
    }
}
