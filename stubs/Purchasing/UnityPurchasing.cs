// Stand-in for Unity IAP (UnityEngine.Purchasing): the module, the configuration builder and UnityPurchasing.Initialize, plus a hook that only tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        static StandardPurchasingModule instance;

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            definitions.AddRange(products);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static string paidReceipt;

        /// <summary>
        /// Answers on a later frame, as Unity IAP does: OnInitialized with the builder's products, or
        /// OnInitializeFailed when it was given none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                PurchasingDispatcher.Later(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
                return;
            }
            StoreController controller = new StoreController(listener, new ProductCollection(builder.definitions));
            PurchasingDispatcher.Later(() => listener.OnInitialized(controller, controller));
        }

        /// <summary>
        /// Test hook, not Unity's API: the next InitiatePurchase is paid and hands this receipt to
        /// ProcessPurchase. Without it every purchase fails as unpaid.
        /// </summary>
        public static void TestSetNextPurchasePaid(string receipt)
        {
            paidReceipt = receipt;
        }

        internal static string TakePaidReceipt()
        {
            string receipt = paidReceipt;
            paidReceipt = null;
            return receipt;
        }
    }

    /// <summary>
    /// Runs the store's answers on the next frame, on the main thread, from a hidden object.
    /// </summary>
    class PurchasingDispatcher : MonoBehaviour
    {
        static PurchasingDispatcher runner;
        static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Later(Action action)
        {
            if (runner == null)
            {
                // A new host means the old one was destroyed with everything else; what it still held is dropped.
                pending.Clear();
                GameObject host = new GameObject("[UnityPurchasing]");
                DontDestroyOnLoad(host);
                runner = host.AddComponent<PurchasingDispatcher>();
            }
            pending.Enqueue(action);
        }

        void Update()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                pending.Dequeue()();
            }
        }
    }
}
