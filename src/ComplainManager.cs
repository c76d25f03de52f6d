/*
 * Turns character state and game events into chat lines: speech bubbles over characters, and AVP
 * narrator lines that pause the game while they show. Lines come from a table of StateChatData
 * grouped by ComplainType and built on first use; each entry has a grade, a priority, a hit chance
 * and text per character id. AVP lines shown through ExetuceAVPComplain are recorded in
 * dayAVPShowList, so later attempts of that type skip until OnStartNight clears the list, and
 * ShowAVPChat also clears GameManager.isShowAVPChat. A character's complaint is kept in
 * AVPComplainChaDic so AttempShowAVPFeedback can later raise the matching AVP line.
 */
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;

public class ComplainManager : ISerializeData
{
	/// <summary>
	/// Static, so it is shared by every instance; it is true from the start of an AVP chat until
	/// that chat's close callback runs.
	/// </summary>
	public static bool isShowingAVPComplain = false;
	public ComplainType currentType;
	/// <summary>
	/// Starts empty so that the dic getter fills it on first use.
	/// </summary>
	private Dictionary<ComplainType, List<StateChatData>> _dic = new Dictionary<ComplainType, List<StateChatData>>();

	public Dictionary<ComplainType, List<StateChatData>> dic
	{
		get
		{
			// The table is rebuilt only when empty, so clearing it forces a reload from
			// stateChatDic on the next access; if that source has no entries, the scan repeats on
			// every access.
			if (_dic.Count == 0)
			{
				_dic = new Dictionary<ComplainType, List<StateChatData>>();
				foreach (var d in GameDataManager.instance.stateChatDic.Values)
				{
					if (!_dic.ContainsKey(d.type))
					{
						_dic.Add(d.type, new List<StateChatData>());
					}

					// Within each type, entries keep the source's enumeration order, which matters
					// because callers take the first grade match or index 0.
					_dic[d.type].Add(d);
				}
			}
			return _dic;
		}
	}

	/// <summary>
	/// Parallel lists: newDayComplain[i] goes with newDayCharacter[i], so the two are always added
	/// to and cleared together.
	/// </summary>
	public List<ComplainType> newDayComplain = new List<ComplainType>();
	public List<Character> newDayCharacter = new List<Character>();

	public List<ComplainType> dayAVPShowList = new List<ComplainType>();

	List<ComplainType> newDayComplainList=new List<ComplainType>();

	public ComplainType exploreJoin;
	/// <summary>
	/// Holds the last complaint per character as "Type,grade", e.g. Hungry at grade 2 is stored as
	/// "Hungry,2" and split back in AttempShowAVPFeedback.
	/// </summary>
	public Dictionary<Character, string> AVPComplainChaDic = new Dictionary<Character, string>();

	public void OnChangeLangeuage()
	{
		// Clearing makes the next dic access rebuild the table from stateChatDic.
		dic.Clear();
	}

	private void Init()
	{
	}

	public string SerializValue()
	{		
		return JsonUtility.ToJson(new ComplainManager_s(this));
	}

	/// <summary>
	/// Only currentType, dayAVPShowList and exploreJoin are restored; the new-day lists and
	/// AVPComplainChaDic are left as they are.
	/// </summary>
	public void DeSerializValue(string value)
	{
		ComplainManager_s complainManager_s = JsonUtility.FromJson<ComplainManager_s>(value);
		currentType = complainManager_s.currentType;
		dayAVPShowList = complainManager_s.dayAVPShowList;
		exploreJoin = complainManager_s.exploreJoin;
	}

	public void OnEndDayAction()
	{
		AVPComplainChaDic.Clear();
	}

	public void OnStartNight()
	{
		currentType = ComplainType.None;
		dayAVPShowList.Clear();
	}

	/// <summary>
	/// Picks one pending candidate at random, all of which SetNewDayComplain has already limited to
	/// the best priority, then empties both lists; with no candidate it tries the AVP_Nothing line
	/// instead.
	/// </summary>
	public void OnRunNewDayComplain()
	{
		if (newDayComplain.Count > 0)
		{
			var index = UnityEngine.Random.Range(0, newDayComplain.Count);
			AttempAVPComplain(newDayComplain[index], newDayCharacter[index]);
			newDayComplain.Clear();
			newDayCharacter.Clear();
		}
		else
		{
			AttempAVPComplain(ComplainType.AVP_Nothing);
		}
	}

