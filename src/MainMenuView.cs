using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The title screen, drawn over the main-menu camera: continue the saved game, start a new one with
/// the chosen lead, the settings and developer pages, and the free gift. The leads are the Single
/// rows of the purchase table; a lead not owned stays locked and choosing it offers its purchase.
///
/// May be shown with a dictionary whose "ShowComplate" Action runs once the menu is on screen.
/// </summary>
public class MainMenuView : UIView
{
    public MainMenuButtons mainMenuButtons;
    public MainMenuSubViewController subViewController;
    public GameSettingsView gameSettingsView;
    public DeveloperPageSubView developerPageSubView;
    public GiftView giftView;
    public GameObject leadContainer;
    public UILabel leadNameLabel;
    public UILabel continueDayLabel;

    private ItemContainer leadItemContainer;
    private List<PurchaseItem> leadItems = new List<PurchaseItem>();
    private PurchaseItem chosenLead;
    private PurchaseItem purchaseLead;
    private Action onShowComplete;

    protected override void OnAwake()
    {
        base.OnAwake();
        subViewController.gameSettingPage = gameSettingsView;
        subViewController.developerPage = developerPageSubView;
    }

    public override void OnShowSetup(params object[] obj)
    {
        IDictionary dict = obj.Length > 0 ? obj[0] as IDictionary : null;
        onShowComplete = dict != null && dict.Contains("ShowComplate") ? dict["ShowComplate"] as Action : null;
    }

    protected override void OnWillShow()
    {
        base.OnWillShow();
        CameraManager.instance.ShowCamera(CameraManager.cameraType.MainMenuCam);
        SceneController.instance.ShowSceneBackground(SceneController.SceneBackgroundType.MainMenu);
        subViewController.resetToInit();

        bool hasSave = SerializeData.instance.hasKey("LastHour");
        mainMenuButtons.RefreshContinerBtn(hasSave);
        continueDayLabel.text = string.Empty;
        if (hasSave)
        {
            // The light load of the save is enough to name its day.
            SerializeData.instance.PreContinueGame();
            continueDayLabel.text = Common.GetDayStr("NoteView_1", GameManager.instance.user.currentDay);
        }

        RefreshLeads();

        giftView.Show();
        giftView.NewTimeStateCheck();

        // Every way here leaves the screen black; the menu fades it away.
        MainUI.instance.HideStartMask(0.5f, () =>
        {
            Action action = onShowComplete;
            onShowComplete = null;
            if (action != null)
            {
                action();
            }
        });
    }

    /// <summary>
    /// The settings page switches the language while the menu shows: its own texts follow.
    /// </summary>
    public override void RefreshLanguage()
    {
        base.RefreshLanguage();
        if (isShowing && SerializeData.instance.hasKey("LastHour"))
        {
            continueDayLabel.text = Common.GetDayStr("NoteView_1", GameManager.instance.user.currentDay);
        }
    }

    public override void OnBackPressed()
    {
        if (subViewController.Enum_currentView != MainMenuSubViewController.Enum_SubView.None)
        {
            subViewController.OnClickFadeOutCurrentSubView();
        }
    }

    #region leads

    /// <summary>
    /// One head per lead in id order. The choice stays on its lead while that lead is owned, else
    /// falls on the first owned one.
    /// </summary>
    private void RefreshLeads()
    {
        leadItems = GameDataManager.instance.purchaseItemDic.Values
            .Where(item => item.itemType == PurchaseItem.ItemType.Single)
            .OrderBy(item => item.itemId).ToList();
        // A language switch reloads the tables, so the choice is matched by id.
        PurchaseItem same = chosenLead == null ? null : leadItems.FirstOrDefault(item => item.itemId == chosenLead.itemId);
        chosenLead = same != null && same.isOwned ? same : leadItems.FirstOrDefault(item => item.isOwned);

        if (leadItemContainer == null)
        {
            leadItemContainer = new ItemContainer(leadContainer, "Prefab/UI/Widget/CharacterHeadItemWidget", leadItems.Count, OnUpdateLead);
            leadItemContainer.SetSize(105, 105);
        }
        else
        {
            leadItemContainer.count = leadItems.Count;
        }
        leadItemContainer.ExcuteContainer();

        leadNameLabel.text = chosenLead != null && GameDataManager.instance.chaDataDic.ContainsKey(chosenLead.itemId)
            ? GameDataManager.instance.chaDataDic[chosenLead.itemId].baseFullName : string.Empty;
    }

    private void OnUpdateLead(int index, GameObject go)
    {
        CharacterHeadItemWidget head = go.GetComponent<CharacterHeadItemWidget>();
        head.SetData(leadItems[index]);
        head.SetSelected(leadItems[index] == chosenLead);
        head.onClick = OnClickLeadHead;
    }

    private void OnClickLeadHead(CharacterHeadItemWidget head)
    {
        OnClickLead(head.purchaseItem.itemId);
    }

