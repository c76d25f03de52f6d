using UnityEngine;

public class EquitmentItemWidget : MonoBehaviour
{
    [HideInInspector]
    public WarehouseItemWidget widget;
    ExploreInventorySelectView expInvView;

    private Equipment selfEqu;
    public ExploreBagWidget bagWidget;

    public bool hasEqu()
    {
        return selfEqu != null;
    }
    public void SetData(Equipment item)
    {
        selfEqu = item;
        if(item == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        if (widget == null)
        {
            widget = ResourcesManager.LoadGameWidget<WarehouseItemWidget>(transform);
        }
        widget.SetData(item);
        widget.label.gameObject.SetActive(false);
        widget.transform.localScale = Vector3.one * 1.3f;
        expInvView = UIController.instance.GetUI<ExploreInventorySelectView>();
        if (GameManager.instance.exploreController.isExplore)
        {
            widget.OnClickAction = OnExploreClick;
        }
        else
        {
            widget.OnClickAction = OnClick;
        }

    }

    private void OnExploreClick(WarehouseItemWidget widget)
    {
        if (bagWidget != null)
        {
            bagWidget.TakeOffEquipment(selfEqu);
            bagWidget.RefreshBag();
            GameManager.instance.exploreController.exploreView.RefreshTempPickLoot();
        }
    }

    private void OnClick(WarehouseItemWidget widget)
    {
        if (expInvView != null && expInvView.isShowing)
        {
            if (expInvView.exploreBag.itemList.Count > GameManager.instance.user.exploreController.maxBagCount - selfEqu.bagCount)
            {
#if !UNITY_EDITOR
                return;
#endif
            }
            expInvView.exploreBag.TakeOffEquipment(selfEqu);
            expInvView.exploreBag.RefreshBag();
            expInvView.masllBag.RefreshCurrentPage();
            expInvView.masllBag.SetChooseItem(null);
            AudioManager.PlaySFX(SoundID.UI_select_d);
        }
    }

}
