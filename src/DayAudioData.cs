/*
 * Holds one parsed row of day audio settings: an id, lists of BGM and SFX names each with an hour,
 * and a waitPlaySfx value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DayAudioData : GameBaseData
{
	public int id;
	public List<string> bgmList = new List<string>();
	public int bgmHour;
	public List<string> sfxList = new List<string>();
	public int sfxHour;
	public int waitPlaySfx;

	public DayAudioData(string parameter)
	{
		ProcessParameter(parameter);
		id = i;
		// Comma lists drop empty entries, so "a,,b" gives a and b, and an empty field gives an
		// empty list.
		bgmList.AddRange(s.Split(',').Where(str => str != String.Empty));
		bgmHour = i;
		sfxList.AddRange(s.Split(',').Where(str => str != String.Empty));
		sfxHour = i;
		waitPlaySfx = i;
	}
}
