/*
 * Shows a diary of past days as a day selector beside a scrolling list of time-line entries.
 * OnShowSetup picks a mode from its arguments: Normal, GotoDay and Shuttle build the days through
 * Init, and Continue builds them through ContinueDay. Both map a localized day label to a NoteData
 * read from saved JSON. SetData gives the labels to the NoteDaysPan, and each day change it raises
 * calls Refresh, which reuses NoteTimeLine items from a queue and stacks them from the top.
 * EnterBtnClick and the static ShuttleTo load a saved day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NoteView : UIView
{
	public enum NoteViewType
	{
		None,
		Normal,
		GotoDay,
		Shuttle,
		Continue
	}

	private const float TimeLineGap = 30f;
	[SerializeField] NoteDaysPan myNoteDaysPan;
	[SerializeField] GameObject myTimeLinePre;
	[SerializeField] UIScrollView myTimeLineListScrollView;
	[SerializeField] Transform myOpenDayPanBtnTrans;

	/// <summary>
	/// Keyed by the localized day label, which is also what NoteDaysPan reports. Refresh looks up
	/// the pan's current label.
	/// </summary>
	Dictionary<string, NoteData> data;
	string dayKey;
	int initDay;
	bool isNeedTop;
	NoteViewType noteViewType;

	/// <summary>
	/// The queue holds hidden items ready for reuse. The list holds the items on screen, from top
	/// to bottom, and Refresh reads each one's predecessor from it.
	/// </summary>
	Queue<NoteTimeLine> timeLineQueue = new Queue<NoteTimeLine>();
	List<NoteTimeLine> timeLineList = new List<NoteTimeLine>();
	bool isDayPanShowed;
	string initDayKey = string.Empty;

	public TweenPosition twPosition;

	public override void OnShowSetup (params object[] obj)
	{
		// Cleared first so a day key or a scroll-to-top picked on an earlier opening is not reused.
		initDayKey = string.Empty;
		initDay = 0;
		isNeedTop = false;
		if (obj.Length == 0) {
			noteViewType = NoteViewType.Normal;
			Init ();
		} else {
			int i = 0;
			// Argument order: view type, then the day for GotoDay, Shuttle and Continue, then a
			// scroll-to-top flag for Shuttle only.
			noteViewType = ParseParams (obj, i++, NoteViewType.None);
			if (noteViewType == NoteViewType.GotoDay) {
				initDay = ParseParams (obj, i++, 0);
				Init ();
			} else if (noteViewType == NoteViewType.Shuttle) {
				initDay = ParseParams (obj, i++, 0);
				isNeedTop = ParseParams (obj, i++, false);
				Init ();
			} else if (noteViewType == NoteViewType.Continue) {
				initDay = ParseParams (obj, i++, 0);
				ContinueDay ();
			}
		}
	}

	float height;

	#region MonoBehaviour

	protected override void OnAwake ()
	{
		base.OnAwake ();
	}

	protected override void OnWillShow ()
	{
		base.OnWillShow ();
		AudioManager.PlaySFX (SoundID.UI_open);
	}

	override protected void OnShowDone ()
	{
		CameraController.isLock = true;
	}

	/// <summary>
	/// Slides the whole view 162 units right to show the day pan, or left to hide it, and turns the
	/// arrow to match. The flag flips as soon as the move starts.
	/// </summary>
	public void OpenDayPanBtnClick ()
	{
		Vector3 toPos;
		if (isDayPanShowed) {
			AudioManager.PlaySFX (SoundID.UI_close);
			myOpenDayPanBtnTrans.localEulerAngles = new Vector3 (0, 0, 90);
			toPos = transform.localPosition - new Vector3 (162, 0, 0);
		} else {
			AudioManager.PlaySFX (SoundID.UI_open);
			myOpenDayPanBtnTrans.localEulerAngles = new Vector3 (0, 0, -90);
			toPos = transform.localPosition + new Vector3 (162, 0, 0);
		}
		iTween.MoveTo (this.gameObject, iTween.Hash ("easetype", iTween.EaseType.easeOutQuad, "islocal", true,  "time", 0.4f, "position", toPos, "name", "ExploreOverEnterScene"));
		isDayPanShowed = !isDayPanShowed;
	}

	private void Init ()
	{
		Dictionary<string, NoteData> data = new Dictionary<string, NoteData> ();
		// Days run from 30 down to 1, so later days are never listed. Today comes live from
		// noteManager. Another day is read from its "_End" snapshot only when its "Day_N" key
		// exists. initDayKey is set even when that day got no entry.
		for (int i = 30; i >= 1; i--) {
			string key = "Day_" + i;
			string dayKey = Common.GetDayStr ("NoteView_1", i);
			if (i == GameManager.instance.currentDay) {
				data.Add (dayKey, GameManager.instance.user.noteManager.currentDayData);
			} else if (SerializeData.instance.hasKey (key)) {
				NoteData dayData = GetDayInfo (i);
				if (dayData != null) {
					data.Add (dayKey, dayData);
				}
			}
			if (initDay == i) {
				initDayKey = dayKey;
			}
		}
		SetData (data, initDayKey);

	}

	void ContinueDay ()
	{
		Dictionary<string, NoteData> data = new Dictionary<string, NoteData> ();
		NoteData lastHour = GetLastHour ();

		// Starts from the current day. The "LastHour" snapshot stands in for its own day's end
		// state.
		for (int i = GameManager.instance.currentDay; i >= 1; i--) {
			string key = "Day_" + i;
			string dayKey = Common.GetDayStr("NoteView_1", i);
			// GetLastHour returns null when no snapshot is stored; every day then reads its end state.
			if (lastHour != null && i == lastHour.day) {
				data.Add (dayKey, lastHour);
			} else if (SerializeData.instance.hasKey (key)) {
				NoteData dayData = GetContinueDayInfo (i);
				if (dayData != null) {
					data.Add (dayKey, dayData);
				}
			}
			// A day with no entry leaves the panel to pick the latest day it has.
			if (initDay == i && data.ContainsKey (dayKey)) {
				initDayKey = dayKey;
			}
		}
		SetData (data, initDayKey);
	}

	NoteData GetNoteForKey (string key)
	{
		// Parses the stored JSON as User_s and rebuilds a NoteManager from its note field, then
		// returns that day's data. Returns null for a missing or empty value.
		string jsonStr = SerializeData.instance.GetValue (key);
		if (string.IsNullOrEmpty (jsonStr)) {
			return null;
		}
		User_s savedUser = JsonUtility.FromJson<User_s> (jsonStr);
		NoteManager noteManager = new NoteManager ();
		noteManager.DeSerializValue (savedUser.note);
		return noteManager.currentDayData;
	}

	NoteData GetContinueDayInfo (int day)
	{
		return GetNoteForKey ("Day_" + day + "_End");
	}

	NoteData GetLastHour ()
	{
		return GetNoteForKey ("LastHour");
	}

	/// <summary>
	/// Reads the same "_End" key as GetContinueDayInfo.
	/// </summary>
	NoteData GetDayInfo (int day)
	{
		return GetNoteForKey ("Day_" + day + "_End");
	}

	[ContextMenu ("Test")]
	public void Test ()
	{
		Debug.Log (GetDayInfo (2).day);
	}

	#endregion

	#region 普通的UI功能代码

	void OnEnable ()
	{
		ScrollReset ();
		// Paired with OnDisable so the handler is attached only once per enable, not again on
		// every opening.
		myNoteDaysPan.onDaysChange += DayChange;
	}

	void OnDisable ()
	{
		myNoteDaysPan.onDaysChange -= DayChange;
	}

	void DayChange (string dayStr)
	{
		dayKey = dayStr;
		Refresh ();
	}

	void SetData (Dictionary<string, NoteData> allDayData, string initDayKey = "")
	{
		data = allDayData;
		myNoteDaysPan.SetData (new List<string> (allDayData.Keys), initDayKey);
		// Read back from the pan, which picks the day itself when initDayKey is empty or not among
		// the keys.
		dayKey = myNoteDaysPan.dayKey;

		// New data starts with the day pan closed and the arrow at its closed angle.
		isDayPanShowed = false;
		myOpenDayPanBtnTrans.localEulerAngles = new Vector3 (0, 0, 90);

		Refresh ();
	}
		
	public override void OnBackPressed ()
	{
		CloseBtnClick ();
	}

	public void CloseBtnClick ()
	{
		// Goes home while the lead character lives. Otherwise it reopens the death notebook for
		// the lead character on the current day.
		Character cha = GameManager.instance.user.chas.Find (c => c.id == GameManager.instance.user.leadId);
		if (cha != null && cha.isAlive) {
			AudioManager.PlaySFX (SoundID.UI_close);
			UIController.instance.Show<HomePageView>();
		} else {
			UIController.instance.Show<NoteBookView> (GameManager.instance.user.LeadCha, GameManager.instance.user.currentDay);
		}
	}

	public void EnterBtnClick ()
	{
		if (GameManager.instance.isRun) {
			// Entering a day is refused with a 3-second hint while isRun is set.
			HintWidget.instance.Show(Common.L("HomePageView_4"), 3);
			return;
		}

		int day = data [dayKey].day;
		// A day without saved day data shows a message and leaves NoteView open.
		if (!SerializeData.instance.hasDayData(day))
		{
			UIController.instance.Show<PublicDialogView> (new
				object[]{new Dictionary<string, object>(){
					{"message", string.Format (Common.L("NoteView_3"), day)},
				}
				});
			return;
		}

		UIController.instance.Hide<NoteView> ();

		if (GameReach.instance.GetShuttleCount() > 0)
		{
			UIController.instance.Show<PublicDialogView> (new
				object[]{new Dictionary<string, object>(){
						{"onConfirmLabel", string.Format (Common.L ("NoteView_4"), day)},
						{"onConfirm", new System.Action (() => ShuttleTo (day))},
						{"onCancelLabel", Common.L("UI_Back")},
						{"onCancel", new System.Action(()=>{
							// Cancel reopens the diary on the same day: GotoDay while the lead
							// lives, Continue otherwise.
							if (GameManager.instance.user.LeadCha.isAlive) {
								UIController.instance.Show<NoteView>(NoteView.NoteViewType.GotoDay, day);
							} else {
								UIController.instance.Show<NoteView>(NoteView.NoteViewType.Continue, day);
							}
						})},
						{"shouldShowMask", false},
						{"dialogType",PublicDialogView.DialogType.UseTimeTicket}, 
						{"message",string.Empty},
						{"shuttleToDay",day},
					}
				});
		} else {
			// With no tickets left, the purchase flow for that day runs instead.
			ShuttlePurchase shuttlePurchase = new ShuttlePurchase(day);
			shuttlePurchase.PurchaseShuttle();
		}
	}

	/// <summary>
	/// A ticket's Use, from the diary or the death notebook. Under the mask: reset camera and game
	/// state, choose the scene by the winter start day, then load the saved day.
	/// </summary>
	public static void ShuttleTo (int day)
	{
		MainUI.instance.ShowStartMask (0.5f, () => {
			UIController.instance.Hide<BlackMaskView>();
			CameraController.instance.ResetCameraToZero ();
			GameManager.instance.Clear ();
			AudioManager.PlaySFX (SoundID.UI_time_travel);
			// For example, with winterStart 15, day 15 loads the normal scene and day 16 loads the
			// winter scene.
			if (day <= GameManager.instance.user.LeadCha.chaData.winterStart) {
				SceneController.instance.SetNormalScene();
			} else {
				SceneController.instance.SetWinteScene ();
			}
			SerializeData.instance.ShuttleToDay (day);
			MainUI.instance.HideStartMask (0.5f);
		});
	}

	void Refresh ()
	{
		height = 0;
		ResetData ();
		// The first item sits at y 272, and each later one sits below the one before it by that
		// item's height plus a 30-unit gap. Three items 100 high land at 272, 142 and 12, giving a
		// total height of 100 + 130 + 130 = 360.
		for (int i = 0; i < data[myNoteDaysPan.dayKey].timeLines.Count; i++) {
			NoteTimeLine item;
			if (timeLineQueue.Count > 0) {
				item = timeLineQueue.Dequeue ();
			} else {
				item = CreateItem ();
			}
			item.SetData (data[myNoteDaysPan.dayKey].timeLines [i]);
			item.gameObject.SetActive (true);

			if (i > 0) {
				NoteTimeLine itemPre = timeLineList [i - 1];
				item.transform.localPosition = new Vector3 (0, itemPre.transform.localPosition.y - itemPre.height - TimeLineGap, 0f);
			} else {
				item.transform.localPosition = new Vector3 (0, 272, 0);
			}
			timeLineList.Add (item);
			height = height + item.height;
			if (i > 0) {
				height = height + TimeLineGap;
			}
		}
		ScrollReset ();
	}

	void ScrollReset ()
	{
		myTimeLineListScrollView.ResetPosition ();
		// The scroll bar goes to 1 when the content is at least 496 tall and isNeedTop is false,
		// and to 0 otherwise.
		myTimeLineListScrollView.verticalScrollBar.value = (height >= 496) && !isNeedTop ? 1 : 0;
	}

	void ResetData ()
	{
		// Walks backwards because items are removed from the list during the loop. Each one is
		// hidden and queued for the next Refresh.
		for (int i = timeLineList.Count - 1; i >= 0; i--) {
			NoteTimeLine item = timeLineList [i];
			item.gameObject.SetActive (false);
			timeLineList.Remove (item);
			timeLineQueue.Enqueue (item);
		}
	}

	NoteTimeLine CreateItem ()
	{
		// New items are parented under the scroll view with their position and scale reset, and
		// stay hidden until Refresh gives them data.
		var item = Instantiate (myTimeLinePre);
		NoteTimeLine timeLine = item.GetComponent<NoteTimeLine> ();
		item.transform.parent = myTimeLineListScrollView.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		item.gameObject.SetActive (false);
		return timeLine;
	}

	#endregion
}
