/*
 * Persists game saves in PlayerPrefs and offers string helpers for the save formats.
 * SaveCurrentHour writes a preview under LastHourPreView and the whole user under LastHour, and on
 * a new day it also copies the user to a per-day key. ContinueGame and PreContinueGame rebuild the
 * user from LastHour, while NewGame and ShuttleToDay restore it from a day key. Clear and
 * ShuttleToDay remove day keys, and the remaining methods read and write single keys such as
 * Language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SerializeData : MonoBehaviour {

	private static SerializeData _instance;

	/// <summary>
	/// The first read creates a GameObject named Serialize that carries this component.
	/// </summary>
	public static SerializeData instance{
		get{ 
			if (_instance == null) {
				GameObject game = new GameObject ("Serialize");
				_instance =	game.AddComponent<SerializeData> ();
			}
			return _instance;
		}
	}

	private void SaveCurrentDay(string value){
		// A save at hour 20 goes to a separate _End key. For example, day 3 at hour 20 uses
		// Day_3_End, and any other hour uses Day_3.
		string end = GameManager.instance.user.currentHour == 20 ? "_End" : string.Empty ;
		string key = "Day_" + GameManager.instance.currentDay + end;

        if (PlayerPrefs.HasKey (key)) {
			PlayerPrefs.DeleteKey (key);
		}
		PlayerPrefs.SetString (key , value);
		Debug.Log ("SaveCurrentHour\t" + key + "\t" + value.Length);
	}

	/// <summary>
	/// Checks only the plain day key, not its _End key.
	/// </summary>
	public bool hasDayData(int day){
		string key = "Day_" + day;
		return PlayerPrefs.HasKey (key);
	}

	/// <summary>
	/// Returns null when there is no save for that day.
	/// </summary>
	public string LoadAimDay(int day){
		string key = "Day_" + day;
		if (PlayerPrefs.HasKey (key)) {
            return PlayerPrefs.GetString(key);
		}
		return null;
	}

	public string GetPreViewValue(){
		if (PlayerPrefs.HasKey ("LastHourPreView")) {
			return PlayerPrefs.GetString ("LastHourPreView");
		}
		return string.Empty;
	}

	public void PreContinueGame(){
		string key = "LastHour";
		GameManager.instance.user =  new User ();
		GameManager.instance.user.PreDeSerializValue(PlayerPrefs.GetString (key));
	}

	public void ContinueGame(){
		string key = "LastHour";
		GameManager.instance.user =  new User ();
		GameManager.instance.user.DeSerializValue(PlayerPrefs.GetString (key));
	}

	/// <summary>
	/// Deletes the plain and _End keys of every later day up to day 29. After a 0.5 second timer it
	/// then reloads the chosen day, saves it as the last hour and records a shuttle through
	/// GameReach.
	/// </summary>
	public void ShuttleToDay(int day){
		Debug.LogError ("ShuttleToDay\t" + day);
		for (int i = day + 1; i < 30; i++) {
			string key = "Day_" + i;
			if (PlayerPrefs.HasKey (key)) {
				PlayerPrefs.DeleteKey (key);
			}
			string keyEnd = "Day_" + i + "_End";
			if (PlayerPrefs.HasKey (keyEnd)) {
				PlayerPrefs.DeleteKey (keyEnd);
			}
		}

		Timer.RunTimer (() => {
			NewGame(day);
			SaveCurrentHour(false);
			GameReach.instance.AddShuttle (-1);

		} , 0.5f);
	}

	/// <summary>
	/// Rebuilds the user from that day's saved Day_ key and then calls RefreshContinueGame.
	/// </summary>
	public void NewGame(int day){
		GameManager.instance.user = null;
		GameManager.instance.user = new User ();
		GameManager.instance.user.DeSerializValue(LoadAimDay (day));
		GameManager.instance.user.RefreshContinueGame ();
	}

	/// <summary>
	/// The preview is written before the full user. When newDay is true, the same user string is
	/// also copied into the day key through SaveCurrentDay.
	/// </summary>
	public void SaveCurrentHour(bool newDay = false){
        Watchdog.Log("----------------SaveCurrentHour------------------" + newDay);
        string value = GameManager.instance.user.RreviewInfo ().SerializValue ();
		string key = "LastHourPreView";
		if (PlayerPrefs.HasKey (key)) {
			PlayerPrefs.DeleteKey (key);
		}
		PlayerPrefs.SetString (key , value);

		string userValue = GameManager.instance.user.SerializValue ();

        string userKey = "LastHour";
		if (PlayerPrefs.HasKey (userKey)) {
			PlayerPrefs.DeleteKey (userKey);
		}
        PlayerPrefs.SetString(userKey, userValue);
		
		if (newDay) {
			SaveCurrentDay (userValue);
		}
	}

	/// <summary>
	/// Joins ids with commas, e.g. 1, 2, 3 gives 1,2,3; an empty list gives an empty string.
	/// </summary>
	public string GetSerializeString(List<int> list){
		string str = string.Empty;
		if (list.Count < 1) {
			return str;
		}
		foreach (int id in list) {
			str += id + ",";
		}
		str = str.Substring (0 , str.Length - 1);
		return str;
	}

	/// <summary>
	/// Writes key*value pairs joined by commas, e.g. 4→2 and 7→1 give 4*2,7*1; an empty dictionary
	/// gives an empty string.
	/// </summary>
	public string GetSerializeString(Dictionary<int,int> dic){
		string str = string.Empty;
		if (dic.Count == 0) {
			return str;
		}
		foreach (KeyValuePair<int,int> kv in dic) {
			str += (kv.Key + "*" + kv.Value + ",");
		}
		str = str.Substring (0 , str.Length - 1);
		return str;
	}

	/// <summary>
	/// Reads the comma format back into the list. Empty pieces are skipped, and a non-numeric piece
	/// makes int.Parse throw.
	/// </summary>
	public void SetSerializeStringToList(string value , List<int> list){
		list.Clear ();
		string[] values = value.Split (new char[]{ ',' }).Where (str => str != string.Empty).ToArray ();
		foreach (string id in values) {
			list.Add (int.Parse (id));
		}
	}

	/// <summary>
	/// Pairs keys and values by index. values must be at least as long as keys, and a repeated key
	/// makes Add throw.
	/// </summary>
	public void SetSerializeKVListToDic(List<int> keys , List<int> values , Dictionary<int , int> dic){
		dic.Clear ();
		for (int i = 0; i < keys.Count; i++) {
			dic.Add (keys [i] , values [i]);
		}
	}
	/// <summary>
	/// Reads the key*value format back into the dictionary; a duplicate key makes Add throw.
	/// </summary>
	public void SetSerializeStringToDic(string value , Dictionary<int , int> dic){
		dic.Clear ();
		string[] values = value.Split(new char[]{','}).Where (str => str != string.Empty).ToArray ();
		foreach (string str in values) {
			string[] kv = str.Split (new char[]{ '*' });
			dic.Add (int.Parse (kv [0]) , int.Parse (kv [1]));
		}
	}

	/// <summary>
	/// Appends split after every object, including the last, e.g. a comma with 1 and 2 gives 1,2,
	/// with a trailing comma.
	/// </summary>
	public string Merge(string split ,params object[] objs){

		string str = string.Empty;

		foreach (object obj in objs) {
			str += obj.ToString () + split;
		}
		return str;
	}

	/// <summary>
	/// Deletes the preview and last-hour saves, and both keys of days 1 to 30.
	/// </summary>
	public void Clear(){
		string key = "LastHourPreView";
		if (PlayerPrefs.HasKey (key)) {
			PlayerPrefs.DeleteKey (key);
		}

		string userKey = "LastHour";
		if (PlayerPrefs.HasKey (userKey)) {
			PlayerPrefs.DeleteKey (userKey);
		}

		string pre = "LastHourPreView";
		if (PlayerPrefs.HasKey (pre)) {
			PlayerPrefs.DeleteKey (pre);
		}

		for (int i = 1; i <= 30; i++) {
			string dayStr = "Day_" + i;
			if (PlayerPrefs.HasKey (dayStr)) {
				PlayerPrefs.DeleteKey (dayStr);
			}
			string dayEndStr = "Day_" + i + "_End";
			if (PlayerPrefs.HasKey (dayEndStr)) {
				PlayerPrefs.DeleteKey (dayEndStr);
			}
        }
	}

	/// <summary>
	/// Builds notebook data from a day's save using the preview deserializer, and returns null when
	/// that day has no save.
	/// </summary>
	public NoteBookData GetNoteBookDataByDay(int day){
		if (hasDayData (day)) {
			User user = new User ();
			user.PreDeSerializValue(LoadAimDay (day));
			return new NoteBookData (user);
		}
		return null;
	}

	public bool hasKey(string key){
		return PlayerPrefs.HasKey (key);
	}

	/// <summary>
	/// Marks a key by storing the string true.
	/// </summary>
	public void SaveReach(string key){
		SaveReach (key , "true");
	}

	public void SaveReach(string key , string value){
		PlayerPrefs.SetString (key , value);
	}

	public string GetValue(string key){
		return PlayerPrefs.GetString (key);
	}

	public void ClearKey(string key){
		if (PlayerPrefs.HasKey (key)) {
			PlayerPrefs.DeleteKey (key);
		}
	}

	public bool hasLanguage(){
		return hasKey ("Language");
	}

	/// <summary>
	/// Throws if the stored value is not a LanguageType name, so call hasLanguage first.
	/// </summary>
	public LanguageType Language(){
		return (LanguageType)Enum.Parse (typeof(LanguageType) , GetValue ("Language"));
	}

	/// <summary>
	/// Saves the choice and also applies it to GameManager.language.
	/// </summary>
	public void SetLanguage(LanguageType value){
		SaveReach ("Language" , value.ToString());
		GameManager.language = value;
	}


	private class SerializeDicData{
		public List<object> listKeys = new List<object>();
		public List<object> listVlues = new List<object>();

		public SerializeDicData(Dictionary<object,object> dic){

		}
	}
}
