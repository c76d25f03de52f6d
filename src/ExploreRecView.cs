/*
 * Runs the exploration screen's HUD: a chat line with up to two choice buttons or a lone escape
 * button, a bag panel that slides in and out, a clock, a character state widget, an enemy health
 * bar and a floating popup for each picked-up item. Init runs on every show, but it loads the bag,
 * state and clock widgets only once and wires the bag's callbacks to the handlers here. The field
 * currentWidget holds the selected bag slot and is shared by the use, discard, chest and
 * delete-mode handlers. Bag toggling is locked by isBagMoveing from the start of the slide until
 * BagTweenFinished clears it. The file also defines AdvanceUIButton, which greys out buttons and
 * scales them while pressed, and ItemContainer, which pools prefab instances and lays them out in
 * a grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreRecView : UIView
{
    /// <summary>
    /// Reads the character from the explore controller on every access rather than caching it, so
    /// it follows whichever character is exploring now.
    /// </summary>
    private Character cha
    {
        get
        {
           return  GameManager.instance.exploreController.cha;
        }
    }

    private ExploreController controller
    {
        get { return GameManager.instance.exploreController; }
    }

    /// <summary>
    /// Init runs on every show, so the chat, the buttons and the bag scroll are reset each time the
    /// view opens.
    /// </summary>
    protected override void OnWillShow()
    {
        base.OnWillShow();
        Init();
    }
    public UISprite noise;
    public UILabel lblChatDesc;

    public UILabel lblLeftBtn;
    public UILabel lblRightBtn;
    public GameObject excapeBtn;

    public UISprite bagBtn;
    public TweenPosition bagTween;

    [HideInInspector]
    public StateWidget stateWidget;

    public GameObject UIChat;
    public GameObject bag;
    [HideInInspector]
    public ClockWidget clockWidget;

    [HideInInspector]
    public ExploreBagWidget bagWidget;

    [HideInInspector]
    public ExploreBloodWidget enemyBloodWidget;

    public Animator earsBlink;

    public GameObject closeBagButton;

    public GameObject exploreBagCloseBagButton;

    protected override void OnAwake()
    {
        base.OnAwake();

        // On iPad the view's top and bottom anchors get fixed pixel offsets instead of the ones
        // set on the prefab.
        if (Common.isIpad())
        {
            UIRect rect =  ((RectTransform)transform).GetComponent<UIRect>();
            rect.topAnchor.absolute = -120;
            rect.bottomAnchor.absolute = 105;
        }
    }

    [ContextMenu("Init")]
    public void Init()
    {
        if (bagWidget == null)
        {
            // The bag widget calls back into this view for item clicks, entering and leaving
            // delete mode, bulk discards and the use and discard buttons.
            bagWidget = ResourcesManager.LoadGameWidget<ExploreBagWidget>(bag.transform);
            bagWidget.OnClickItem = OnClickExploreBagItem;
            bagWidget.OnStartDelMode = OnStartDelMode;
            bagWidget.OnEndDelMode = OnEndDelMode;
            bagWidget.OnDiscardLootData = OnDiscardLootData;
            bagWidget.SetExecuteAction(OnClickUse, OnClickDiscard);
            bagWidget.Init();
            bagWidget.ShowDeleteGroup(true);
            bagWidget.transform.localPosition = new Vector3(0, -45.1f);
            RefreshLanguage();
        }
        bagWidget.ResetScroll();

        Common.SetDepth(UIChat, -50);
        Common.SetDepth(lblLeftBtn.transform.parent.gameObject, -50);
        Common.SetDepth(lblRightBtn.transform.parent.gameObject, -50);


        if (stateWidget == null)
        {
            stateWidget = ResourcesManager.LoadGameWidget<StateWidget>(transform.Find("state"));
        }
        // SetData has to come before Refresh so that the state widget shows the controller's
        // current character.
        SetStateWidget();
        stateWidget.Refresh();

        if (clockWidget == null)
        {
            clockWidget = ResourcesManager.LoadGameWidget<ClockWidget>(transform.Find("time"));
            clockWidget.SetDepth(-20);
        }

        earsBlink.gameObject.SetActive(false);
        HideChat();
        HideBtn();
        Refresh();
    }

    /// <summary>
    /// Does nothing without a live character or a selected slot, and a consumable is removed only
    /// when it targets the character and UseConsumeItem reports success.
    /// </summary>
    private void OnClickUse()
    {
        if (GameManager.instance.exploreController.cha == null || !GameManager.instance.exploreController.cha.isAlive)
        {
            return;
        }
        if (currentWidget == null)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_select_d);
        if (currentWidget.item is ConsumeItem)
        {
            ConsumeItem item = (ConsumeItem)currentWidget.item;
            if (item.isForCharacter)
            {
                if (cha.UseConsumeItem(item))
                {
                    GameManager.instance.exploreController.RemoveItem(currentWidget.item.id, 1);
                    RefreshCurrentWidget();
                    stateWidget.Refresh();
                }
            }
        }
        else if (currentWidget.item is Equipment)
        {
            // The equipment is put on through the bag widget first, and one unit is removed from
            // the bag afterwards; when the worn one cannot come off, nothing changes.
            if (!bagWidget.WearEquipment(((Equipment) currentWidget.item).equType, (Equipment)currentWidget.item))
                return;
            GameManager.instance.exploreController.RemoveItem(currentWidget.item.id, 1);
            RefreshCurrentWidget();
        }
        // Freeing bag space can change whether a pending pickup fits, so the pickup button label
        // is recomputed after any use.
        RefreshTempPickLoot();
    }

    /// <summary>
    /// Discards the whole stack of the selected slot: an item with amount 5 is credited through
    /// DiscardItemForPoint, and then all 5 are removed and reported to the discard task.
    /// </summary>
    private void OnClickDiscard()
    {
        if (currentWidget == null)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_select_d);
        LootData data = new LootData(currentWidget.item.id, 1, currentWidget.item.amount);
        GameManager.instance.exploreController.DiscardItemForPoint(data);
        GameManager.instance.exploreController.RemoveItem(currentWidget.item.id, currentWidget.item.amount);
        GameManager.instance.user.task.AttempDiscardTask(currentWidget.item.id, currentWidget.item.amount, controller.data.id);
        bagWidget.RefreshBag();
        bagWidget.RefreshNamtLbl();
        RefreshTempPickLoot();
        // The stack is gone, so the selection is dropped.
        currentWidget = null;
    }
    /// <summary>
    /// Acts only while a pickup choice is pending; when isItemFull is false the label gets hasFull
    /// true and key ExploreRecView_1, otherwise key ExploreRecView_7.
    /// </summary>
    public void RefreshTempPickLoot()
    {
        if (tempPickupLoot != null)
        {
            RefreshRightLabel(!GameManager.instance.exploreController.isItemFull(tempPickupLoot.itemId, tempPickupLoot.itemCount));
        }
    }
    /// <summary>
    /// RefreshTime is called with its default of 0, so a general refresh sets the clock to 0:00.
    /// </summary>
    public void Refresh()
    {
        RefreshNoise();
        RefreshTime();
        bagWidget.RefreshBag();
    }

    /// <summary>
    /// tm is split into hours and minutes by division and remainder, e.g. 135 becomes 2 and 15.
    /// </summary>
    public void RefreshTime(int tm = 0)
    {
        int hour = tm/60;
        int min = tm%60;
        clockWidget.SetClockLabel(hour, min);
        clockWidget.SetTimerAnimation();
    }

    private void SetStateWidget()
    {
        stateWidget.SetData(GameManager.instance.exploreController.cha);
    }

    public void RefreshStateWidget()
    {
        stateWidget.Refresh();
    }

    public void RefreshNoise()
    {
    }

    /// <summary>
    /// When complete is given, a timer hides the chat and then calls complete after max(3,
    /// length/20 + 1): 80 characters give 5 and 30 characters give 3, not 2.5. Without it the text
    /// stays until something else hides the chat.
    /// </summary>
    public void SetChat(string str, Action complete = null)
    {
        lblChatDesc.text = str;
        if (complete != null)
        {
            Timer.RunTimer(lblChatDesc.gameObject, () =>
            {
                HideChat();
                complete();
            },Math.Max(3f, str.Length/20f+1f));
        }
        ShowChat();
    }

    public void HideBtn()
    {
        lblLeftBtn.transform.parent.gameObject.SetActive(false);
        lblRightBtn.transform.parent.gameObject.SetActive(false);
        excapeBtn.SetActive(false);
    }

    private void ShowBtn()
    {
        lblLeftBtn.transform.parent.gameObject.SetActive(true);
        lblRightBtn.transform.parent.gameObject.SetActive(true);
        excapeBtn.SetActive(true);
    }

    public void HideBtnAndChat()
    {
        HideChat();
        HideBtn();
    }

    private void HideChat()
    {
        UIChat.gameObject.SetActive(false);
    }

    private void ShowChat()
    {
        UIChat.gameObject.SetActive(true);
    }

    public void RefreshRightLabel(bool hasFull)
    {
        lblRightBtn.text = Common.L(hasFull  ? "ExploreRecView_1" : "ExploreRecView_7");
    }

    private Action leftAction;
    private Action rightAction;
    private Action escapeAction;

    /// <summary>
    /// Both labels are set even for buttons that end up hidden; a button is shown and enabled only
    /// when its action is non-null, and the escape button is always hidden in this mode.
    /// </summary>
    public void SetBtnInfo(Action rightAction, string strRight, Action leftAction = null,
        string strLeft = "")
    {
        lblLeftBtn.text = strLeft;
        lblRightBtn.text = strRight;

        this.leftAction = leftAction;
        this.rightAction = rightAction;
        bool leftAct = leftAction != null;
        bool rightAct = rightAction != null;
        lblLeftBtn.transform.parent.gameObject. SetActive(leftAct);
        lblRightBtn.transform.parent.gameObject.SetActive(rightAct);
        excapeBtn.SetActive(false);
        if (leftAct)
        {
            UIWidgetTools.ChangeObjectEnable(true, lblLeftBtn.transform.parent.gameObject);
        }
        if (rightAct)
        {
            UIWidgetTools.ChangeObjectEnable(true, lblRightBtn.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Escape-only mode: the left and right actions stay stored, but their buttons are hidden, so
    /// they cannot be clicked.
    /// </summary>
    public void SetBtnInfo(Action escapeAction)
    {
        this.escapeAction = escapeAction;
        excapeBtn.SetActive(true);
        lblLeftBtn.transform.parent.gameObject.SetActive(false);
        lblRightBtn.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// The sound plays before the left action, while the right and escape handlers play it after
    /// their action.
    /// </summary>
    public void OnClickLeftBtn()
    {
        AudioManager.PlaySFX(SoundID.UI_bubble);
        if (leftAction != null)
        {
            leftAction();
        }
    }

    public void OnClickRightBtn()
    {
        if (rightAction != null)
        {
            rightAction();
        }
        AudioManager.PlaySFX(SoundID.UI_bubble);
    }

    public void OnClickEscapeBtn()
    {
        if (escapeAction != null)
        {
            escapeAction();
        }
        AudioManager.PlaySFX(SoundID.UI_bubble);
    }

    /// <summary>
    /// Flips the bag state and disables the bag button's collider until BagTweenFinished turns it
    /// back on; the selection is cleared in both directions.
    /// </summary>
    private void _OnClickBagBtn()
    {
        isShowBag = !isShowBag;
        bagBtn.transform.parent.GetComponent<BoxCollider>().enabled = false;
        isBagMoveing = true;
        RunBagTween();
        ResetItemContainer();
        // On open the normal close button shows only outside chest mode; closing leaves chest mode
        // and hides both close buttons.
        if (isShowBag)
        {
            transform.Find("ChatObj").gameObject.SetActive(false);
            closeBagButton.SetActive(!bagWidget.isOpenChest);
        }
        else
        {
            bagWidget.isOpenChest = false;
            bagWidget.ResetExecuteGameObj();
            transform.Find("ChatObj").gameObject.SetActive(true);
            closeBagButton.SetActive(false);
            exploreBagCloseBagButton.SetActive(false);
        }

        AudioManager.PlaySFX(SoundID.UI_open);
    }

    /// <summary>
    /// The chest flag and the chest close button are set before the toggle so that _OnClickBagBtn
    /// sees chest mode and keeps the normal close button hidden.
    /// </summary>
    public void OnOpenChest()
    {
        if (GameManager.instance.exploreController.isEndExplore)
        {
            return;
        }
        if (isBagMoveing)
        {
            return;
        }
        bagWidget.isOpenChest = true;
        exploreBagCloseBagButton.SetActive(true);
        _OnClickBagBtn();
    }

    [ContextMenu("Close")]
    public void CloseBag()
    {
        StartCoroutine(OnCloseBag());
    }

    /// <summary>
    /// Unlike OnClickBagBtn, which drops a click made during the slide, this waits one frame at a
    /// time until the tween ends and then closes only if the bag is still open.
    /// </summary>
    private IEnumerator OnCloseBag()
    {
        if (GameManager.instance.exploreController.isEndExplore)
        {
            yield break;
        }
        while (isBagMoveing)
        {
            yield return null;
        }
        if (!isShowBag)
        {
            yield break;
        }
        _OnClickBagBtn();
    }

    [ContextMenu("OnClickBagBtn")]
    public void OnClickBagBtn()
    {
        if (GameManager.instance.exploreController.isEndExplore)
        {
            return;
        }
        if (isBagMoveing)
        {
            return;
        }
        _OnClickBagBtn();
    }

    private void RefreshBtnImg()
    {
        bagBtn.spriteName = isShowBag ? "05" : "06";
    }

    public bool IsShowBag
    {
        get
        {
            return isShowBag;
        }
    }

    /// <summary>
    /// Set in _OnClickBagBtn and cleared only in BagTweenFinished; the guards in OnClickBagBtn,
    /// OnOpenChest and OnCloseBag depend on it.
    /// </summary>
    bool isBagMoveing = false;
    bool isShowBag = false;

    /// <summary>
    /// Restores the selected slot's size and name label before clearing the selection.
    /// </summary>
    private void ResetItemContainer()
    {
        if (currentWidget != null)
        {
            currentWidget.ResetSize();
            bagWidget.RefreshNamtLbl();
        }
        currentWidget = null;
    }
    /// <summary>
    /// Closes an open bag without the isEndExplore and isBagMoveing checks that the click handlers
    /// apply.
    /// </summary>
    public void OnExploreOver()
    {
        if (isShowBag)
        {
            _OnClickBagBtn();
        }
    }

    public void ClearChatWidget()
    {
    }

    /// <summary>
    /// Enabling the tween plays it from its current from value to its to value.
    /// </summary>
    private void RunBagTween()
    {
        bagTween.enabled = true;
    }

    /// <summary>
    /// Swapping from and to makes every run reverse the last one: if opening slid from A to B, the
    /// next run slides from B back to A. ResetToBeginning puts the tween back on its new start for
    /// that run.
    /// </summary>
    public void BagTweenFinished()
    {
        bagBtn.transform.parent.GetComponent<BoxCollider>().enabled = true;
        isBagMoveing = false;
        Vector3 temp = bagTween.from;
        bagTween.from = bagTween.to;
        bagTween.to = temp;
        bagTween.ResetToBeginning();
        Debug.Log("BagTweenFinished" + bagTween.from + "\t" + bagTween.to);
    }

    /// <summary>
    /// Non-null while the player is choosing whether to take a found item; OnClickExit refuses to
    /// run while it is set.
    /// </summary>
    public LootData tempPickupLoot = null;

    /// <summary>
    /// SetBtnInfo shows both buttons, then the stored actions are replaced with wrappers that add a
    /// sound; only the discard wrapper clears tempPickupLoot.
    /// </summary>
    public void DiscardMode(LootData loot, Action onDiscard, Action onPickup)
    {
        tempPickupLoot = loot;
        SetBtnInfo(onPickup, Common.L("ExploreRecView_7"), onDiscard, Common.L("ExploreRecView_2"));
        lblChatDesc.text = string.Format(Common.L("ExploreRecView_3"),
            GameDataManager.instance.objsDic[loot.itemId].GetCopy().name, loot.itemCount);
        leftAction = () =>
        {
            AudioManager.PlaySFX(SoundID.UI_select_d);
            onDiscard();
            tempPickupLoot = null;
        };

        rightAction = () =>
        {
            AudioManager.PlaySFX(SoundID.UI_select_d);
            onPickup();
        };
        ShowChat();
    }

    private void Pickup()
    {
        HideChat();
    }

    private void Discard()
    {
        HideChat();
    }

    /// <summary>
    /// Items of type 3 or 4, and the item with id 149, pause all exploration behind a dialog that
    /// resumes it when closed; id 149 is checked only when the type is neither 3 nor 4.
    /// </summary>
    public void PickupItem(LootData lootData)
    {
        Item itm = GameManager.instance.exploreController.CreateItem(lootData.itemId, lootData.itemCount);
        if (itm.type == 3)
        {
            GameManager.instance.exploreController.PauseAllExplore();
            UIController.instance.Show<PublicDialogView>(Common.L("ExploreRecView_4") + "\n「" + itm.name + "」", itm.Icon(), new Action(()=>
            {
                GameManager.instance.exploreController.ResumeAllExplore();
                AudioManager.PlaySFX(SoundID.UI_close);
            }),null,0.7f);
            // This achievement fires as soon as the dialog opens, whereas the id 149 achievement
            // fires only when its dialog is closed.
            GameAchievementManager.instance.CompleteAchivement("Explore_Designs");
        }
        else if (itm.type == 4)
        {
            GameManager.instance.exploreController.PauseAllExplore();
            UIController.instance.Show<PublicDialogView>(Common.L("ExploreRecView_5") + "\n「" + itm.name + "」", itm.Icon(), new Action(() =>
            {
                GameManager.instance.exploreController.ResumeAllExplore();
                AudioManager.PlaySFX(SoundID.UI_close);

            }), null, 0.7f);
        }
        else if (itm.id == 149)
        {
            GameManager.instance.exploreController.PauseAllExplore();
            UIController.instance.Show<PublicDialogView>(Common.L("ExploreRecView_6") + "\n「" + itm.name + "」", itm.Icon(), new Action(() =>
            {
                GameManager.instance.exploreController.ResumeAllExplore();
                GameAchievementManager.instance.CompleteAchivement("MagicBean");
                AudioManager.PlaySFX(SoundID.UI_close);

            }), null, 0.7f);
        }

        // Every pickup, whether or not it raised a dialog, spawns a floating item widget above the
        // character.
        GameManager.instance.exploreController.RefreshItemList();
        GameObject widgetObj = Instantiate(Resources.Load("Prefab/UI/Widget/RecItemWidget")) as GameObject;
        widgetObj.transform.parent = transform.Find("RewardItem");
        widgetObj.transform.localPosition = Vector3.zero;
        widgetObj.transform.localScale = Vector3.one;
        ItemWidget showItemWidget = widgetObj.GetComponent<ItemWidget>();
        showItemWidget.SetExploreMode();
        showItemWidget.transform.localScale = Vector3.one*0.6f;
        // The character's world position is projected to the screen by the main camera and mapped
        // back into the UI camera's space; z is zeroed to keep the widget on the UI plane.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(cha.actionController.transform.position);
        Vector3 end = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
        end.z = 0;
        showItemWidget.transform.position = end;
        showItemWidget.SetData(itm);
        // The popup starts 240 local units above the character, then iTween moves it a further 100
        // up over 1 second.
        showItemWidget.transform.localPosition += new Vector3(0,240,0);
        Common.SetDepth(showItemWidget.gameObject, -50);

        GameObject go = showItemWidget.gameObject;
        Hashtable tb = new Hashtable();

        tb.Add("easetype", iTween.EaseType.linear);
        tb.Add("islocal", true);
        tb.Add("time", 1f);
        tb.Add("position", showItemWidget.transform.localPosition + new Vector3(0, 100, 0));
        iTween.MoveTo(go, tb);
        // Alpha is driven from 1 to 0, and the finish callback destroys the popup.
        TweenCenter.ValueTo(showItemWidget.gameObject, 1f, 0, 0.2f, 0.5f, (object f) =>
        {
            showItemWidget.GetComponent<UIWidget>().alpha = (float) f;
        }, (object f) =>
        {
            DestroyObject(showItemWidget.gameObject);
        });
        bagWidget.RefreshBag();
    }
    [HideInInspector]
    public WarehouseItemWidget currentWidget;
    /// <summary>
    /// Handles clicks in three modes, checked in order: chest transfer, delete marking and normal
    /// selection, and each earlier mode returns before the next.
    /// </summary>
    public void OnClickExploreBagItem(WarehouseItemWidget widget)
    {
        if (bagWidget.isOpenChest)
        {
            bagWidget.RefreshNamtLbl(widget != null ? widget.item : null);
            // In chest mode the first click selects a slot and a second click on the same slot
            // moves one unit out of the bag and rebuilds the chest side.
            if (currentWidget == widget)
            {
                AudioManager.PlaySFX(SoundID.UI_select_d);
                LootData data = new LootData(currentWidget.item.id, 1, 1);
                GameManager.instance.exploreController.DiscardItemFromBag(data);
                GameManager.instance.exploreController.RemoveItem(currentWidget.item.id,1);
                bool deleteWidget = false;
                // The amount is read after RemoveItem; when it is 1 the selection and the name
                // label are cleared once the bag has refreshed.
                if (currentWidget.item.amount == 1)
                {
                    deleteWidget = true;
                }
                bagWidget.RefreshBag();
                if (deleteWidget)
                {
                    currentWidget.ResetSize();
                    bagWidget.lblItemName.text = string.Empty;
                    currentWidget.chooseHandller.cantRegisterTime = 1;
                    currentWidget = null;
                }
                RefreshTempPickLoot();
                bagWidget.chestWidget.CreateWareHouseItemWidget();
            }
            else
            {
                bagWidget.chestWidget.ResetCurrentWareWidget();
                currentWidget = widget;
            }
            return;
        }
        bagWidget.RefreshNamtLbl(widget != null ? widget.item : null);
        // In delete mode a click toggles the slot's checkmark and its place in the delete list,
        // and the widget goes back to ChangeGouToDelete when the list empties.
        if (bagWidget.isCanDeleteItems)
        {
            if (widget.GouSprite.gameObject.activeInHierarchy)
            {
                widget.SetGou(false);
                bagWidget.RemoveDeleteItemList(widget.item);
                if (bagWidget.GoutItemList.Count <= 0)
                {
                    bagWidget.ChangeGouToDelete();
                }
            }
            else
            {
                widget.SetGou(true);
                bagWidget.ChangeDeleteToGou();
                bagWidget.AddToDeleteItemList(widget.item);
            }
            return;
        }
        // Clicking the slot that is already selected does nothing; a different slot becomes the
        // selection and opens its use and discard actions.
        if (currentWidget == null || currentWidget != widget)
        {
            AudioManager.PlaySFX(SoundID.UI_select_b);
            currentWidget = widget;
            bagWidget.SetExecuteMode(widget.item);
        }
    }

    /// <summary>
    /// Called after one unit is removed: while the controller still holds the item, the widget's
    /// own amount is decremented and the selection kept as long as RefreshWidget leaves item set;
    /// otherwise the item list and bag are rebuilt and the selection cleared.
    /// </summary>
    private void RefreshCurrentWidget()
    {
        if (GameManager.instance.exploreController.items.ContainsKey(currentWidget.item.id))
        {
            currentWidget.item.amount--;
            currentWidget.RefreshWidget();
            if (currentWidget.item != null)
            {
                return;
            }
        }
        GameManager.instance.exploreController.RefreshItemList();
        bagWidget.RefreshBag();
        bagWidget.RefreshNamtLbl();
        currentWidget = null;
    }

    /// <summary>
    /// Unlocks every slot's choose handler that OnStartDelMode locked, then rechecks the pending
    /// pickup label.
    /// </summary>
    private void OnEndDelMode()
    {
        foreach (GameObject obj in bagWidget.itemContainer.listObj)
        {
            var widget = obj.GetComponent<WarehouseItemWidget>();
            widget.chooseHandller.isLock = false;
        }
        RefreshTempPickLoot();
    }

    /// <summary>
    /// The selection is dropped first so that no slot stays enlarged while all slots are locked for
    /// marking.
    /// </summary>
    private void OnStartDelMode()
    {
        if (currentWidget != null)
        {
            currentWidget.ResetSize();
            currentWidget = null;
        }
        foreach (var obj in bagWidget.itemContainer.listObj)
        {
            var widget = obj.GetComponent<WarehouseItemWidget>();
            widget.chooseHandller.isLock = true;
        }
    }
    /// <summary>
    /// Each listed item is credited for its full amount, e.g. amount 4 becomes LootData(id, 1, 4);
    /// removal from the bag is left to the caller.
    /// </summary>
    private void OnDiscardLootData(List<Item> discardList)
    {
        foreach (var lootData in discardList.Select(itm => new LootData(itm.id, 1, itm.amount)).ToList())
        {
            GameManager.instance.exploreController.DiscardItemForPoint(lootData);
        }
    }

    /// <summary>
    /// Loads the enemy health bar once, then points it at the given enemy and makes it follow that
    /// enemy's action controller object.
    /// </summary>
    public void InitBloodWidget(Fairy play, Fairy enemy)
    {
        if (enemyBloodWidget == null)
        {
            enemyBloodWidget = ResourcesManager.LoadGameWidget<ExploreBloodWidget>(transform);
        }
        enemyBloodWidget.SetFairy(enemy);
        enemyBloodWidget.SetFollowObj(enemy.fairyActionController.gameObject);
    }
    public void HideBloodWidget()
    {
        if (enemyBloodWidget != null)
        {
            enemyBloodWidget.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Back acts only while the bag is shown, and then it closes the bag.
    /// </summary>
    public override void OnBackPressed()
    {
        if (isShowBag)
        {
            _OnClickBagBtn();
        }
    }

    /// <summary>
    /// Exit is refused during an event, while exit is locked, after exploration has ended, or while
    /// a pickup choice is pending.
    /// </summary>
    public void OnClickExit()
    {
        if (GameManager.instance.exploreController.isEventing || GameManager.instance.exploreController.isLockExit || GameManager.instance.exploreController.isEndExplore
            || tempPickupLoot!=null)
        {
            return;
        }
        GameManager.instance.exploreController.PauseAllExplore();
        // Exploration is paused under a confirm dialog whose text comes from chat entry 6801;
        // confirming resumes, fires the BackHome task event and ends the exploration, and
        // cancelling only resumes.
        UIController.instance.Show<PublicDialogView>(GameDataManager.instance.chatDataDic[6801].task,string.Empty,new Action(()=>
        {
            AudioManager.PlaySFX(SoundID.UI_close);
            GameManager.instance.exploreController.ResumeAllExplore();
            GameManager.instance.exploreController.AttemptExecuteTask(TaskEvent.AwakeType.BackHome);
            GameManager.instance.exploreController.OnExploreOver();
        }),new Action(()=>
        {
            AudioManager.PlaySFX(SoundID.UI_close);
            GameManager.instance.exploreController.ResumeAllExplore();
        }));
    }

    public void Reset()
    {
        HideBloodWidget();
    }
}
/// <summary>
/// Greys out a button when disabled and enlarges it while pressed; ExecuteInEditMode makes Awake
/// run in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class AdvanceUIButton : MonoBehaviour
{
    [HideInInspector]
    public UISprite[] sprites;
    [HideInInspector]
    public UILabel label;
    [HideInInspector]
    public BoxCollider collider;
    public UILabel captionLabel;
	public UIEventTrigger eventTrigger;
	public bool defaultState = true;
	public float onClickScaleFactor = 1.3f;

    /// <summary>
    /// Caches every sprite, one label and one collider from this object and its children, and looks
    /// for the event trigger on the object first and then on its children.
    /// </summary>
    private void Awake()
    {
        sprites = GetComponentsInChildren<UISprite>();
        label = GetComponentInChildren<UILabel>();
        collider = GetComponentInChildren<BoxCollider>();

        if (eventTrigger == null)
		{
			eventTrigger = GetComponent<UIEventTrigger>();
		}
		if (eventTrigger == null)
		{
			eventTrigger = GetComponentInChildren<UIEventTrigger>();
		}
		if (eventTrigger != null)
		{
			EventDelegate ed = new EventDelegate(ButtonOnPress);
			EventDelegate ed_release = new EventDelegate(ButtonOnRelease);
			// Handlers are added only when the lists do not already hold an equal delegate, so
			// repeated Awake calls do not register them twice.
			if (!eventTrigger.onPress.Contains(ed))
			{
				eventTrigger.onPress.Add(ed);
			}
			if (!eventTrigger.onRelease.Contains(ed_release))
			{
				eventTrigger.onRelease.Add(ed_release);
			}
		}

		// The starting look and clickability come from defaultState.
		SetEnable(defaultState);
    }

    /// <summary>
    /// Enabled means white tint and an active collider; disabled means 50% grey at full opacity and
    /// no collider, so the button cannot be clicked.
    /// </summary>
    public void SetEnable(bool enable)
    {
        if (enable)
        {
            foreach (UISprite sp in sprites)
            {
                sp.color = Color.white;
            }
            if (label != null)
            {
                label.color = Color.white;
            }
            collider.enabled = true;
        }
        else
        {
            foreach (UISprite sp in sprites)
            {
                sp.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
            if (label != null)
            {
                label.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
            collider.enabled = false;
        }
    }

    public void ButtonOnPress()
    {
        // Sets a uniform scale (1.3 by default) instead of multiplying, and ButtonOnRelease
        // restores exactly one, so any other scale set on the object is lost after a press.
        gameObject.transform.localScale = new Vector3(onClickScaleFactor, onClickScaleFactor, onClickScaleFactor);
    }

    public void ButtonOnRelease()
    {
        gameObject.transform.localScale = Vector3.one;
    }
}
/// <summary>
/// Keeps count instances of the prefab at path under parent, reuses hidden ones, and places them in
/// a grid of lineCount columns with w by h cells.
/// </summary>
public class ItemContainer
{
    public GameObject parent;
    private int x;
    private int y;
    private int w;
    private int h;
    /// <summary>
    /// Added to the depth of every UIWidget in newly instantiated objects; reused objects keep the
    /// offset they already have.
    /// </summary>
    private int depth = 0;
    public string path;
    public int count;
    private float scale = 1;
    private List<UIDragScrollView> dragScrollView = new List<UIDragScrollView>();
    public readonly List<GameObject> listObj = new List<GameObject>();
    /// <summary>
    /// Objects hidden when count shrinks; growth reuses these, oldest first, before anything new is
    /// instantiated.
    /// </summary>
    private List<GameObject> pendingRemove = new List<GameObject>();
    /// <summary>
    /// Called for every placed object on each layout and refresh, with no null check, so it has to
    /// be set.
    /// </summary>
    public Action<int, GameObject> OnUpdate;
    public Action<GameObject> OnInit;
    /// <summary>
    /// -1 leaves drag scrolling alone; any other value enables dragging only when there are more
    /// objects than this.
    /// </summary>
    public int cantDragMaxNum;
    /// <summary>
    /// Column count per row; the default int.MaxValue keeps every object on one row.
    /// </summary>
    public int lineCount = int.MaxValue;

    public ItemContainer(GameObject parent, string path, int count, Action<int, GameObject> OnUpdate, int cantDragMaxNum = -1)
    {
        this.parent = parent;
        this.path = path;
        this.count = count;
        this.OnUpdate = OnUpdate;
        this.cantDragMaxNum = cantDragMaxNum;
    }

    public void SetDepth(int offDepth)
    {
        depth = offDepth;
    }

    public void SetScale(float f = 1)
    {
        scale = f;
    }

    public void SetSize(int w, int h)
    {
        this.w = w;
        this.h = h;
    }

    public void SetPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }


    /// <summary>
    /// Throws when the container is empty, since it indexes element 0 directly.
    /// </summary>
    public GameObject GetFrist()
    {
        return listObj[0];
    }

    /// <summary>
    /// Adjusts the object count to count, calling OnInit for each reused or new object, then
    /// re-parents, places, scales and updates every object.
    /// </summary>
    public void ExcuteContainer()
    {
        // Surplus objects are hidden and moved to pendingRemove; they stay parented, so later
        // growth can reactivate them.
        if (listObj.Count > count)
        {
            for (int i = count; i < listObj.Count; ++i)
            {
                listObj[i].SetActive(false);
                pendingRemove.Add(listObj[i]);
            }
            foreach (var obj in pendingRemove)
            {
                listObj.Remove(obj);
            }
        }
        else
        {
            int missCount = count - listObj.Count;
            for (int i = 0; i < missCount; ++i)
            {
                if (pendingRemove.Count > 0)
                {
                    pendingRemove[0].SetActive(true);
                    listObj.Add(pendingRemove[0]);
                    if (OnInit != null)
                    {
                        OnInit(pendingRemove[0]);
                    }
                    pendingRemove.RemoveAt(0);
                }
                else
                {
                    GameObject newObj = UnityEngine.Object.Instantiate(ResourcesManager.LoadCache<GameObject>(path));
                    if (depth != 0)
                    {
                        UIWidget[] uis = newObj.GetComponentsInChildren<UIWidget>();
                        foreach (var ui in uis)
                        {
                            ui.depth += depth;
                        }
                    }
                    listObj.Add(newObj);
                    if (OnInit != null)
                    {
                        OnInit(newObj);
                    }
                }
            }
        }
        dragScrollView.Clear();
        for (int i = 0; i < listObj.Count; ++i)
        {
            GameObject obj = listObj[i];
            obj.transform.parent = parent.transform;
            // Grid placement: with lineCount 4, w 100, h 120, x 10, y 20, index 5 falls in column
            // 1 and row 1, giving posX 110 and posY -(20 + 120) = -140, so rows go downward.
            int posX = x + i % lineCount * w;
            int posY = (y + i / lineCount * h) * -1;
            obj.transform.localPosition = new Vector3(posX, posY, 0);
            obj.transform.localScale = new Vector3(scale, scale, scale);

            UIDragScrollView itemDragView = obj.GetComponent<UIDragScrollView>();
            if (itemDragView != null)
            {
                dragScrollView.Add(itemDragView);
            }
            OnUpdate(i, obj);
        }
        // With cantDragMaxNum 6, six objects disable dragging on the items and the parent, while
        // seven enable it.
        if (cantDragMaxNum != -1)
        {
            bool enable = isEnableDrag;
            foreach (var dragView in dragScrollView)
            {
                if (dragView.enabled != enable)
                {
                    dragView.enabled = enable;
                }
            }
            UIDragScrollView parentDragView = parent.GetComponent<UIDragScrollView>();
            if (parentDragView != null)
            {
                parentDragView.enabled = enable;
            }
        }
        // A progress bar on the parent is reset to 0, which takes the scroll position back to its
        // start.
        var progressBar =  parent.GetComponent<UIProgressBar>();
        if (progressBar!=null)
        {
            progressBar.value = 0;
        }
    }

    private bool isEnableDrag
    {
        get { return (listObj.Count > cantDragMaxNum); }
    }

    /// <summary>
    /// Reruns OnUpdate on the current objects without changing their count or layout.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < listObj.Count; ++i)
        {
            GameObject obj = listObj[i];
            OnUpdate(i, obj);
        }
    }

    /// <summary>
    /// Destroys the objects in listObj only; the hidden objects in pendingRemove are left as they
    /// are and the list is not cleared.
    /// </summary>
    public void DestoryAll( )
    {
        foreach (var obj in listObj)
        {
            GameObject.Destroy(obj);
        }

    }
}
