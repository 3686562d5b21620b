/*
 * Handles purchase results from Unity IAP. It shows a Wait overlay under waitParent during a
 * purchase, and on completion or failure removes it and passes the result to the caller's
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

using FlurrySDK;

public class IAPController : IAPListener
{
    public Transform waitParent;

    public Action<Product> PurchaseCompleteCallback;
    public Action<Product, PurchaseFailureReason> PurchaseFailedCallback;

    Wait waitPrefab;

    Wait wait;

    void Awake()
    {
        waitPrefab = Resources.Load<Wait>("Prefabs/Wait");
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    internal void ShowWait()
    {
        wait = GameObject.Instantiate<Wait>(waitPrefab, waitParent);
    }

    internal void HideWait()
    {
        // Clearing the reference makes a second call do nothing.
        if (wait != null)
        {
            UnityEngine.Object.Destroy(wait.gameObject);
            wait = null;
        }
    }


    internal void IAPPurchaseComplete(Product product)
    {
        Debug.Log("OnPurchaseComplete, product: " + product.definition.id);
        HideWait();

        string str = product.definition.id;
        Flurry.LogEvent("IAP " + str + " complete");

        // Records the purchase in PlayerPrefs with the product id as key and 1 as value, and saves
        // at once.
        PlayerPrefs.SetInt(str, 1);
        PlayerPrefs.Save();

        PurchaseCompleteCallback?.Invoke(product);
    }

    internal void IAPPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // The product or its definition may be null here, and the callback still receives the
        // product as given.
        if (product != null && product.definition != null)
        {
            Debug.Log("OnPurchaseFailed, product: " + product.definition.id + ", reason: " + reason);
        }
        else
        {
            Debug.Log("OnPurchaseFailed, product: unknown, reason: " + reason);
        }

        HideWait();

        PurchaseFailedCallback?.Invoke(product, reason);
    }
}
