// Stand-in for Unity IAP (UnityEngine.Purchasing): the store listener, controller and extensions. No billing service here: every purchase fails as unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogError("Unity IAP: InitiatePurchase called with a null product");
                return;
            }
            string receipt = UnityPurchasing.TakePaidReceipt();
            if (receipt == null)
            {
                PurchasingDispatcher.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            product.receipt = receipt;
            // The stub ignores what ProcessPurchase returns; in Unity IAP a Pending result keeps
            // the purchase open until ConfirmPendingPurchase, which this controller lacks.
            PurchasingDispatcher.Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>Nothing was bought here, so nothing is restored and the answer is false.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            PurchasingDispatcher.Later(() => callback(false));
        }

        /// <summary>No purchase is ever deferred; the listener is kept and never called.</summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }
    }
}
