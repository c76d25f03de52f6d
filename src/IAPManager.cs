/*
 * Wraps Unity IAP. Init registers purchase items as consumable tickets or non-consumable singles
 * and starts store initialization, and the IStoreListener callbacks keep the controller and Apple
 * extensions and forward results through C# events. Purchase and RestoreTransactions need
 * OnInitialized to have run first. ProcessPurchase hands the receipt to onPurchaseSuccess, and a
 * subscriber can pass it to OnPurchaseSuccessValidate, which posts it to a server and shows a
 * dialog for each outcome. The isRestore flag, set by RestoreTransactions, selects the restore
 * message and is cleared after each validation outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    #region Properties

    private static IAPManager _instance;
    /// <summary>
    /// First access creates a GameObject named [IAPManager] carrying this component; the static
    /// validation code also goes through this property.
    /// </summary>
    public static IAPManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameObject = new GameObject("[IAPManager]");
                _instance = gameObject.AddComponent<IAPManager>();
            }

            return _instance;
        }
    }

    public event Action onPrucahseInitSuccess;
    public event Action onPurchaseInitFailed;
    public event Action<string> onPurchaseSuccess;
    public event Action onPurchaseFailed;
    public event Action<bool> onPurchaseRestored;
    public event Action onPurchaseDeferred;

    #endregion

    #region Functions

    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    private bool isRestore;

    public bool isInitialized { get; private set; }

    public void Init()
    {
        // Only the purchase entries with keys 2 and 14 are registered; a missing key throws
        // KeyNotFoundException.
        List<PurchaseItem> allIapItem = new List<PurchaseItem>
        {
            GameDataManager.instance.purchaseItemDic[2],
            GameDataManager.instance.purchaseItemDic[14]
        };

        Init(allIapItem);
    }

    public void Init(List<PurchaseItem> itemList)
    {
        // A repeat call raises onPrucahseInitSuccess at once instead of initializing again.
        if (isInitialized)
        {
            if (onPrucahseInitSuccess != null)
                onPrucahseInitSuccess();

            return;
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // Items of any other ItemType are not registered with the store.
        List<PurchaseItem> tickets = itemList.Where(pi => pi.itemType == PurchaseItem.ItemType.Ticket).ToList();
        List<PurchaseItem> singles = itemList.Where(pi => pi.itemType == PurchaseItem.ItemType.Single).ToList();

        if (tickets.Count > 0)
        {
            // The unique identifier serves as both the product id and the store-specific id.
            builder.AddProducts(tickets.Select(item => new ProductDefinition(item.uniqueIdentifier,
                    item.uniqueIdentifier, ProductType.Consumable))
                .ToList());
        }

        if (singles.Count > 0)
        {
            builder.AddProducts(singles.Select(item => new ProductDefinition(item.uniqueIdentifier,
                    item.uniqueIdentifier, ProductType.NonConsumable))
                .ToList());
        }

        UnityPurchasing.Initialize(this, builder);
        // This is set as soon as the request is sent, not in OnInitialized, so later Init calls
        // take the early return even after OnInitializeFailed.
        isInitialized = true;
    }

    public void Purchase(string productId)
    {
        UIController.instance.Show<LoadingView>();

        // This needs m_Controller from OnInitialized; called earlier, it throws
        // NullReferenceException.
        m_Controller.InitiatePurchase(m_Controller.products.WithID(productId));
    }

    public UnityEngine.Purchasing.Product GetProductById(string uniqueIdentifier)
    {
        // Returns null until OnInitialized has supplied the controller.
        if (m_Controller == null)
            return null;

        return m_Controller.products.WithID(uniqueIdentifier);
    }

    public void RestoreTransactions()
    {
        // Marks the next validation as a restore so it shows the restore message; this needs the
        // Apple extensions from OnInitialized.
        isRestore = true;
        m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
    }

    public void ShowNewworkFail(System.Action action = null)
    {
        // The camera stays locked until the dialog's confirm handler unlocks it, and then the
        // optional action runs.
        CameraController.isLock = true;
        UIController.instance.Hide<LoadingView>();
        UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>()
        {
            {"message",Common.L("IAP_Connect_2")},
            {"onConfirmLabel",Common.L("UI_Sure")},
            {"onConfirm", new System.Action(()=>{
                CameraController.isLock = false;
                AudioManager.PlaySFX(SoundID.UI_close);
                if(action != null)
                    action();
            })},
            {"shouldShowMask",true}
        });
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (onPurchaseSuccess != null)
            onPurchaseSuccess(e.purchasedProduct.receipt);

        // Complete tells Unity IAP the transaction is finished right away, before any server
        // validation done by subscribers.
        return PurchaseProcessingResult.Complete;
    }

    #endregion

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Watchdog.Log("IAPManager", "OnInitialized");

        // The controller and Apple extensions are kept for Purchase, GetProductById and
        // RestoreTransactions; deferred purchases are routed to OnDeferred.
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        if (onPrucahseInitSuccess != null)
            onPrucahseInitSuccess();
    }

    /// <summary>
    /// Raises the same event as ProcessPurchase, for callers that already hold a receipt string.
    /// </summary>
    public void OnPurchaseSuccess(string receiptStr)
    {
        Watchdog.Log("IAPManager", "Purchase Success");

        if (onPurchaseSuccess != null)
            onPurchaseSuccess(receiptStr);
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Watchdog.Log("IAPManager", "Purchase failed: " + item.definition.id);
        Watchdog.Log("IAPManager", r.ToString());

        if (onPurchaseFailed != null)
            onPurchaseFailed();
    }

    void OnDeferred(Product item)
    {
        Watchdog.Log("IAPManager", "Purchase deferred: " + item.definition.id);

        if (onPurchaseDeferred != null)
            onPurchaseDeferred();
    }

    void OnTransactionsRestored(bool success)
    {
        Watchdog.Log("IAPManager", "Transactions restored." + '\t' + success.ToString());

        if (onPurchaseRestored != null)
            onPurchaseRestored(success);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Watchdog.Log("IAPManager", "Billing failed to initialize!");

        // Each reason is only logged; every path then raises onPurchaseInitFailed.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Watchdog.LogError("IAPManager", "Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Watchdog.Log("IAPManager", "Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Watchdog.Log("IAPManager", "No products available for purchase!");
                break;
        }

        if (onPurchaseInitFailed != null)
            onPurchaseInitFailed();
    }

    private void RemoteValidateReceipts()
    {

    }

    /// <summary>
    /// This method is static, so it reaches isRestore through instance, which creates the manager
    /// if none exists.
    /// </summary>
    public static void OnPurchaseSuccessValidate(string receiptStr, System.Action<PurchaseItem> onValidateSuccess, System.Action onValidateFailed)
    {
        UIController.instance.Show<LoadingView>();

        // The store receipt JSON is unpacked so that only its Payload is sent.
        IAPStoreReceiptJson receipt = DataHelper.DeserializeJSON<IAPStoreReceiptJson>(receiptStr);

        HTTPRequest request = HTTPRequest.Create();
        request.url = "https://api.shop.example/api/shop/product/purchase";
        request.wwwForm = new WWWForm();
        // Platform is sent as "android", "ios" or "unknown", depending on the running platform.
        request.wwwForm.AddField("platform", (Application.platform == RuntimePlatform.Android) ? "android" : ((Application.platform == RuntimePlatform.IPhonePlayer) ? "ios" : "unknown"));
        request.wwwForm.AddField("base64EncodedTransactionReceipt", receipt.Payload);
        request.wwwForm.AddField("timestamp", DateTimeUtility.unifiedTimestamp);
        request.onStateChanged += (s, r) =>
        {
            Watchdog.Log("onStateChanged------------", s.ToString() + '\t' + r);
            // Error and Timeout show different messages. Retry resends the same request object,
            // and cancel calls onValidateFailed.
            if (s == HTTPRequest.State.Error || s == HTTPRequest.State.Timeout)
            {
                UIController.instance.Hide<LoadingView>();
                UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>()
                {
                    {"message",(s == HTTPRequest.State.Error) ? Common.L("IAP_Connect_1") : Common.L("IAP_Connect_2")},
                    {"onConfirmLabel", Common.L("IAP_Connect_3")},
                    { "onConfirm", new System.Action(()=>{
                        AudioManager.PlaySFX(SoundID.UI_close);
                        UIController.instance.Show<LoadingView>();
                        r.SendRequest();
                    })},
                    { "shouldShowMask",true},
                    {"onCancel", new System.Action(()=>{
                            AudioManager.PlaySFX(SoundID.UI_close);
                            if(onValidateFailed != null)
                                onValidateFailed();
                        })
                    }
                });

                instance.isRestore = false;
            }
            else if (s == HTTPRequest.State.Finished)
            {
                try
                {
                    Watchdog.Log("IAPManager", "RespondText:\n" + r.respondText);
                    ReceiptValidateResult validateResult = DataHelper.DeserializeJSON<ReceiptValidateResult>(r.respondText);

                    Watchdog.Log("IAPManager", "Receipt Validate => \nrespond: " + validateResult.respond + "\nstatus : " + validateResult.data.status + "\nmessage : " + validateResult.data.message);

                    // Success needs both the response code and the data status to equal 1; any
                    // other pair shows the failure dialog.
                    if (validateResult.respond == 1 && validateResult.data.status == 1)
                    {
                        // The product is looked up from the server's answer, not from the receipt.
                        PurchaseItem purchaseItem = PurchaseItem.GetPurchaseItemByUniqueId(validateResult.data.productId);

                        UIController.instance.Hide<LoadingView>();

                        // isRestore picks the message: IAP_Connect_4 for a restore, IAP_Connect_5
                        // for a purchase. onValidateSuccess runs before either dialog.
                        if (instance.isRestore == true)
                        {
                            if (onValidateSuccess != null)
                                onValidateSuccess(purchaseItem);

                            UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>()
                            {
                                {"message",Common.L("IAP_Connect_4")},
                                { "onConfirmLabel",Common.L("UI_Sure")},
                                { "onConfirm", new System.Action(()=>{

                                    AudioManager.PlaySFX(SoundID.UI_close);
                                })},
                                { "shouldShowMask",true}
                            });

                            instance.isRestore = false;
                        }
                        else
                        {
                            if (onValidateSuccess != null)
                                onValidateSuccess(purchaseItem);

                            UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>()
                            {
                                {"message",Common.L("IAP_Connect_5")},
                                { "onConfirmLabel",Common.L("UI_Sure")},
                                { "onConfirm", new System.Action(()=>{
                                    AudioManager.PlaySFX(SoundID.UI_close);
                                })},
                                { "shouldShowMask",true}
                            });
                        }

                        instance.isRestore = false;
                    }
                    else
                    {
                        UIController.instance.Hide<LoadingView>();
                        UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>()
                        {
                            {"message",Common.L("IAP_Connect_6")},
                            {"onConfirmLabel", Common.L("IAP_Connect_7")},
                            { "onConfirm", new System.Action(()=>{
                                AudioManager.PlaySFX(SoundID.UI_close);
                                
                                // On this path onValidateFailed runs only when the user confirms
                                // the dialog.
                                if(onValidateFailed != null)
                                    onValidateFailed();
                            })
                            },
                            { "shouldShowMask",true}
                        });

                        instance.isRestore = false;
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception while parsing or handling the response, such as a null data
                    // object, offers the same retry-or-cancel choice as a network error, with
                    // IAPVE002 appended.
                    Debug.LogException(e);
                    UIController.instance.Hide<LoadingView>();
                    UIController.instance.Show<PublicDialogView>(new Dictionary<string, object>()
                    {
                        {"message",Common.L("IAP_Connect_2")+" (IAPVE002)"},
                        { "onConfirmLabel",Common.L("IAP_Connect_3")},
                        { "onConfirm", new System.Action(()=>{
                            AudioManager.PlaySFX(SoundID.UI_close);
                            UIController.instance.Show<LoadingView>();
                            r.SendRequest();
                        })},
                        { "shouldShowMask",true},
                        {"onCancel", new System.Action(()=>{
                                AudioManager.PlaySFX(SoundID.UI_close);
                                if(onValidateFailed != null)
                                    onValidateFailed();
                            })
                         }

                    });

                    instance.isRestore = false;
                }
            }
        };
        // The request starts here; all results arrive through the onStateChanged handler.
        request.SendRequest();

        return;
    }

    #endregion
}
