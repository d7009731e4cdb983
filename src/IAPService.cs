/*
 * Wraps IAPUnity behind a singleton. Init hands product ID lists to IAPUnity and subscribes to its
 * init, purchase and restore events, and the handlers pass results on to callbacks kept in fields.
 * Callers buy by IAP_ITEM, and GetProductIdByType maps each item to a product ID held in static
 * fields that can be filled from ConfigManager. Only one purchase callback is kept at a time, so
 * the latest BuyItemWithProductID call that supplies one receives the next purchase result. Price
 * lookups fall back to a caller-given string until init has succeeded.
 */
using System;
using System.Collections.Generic;
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.Purchasing;

[RequireComponent(typeof(IAPUnity))]
public class IAPService : Singleton<IAPService>
{
    public delegate void OnPurchaseSuccess(string id);

    public static string SUBCRIPTION_WEEK = string.Empty;
    public static string SUBCRIPTION_MONTH = string.Empty;
    public static string SUBCRIPTION_YEAR = string.Empty;
    public static string REMOVE_ADS_PRODUCT_ID = string.Empty;

    public static string SUBCRIPTION_THREE_MONTHS = string.Empty;

    /// <summary>
    /// Set only by OnFinishInit, and only true when IAPUnity reports a successful init.
    /// </summary>
    private bool isInit = false;

    public static OnPurchaseSuccess EventPurchaseSuccess;
    private Action<bool> onFinishBuyProccess;
    private Action<bool> onInitProccess;
    private string productIdTemp;

