/*
 * Opens the consumables panel for a clicked desk. It alternates between two ItemWidgetGroup
 * objects, so the old one can fade out while the new one slides in. A timer blocks reopening
 * during the slide. Opening hides the sign and start buttons through
 * ChangeExploreAndPlayAlpha(false), and HideDeskInventory fades the panel and shows them again.
 * isShowDownUI remembers the last state, so repeated calls with the same state do nothing.
 */
using UnityEngine;

public class DeskInventoryWidget : MonoBehaviour {
	public ItemWidgetGroup groupA;
	public ItemWidgetGroup groupB;
	[HideInInspector]
	public bool isShowDownUI = true;

	public Desk currentDesk;
	private bool _IsShowing = false;
	public bool IsShowing{
		get{ return _IsShowing;}
	}
	bool isMoving = false;
	public void ShowDeskInventory (Desk desk) {
		// Desk 508 skips scaling the state widgets of characters that are not exploring.
		if (desk.deskId != 508) {
			foreach (Character ch in GameManager.instance.user.chas) {
				if (!ch.isExplore) {
					ch.stateWidget.ScaleWidget ();
				}
			}
		
		}
        // While the explore scene alpha is changing, nothing opens.
        if (GameManager.instance.exploreController.exploreScene.isChangeExploreAlpha){

			return;
		}
    if (GameManager.instance.inventory.GetConsumeByDeskId(desk.deskId).Count == 0){

			HintWidget.ShowHintWidget(9501,desk.deskData.name);
			// With no consumables a hint is shown. Desk 508 stops there, while other desks still
			// open an empty panel.
			if (desk.deskId == 508) {
				return;
			}
		}

		// Blocks another open until the timer below clears the flag after moveTime (0.2 s).
		if (isMoving) {
			return;
		}

		HomePageView.isShowConsumeGroup = true;
		isMoving = true;
        Timer.Stop(this.gameObject,string.Empty);
		Timer.RunTimer(this.gameObject, delegate {
			isMoving = false;
		}, moveTime, null);

		if (currentDesk != null) {
            currentDesk.PlayCancelAction ();
		}
		
		desk.PlayExcuteAction ();

		// The outgoing group is disabled and hidden at once before the groups swap.
		if (choose != null) {
			choose.ChangeBoxsState (false);
			choose.SetAlpha (0);
		}

		currentDesk = desk;

		if (currentDesk.deskId == 506) {
			AudioManager.PlaySFX (SoundID.UI_slip_fridges);
		} else {
			AudioManager.PlaySFX (SoundID.UI_slip);
		}

		// Takes the group not currently chosen, so consecutive desks alternate between A and B.
		choose = IdleGroup ();
		choose.SetData (desk.deskId);
		choose.ResetChoose ();
		choose.SetAlpha (1);

		// Slides up 132 units over moveTime. ShowComplete enables the boxes only after the slide
		// ends.
		TweenCenter.Translation (choose.gameObject, new Vector3 (0, 132f, 0),
			moveTime, ShowComplete
		);
		this.gameObject.SetActive (true);
		_IsShowing = true;

		ChangeExploreAndPlayAlpha (false);

		if (GameManager.isGuideState) {
			EventManager.instance.OnEvent (EventEnum.GuideComplete, null, desk.deskId.ToString ());
		}
	}

	void ShowComplete(object obj){
		if (choose != null) {
			choose.ChangeBoxsState (true);
		}
	}

	/// <summary>
	/// Fades the sign and start button over 0.1 s with their colliders off, then sets the colliders
	/// to isShow. While exploring or returning, it also hides the explore scene, or shows it unless
	/// isExploreOverOutScene is true.
	/// </summary>
	public void ChangeExploreAndPlayAlpha(bool isShow = true , System.Action action = null){

		if (isShowDownUI == isShow) {
			return;
		}

		isShowDownUI = isShow;

		float tmFrom = isShow ? 0 : 1;
		float tmTo = isShow ? 1 : 0;
		if (GameManager.instance.exploreController.isMove || GameManager.instance.exploreController.isBack) {
			
			if (isShow) {
                if(!GameManager.instance.exploreController.isExploreOverOutScene)
				    GameManager.instance.exploreController.exploreScene.ShowExploreScene (0.1f, null,false);
			} else {
                GameManager.instance.exploreController.exploreScene.HideExploreScene (0.1f, null,false);
			}

		}
		UIWidget widgetStart =  UIController.instance.GetUI<HomePageView> ().startBtn.GetComponent<UIWidget> ();
		UIWidget widgetSign =  MainUI.instance.signWidget;
	
		widgetSign.transform.GetComponent<BoxCollider> ().enabled = false;
		widgetStart.transform.GetComponent<BoxCollider> ().enabled = false;
		TweenCenter.ValueTo (
			this.gameObject,
			tmFrom, tmTo, 0.1f, 0f, delegate(object obj) {
                float f = (float)obj;
                widgetSign.alpha = f;
                widgetStart.alpha = f;
			},delegate(object obj) {
				widgetSign.transform.GetComponent<BoxCollider> ().enabled = isShow;
				widgetStart.transform.GetComponent<BoxCollider> ().enabled = isShow;
			if(action != null){
				action ();
			}
			}
		);
	}

	public void HideDeskInventory(){

        HideChoose();

        HomePageView.isShowConsumeGroup = false;

        ChangeExploreAndPlayAlpha();
	}

	/// <summary>
	/// currentDesk is set together with choose, so it is non-null here. Fades choose over hideTime
	/// and then calls ResetChoose.
	/// </summary>
	public void HideChoose(){
        if (choose != null)
        {

            currentDesk.PlayCancelAction();
            choose.ChangeBoxsState(false);
            TweenCenter.ChangeAlpha(choose.gameObject,
                hideTime, choose.SetAlpha, choose.ResetChoose
            );
            _IsShowing = false;
            currentDesk = null;
            choose = null;
        }
    }

    float moveTime = .2f, hideTime = .2f;
	public ItemWidgetGroup choose;

	/// <summary>
	/// Returns groupA when nothing is chosen.
	/// </summary>
	public ItemWidgetGroup IdleGroup(){//空闲的ui
		if (choose == null) {
			return groupA;
		}
		return (choose == (groupA)) ? groupB : groupA;
	}
}
