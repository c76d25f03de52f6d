/*
 * Copies a ComplainManager's current and explore-join complaint types and its day show list into a
 * form JsonUtility can save.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComplainManager_s {

	public ComplainType currentType;
	public ComplainType exploreJoin;

	public List<ComplainType> dayAVPShowList = new List<ComplainType>();



	public ComplainManager_s (ComplainManager mng) {

		currentType = mng.currentType;
		dayAVPShowList = mng.dayAVPShowList;
		exploreJoin = mng.exploreJoin;
	}
}
