/*
 * Wraps Unity IAP as a singleton that survives scene loads and also acts as the store listener.
 * Init registers product ids by type and starts UnityPurchasing, which later calls OnInitialized
 * or OnInitializeFailed. Until the controller arrives, the last purchase request is held and
 * replayed after init, and price and receipt queries answer empty or false. Results reach callers
 * only through the public onFinish* delegates, which must be set before the calls whose results
 * they want.
 */
using System;
using System.Collections.Generic;
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.Purchasing;

public enum IAP_ITEM
{
    ONE_MONTH,
    ONE_YEAR,
    THREE_MONTHS,
    REMOVE_ADS
}

public delegate void MethodDelegate();

/// <summary>
/// The store: initialises the products, buys, restores and reports each result.
/// </summary>
public class IAPUnity : SingletonMono<IAPUnity>, IStoreListener
{
    public List<string> listProductIDNonConsumable = new List<string>();

    public Action<bool> onFinishInit;
    public Action<bool, string, string> onFinishPurchase;
    public Action<bool, string> onFinishAppleRestore;

    private IStoreController controller;
    private IExtensionProvider extensions;
    private string pendingProductId;

    public void Init(List<string> consumables, List<string> nonConsumables, List<string> subscriptions)
    {
        // A null list becomes an empty one, so the stored list is never null. The consumable and
        // subscription lists may stay null because AddProducts skips a null list.
        listProductIDNonConsumable = nonConsumables ?? new List<string>();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        AddProducts(builder, consumables, ProductType.Consumable);
        AddProducts(builder, listProductIDNonConsumable, ProductType.NonConsumable);
        AddProducts(builder, subscriptions, ProductType.Subscription);
        // Initialization runs asynchronously; the store answers through the IStoreListener methods
        // below on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private static void AddProducts(ConfigurationBuilder builder, List<string> ids, ProductType type)
    {
        if (ids == null)
        {
            return;
        }
        foreach (string id in ids)
        {
            builder.AddProduct(id, type);
        }
    }

    public void BuyProductID(string productId)
    {
        // A purchase asked for before the store has answered is made once it has.
        if (controller == null)
        {
            // Only one pending id is kept. A second request before init replaces the first, and
            // nothing is reported for the dropped one.
            pendingProductId = productId;
            return;
        }
        // An id not registered in Init gives null here and is reported as a ProductUnavailable
        // failure without opening the store.
        if (controller.products.WithID(productId) == null)
        {
            Debug.LogError("[IAPUnity] cannot buy " + productId);
            if (onFinishPurchase != null)
            {
                onFinishPurchase(false, productId, PurchaseFailureReason.ProductUnavailable.ToString());
            }
            return;
        }
        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        controller.InitiatePurchase(productId);
    }

    public string GetProductLocalPriceString(string productId)
    {
        // Before init, or for an unknown id, this gives an empty string.
        Product product = controller != null ? controller.products.WithID(productId) : null;
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    public void RestorePurchases()
    {
        // Before init there is no extension provider, so the call returns and onFinishAppleRestore
        // is never called.
        if (extensions == null)
        {
            return;
        }
        // The Apple extension's success flag and message are handed through to the callback
        // unchanged.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result, data) =>
        {
            if (onFinishAppleRestore != null)
            {
                onFinishAppleRestore(result, data);
            }
        });
    }

    /// <summary>
    /// Whether the store holds a receipt for the product; the answer also goes to the callback.
    /// </summary>
    public bool IsPurchased(string productId, Action<bool> isPurchased = null)
    {
        Product product = controller != null ? controller.products.WithID(productId) : null;
        // Before init every product counts as not bought, and the callback, if given, runs
        // synchronously with the same value.
        bool purchased = product != null && product.hasReceipt;
        if (isPurchased != null)
        {
            isPurchased(purchased);
        }
        return purchased;
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider storeExtensions)
    {
        controller = storeController;
        extensions = storeExtensions;
        if (onFinishInit != null)
        {
            onFinishInit(true);
        }
        // The held purchase is replayed after onFinishInit has run. The controller is set by now,
        // so BuyProductID buys or reports failure instead of holding the id again, and the id is
        // then cleared.
        if (pendingProductId != null)
        {
            BuyProductID(pendingProductId);
            pendingProductId = null;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("[IAPUnity] init failed: " + error);
        // The controller stays null, so later purchase requests keep being held as pending and
        // queries answer not bought.
        if (onFinishInit != null)
        {
            onFinishInit(false);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        if (onFinishPurchase != null)
        {
            // Every processed purchase is reported as a success with an empty reason. Returning
            // Complete tells the store the purchase is finished, so it is not delivered again on a
            // later launch.
            onFinishPurchase(true, purchaseEvent.purchasedProduct.definition.id, string.Empty);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (onFinishPurchase != null)
        {
            // The failure reason reaches the caller as its enum name.
            onFinishPurchase(false, product.definition.id, failureReason.ToString());
        }
    }
}
