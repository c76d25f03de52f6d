/*
 * Step control for a quantity between minNumber and maxNumber. It reports each change through
 * OnAdd or OnReduce. SetItem must run before any click, because the label shows the count
 * multiplied by the item's rewardCount.
 */
using UnityEngine;
using System;


public class NumberSetWidget : MonoBehaviour {

	public UIWidget addWidget;
	public UIWidget reduceWidget;
	public UILabel lblNumber;
	private Item aimItem;

	[HideInInspector]
	public int currentNumber = 1;
	/// <summary>
	/// The range defaults to 1–9 until SetNumberSpace changes it.
	/// </summary>
	int maxNumber = 9;
	int minNumber = 1;

	public System.Action<int> OnReduce;
	public System.Action<int> OnAdd;

	public UILabel lblTitle;

	public void SetLbl(string str){

		lblTitle.text = str;
	}

	public void SetNumberSpace(int max , int min){
		maxNumber = max;
		minNumber = min;
	}

	public void SetNumberGroup(System.Action<int> onAdd , System.Action<int> onReduce){

		OnAdd = onAdd;
		OnReduce = onReduce;
	}

	public void OnClickAdd(){

		AudioManager.PlaySFX (SoundID.UI_select_d);
	
		// At the limit, the click still plays its sound but changes nothing and fires no callback.
		if (currentNumber >= maxNumber) {
			return;
		}

		currentNumber++;
		RefreshNumberLbl ();

		if (OnAdd != null) {
			OnAdd (currentNumber);
		}
	}

	public void OnClickReduce(){

		AudioManager.PlaySFX (SoundID.UI_select_d);

		if (currentNumber <= minNumber) {
			return;
		}
		currentNumber--;
		RefreshNumberLbl ();

		if (OnReduce != null) {
			OnReduce (currentNumber);
		}
	}

	void RefreshNumberLbl(){

		// With a count of 3 and a rewardCount of 2, the label shows 6.
		lblNumber.text = (currentNumber * aimItem.rewardCount).ToString();
	}

	public void SetItem(Item item , int number = 1){
		aimItem = item;
		// The given number is not clamped to the range.
		currentNumber = number;
		RefreshNumberLbl ();
		// Both buttons appear only for items whose waitTime is 0.
		addWidget.gameObject.SetActive (aimItem.waitTime == 0);
		reduceWidget.gameObject.SetActive (aimItem.waitTime == 0);
		this.gameObject.SetActive (true);
	}

}
