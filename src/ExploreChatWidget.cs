/*
 * Shows a speech bubble above a speaker in the explore view. Update keeps it over the speaker as
 * the speaker moves. A timer on the speaker hides it after a delay that grows with the text's line
 * count, then runs an optional callback.
 */
using UnityEngine;

public class ExploreChatWidget : MonoBehaviour {

	public UILabel lblDesc;

	GameObject followObj;

	Transform _box;
	/// <summary>
	/// Finds the child named box on first use and caches it.
	/// </summary>
	Transform box{
		get{
			if (_box == null) {
				_box = transform.Find ("box");
			}
			return _box;
		}
	}

	public void ShowChat(Fairy fairy , string str, System.Action action = null){

		if (fairy is Character) {
			// Characters flip the box horizontally; other speakers get it unflipped.
			box.localScale = new Vector3 (-1 , 1 , 1);
		} else {
			box.localScale = new Vector3 (1 , 1 , 1);
		}

		int line = BubbleWidget.Line (str, 34);

		// Three seconds per line counted by BubbleWidget.Line, so two lines stay for 6 s.
		float time = line * 3f;

		lblDesc.text = str;

		// Captured only on the first show. Hide restores it each time.
		if (basePosition == Vector3.zero) {
			basePosition = transform.localPosition;
		}
		followObj = fairy.fairyActionController.gameObject;
		Timer.RunTimer (followObj, delegate {
			Hide();
			if(action != null){
				action();
			}
		}, time, null);

		// Called directly so the bubble is placed before it becomes visible.
		Update ();
		this.gameObject.SetActive (true);
	}

	static Vector3 offPos = new Vector3 (0, 3.5f, 0);
	Vector3 basePosition = Vector3.zero;

	public void Hide(){
		this.gameObject.SetActive (false);
		this.gameObject.transform.localPosition = basePosition;
		// Forgets the speaker's place, so the next line is placed above the speaker again.
		lastPos = Vector3.zero;
	}

	Vector3 lastPos = Vector3.zero;

	void Update () {
		// Repositions only when the speaker has moved. Hide zeroes lastPos, so the next show
		// always recomputes.
		if (followObj != null && followObj.transform.position != lastPos) {
			lastPos = followObj.transform.position;

			// Projects a point 3.5 units above the speaker through the explore camera to the
			// screen, then into UI camera space, with z flattened to 0.
			Vector3 vPos = CameraManager.instance.exploreCamera.WorldToScreenPoint (followObj.transform.position + offPos);
			Vector3 newpos = UICamera.mainCamera.ScreenToWorldPoint (
				vPos
			);
			newpos.z = 0;

			gameObject.transform.position = newpos;
		}
	}
}
