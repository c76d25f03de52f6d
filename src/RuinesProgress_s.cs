/*
 * Save form of ruins progress. Only the values of the rewards dictionary are kept, each as a JSON
 * string of RuinesPointData_s, so the dictionary keys are not stored.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class RuinesProgress_s {

	public int ruinesId;
	public List<string> rewards = new List<string>();
	public int ratio;
	public RuinesProgress_s(RuinesProgress rp){
		ruinesId = rp.ruinesId;
		ratio = rp.ratio;
		rewards = rp.rewards.Values.Select (s => JsonUtility.ToJson(new RuinesPointData_s (s))).ToList ();
	}
}
