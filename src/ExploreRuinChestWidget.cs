/*
 * Panel listing the rewards left at one reward point of a ruin, from which the player takes them
 * one unit at a time. CreateWareHouseItemWidget rebuilds one WarehouseItemWidget per reward entry
 * in the user's gitRuinesDic record. The first click on a widget selects it and clears the
 * ExploreRecView selection; a second click moves one unit into the explore controller. OnEnable
 * and OnDisable toggle isOpen and reset the labels or the cached data and point, so the
 * parameterless overload redraws only while a point is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreRuinChestWidget : MonoBehaviour
{
    /// <summary>
    /// True from OnEnable until OnDisable.
    /// </summary>
    private bool isOpen = false;
    public bool IsOpen
    {
        get { return isOpen; }
    }

    [SerializeField]
    private UIGrid grid;

    private RuinesRewardData currentData;
    private RewardPoint currentRewardPoint;

    [SerializeField]
    private UILabel Title;
    [SerializeField]
    private UILabel itemName;
    [SerializeField]
    private UILabel itemDesc;
    [SerializeField]
    private UIScrollView scrollView;

    List<WarehouseItemWidget> items;

    private void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        ExploreController exploreController = GameManager.instance.exploreController;
        if (exploreController != null && exploreController.data != null)
        {
            Title.text = exploreController.data.name;
        }
        itemName.text = string.Empty;
        itemDesc.text = string.Empty;
        currentWidget = null;
        isOpen = true;
    }

	void OnDisable()
	{
        // Clearing the cached data and point makes the parameterless CreateWareHouseItemWidget do
        // nothing until another point is shown.
        currentData = null;
        currentRewardPoint = null;
        isOpen = false;
    }

    WarehouseItemWidget currentWidget;

    public void ResetCurrentWareWidget()
    {
        if (currentWidget != null)
        {
            currentWidget.ResetSize();
            itemName.text = string.Empty;
            itemDesc.text = string.Empty;
            currentWidget = null;
        }
    }

    public void CreateWareHouseItemWidget()
    {
        // Redraws the last shown point without resetting the scroll, for use after its rewards
        // change.
        if (currentData != null && currentRewardPoint != null)
        {
            CreateWareHouseItemWidget(currentData, currentRewardPoint);
        }
    }

    public void CreateWareHouseItemWidget(RuinesRewardData data, RewardPoint rewardPoint, bool reset = false)
    {
        currentData = data;
        currentRewardPoint = rewardPoint;
        // Old widgets are destroyed immediately rather than at the end of the frame, so
        // grid.Reposition below lays out only the new children.
        if (items != null && items.Count > 0)
        {
            foreach (WarehouseItemWidget item in items)
            {
                DestroyImmediate(item.gameObject);
            }
            items = new List<WarehouseItemWidget>();
        }
        else
        {
            items = new List<WarehouseItemWidget>();
        }
        // Both dictionary lookups throw KeyNotFoundException if the ruin id or the reward point id
        // is absent.
        var rewardList = GameManager.instance.user.gitRuinesDic[data.id].rewards[rewardPoint.data.id].rewards;
        if (rewardList != null && rewardList.Count > 0)
        {
            foreach (var reward in rewardList)
            {
                GameObject obj = Object.Instantiate(ResourcesManager.LoadCache<GameObject>("Prefab/UI/Widget/WarehouseItemWidget"));
                WarehouseItemWidget widget = obj.GetComponent<WarehouseItemWidget>();
                items.Add(widget);
                Item item = GameDataManager.instance.objsDic[reward.itemId].GetCopy();
                // The widget shows the reward's itemCount as the item amount.
                item.amount = reward.itemCount;
				// The click delegate uses clickedReward to know which item id a transfer takes.
				var clickedReward = reward;
                widget.SetData(item);
                widget.SetGou(false);
                widget.OnClickAction = delegate (WarehouseItemWidget ware)
                {
                    RefreshNamtLbl(ware != null ? ware.item : null);
                    // A click on a widget other than the current one only selects it, clearing any
                    // selection and name label in the ExploreRecView bag first.
                    if (ware != null && ware != currentWidget)
                    {
						ExploreRecView view = GameManager.instance.exploreController.exploreView as ExploreRecView;
                        WarehouseItemWidget exploreCurrentWidget = view.currentWidget;
                        if (exploreCurrentWidget != null)
                        {
                            exploreCurrentWidget.ResetSize();
                            view.bagWidget.lblItemName.text = string.Empty;
                            view.currentWidget = null;
                        }
                        currentWidget = ware;
                    }
                    else
					{
						var loot = new LootData();
						loot.itemId = clickedReward.itemId;
						loot.itemCount = 1;
						// Checks room for a single unit. If the bag is full, only the error sound
						// plays and nothing is removed.
						if (GameManager.instance.exploreController.isItemFull(loot.itemId, 1))
						{
							AudioManager.PlaySFX(SoundID.UI_select_e);
							return;
						}
						else
						{
							AudioManager.PlaySFX(SoundID.UI_select_d);
							GameManager.instance.user.gitRuinesDic[data.id].rewards[rewardPoint.data.id].RemoveReward(loot);
							// With one unit left, the whole grid is rebuilt from the updated
							// reward list, with reset false so the scroll position is kept.
							if (ware.item.amount == 1)
							{
								itemName.text = string.Empty;
								itemDesc.text = string.Empty;
								CreateWareHouseItemWidget(data, rewardPoint, false);
							}
							else
							{
								// Otherwise the label is refreshed from the stored count. For
								// example, an entry of 3 shows 2 after RemoveReward, provided
								// exactly one entry has that item id.
								var pointRewards = GameManager.instance.user.gitRuinesDic[data.id].rewards[rewardPoint.data.id].rewards;
								var matches = pointRewards.Where(r => r.itemId == loot.itemId).ToList();
								if (matches != null && matches.Count == 1)
								{
									ware.item.amount = matches[0].itemCount;
									ware.label.text = ware.item.amount.ToString();
								}
								else Debug.Log("Error!!!!");
							}
							// The unit taken from the point is added to the explore controller's
							// items, and then the enclosing ExploreBagWidget redraws.
							GameManager.instance.exploreController.CreateItem(loot.itemId, loot.itemCount);
							GetComponentInParent<ExploreBagWidget>().RefreshBag();
						}
                       

                    }
                };
                // Instantiated widgets are parented to the grid and their scale is reset to one
                // under it before the grid repositions them.
                widget.transform.parent = grid.transform;
                widget.transform.localScale = Vector3.one;
            }
            grid.Reposition();
        }
        // The scroll view returns to its start only when the caller asks.
        if (reset)
        {
            scrollView.ResetPosition();
        }
    }

    private void RefreshNamtLbl(Item item)
    {
        itemName.text = item != null ? item.name : string.Empty;
        itemDesc.text = item != null ? item.desc : string.Empty;
    }
}
