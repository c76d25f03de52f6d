/*
 * Captures a character's saveable state as plain fields that JsonUtility can write. Dictionaries
 * are split into parallel key and value lists, linked objects are reduced to their ids, and each
 * drug entry is stored as its own JSON string built from DurgData_s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Fairy;

public class Character_s {

	public Vector3 postion;
	public string direction;
	/// <summary>
	/// Keys and values are taken from the same dictionary, so index i of each list forms one pair;
	/// the same holds for the invalidingDic lists.
	/// </summary>
	public List<LivePara> liveParasKeys = new List<LivePara> ();
	public List<int> liveParasValues = new List<int> ();
	public int chooseDeskGlobalId;
	public int continueWordHour;

	public int armorId;
	public int weaponId;
	public int bagId;
	public int chaId;

	public List<string > durgList = new List<string> ();

	public List<LivePara> invalidingDicKeys = new List<LivePara> ();
	public List<int> invalidingDicValues = new List<int> ();

	public Character_s (Character cha) {
		chaId = cha.id;
		liveParasKeys = cha.liveParas.Keys.ToList ();
		liveParasValues = cha.liveParas.Values.ToList ();
		postion = cha.fairyActionController.transform.position;
		direction = cha.fairyActionController.GetDirection ();
		// 0 stands for no chosen desk, and the equipment ids below use the same convention for an
		// empty slot.
		chooseDeskGlobalId = cha.chooseDesk != null ? cha.chooseDesk.globalId : 0;
		continueWordHour = cha.continueWordHour;
		durgList = cha.durgList.Select (s => JsonUtility.ToJson (new DurgData_s (s))).ToList ();
		invalidingDicKeys = cha.invalidingDic.Keys.ToList ();
		invalidingDicValues = cha.invalidingDic.Values.ToList ();
		armorId = cha.Armor != null ? cha.Armor.id : 0;
		weaponId = cha.Weapon != null ? cha.Weapon.id : 0;
		bagId = cha.Bag != null ? cha.Bag.id : 0;
	}
}
