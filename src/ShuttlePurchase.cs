/*
 * Buys time tickets through IAPManager, then returns to a NoteView chosen by whether the lead
 * character is alive, passing days along. PurchaseShuttle first checks the network. On success it
 * subscribes four IAP handlers and starts Init; init success shows a buy dialog for the ticket
 * item, and init failure shows an error. Each handler removes the handlers of its own stage before
 * acting. A validated receipt for a Ticket item adds its bonus tickets.
 */
using System.Linq;
using System.Collections.Generic;

public class ShuttlePurchase
{
    /// <summary>
    /// The day count passed to every NoteView this flow shows.
    /// </summary>
    private int days;

    public ShuttlePurchase(int days)
    {
        this.days = days;
    }




    public void PurchaseShuttle()
    {
        StartPurchaseTicket();
    }

    private void ShowDialog()
    {
		// Uses the first Ticket item in the purchase table. First throws if there is none.
		PurchaseItem shuttlePurchaseItem= GameDataManager.instance.purchaseItemDic.Values.Where(item=>item.itemType==PurchaseItem.ItemType.Ticket).First();
		// IAP_3 is filled with the price plus its currency code and with the bonus ticket count.
		string message=string.Format( Common.L("IAP_3"),shuttlePurchaseItem.price+" "+shuttlePurchaseItem.currencyCode ,shuttlePurchaseItem.bonusTickets);
        UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>
        {
              { "onConfirmLabel", Common.L("UI_Buy") },
              { "onConfirm", new  System.Action(() => {
            UIController.instance.Show<LoadingView>();
            IAPManager.instance.Purchase(shuttlePurchaseItem.uniqueIdentifier);
        }) },
              { "onCancelLabel", Common.L("UI_Back") },
              { "onCancel", new  System.Action(() =>{
            // Cancelling removes all four handlers, so none from this flow stays subscribed.
            IAPManager.instance.onPurchaseSuccess -= OnPurchaseSuccess;
            IAPManager.instance.onPurchaseFailed -= OnPurchaseFailed;
            IAPManager.instance.onPrucahseInitSuccess -= OnPurchaseInitSuccess;
            IAPManager.instance.onPurchaseInitFailed -= OnPurchaseInitFailed;
            UIController.instance.Hide<LoadingView>();
            if (GameManager.instance.user.LeadCha != null && GameManager.instance.user.LeadCha.isAlive)
            {
                // Cancel goes to the Normal note view when the lead is alive, whereas OnClick_Back
                // uses GotoDay.
                UIController.instance.Show<NoteView>(NoteView.NoteViewType.Normal);
            }
            else
            {
                UIController.instance.Show<NoteView>(NoteView.NoteViewType.Continue, days);
            }
        }) },
              { "shouldShowMask", true },
              { "dialogType", PublicDialogView.DialogType.TimeTicketNotEnough },
              { "message", string.Empty },
              { "NotEnough", message }
        });
    }


    void StartPurchaseTicket()
    {
        CheckNetwork.instance.CheckResServerNetWorkReady((b) =>
        {
            if (b)
            {
                IAPManager.instance.onPurchaseSuccess += OnPurchaseSuccess;
                IAPManager.instance.onPurchaseFailed += OnPurchaseFailed;
                IAPManager.instance.onPrucahseInitSuccess += OnPurchaseInitSuccess;
                IAPManager.instance.onPurchaseInitFailed += OnPurchaseInitFailed;
                IAPManager.instance.Init(GameDataManager.instance.purchaseItemDic.Values.ToList());
            }
            else
            {
                // When the server does not answer, the network failure notice is shown, followed
                // by the note view for the current lead state.
                IAPManager.instance.ShowNewworkFail(() =>
                {
                    if (GameManager.instance.user.LeadCha != null && GameManager.instance.user.LeadCha.isAlive)
                    {
                        UIController.instance.Show<NoteView>(NoteView.NoteViewType.GotoDay, days);
                    }
                    else
                    {
                        UIController.instance.Show<NoteView>(NoteView.NoteViewType.Continue, days);
                    }
                });
            }
        });
    }

    private void PurchaseFlowAfterInitSuccess()
    {
		ShowDialog();
    }

    private void OnPurchaseInitSuccess()
    {
        // Only the init handlers are removed here; the purchase handlers stay for the coming
        // Purchase call.
        IAPManager.instance.onPrucahseInitSuccess -= OnPurchaseInitSuccess;
        IAPManager.instance.onPurchaseInitFailed -= OnPurchaseInitFailed;
        UIController.instance.Hide<LoadingView>();
        PurchaseFlowAfterInitSuccess();
    }

    private void OnPurchaseInitFailed()
    {
        IAPManager.instance.onPrucahseInitSuccess -= OnPurchaseInitSuccess;
        IAPManager.instance.onPurchaseInitFailed -= OnPurchaseInitFailed;
        System.Action endAction = () => {
            UIController.instance.Hide<LoadingView>();
            // Confirming the error hides loading and opens the Shuttle note view with days and a
            // true flag.
            UIController.instance.Show<NoteView>(NoteView.NoteViewType.Shuttle, days, true);
        };
        UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>
        {
            { "message", Common.L("ShuttleView_7") },
              { "onConfirmLabel", Common.L("UI_Back") },
              { "onConfirm", endAction }
        });
    }

    private void OnPurchaseSuccess(string receiptStr)
    {
        IAPManager.instance.onPurchaseSuccess -= OnPurchaseSuccess;
        IAPManager.instance.onPurchaseFailed -= OnPurchaseFailed;
        // Receipt validation decides the grant. A valid Ticket item adds its bonusTickets, and
        // either outcome returns to the note view.
        IAPManager.OnPurchaseSuccessValidate(receiptStr, (purchaseItem) =>
        {
            if (purchaseItem.itemType == PurchaseItem.ItemType.Ticket)
            {
                GameReach.instance.AddShuttle(purchaseItem.bonusTickets);
            }
            OnClick_Back();
        }, () =>
        {
            UIController.instance.Hide<LoadingView>();
            OnClick_Back();
        });
    }

    private void OnPurchaseFailed()
    {
        IAPManager.instance.onPurchaseSuccess -= OnPurchaseSuccess;
        IAPManager.instance.onPurchaseFailed -= OnPurchaseFailed;
        UIController.instance.Hide<LoadingView>();
        OnClick_Back();
    }

    private void OnClick_Back()
    {
        if (GameManager.instance.user.LeadCha != null && GameManager.instance.user.LeadCha.isAlive)
        {
            UIController.instance.Show<NoteView>(NoteView.NoteViewType.GotoDay, days);
        }
        else
        {
            UIController.instance.Show<NoteView>(NoteView.NoteViewType.Continue, days);
        }
    }
}