	/// <summary>
	/// Keeps only the candidates with the best priority, judged by each type's grade-1 entry, and a
	/// smaller number wins. Example: with a type of priority 2 pending, a new type of priority 1
	/// replaces it, one of priority 2 is appended, and one of priority 3 is dropped.
	/// </summary>
	public void SetNewDayComplain(ComplainType type, Character aim = null)
	{
		Watchdog.Log("SetNewDayComplain", type.ToString());
		if (!dic.ContainsKey(type))
		{
			Watchdog.LogError("SetNewDayComplain", "Can't find ComplainType\t" + type);
			return;
		}
		//如果类型优先
		if (newDayComplain.Count == 0)
		{
			newDayComplain.Add(type);
			newDayCharacter.Add(aim);
			return;
		}

		var old = dic[newDayComplain[0]].Find(d => d.grade == 1);
		var add = dic[type].Find(d => d.grade == 1);
		//判断优先级
		if (add.priority < old.priority)
		{
			newDayComplain.Clear();
			newDayComplain.Add(type);
			newDayCharacter.Clear();
			newDayCharacter.Add(aim);
		}
		else if (add.priority == old.priority)
		{
			newDayComplain.Add(type);
			newDayCharacter.Add(aim);
		}
	}

	public void OnBuildDesk(int deskId)
	{
		// Building at hour 20 raises no line.
		if (GameManager.instance.currentHour == 20)
		{
			return;
		}

		// Desk ids map to enum members by name, e.g. deskId 3 becomes Build_3. Ids with no such
		// member are ignored, so adding the member is enough to give a desk a line.
		if (Enum.IsDefined(typeof(ComplainType), "Build_" + deskId))
		{
			AttempAVPComplain((ComplainType) Enum.Parse(typeof(ComplainType), "Build_" + deskId));
		}
	}

	public void OnUseDesk(int deskId)
	{
		if (Enum.IsDefined(typeof(ComplainType), "Use_" + deskId))
		{
			AttempAVPComplain((ComplainType) Enum.Parse(typeof(ComplainType), "Use_" + deskId));
		}
	}

	public bool isContains(ComplainType type)
    {
        return dayAVPShowList.Contains(type);
    }

	/// <summary>
	/// Skips types already shown today, any attempt while isShowAVPChat is false, and day 1 before
	/// hour 10. AVP_TimeTravel takes its own path, which does not add the type to dayAVPShowList.
	/// </summary>
	public void AttempAVPComplain(ComplainType type, Character aim = null)
	{
		if (isContains(type) || !GameManager.instance.isShowAVPChat ||
		    (GameManager.instance.currentDay == 1 && GameManager.instance.currentHour < 10))
		{
			return;
		}

		if (type == ComplainType.AVP_TimeTravel)
		{
			Process_AVP_TimeTravel(type);
		}
		else
		{
			ExetuceAVPComplain(type, aim);
		}
	}

	private void Process_AVP_TimeTravel(ComplainType type, Character aim = null)
	{
		var d = dic[type].Find(d1 => d1.grade == 1);
		//有概率出现
		if (d.RatioHit())
		{
			// Slot 0 gets winterStart and slot 1 gets winterEnd - 1, e.g. stored values 10 and 15
			// are shown as 10 and 14.
			var str = string.Format(d.avpChat, GameManager.instance.user.LeadCha.chaData.winterStart,
				GameManager.instance.user.LeadCha.chaData.winterEnd - 1);
			Watchdog.Log("Process_AVP_TimeTravel", str + "\t" + type);
			ShowAVPChat(str);
		}
	}

	private void ExetuceAVPComplain(ComplainType type, Character aim = null)
	{
		// Uses the grade-1 entry. The type is marked as shown only when the chance hits, so a miss
		// leaves it open for later attempts that day.
		var d = dic[type].Find(d1 => d1.grade == 1);
		//有概率出现
		if (d.RatioHit())
		{
			Watchdog.Log("ExetuceAVPComplain", d.avpChat + "\t" + type);
			ShowAVPChat(d.avpChat, OnAVPChatCallBack, type, aim);
			dayAVPShowList.Add(type);
		}
	}

