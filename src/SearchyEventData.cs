/*
 * Plain event record: the constructor only passes its string to BaseEventData, and none of these
 * fields is set here.
 */
using UnityEngine;

public class SearchyEventData : BaseEventData
{
    public bool fristShowAnimation;

    public int messageId;

    public int animationNumber;

    public int showOrder;

    public int action;

    public int dayAgo;

    public int dayAfter;

    public int degreesHight;

    public int degreesBelow;

    public EventResultData eventSuccess;

    public SearchyEventData(string str) : base(str)
    {
    }
}
