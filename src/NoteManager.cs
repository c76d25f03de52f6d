/*
 * Records the current day's notebook. Each Add method wraps its text into a NoteRoleData, stamps
 * it with the current hour and a place label, and appends it as a timeline entry to
 * currentDayData. OnStartNewDay replaces the day data and tags it with the user's current day, so
 * entries logged before that call belong to the previous day. Saving goes through NoteManager_s,
 * which stores the day data as a nested JSON string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NoteManager : ISerializeData{

	public NoteData currentDayData;

	public NoteManager(){
		currentDayData = new NoteData();
	}
		
	int currentDay{
		get{ return GameManager.instance.user.currentDay; }
	}

	int currentHour{
		get{ return GameManager.instance.user.currentHour;}
	}

	string timeStr{
		// Whole hours only, e.g. hour 9 gives 9:00.
		get{ return currentHour + ":00"; }
	}

	public void OnNewGame(){
		currentDayData = new NoteData ();
	}

	/// <summary>
	/// Discards the previous day's entries; nothing here saves them first.
	/// </summary>
	public void OnStartNewDay(){
		currentDayData = new NoteData ();
		currentDayData.day = currentDay;
	}

	/// <summary>
	/// With hasChiose true, the localized Note_Select text is put in front of str.
	/// </summary>
	public void AddTaskRequestResult(string point , string str , bool hasChiose = true){
		AddTimeLine (point , new NoteRoleData ((hasChiose ? Common.L("Note_Select") : string.Empty)  + str));
	}

	public void AddHomeTaskRequestResult(string str , bool hasChiose = true){
		AddTimeLine (Common.L("Note_Point_0") , new NoteRoleData ((hasChiose ? Common.L("Note_Select") : string.Empty) + str));
	}

	/// <summary>
	/// Home entries always use the Note_Point_0 label as their place.
	/// </summary>
	public void AddHomeHistory(string message , int modelId , string noticeImageId = ""){
		AddTimeLine (Common.L("Note_Point_0") , new NoteRoleData (modelId, GetTalking (message, noticeImageId)));
	}

	public void AddHistory(string message , int modelId , string point , string noticeImageId = ""){
		AddTimeLine (point , new NoteRoleData (modelId , GetTalking (message, noticeImageId)));
	}

	/// <summary>
	/// Each call creates one timeline entry holding exactly one role entry.
	/// </summary>
	private void AddTimeLine(string point , NoteRoleData roleData){
		List<NoteRoleData> list = new List<NoteRoleData> ();
		list.Add (roleData);
		NoteTimeLineData timeLineData = new NoteTimeLineData (timeStr, point, list);
		currentDayData.AddTimeLine(timeLineData);
	}

	private List<NoteTalkingData> GetTalking(string message , string noticeImageId){
		List<NoteTalkingData> noteTalkingList = new List<NoteTalkingData> ();
		// Splits on '#', trims each piece, removes carriage returns and drops empty pieces. For
		// example, Hi# #Bye gives the two pieces Hi and Bye.
		List<string> messageList = message.Split (new char[]{ '#' }).Select (s => s.Trim().Replace("\r",string.Empty)).Where (s => !string.IsNullOrEmpty (s)).ToList ();
		for (int i = 0; i < messageList.Count; i++) {
			// Only the last piece carries the notice image; earlier pieces get an empty image id.
			if (i == messageList.Count - 1) {
				noteTalkingList.Add (new NoteTalkingData (messageList [i], noticeImageId));
			} else {
				noteTalkingList.Add (new NoteTalkingData (messageList [i], string.Empty));
			}
		}
		return noteTalkingList;
	}

	public string SerializValue ()
	{
		return JsonUtility.ToJson (new NoteManager_s (this));
	}

	public void DeSerializValue (string value)
	{
		var saved = JsonUtility.FromJson<NoteManager_s> (value);
		// Loads into the existing currentDayData object instead of replacing it.
		currentDayData.DeSerializValue (saved.currentDayData);
	}

}
