using UnityEngine;
using System.Linq;

//More clearly indicates that it is a serial object and is easy to manage
public class User_s
{
    public int leadId;//Lead Cha
    public int lastDayEventId;//Lead Cha last event
    public int currentDay;//The current day
    public int currentHour = 8;//The current hour
    public string history=string.Empty;
    public int meetingEventId;//Event number before going to bed
    public string nightNote = string.Empty;//After the event at night, additional notes will be added to the manuscript screen
    public string weatherEffect = string.Empty;//New Day New Events

    public int degreeChange; //1 Increase  2 Decrease  3 Front Increase Back Decrese 
    public int degreeChangeTime;

    public string dayBgm;
    public string daySfx;
    public int bgmHour;
    public int sfxHour;
    public int dayWeatherId;
    public int deathCount;
    public int schedule;//Each round of progress takes 1H
    public int degree;
    public System.Collections.Generic.List<string> deskList = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<string> chas = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<int> teams = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> chaDeathDay = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> eventFilterDicKeys = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> eventFilterDicValues = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<string> gitRuinesDicValues = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<int> gitRuinesRoadList = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> learnDesignsItemId = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> dayChooseEventType = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> dayChooseEventId = new System.Collections.Generic.List<int>();
    public string inventory;
    public string explore;
    public string task;
    public string note;
    public string complain;

    public ComplainType nightComplainType;//Last night reminder type
    public string nightMessage;//Last night message prompt


    public User_s(User user)
    {
        this.leadId = user.leadId;
        this.degree = user.degree;
        this.schedule = user.schedule;
        this.lastDayEventId = user.lastDayEventId;
        this.currentDay = user.currentDay;
        this.currentHour = user.currentHour;
        this.history = user.history;
        this.meetingEventId = user.meetingEventId;
        this.nightNote = user.nightNote;
        this.weatherEffect = user.weatherEffect;

        this.degreeChange = user.degreeChange;
        this.degreeChangeTime = user.degreeChangeTime;

        this.dayBgm = user.dayBgm;
        this.bgmHour = user.bgmHour;
        this.daySfx = user.daySfx;
        this.sfxHour = user.sfxHour;
        this.dayWeatherId = user.dayWeatherId;
        this.deathCount = user.deathCount;

        // These lists are assigned, not copied, so until the object is turned into JSON it shares
        // them with the live User.
        this.teams = user.teams;
        this.chaDeathDay = user.chaDeathDay;
        // Keys and values go into two parallel lists because JsonUtility does not serialize
        // Dictionary. Both come from the same dictionary with no change between the calls, so
        // index i of each list forms one pair.
        this.eventFilterDicKeys = user.eventFilterDic.Keys.ToList();
        this.eventFilterDicValues = user.eventFilterDic.Values.ToList();
        this.learnDesignsItemId = user.learnDesignsItemId;
        this.dayChooseEventType = user.dayChooseEventType;
        this.dayChooseEventId = user.dayChooseEventId;
        this.gitRuinesRoadList = user.gitRuinesRoadList;

        // Only the dictionary values are stored; the keys are rebuilt from each RuinesProgress's
        // ruinesId when loading.
        this.gitRuinesDicValues = user.gitRuinesDic.Values.ToList().Select(s=>JsonUtility.ToJson(new RuinesProgress_s(s))).ToList();
        this.deskList= user.deskList.Select(s => JsonUtility.ToJson(new Desk_s(s))).ToList();
        this.chas = user.chas.Select(s => JsonUtility.ToJson(new Character_s(s))).ToList();

        this.inventory = user.inventory.SerializValue();
        this.task = user.task.SerializValue();
        // While exploring inside a ruin (Explore), explore is left null. DeSerializValue then skips
        // exploreController, so a save made inside a ruin keeps no explore state.
        if (user.exploreController.state != ExploreController.ExploreState.Explore)
        {
            this.explore = user.exploreController.SerializValue();
        }
        this.note = user.noteManager.SerializValue();
        this.nightMessage = user.nightMessage;
        this.nightComplainType = user.nightComplainType;
        this.complain = user.complainManager.SerializValue();
    }
}

/// <summary>
/// The preview snapshot takes its day from GameManager, not from the ViewUser passed in, so the two
/// can disagree.
/// </summary>
public class ViewUser_s
{
    public int currenetDay;
    public System.Collections.Generic.List<Character_s> chaList = new System.Collections.Generic.List<Character_s> { };
    public ViewUser_s(ViewUser vu)
    {
        currenetDay = GameManager.instance.currentDay;
        chaList = vu.chaList.Select(s => new Character_s(s)).ToList();
    }
}
