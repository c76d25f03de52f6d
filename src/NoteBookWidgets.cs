/*
 * Holds the notebook's data record and two widgets. NoteBookData copies a user's day, history,
 * night note and character list when it is built. NoteBookDieWidget fills the death page for one
 * character, and its buttons close NoteBookView before opening NoteView or the main menu.
 * NoteBookItem draws a character's hp and hunger fills and grade-coloured sick, injury and mood
 * icons, and shows a name popup while pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoteBookData
{
	public int day;
	public List<Character> allCha;
	public string history = string.Empty;
	public string desc = string.Empty;
	public NoteBookData (User user)
	{
		day = user.currentDay;
		history = user.history;
		desc = user.nightNote;
		// Assigns the list reference, so later changes to the user's characters also appear in
		// this record.
		allCha = user.chas;
	}
}

public class NoteBookDieWidget : MonoBehaviour
{
	public UILabel name;
	public UILabel time;
	public UILabel desc;
	public UISprite chaPhoto;
	NoteBookView view;
	Character cha;
	public void SetView (NoteBookView view)
	{
		this.view = view;
	}

	public void SetData (Character cha)
	{
		this.cha = cha;
		name.text = cha.chaData.baseFullName;
		// Day string, two ideographic spaces, then currentHour and currentSecond, each padded to
		// two digits. For example, 7 and 5 give "07:05".
		time.text = Common.GetDayStr ("NoteBookDieWidget_1", GameManager.instance.currentDay) + "　　" + string.Format ("{0:00}", GameManager.instance.currentHour) + ":" + string.Format ("{0:00}", GameManager.instance.currentSecond);
		desc.text = cha.dieDesc;
		chaPhoto.spriteName = string.Format ("{0:000}", cha.id);
		// The Back button shows only after day 1.
		transform.Find ("btn_Back").gameObject.SetActive(GameManager.instance.currentDay > 1);
	}

	public void OnClickBack ()
	{
		Debug.Log ("OnClickBack");
		UIController.instance.Hide<NoteBookView> ();
		// A living character returns to NoteView as usual. A dead one opens it in Continue mode on
		// the notebook's current day.
		if (cha.isAlive) {
			UIController.instance.Show<NoteView> ();
		} else {
			UIController.instance.Show<NoteView> (NoteView.NoteViewType.Continue, view.currentDay);
		}
	}

	public void OnClickMainMenu ()
	{
		Debug.Log ("OnClickMainMenu");
		MainUI.instance.ShowStartMask (0.2f, () => {
			UIController.instance.Hide<NoteBookView> ();
			UIController.instance.Show<MainMenuView>();
			AudioManager.PlaySFX (SoundID.UI_close);
		});
	}
}

public class NoteBookItem : MonoBehaviour
{
	public UISprite head;
	public UISprite hp;
	public UISprite sick;
	public UISprite injury;
	public UISprite hungry;
	public UISprite hpEffect;
	public UISprite mood;
	public UISprite stateIcon;
	public UILabel nameLabel;
	public GameObject PopupWidget;
	public Character cha;
	public bool isIconCanClick = true;

	static UnityEngine.Color colorWhite = UnityEngine.Color.white;
	static UnityEngine.Color colorYellow = new UnityEngine.Color(0.93f, 0.89f, 0.13f);
	static UnityEngine.Color colorOrange = new UnityEngine.Color(0.8f, 0.38f, 0.05f);
	static UnityEngine.Color colorRed = new UnityEngine.Color(0.85f, 0.07f, 0.07f);

	public void SetPopupWidget (GameObject gmObj)
	{
		PopupWidget = gmObj;
	}

	public void Refresh (Character cha)
	{
		this.cha = cha;
		if (cha != null) {
			head.spriteName = "NO_" + string.Format ("{0:000}", cha.id);
			nameLabel.text = cha.chaData.lastName;
			// The fills are pulled back by 0.05 (hp) and 0.1 (hungry). The effect turns with lost
			// hp: a ratio of 0.75 gives 140 + 0.25 × 360 = 230 degrees.
			hp.fillAmount = cha.liveRatio (Fairy.LivePara.hp) - 0.05f;
			float angle = 140 + (1 - cha.liveRatio (Fairy.LivePara.hp)) * 360;
			hpEffect.transform.localRotation = UnityEngine.Quaternion.Euler (0, 0, angle);
			hungry.fillAmount = cha.liveRatio (Fairy.LivePara.hungry) - 0.1f;
			RefreshColor (sick, cha.sick);
			RefreshColor (injury, cha.injury);
			RefreshMood ();
			RefreshPosition ();
		}
	}

	public List<Vector3> statusPosition = new List<Vector3>()
		{
			Vector3.zero,
			new Vector3(55,0,0),
			new Vector3 (110,0,0)
		};
	/// <summary>
	/// Packs the visible icons into the slots at x 0, 55 and 110, in the order sick, injury, mood.
	/// It uses the same grade-above-zero checks that decide whether each icon shows, so there are
	/// never more icons than slots.
	/// </summary>
	private void RefreshPosition()
	{
		List<UISprite> allStatus = new List<UISprite>();
		if (cha.sick > 0)
		{
			allStatus.Add(sick);
		}
		if (cha.injury > 0)
		{
			allStatus.Add(injury);
		}
		if (GetCurrentMoodGrade() > 0)
		{
			allStatus.Add(mood);
		}
		
		int i = 0;
		foreach (var sprite in allStatus)
		{
			sprite.gameObject.transform.localPosition = statusPosition[i];
			i++;
		}
		allStatus.Clear();
	}

	void RefreshColor (UISprite sprite, int grade)
	{
		// Grade 0 hides the icon. Grades 1 to 4 colour it white, yellow, orange and red.
		if (grade == 0) {
			sprite.gameObject.SetActive (false);
			return;
		}
		sprite.gameObject.SetActive (true);
		if (grade == 4) {
			sprite.color = colorRed;
		} else if (grade == 3) {
			sprite.color = colorOrange;
		} else if (grade == 2) {
			sprite.color = colorYellow;
		} else if (grade == 1) {
			sprite.color = colorWhite;
		}
	}

	int GetCurrentMoodGrade ()
	{
		// Integer division: mood 80 gives 0 (hidden), 60 gives 1, 30 gives 2 and 10 gives 3.
		return (100 - cha.mood) / 25;
	}

	void RefreshMood ()
	{
		int grade = GetCurrentMoodGrade ();

		if (grade == 0) {
			mood.gameObject.SetActive (false);
			return;
		}
		mood.gameObject.SetActive (true);

		if (grade == 3) {
			mood.color = colorRed;
		} else if (grade == 2) {
			mood.color = colorOrange;
		} else if (grade == 1) {
			mood.color = colorYellow;
		}

	}

	public void OnClick_Press ()
	{
		if (isIconCanClick) {
			Debug.Log ("OnPress");
			if (!PopupWidget.activeInHierarchy) {
				PopupWidget.SetActive (true);
			}

			// Keeps the popup's x and z and places it 50 units below this item. The label shows
			// this GameObject's name.
			PopupWidget.transform.localPosition = new Vector3 (PopupWidget.transform.localPosition.x,
				gameObject.transform.localPosition.y - 50,
				PopupWidget.transform.localPosition.z);

			PopupWidget.transform.Find ("label").GetComponent<UILabel> ().text = gameObject.name;
		}
	}

	public void OnClick_Release ()
	{
		if (isIconCanClick) {
			Debug.Log ("OnRelease");
			if (PopupWidget.activeInHierarchy) {
				PopupWidget.SetActive (false);
			}
		}
	}
}
