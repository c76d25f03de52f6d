/*
 * Confirms resolving a desk with the chosen character. OnShowSetup takes the desk, looks up its
 * item and builds the view. The cost in hours is half of item.demandTime rounded up, and it is
 * used for the time check, the mood check and the displayed cost.
 */
using UnityEngine;

public class ResolveView : UIView {

	public GameObject stateWidgetContainer;

	public GameObject container;
	public UILabel title;
	public TimeCostWidget timeCost;
	StateWidget chaStateWidget;
	private Desk desk;
	private ItemContainer itemContainer;

	Item item;
	public override void OnShowSetup(params object[] obj){

		// The first argument must be a Desk, or the cast throws.
		desk = (Desk)obj[0];

		item = GameDataManager.instance.objsDic [desk.deskId];

		Init ();
	}

	protected override void OnWillShow(){
		base.OnWillShow ();
		AudioManager.PlaySFX (SoundID.UI_open);
	}

	protected override void OnWillHide(){
		AudioManager.PlaySFX (SoundID.UI_close);
	}

	public override void OnBackPressed(){
		OnClickReturn();
	}

	public void OnConfirmDestroy(){

		// Does nothing when no character is chosen.
		if (GameManager.instance.chooseCha == null) {
			return;
		}

		if (!hasTime ()) {
			UIController.instance.Show<PublicDialogView> (Common.L ("ResolveView_1"));
			return;
		}


	
		// With a demandTime of 5 the cost is 3. Only a true result from CheckMood resolves the
		// desk, assigns it, returns home and clears the choice.
		if(GameManager.instance.chooseCha.CheckMood(Mathf.CeilToInt (item.demandTime / 2f)))
		{
			desk.OnResolveDesk ();
			
			GameManager.instance.chooseCha.ChooseDesk (desk);
			UIController.instance.Show<HomePageView> ();
			GameManager.instance.CancelChooseCha ();
		}
	}

	public void OnClickReturn(){
        UIController.instance.Show<DeskCreateView>(desk);
	}

	public bool hasTime(){//检查时间
		// With dayEndHour 22, currentHour 20 and a cost of 3, 2 >= 3 is false.
		return GameManager.dayEndHour - GameManager.instance.currentHour >= Mathf.CeilToInt (item.demandTime / 2f);
	}

	void Init(){
        timeCost.SetTime(Mathf.CeilToInt(item.demandTime / 2f),hasTime());
            

		// The state widget is loaded once and reused on later shows.
		if (chaStateWidget == null) {
			chaStateWidget = ResourcesManager.LoadGameWidget<StateWidget> (stateWidgetContainer.transform);
			chaStateWidget.RefreshGameChoose ();
		}

		title.text = Common.L("ResolveView_2") + " " + desk.deskData.name + "?";

		// Built once with 4 slots, 2 per line. Later shows only refresh it.
		if (itemContainer == null) {
			itemContainer = new ItemContainer (container, "Prefab/UI/Widget/NumberItemWidget", 4, RefreshItem);
			itemContainer.SetSize (180, 90);
			itemContainer.lineCount = 2;
			itemContainer.ExcuteContainer ();
		} else {
			itemContainer.Refresh ();
		}
	}

	void RefreshItem(int index , GameObject obj){
		NumberItemWidget widget = obj.GetComponent<NumberItemWidget>();
		widget.isWarning = false;
		// Slots past the desk's create count are filled empty.
		if (index >= GameDataManager.instance.deskDataDic [desk.deskId].create.Count) {
			widget.SetData (null, 1, false);
			return;
		}
			// Integer division halves the count, rounding up: 5 gives 3 and 4 gives 2.
			widget.SetData (GameDataManager.instance.objsDic [item.createIds [index]], (item.createCounts[index] + 1) / 2);
	}


}
