/*
 * A chat record with its type, button style, task and ask text; it replaces the base id setup with
 * its own.
 */
using System;

public class ChatData : GameBaseData
{
    public int type;
    public int showBtnType;
    public string task;
    public string ask;

    public ChatData(string str) : base(str)
    {
        this.type = i;
        this.showBtnType = i;
        this.task = s;
        this.ask = s;
    }

    protected override void InitIdAndName(string parameter)
    {
        pars = parameter.Split(new char[] { '|' });
        id = i;
        // The static counter goes up once per instance, so each onlyId differs even between chats
        // with the same id.
        onlyId = GameBaseData.onlyIdIndex + "\t" + GetType().ToString();
        GameBaseData.onlyIdIndex++;
    }
}