    public void InitIAPService()
    {
        // No configManager argument is passed here, so Init leaves the static product IDs
        // unchanged. The callback only logs whether init succeeded.
        Evvezo.Utils.Singleton<IAPService>.Instance.Init(Evvezo.Utils.Singleton<ConfigManager>.Instance.ConfigGameSetting.CONSUMABLE_IAP, null, Evvezo.Utils.Singleton<ConfigManager>.Instance.ConfigGameSetting.SUBCRIPTION_IAP, onComplete =>
        {
            if (onComplete)
            {
                SingletonMono<AnalyticService>.Instance.LogEvent("Init_IAP", new Dictionary<string, object> { { "Value", "Successed" } }, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
            }
            else
            {
                SingletonMono<AnalyticService>.Instance.LogEvent("Init_IAP", new Dictionary<string, object> { { "Value", "Failed" } }, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
            }
        });
    }

    public void Init(List<string> listProductIDConsumable = null, List<string> listProductIDNonConsumable = null, List<string> listSubscriptionId = null, Action<bool> onComplete = null, ConfigManager configManager = null)
    {
        // The guard blocks repeat calls only after a successful init. A call made while init is
        // pending, or after it failed, runs again and adds the event handlers again.
        if (isInit) return;
        // The argument acts only as a switch: the values are read from ConfigManager.instance, not
        // from configManager.
        if (configManager != null)
        {
            SUBCRIPTION_WEEK = ConfigManager.instance.ConfigGameSetting.SUBCRIPTION_WEEK;
            SUBCRIPTION_MONTH = ConfigManager.instance.ConfigGameSetting.SUBCRIPTION_MONTH;
            SUBCRIPTION_YEAR = ConfigManager.instance.ConfigGameSetting.SUBCRIPTION_YEAR;
            SUBCRIPTION_THREE_MONTHS = ConfigManager.instance.ConfigGameSetting.SUBCRIPTION_THREE_MONTHS;

            REMOVE_ADS_PRODUCT_ID = ConfigManager.instance.ConfigGameSetting.REMOVE_ADS_PRODUCT_ID;
        }

        IAPUnity.Instance.Init(listProductIDConsumable, listProductIDNonConsumable, listSubscriptionId);
        onInitProccess = onComplete;
        IAPUnity.Instance.onFinishInit += OnFinishInit;
        IAPUnity.Instance.onFinishPurchase += OnFinishPurchase;
        IAPUnity.Instance.onFinishAppleRestore += OnFinishAppleRestore;
    }

    /// <summary>
    /// The purchase starts before the callback is stored. A null onComplete leaves any earlier
    /// callback in place, and that callback will then receive this purchase's result.
    /// </summary>
    public void BuyItemWithProductID(IAP_ITEM item, Action<bool> onComplete = null)
    {
        IAPUnity.Instance.BuyProductID(GetProductIdByType(item));
        if (onComplete != null)
        {
            onFinishBuyProccess = onComplete;
        }
    }

    public string GetLocalPriceString(string productId, string defaultPrice)
    {
        // Until init succeeds, IAPUnity is not asked, and the caller's default price is returned
        // instead.
        if (!isInit)
        {
            return defaultPrice;
        }
        return IAPUnity.Instance.GetProductLocalPriceString(productId);
    }

    public void RestorePurchased()
    {
        IAPUnity.Instance.RestorePurchases();
    }

    public bool IsPurachaseWithProductID(string productID, Action<bool> isPurchased = null)
    {
        var purchaseStatus = IAPUnity.Instance.IsPurchased(productID, isPurchased);
        return purchaseStatus;
    }

    private void OnFinishInit(bool isComplete)
    {
        isInit = isComplete;
        if (onInitProccess != null)
        {
            onInitProccess(isComplete);
        }
    }

    private void OnFinishAppleRestore(bool result, string data)
    {
    }

    /// <summary>
    /// PurchaseSucceededProcess runs for both outcomes, so a failed purchase first passes false to
    /// the stored callback. PurchaseFailureProccess may then call the same callback a second time.
    /// </summary>
    private void OnFinishPurchase(bool result, string productID, string errorMessage)
    {
        PurchaseSucceededProcess(result, productID);
        if (result)
        {
            if (EventPurchaseSuccess != null)
            {
                EventPurchaseSuccess(productID);
            }
        }
        else
        {
            PurchaseFailureProccess(productID, errorMessage);
        }
    }

    private void PurchaseSucceededProcess(bool result, string productID)
    {
        if (onFinishBuyProccess != null)
        {
            onFinishBuyProccess(result);
        }
    }

    private void PurchaseFailureProccess(string productID, string errorMessage)
    {
        Debug.LogError("[IAPService : ] " + errorMessage);
        // The reason is matched by comparing errorMessage with the enum name text. For a duplicate
        // transaction on a non-consumable ID, the callback gets true, since the item is already
        // owned. A consumable or other ID gets false.
        if (errorMessage == PurchaseFailureReason.DuplicateTransaction.ToString())
        {
            if (IAPUnity.Instance.listProductIDNonConsumable.Contains(productID))
            {
                if (onFinishBuyProccess != null)
                {
                    onFinishBuyProccess(true);
                    return;
                }
            }
            else
            {
                if (onFinishBuyProccess != null)
                {
                    onFinishBuyProccess(false);
                    return;
                }
            }
        }
        else
        {
            if (onFinishBuyProccess != null)
            {
                onFinishBuyProccess(false);
                return;
            }
        }
    }

    /// <summary>
    /// Stores the result in the productIdTemp field. An item with no case returns whatever ID the
    /// previous call stored, or null before any match.
    /// </summary>
    public string GetProductIdByType(IAP_ITEM item)
    {
        switch (item)
        {
            case IAP_ITEM.ONE_MONTH:
                productIdTemp = SUBCRIPTION_MONTH;
                break;
            case IAP_ITEM.ONE_YEAR:
                productIdTemp = SUBCRIPTION_YEAR;
                break;
            case IAP_ITEM.THREE_MONTHS:
                productIdTemp = SUBCRIPTION_THREE_MONTHS;
                break;
            case IAP_ITEM.REMOVE_ADS:
                productIdTemp = IAPService.REMOVE_ADS_PRODUCT_ID;
                break;
        }
        return productIdTemp;
    }

    public float GetUSDPrice(string productID)
    {
        float returnPrice = 0;
        if (string.CompareOrdinal(productID, REMOVE_ADS_PRODUCT_ID) == 0)
        {
            returnPrice = 0;
        }

        return returnPrice;
    }
}
