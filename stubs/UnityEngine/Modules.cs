// Stand-in for the engine's (Unity's) SceneManagement (LoadSceneAsync loads a scene file at the end
// of the frame), Networking (UnityWebRequest.Get of a path reads that file) and Purchasing (the
// store: IAPButton answers every purchase unpaid, on a later frame, through onPurchaseFailed).
using System;
using System.IO;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.RequestScene(sceneName, operation);
            return operation;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        string path;

        public bool isNetworkError { get; private set; }

        public bool isHttpError => false;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { path = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (File.Exists(path)) downloadHandler.text = File.ReadAllText(path);
            else isNetworkError = true;
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        /// <summary>The engine frees the native request here; this stand-in holds none.</summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }

        public string id { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; }
    }

    public class IAPListener : MonoBehaviour { }

    /// <summary>Listens to the Button on its object; the store never takes a payment.</summary>
    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;

        public OnPurchaseCompletedEvent onPurchaseComplete { get; } = new OnPurchaseCompletedEvent();

        public OnPurchaseFailedEvent onPurchaseFailed { get; } = new OnPurchaseFailedEvent();

        void Awake()
        {
            GetComponent<Button>()?.onClick.AddListener(Purchase);
        }

        void Purchase()
        {
            Debug.Log("store: purchase " + productId + " asked; unpaid");
            Engine.NextFrame(() =>
            {
                if (this != null) onPurchaseFailed.Invoke(new Product(new ProductDefinition(productId)), PurchaseFailureReason.PaymentDeclined);
            });
        }
    }
}
