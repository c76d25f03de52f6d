/*
 * Save form of a ruins point: its id, its position, and each reward stored as a JSON string of
 * LootData_s.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class RuinesPointData_s {

	public int id;
	public List<string> rewards = new List<string>();
	public float pointX;
	public float pointY;

	public RuinesPointData_s(RuinesPointData rpd){
		id = rpd.id;
		pointX = rpd.pointX;
		pointY = rpd.pointY;
		rewards = rpd.rewards.Select (s => JsonUtility.ToJson (new LootData_s (s))).ToList();
	}
}