	/// <summary>
	/// Runs after the AVP chat closes. For AVP_Leave or AVP_Suicide with a target, it shows the
	/// target's text from the first Leave or Suicide entry in the clue view, and closing that view
	/// returns to the home page.
	/// </summary>
	void OnAVPChatCallBack(ComplainType type, Character aim = null)
	{
		if (type == ComplainType.AVP_Leave && aim != null)
		{
			var str = dic[ComplainType.Leave][0].chatDic[aim.id];
			UIController.instance.Show<ShowClueView>(new Dictionary<string, object>
			{
				{ "Texture_Id","Will" },
				{"Message", str },
				{"Name", aim.chaData.fullName},
				{"OnClose", new Action(() => { UIController.instance.Show<HomePageView>(); })}
			});
		}
		else if (type == ComplainType.AVP_Suicide && aim != null)
		{
			var str = dic[ComplainType.Suicide][0].chatDic[aim.id];
			UIController.instance.Show<ShowClueView>(new Dictionary<string, object>
			{
				{ "Texture_Id","Will" },
				{"Message", str },
				{"Name", aim.chaData.fullName},
				{"OnClose", new Action(() => { UIController.instance.Show<HomePageView>(); })}
			});
		}
	}

	/// <summary>
	/// Not checked against dayAVPShowList or isShowAVPChat and not recorded there, so it can run
	/// each time. complate runs after the chat closes, or at once when the chance misses.
	/// </summary>
	public void ShowAVPFristDay(Action complate)
	{
		//可重复
		var d = dic[ComplainType.AVP_FristDay].Find(d1 => d1.grade == 1);
		//有概率出现
		if (d.RatioHit())
		{
			Watchdog.Log("ExetuceAVPComplain", d.avpChat + "\t" + ComplainType.AVP_FristDay);
			ShowAVPChat(d.avpChat, (t, a) =>
			{
				if (complate != null)
				{
					complate();
				}

			});
		}
		else if (complate != null)
		{
			complate();
		}
	}


	private void ShowAVPChat(string str, Action<ComplainType, Character> callBack = null,
		ComplainType type = ComplainType.None, Character aim = null)
	{
		// Nothing is shown while the will-move flag is set, or while exploring with a
		// one-character party; the AVP flag is still cleared.
		if (GameManager.instance.exploreController.isWillMoveComplete || (GameManager.instance.exploreController.isExploring()&&GameManager.instance.user.chas.Count==1))
		{
			GameManager.instance.isShowAVPChat = false;
			return;
		}
		
		// Pauses the game; the close callback below resumes it and clears isShowingAVPComplain,
		// keeping the two paired.
		GameManager.instance.Pause(false);
		isShowingAVPComplain = true;
		AudioManager.PlaySFX(SoundID.UI_AVP_talk, 0f);

		//随机一个 用/&分割并且去掉空数据
		var splitContents = Regex.Split(str, @"/&").Where(s=>!string.IsNullOrEmpty(s)).Where(s=>s.Length>2).ToList();
		var index = UnityEngine.Random.Range(0, splitContents.Count);
		str = splitContents[index];
		//展示文本
		//添加home的记录
		TaskManager.ShowTaskChat(str, 99, null, null, null, null, true, 1f, true, () =>
		{
			isShowingAVPComplain = false;
			if (callBack != null)
			{
				callBack(type, aim);
			}

			GameManager.instance.Resume(false);
		}, string.Empty);
		// Cleared after every chat that gets this far, so later AttempAVPComplain calls return
		// early until the flag is set true again.
		GameManager.instance.isShowAVPChat = false;
		// The chosen piece, not the whole string, goes to the home history under id 99, the same
		// id passed to ShowTaskChat.
		GameManager.instance.user.noteManager.AddHomeHistory(str, 99, string.Empty);
	}


	public void ShowAVPLastHourChat()
	{
		// Fires only on day 29 at hour 19.
		if (GameManager.instance.currentDay == 29 && GameManager.instance.currentHour == 19)
		{
			AttempAVPComplain(ComplainType.AVP_LastHour);
		}
	}

	/// <summary>
	/// 主动完成小游戏的情况下，执行遗言
	/// </summary>
	/// <param name="cha"></param>
	public void ShowComplateGameChaChat(Character cha)
	{
		
		// Speaks the LastHour line at grade 5.
		ExetuceComplain(cha, ComplainType.LastHour, 5);
	}


