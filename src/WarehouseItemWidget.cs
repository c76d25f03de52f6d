/*
 * One item slot: SetData binds an Item, and RefreshWidget either draws its icon and amount or
 * hides the slot. Clicks go to OnClickAction and, if it is not locked, to the ChooseHandller found
 * among the parents.
 */
using UnityEngine;
using System;

public class WarehouseItemWidget : MonoBehaviour {
    public UISprite sprite;
	public UILabel label;
	public UISprite GouSprite;
	public ChooseHandller chooseHandller;

    [HideInInspector]
	public Item item;
	public Action<WarehouseItemWidget> OnClickAction;
	public Action<WarehouseItemWidget> OnPressAction;
    /// <summary>
    /// Set by SetFontSize and applied on the next RefreshWidget, so call SetFontSize before
    /// SetData.
    /// </summary>
    private int numberLabelSize = 18;

    void Start()
    {
        chooseHandller = NGUITools.FindInParents<ChooseHandller>(gameObject);
    }

    //for Inventory View small
    public void SetFontSize(int fontSize)
    {
        numberLabelSize = fontSize;
    }

	public void SetData(Item item)
	{
		this.item = item;
		RefreshWidget();
	}

	public void SetGou(bool isShow = false)
	{
		GouSprite.gameObject.SetActive(isShow);
	}

	public void RefreshWidget()
	{
		// An amount of 0 drops the item, so an emptied slot hides and counts as unbound from then
		// on.
		if (item != null && item.amount == 0)
		{
			item = null;
		}
		if (item == null)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			sprite.spriteName = item.Icon();
			label.text = item.amount.ToString();
            label.fontSize = numberLabelSize;
		}
	}

	public void OnWidgetPress()
	{
		if (OnPressAction != null)
		{
			OnPressAction(this);
		}
	}

	/// <summary>
	/// With no OnClickAction, the click is ignored and nothing is registered.
	/// </summary>
	public void OnWidgetClick()
	{
		if (OnClickAction != null)
		{
			OnClickAction(this);
			if (chooseHandller != null && !chooseHandller.isLock)
			{
				chooseHandller.RegisterChoose(this);
			}
		}
	}

	public void ResetSize()
	{
		transform.localScale = new Vector3(1f,1f,1f);
	}

	public void ChangeSize()
	{
		transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
	}
}
