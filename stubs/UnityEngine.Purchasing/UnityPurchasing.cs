// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing, ConfigurationBuilder and StandardPurchasingModule
// (Unity IAP and the app store are not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
        private static string s_paidReceipt;

        public static StandardPurchasingModule Instance()
        {
            return s_instance;
        }

        // For tests only: the next purchase is paid and carries this receipt. Without it every purchase is declined.
        public static void TestPayNextPurchase(string receipt)
        {
            s_paidReceipt = receipt;
        }

        internal static string TakePaidReceipt()
        {
            string receipt = s_paidReceipt;
            s_paidReceipt = null;
            return receipt;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            AppStore store = new AppStore(listener, new ProductCollection(builder.products));
            listener.OnInitialized(store, store);
        }
    }

    // The app store stand-in: a purchase is declined unless a test has paid it, and the answer comes on a later frame.
    internal class AppStore : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener m_listener;

        public AppStore(IStoreListener listener, ProductCollection products)
        {
            m_listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product, string payload)
        {
            string receipt = StandardPurchasingModule.TakePaidReceipt();
            StoreAnswerQueue.Post(() =>
            {
                if (receipt == null)
                {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = receipt;
                product.metadata = new ProductMetadata();
                product.transactionID = Guid.NewGuid().ToString("N");
                m_listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }

    // Delivers the store's answers from the frame loop, on a hidden object made when first needed.
    internal class StoreAnswerQueue : MonoBehaviour
    {
        private static readonly Queue<Action> s_answers = new Queue<Action>();
        private static StoreAnswerQueue s_instance;

        public static void Post(Action answer)
        {
            s_answers.Enqueue(answer);
            if (s_instance == null)
            {
                GameObject go = new GameObject("IAPUtil");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<StoreAnswerQueue>();
            }
        }

        private void Update()
        {
            for (int count = s_answers.Count; count > 0; count--)
            {
                s_answers.Dequeue()();
            }
        }
    }
}
