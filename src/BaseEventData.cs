/*
 * Holds the fields shared by event records. isNullEvent marks a record whose classKey is the
 * literal "NullEvent". Check adds one rule to the base validation: it logs an error when chatId
 * has no matching chat.
 */
using UnityEngine;

public class BaseEventData : GameBaseData
{
    public int type;
    public string classKey;
    public int demandId;
    public string createChas;
    public int maxChooseCount;
    public int priority;
    public int chatId;
    public string eventPars;
    public EventResultData eventSuccessReward;
    public BaseEventData(string parameter) : base(parameter)
    {
        this.type = i;
        this.classKey = s;
        this.demandId = i;
        this.createChas = s;
        this.maxChooseCount = i;
        this.priority = i;
        this.chatId = i;
        this.eventPars = s;
    }
    public bool isNullEvent
    {
        get
        {
            return classKey == "NullEvent";
        }
    }

    public override void Check()
    {
        base.Check();
        if (hasChat(chatId) == false)
        {
            Debug.LogError("Can't find chatId" + "\t" + PrintSelfStr());
        }
    }
}