    /// <summary>
    /// Chooses the lead with this id; a lead not owned is not chosen, its purchase is offered.
    /// </summary>
    public void OnClickLead(int leadId)
    {
        if (!CanClick)
        {
            return;
        }
        PurchaseItem item = leadItems.FirstOrDefault(lead => lead.itemId == leadId);
        if (item == null)
        {
            return;
        }
        if (!item.isOwned)
        {
            OfferPurchase(item);
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_select_a);
        chosenLead = item;
        RefreshLeads();
    }

    #endregion

    #region buttons

    public void OnClickNewGame()
    {
        if (!CanClick || chosenLead == null || !chosenLead.isOwned)
        {
            return;
        }
        int leadId = chosenLead.itemId;
        AudioManager.PlaySFX(SoundID.UI_play);
        subViewController.OnClickFadeOutCurrentSubView();
        MainUI.instance.ShowStartMask(0.5f, () =>
        {
            UIController.instance.Hide<MainMenuView>();
            GameManager.instance.user = new User(leadId);
            GameDataManager.instance.LoadPrivateData(leadId);
            GameManager.instance.StartNewGame();
        });
    }

    public void OnClickContinue()
    {
        if (!CanClick || !SerializeData.instance.hasKey("LastHour"))
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_play);
        subViewController.ShowSubView(MainMenuSubViewController.Enum_SubView.ContinuePage);
        MainUI.instance.ShowStartMask(0.5f, () =>
        {
            UIController.instance.Hide<MainMenuView>();
            SerializeData.instance.ContinueGame();
            GameManager.instance.SetupInGameScene();
            GameManager.instance.user.RefreshContinueGame();
            MainUI.instance.HideStartMask(0.5f);
        });
    }

    public void OnClickGameSettings()
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_open);
        gameSettingsView.Init();
        gameSettingsView.SetSoundVolumeSliderValue();
        gameSettingsView.SetMusicVolumeSliderValue();
        subViewController.ShowSubView(MainMenuSubViewController.Enum_SubView.GameSettingPage);
    }

    public void OnClickDeveloper()
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_open);
        subViewController.ShowSubView(MainMenuSubViewController.Enum_SubView.DeveloperPage);
    }

    #endregion

    #region purchase

    /// <summary>
    /// Same path as the ticket purchase: network check, store start, buy dialog, then the shop
    /// server's receipt check. A lead the store already holds a receipt for is chosen at once.
    /// </summary>
    private void OfferPurchase(PurchaseItem item)
    {
        purchaseLead = item;
        CheckNetwork.instance.CheckResServerNetWorkReady((b) =>
        {
            if (b)
            {
                IAPManager.instance.onPrucahseInitSuccess += OnPurchaseInitSuccess;
                IAPManager.instance.onPurchaseInitFailed += OnPurchaseInitFailed;
                IAPManager.instance.Init(GameDataManager.instance.purchaseItemDic.Values.ToList());
            }
            else
            {
                IAPManager.instance.ShowNewworkFail();
            }
        });
    }

    private void OnPurchaseInitSuccess()
    {
        IAPManager.instance.onPrucahseInitSuccess -= OnPurchaseInitSuccess;
        IAPManager.instance.onPurchaseInitFailed -= OnPurchaseInitFailed;
        UIController.instance.Hide<LoadingView>();
        CameraController.isLock = false;
        if (purchaseLead.isOwned)
        {
            RefreshLeads();
            OnClickLead(purchaseLead.itemId);
            return;
        }
        UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>
        {
            { "message", string.Format(Common.L("MainMenuView_1"), purchaseLead.price + " " + purchaseLead.currencyCode) },
            { "icon", purchaseLead.itemIcon + "_0" },
            { "onConfirmLabel", Common.L("UI_Buy") },
            { "onConfirm", new Action(() =>
            {
                IAPManager.instance.onPurchaseSuccess += OnPurchaseSuccess;
                IAPManager.instance.onPurchaseFailed += OnPurchaseFailed;
                IAPManager.instance.Purchase(purchaseLead.uniqueIdentifier);
            }) },
            { "onCancelLabel", Common.L("UI_Back") },
            { "onCancel", new Action(() =>
            {
                AudioManager.PlaySFX(SoundID.UI_close);
            }) },
            { "shouldShowMask", true }
        });
    }

    private void OnPurchaseInitFailed()
    {
        IAPManager.instance.onPrucahseInitSuccess -= OnPurchaseInitSuccess;
        IAPManager.instance.onPurchaseInitFailed -= OnPurchaseInitFailed;
        IAPManager.instance.ShowNewworkFail();
    }

    private void OnPurchaseSuccess(string receiptStr)
    {
        IAPManager.instance.onPurchaseSuccess -= OnPurchaseSuccess;
        IAPManager.instance.onPurchaseFailed -= OnPurchaseFailed;
        IAPManager.OnPurchaseSuccessValidate(receiptStr, (item) =>
        {
            RefreshLeads();
        }, () =>
        {
            UIController.instance.Hide<LoadingView>();
        });
    }

    private void OnPurchaseFailed()
    {
        IAPManager.instance.onPurchaseSuccess -= OnPurchaseSuccess;
        IAPManager.instance.onPurchaseFailed -= OnPurchaseFailed;
        UIController.instance.Hide<LoadingView>();
    }

    #endregion
}
