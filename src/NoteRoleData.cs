/*
 * Models a note log as timelines, each with a time and place string and a list of role entries,
 * where each role holds talking lines with text and an optional image id. Each level serializes to
 * JSON through a matching _s type with JsonUtility. Each level deserializes by rebuilding its
 * children from nested strings and appending them to its current lists, so it expects a freshly
 * constructed object. A role's name and side are resolved from the game managers once its fairyId
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteRoleData{
	public string name;
	public bool isLeft;
	public int fairyId;
	public string text;
	public List<NoteTalkingData> items = new List<NoteTalkingData>();
	public NoteRoleData(){}

	public NoteRoleData (string text){
		this.text = text;
	}
	public NoteRoleData (int fairyId,List<NoteTalkingData> items){
		this.items = items;
		this.fairyId = fairyId;
		Init ();
	}
	
	public bool isRoleInfo {
		get {
			// A role with text but fairyId 0 counts as a standalone info line rather than a
			// speaker.
			return !string.IsNullOrEmpty (text) && fairyId == 0;
		}
	}
	void Init (){
		// With fairyId 0, name and isLeft keep their current values.
		if(fairyId != 0){
			name = fairyId>12?GameDataManager.instance.chaNameDic[fairyId].GetName():GameDataManager.instance.chaNameDic[fairyId].GetName();
			// Characters absent from GameManager.instance.chaIds are placed on the left.
			isLeft = !GameManager.instance.chaIds.Contains(fairyId);
		}
	}
	public string SerializValue(){
		return JsonUtility.ToJson(new NoteRoleData_s(this));
	}
	public void DeSerializValue(string value){
		NoteRoleData_s data = JsonUtility.FromJson<NoteRoleData_s>(value);
		foreach (var m in data.items) {
			NoteTalkingData noteData = new NoteTalkingData ();
			noteData.DeSerializValue (m);
			items.Add (noteData);
		}
		fairyId = data.fairyId;
		text = data.text;
		// Init must follow the fairyId assignment so the lookup uses the loaded id.
		Init ();
	}
}
public class NoteTalkingData{
	public string text;
	public string imageID;
	public NoteTalkingData(){}
	public NoteTalkingData (string txt){
		text = txt;
	}
	public NoteTalkingData (string txt,string imageID){
		text = txt;
		this.imageID = imageID;
	}
	
	public bool isTalkingInfo{
		get{
			return false;
		}
	}
	public bool hasImage{
		get {
			return imageID != string.Empty && !string.IsNullOrEmpty(imageID);
		}
	}
	public string SerializValue(){
		return JsonUtility.ToJson(new NoteTalkingData_s (this));
	}
	public void DeSerializValue(string value){
		NoteTalkingData_s data = JsonUtility.FromJson<NoteTalkingData_s>(value);
		text = data.txt;
		imageID = data.imageID; 
	}
}
public class NoteTimeLineData:ISerializeData{
	public string timeStr;			///> 时间
	public string pointStr;		///> 地点
	public List<NoteRoleData> items = new List<NoteRoleData>();
	public NoteTimeLineData(){}

	public NoteTimeLineData(string timeStr,string placeStr,List<NoteRoleData> items){
		this.timeStr = timeStr;
		this.pointStr = placeStr;
		this.items = items;
	}

	public void Fuse(NoteTimeLineData dt){
		// The merged roles are shared, not copied, and this timeline keeps its own time and place.
		items.AddRange (dt.items);
	}
	
	public string SerializValue(){
		return JsonUtility.ToJson(new NoteTimeLineData_s(this));
	}
	
	public void DeSerializValue(string value){
		NoteTimeLineData_s data = JsonUtility.FromJson<NoteTimeLineData_s>(value);
		timeStr = data.timeStr;
		pointStr = data.pointStr;
		foreach (var m in data.items) {
			NoteRoleData roleData = new NoteRoleData();
			roleData.DeSerializValue(m);
			items.Add(roleData);
		}
	}
}
