/*
 * Shows looted items in a grid with a message, pausing the game during setup and resuming it once
 * hiding is done. Only a black mask click runs the optional confirm callback; back navigation just
 * returns to the home page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LootItemView : UIView
{
	public GameObject GO_itemContainer;

	public UILabel UIL_exploreMessage;

	public GameObject GO_dottedLine;

	private ItemContainer itemContainer;

	private List<Item> itemList;

	private Action onClickSure;

	public override void OnShowSetup(params object[] obj)
	{
		// obj[0] (item list) and obj[1] (message) are required; obj[2], the confirm callback, is
		// optional, and a show without one keeps none from an earlier show.
		itemList = (List<Item>)obj[0];
		UIL_exploreMessage.text = (string)obj[1];
		onClickSure = null;
		if (obj.Length > 2)
		{
			onClickSure = (Action)obj[2];
		}
		Init();
	}

	protected override void OnWillShow()
	{
		base.OnWillShow();
		AudioManager.PlaySFX(SoundID.UI_open);
	}

	protected override void OnWillHide()
	{
		AudioManager.PlaySFX(SoundID.UI_close);
	}

	protected override void OnHideDone()
	{
		// itemList holds the reference passed in obj[0], so this clears the caller's own list.
		if (itemList != null)
		{
			itemList.Clear();
		}
		GameManager.instance.Resume(false);
	}

	public override void OnBackPressed()
	{
		OnClickBackButton();
	}

	public void OnClickBlackMask()
	{
		UIController.instance.Show<HomePageView>();
		if (onClickSure != null)
		{
			onClickSure();
		}
		// Cleared so the callback runs at most once per show.
		onClickSure = null;
	}

	public void OnClickBackButton()
	{
		UIController.instance.Show<HomePageView>();
	}

	private void Init()
	{
		GameManager.instance.Pause(false);
		// One row holds 10 items, so more than 10 hides the dotted line.
		if (itemList.Count > 10)
		{
			GO_dottedLine.gameObject.SetActive(false);
		}
		else
		{
			GO_dottedLine.gameObject.SetActive(true);
		}
		// The container is built on the first show and afterwards only given the new count.
		if (itemContainer == null)
		{
			itemContainer = new ItemContainer(GO_itemContainer, "Prefab/UI/Widget/WarehouseItemWidget", itemList.Count, OnUpdateItem, -1);
			itemContainer.lineCount = 10;
			itemContainer.SetSize(65, 80);
			itemContainer.SetScale(0.78f);
		}
		else
		{
			itemContainer.count = itemList.Count;
		}
		itemContainer.ExcuteContainer();
	}

	private void OnUpdateItem(int index, GameObject obj)
	{
		WarehouseItemWidget widget = obj.GetComponent<WarehouseItemWidget>();
		widget.SetFontSize(15);
		widget.SetData(itemList[index]);
	}
}