	/// <summary>
	/// Finds the highest grade any complaint type reaches for this character and speaks one such
	/// type at random. The type this character spoke last time is excluded, and so are types in
	/// dayAVPShowList. Dead characters, exploring characters, and day 1 before hour 11 get nothing.
	/// </summary>
	public void AttempChaComplain(Character cha)
	{
		if (cha == null || !cha.isAlive) return;
		if (cha.isExplore || (GameManager.instance.currentDay==1 && GameManager.instance.currentHour < 11))
		{
			return;
		}

		var maxGradeTypes = new List<ComplainType>();

		var currentMaxGrade = 0;
		
		var currentType = ComplainType.None;

		var data = GameDataManager.instance.gradeDic.Values.ToList().Where(dt => dt.type != cha.lastComplainType).ToList();
		foreach (var dt in data)
		{
			//如果此事件已经执行过了
			if (isContains(dt.type))
			{
				continue;
			}

			// Types not matched below stay at grade 0; Idle counts as grade 1 only when the
			// character has no desk chosen.
			var grade = 0;
			//根据类型判断当前的状态和等级
			if (dt.type == ComplainType.Hungry)
			{
				grade = Grade(dt, cha.hungry);
			}
			else if (dt.type == ComplainType.Injury)
			{
				grade = Grade(dt, cha.injury,false);
			}
			else if (dt.type == ComplainType.Sick)
			{
				grade = Grade(dt, cha.sick,false);
			}
			else if (dt.type == ComplainType.Mood)
			{
				grade = Grade(dt, cha.mood);
			}
			else if (dt.type == ComplainType.Deading)
			{
				grade = Grade(dt, cha.hp);
			}
			else if (dt.type == ComplainType.Cold)
			{
				grade = Grade(dt, GameManager.instance.temperature.degree);
			}
			else if (dt.type == ComplainType.Hot)
			{
				grade = Grade(dt, GameManager.instance.temperature.degree,false);
			}
			else if (dt.type == ComplainType.Idle && cha.chooseDesk == null&&!cha.isExplore )
			{
				grade = 1;
			}

			// Equal grades collect every tied type; a new higher grade discards them.
			if (grade > currentMaxGrade)
			{
				maxGradeTypes.Clear();
				maxGradeTypes.Add(dt.type);
				currentMaxGrade = grade;
			}
			else if (grade == currentMaxGrade)
			{
				maxGradeTypes.Add(dt.type);
			}
		}

		// A maximum of 0 means no type reached any grade, so nothing is said.
		if (maxGradeTypes.Count == 0 || currentMaxGrade==0)
		{
			return;
		}

		currentType = maxGradeTypes[UnityEngine.Random.Range(0, maxGradeTypes.Count)];
		ExetuceComplain(cha, currentType, currentMaxGrade);
		cha.lastComplainType = currentType;
		// A later complaint the same day replaces the earlier one; the dictionary is cleared only
		// at day end.
		AVPComplainChaDic[cha] = currentType+","+currentMaxGrade;
	}

	public void AttempShowAVPFeedback(Character cha)
	{
		if (cha== null || !cha.isAlive) return;

		if (AVPComplainChaDic.ContainsKey(cha))
		{
			var parts = AVPComplainChaDic[cha].Split(',');
			var type = (ComplainType) Enum.Parse(typeof(ComplainType), parts[0]);
			var grade = int.Parse(parts[1]);
			ChaComplainAddAVPChat(type,grade);			
		}
	}

