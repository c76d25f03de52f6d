/*
 * A state chat record that reads its type, ratio and grade. Ids of 1000 and up also read a chat
 * text and a priority and take one localized AVP line. Lower ids load a private localized string
 * and split it on '|' into chatDic. RatioHit turns ratio into a random chance.
 */
using System;
using System.Collections.Generic;
using System.Linq;


public class StateChatData : GameBaseData
{
    public ComplainType type;
    public int ratio;
    public int grade;
    public string avpChat;
    public int priority;
    public Dictionary<int, string> chatDic = new Dictionary<int, string>();
    public StateChatData(string param) : base(param)
    {
        // Enum.Parse throws if the text is not a ComplainType name.
        this.type = (ComplainType)Enum.Parse(typeof(ComplainType), s);
        ratio = i;
        grade = i;
        if(isAVP)
        {
            avpChat = s;
            priority = i;
            RefreshAVPChat();
        }
        else
        {
            RefreshChaChat();
        }
    }

    void RefreshAVPChat()
    {
        SetLanguageValue("AVPStateChatData_" + id + "_Value", ref avpChat);
    }

    void RefreshChaChat()
    {
        string cacheKey = "ChaStateChatData_" + id + "_Value";
        string value = string.Empty;
        SetPrivateLanguageValue(cacheKey, ref value);
        chatDic.Clear();
        var lines = value.Split(new char[] { '|' }).ToList();
        for(int j=0;j< lines.Count(); j++)
        {
            // Keys start at 1, so "a|b" gives chatDic[1]="a" and chatDic[2]="b". An empty value
            // still makes one entry: key 1 with an empty string.
            chatDic.Add(j + 1, lines[j]);
        }
    }

    public bool isAVP
    {
        get
        {
            return id >= 1000;
        }
    }

    public bool RatioHit()
    {
        // ratio is a percentage, so 25 is passed as 0.25.
        return Common.RandomHit(ratio/100f);
    }
}
