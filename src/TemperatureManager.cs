/*
 * Manages the temperature stored on GameManager's user. Each EndDayAction advances a schedule
 * counter, and when the counter reaches degreeChangeTime, the temperature shifts by degreeChange.
 * The new value is clamped to minTem..maxTem, then the ice effect is shown and the home page is
 * refreshed. CheckWeatherEvent rolls sickness for characters at collect desks when the current
 * weather is listed in sickWeatherDic.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TemperatureManager
{
	public static int minTem;
	public static int maxTem = 40;
	public static int winterDei;
	public static int winterDegree = 10;
	public static int winterHury = 5;
	public static int winterHuryValue = -2;
	public Dictionary<string, int> sickWeatherDic = new Dictionary <string, int>();
	public List<Character> sickAims = new List<Character>();
	private int index = 0;

	private int schedule
	{
		get{ return GameManager.instance.user.schedule;}
		set{GameManager.instance.user.schedule = value;}
	}

	public int degree
	{
		get{ return GameManager.instance.user.degree;}
		set{Watchdog.Log("Temperature : degree = "+ value);
			GameManager.instance.user.degree = value;}
	}



	private int changeTimer
	{
		get{ return  GameManager.instance.user.degreeChangeTime;}
	}

	private int changeDegree
	{
		get{ return  GameManager.instance.user.degreeChange;}
	}


	public TemperatureManager()
	{
		Debug.Log ("Init TemperatureManager");
	}

	public void EndDayAction()
	{
		schedule++;
		if (schedule >= changeTimer) {
			schedule = 0;
			ChangeTemperature (changeDegree);
		}
	}

	public void CheckWeatherEvent()
	{
		if (sickWeatherDic.ContainsKey (GameManager.instance.user.weatherEffect)) {
			// Table values are percentages, so 30 gives each character a 0.3 chance. Desk 209 is
			// left out.
			var hitOdds = sickWeatherDic [GameManager.instance.user.weatherEffect] / 100.0f;
			List<Character> chas = GameManager.instance.user.chas.Where(c=>{
				return c.chooseDesk != null && c.chooseDesk.isCollectDesk && c.chooseDesk.deskId != 209;
			}).ToList();
			sickAims.Clear ();
			if (chas.Count > 0) {
				foreach(var c in chas)
				{
					if(Common.RandomHit(hitOdds))
					{
						sickAims.Add (c);
					}
				}

				if (sickAims.Count > 0) {
					// The game stays paused while sickness is applied and is resumed in
					// ShowComplete.
					GameManager.instance.Pause (false);
					ShowWeatherChat ();
				}
			}
		}
	}

	void ShowComplete()
	{
		index = 0;
		sickAims.Clear ();
		GameManager.instance.Resume (false);
	}

	/// <summary>
	/// Calls itself once per target, raising each target's sickness by 1, then resets index and
	/// clears the list.
	/// </summary>
	void ShowWeatherChat()
	{
		if (index >= sickAims.Count) {
			ShowComplete ();
			return;
		}
		var aim = sickAims [index];
		aim.changeSick (1);
		index++;
		ShowWeatherChat ();
	}

	public void ChangeTemperature(int number)
	{
		_ChangeTemperature (number);
        MainUI.instance.ShowIceEffect ();
		RefreshDegree ();
	}

	public void _ChangeTemperature (int number)
	{
		degree += number;
		// With minTem left at 0, degree 38 plus 5 becomes 40, and 2 minus 5 becomes 0.
		if (degree > maxTem) {
			degree = maxTem;
		} else if (degree < minTem) {
			degree = minTem;
		}
	}

	public void StartNewDay()
	{
		schedule = 0;
	}

	public void RefreshDegree()
	{
		UIController.instance.GetUI<HomePageView>().SetTemperature (degree);
	}

	public void ResetTemper()
	{
	}
}