	/// <summary>
	/// Maps a character complaint to its AVP counterpart by name, e.g. Hungry becomes AVP_Hungry.
	/// Mood at grade 4 uses AVP_Mood4, any other Mood grade uses AVP_Mood3, and other types raise
	/// nothing.
	/// </summary>
	void ChaComplainAddAVPChat(ComplainType type,int grade)
	{
		switch (type)
		{
			case ComplainType.Hungry:
			case ComplainType.Injury:
			case ComplainType.Sick:
			case ComplainType.Cold:
			case ComplainType.Hot:
			case ComplainType.Deading:
			case ComplainType.LastHour:
				AttempAVPComplain((ComplainType) Enum.Parse(typeof(ComplainType), "AVP_" + type.ToString()));
				break;
			case ComplainType.Mood:
				AttempAVPComplain(grade == 4 ? ComplainType.AVP_Mood4 : ComplainType.AVP_Mood3);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Returns the key of the last threshold the value meets, in the order gradeDic enumerates.
	/// With isFlip the test is value &lt;= threshold, so low values score; otherwise it is value
	/// &gt;= threshold. Example with isFlip and thresholds 1:60, 2:40, 3:20 in that order: 30 meets
	/// 60 and 40 but not 20, giving 2, while 70 meets none, giving 0.
	/// </summary>
	private int Grade(ChaGradeData dt, int value, bool isFlip = true)
	{
		int result = 0;
		foreach (var data in dt.gradeDic)
		{
			if (isFlip)
			{
				if (value <= data.Value)
				{
					result = data.Key;
				}
			}
			else
			{
				if (value >= data.Value)
				{
					result = data.Key;
				}
			}
		}
		return result;
	}

	public void AttempComplain(List<Character> list, ComplainType type)
	{
		//遍历所有的角色
		foreach (var cha in list)
		{
			if (cha.isExplore)
			{
				continue;
			}

			AttempComplain(cha, type);
		}
	}

	/// <summary>
	/// ExploreSuccess and Join get their own grade or audience; this character says every other
	/// type at grade 1.
	/// </summary>
	public void AttempComplain(Character cha, ComplainType type)
	{
		Watchdog.Log("Complain________________", cha.id + "\t" + type);
		switch (type)
		{
			case ComplainType.ExploreSuccess:
				Process_ExploreSuccess(cha, type);
				break;
			case ComplainType.Join:
				Process_Join(cha, type);
				break;
			default:
				Process_OnceGrade(cha, type);
				break;
		}
	}

	/// <summary>
	/// Returns the text for this character's id at the given grade. It returns an empty string when
	/// that grade has no entry or the chance misses.
	/// </summary>
	public string GetRatioData(Character cha, ComplainType type, int grade = 1)
	{
		var d = dic[type].Find(d1 => d1.grade == grade);
		if (d != null && d.RatioHit())
		{
			return d.chatDic[cha.id];
		}

		return string.Empty;
	}

	private void ShowChat(Character cha, string chat, ComplainType type = ComplainType.None)
	{
		if(string.IsNullOrEmpty(chat))return;
		//探索的时候不触发
		if (type == ComplainType.None && cha.isExplore)
		{
			return;
		}

		cha.chatBullel.Show(chat, null, null, 2.5f, null, true);
	}

	private void ExetuceComplain(Character cha, ComplainType type, int grade)
	{
		Watchdog.Log("ExetuceComplain", cha.id + "\t" + type + "\t" + grade);
		var chat = GetRatioData(cha, type, grade);
		// Leave and Suicide lines never appear as bubbles; a non-empty one goes only to the home
		// history under the character's id.
		if (type == ComplainType.Leave || type == ComplainType.Suicide)
		{
			//还要把它投入到历史日记里面
			if (!string.IsNullOrEmpty(chat))
				GameManager.instance.user.noteManager.AddHomeHistory(chat, cha.id, string.Empty);
		}
		else
		{
			ShowChat(cha, chat, type);
		}
	}

	/// <summary>
	/// Every character except the one joining reacts at grade 1.
	/// </summary>
	private void Process_Join(Character cha, ComplainType type)
	{
		//遍历所有player 执行complain
		foreach (var character in GameManager.instance.user.chas)
		{
			if(cha==character) continue;
			ExetuceComplain(character, type, 1);
		}
	}

	private void Process_ExploreSuccess(Character cha, ComplainType type)
	{
		var itemCount = GameManager.instance.exploreController.items.Count;
		var maxCount = cha.maxBagCount;

		// The percent is truncated, then the grade is the ceiling of percent/25 with a floor of 1.
		// Examples: 8 of 25 slots gives 32% and grade 2, 0 items gives grade 1, and a full bag
		// gives 4.
		var percent = (int) (((float) itemCount / maxCount) * 100);
		//百分之32 grede 2
		var grade = Math.Max(1, percent / 25 + ((percent % 25) > 0 ? 1 : 0));
		ExetuceComplain(cha, type, grade);
	}

	private void Process_OnceGrade(Character cha, ComplainType type)
	{
		ExetuceComplain(cha, type, 1);
	}
}
