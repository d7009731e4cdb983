/*
 * Tracks a timed purchase period stored in the player's iapData, which starts at TimeBegin and
 * lasts TimeDayActive days, and buys again when that period ends. CheckTimeCoutDown first renews
 * at once if the period is judged over. It then starts a DOTween countdown over the remaining
 * seconds, and the countdown's completion also calls AutoBuyIap. AutoBuyIap matches the stored
 * IdIap to a subscription ID from IAPService and buys that item. On success it records a new
 * period and logs an analytics event.
 */
using System;
using System.Collections.Generic;
using Evvezo.Utils;
using DG.Tweening;
using UnityEngine;

public class IapCountDown : SingletonMono<IapCountDown>
{
    Tween coutingTween;

    private const string RENEW_VIP_MONTH_COUNT = "renew_vip_month_count";
    private const string RENEW_VIP_THREE_MONTH_COUNT = "renew_vip_three_month_count";
    private const string RENEW_VIP_YEAR_COUNT = "renew_vip_year_count";

    /// <summary>
    /// A single map is reused by every analytics method. Each method clears it before Add, so the
    /// "RenewTime" key never throws as a duplicate.
    /// </summary>
    Dictionary<string, object> shareAnalyticsMap = new Dictionary<string, object>();

    public void CheckTimeCoutDown()
    {
        if (isCheckBuyIapMonth())
        {
            AutoBuyIap();
        }
        // Killing the old tween keeps only one countdown running when this method is called again.
        if (this.coutingTween != null)
        {
            this.coutingTween.Kill();
        }
        // Remaining time is the active length minus time elapsed. For example, with TimeDayActive
        // 30 and 29 days elapsed, 720h - 696h = 24h, so the tween runs 86400 seconds from 86400
        // down to 0.
        TimeSpan remainTimeData = TimeSpan.FromHours(PlayerDataService.instance.GetPlayerData().iapData.TimeDayActive * 24) - GetTimeFromLastSave();
        double remainTimeInSecond = remainTimeData.TotalSeconds;
        coutingTween = DOVirtual.Float((float)remainTimeInSecond, 0, (float)remainTimeInSecond, f =>
        {
            TimeSpan remainTime = TimeSpan.FromSeconds(f);
        }).SetEase(Ease.Linear).OnComplete(() =>
        {
            AutoBuyIap();
        }).Play();
    }

    void AutoBuyIap()
    {
        // Each branch compares the saved IdIap with the static IDs. SetInfoBuyIap and the
        // analytics event run only when the purchase callback reports success. If no ID matches,
        // nothing is bought.
        if (string.Compare(PlayerDataService.Instance.GetPlayerData().iapData.IdIap, IAPService.SUBCRIPTION_MONTH) == 0)
        {
            Evvezo.Utils.Singleton<IAPService>.Instance.BuyItemWithProductID(IAP_ITEM.ONE_MONTH, (result) =>
            {
                if (!result)
                {
                    return;
                }
                PlayerDataService.Instance.SetInfoBuyIap(IAPService.SUBCRIPTION_MONTH, ConfigManager.Instance.ConfigGameSetting.TIME_MONTH);
                Analytics_VIPRenewMonth();
            });


        }
        else if (string.Compare(PlayerDataService.Instance.GetPlayerData().iapData.IdIap, IAPService.SUBCRIPTION_YEAR) == 0)
        {
            Evvezo.Utils.Singleton<IAPService>.Instance.BuyItemWithProductID(IAP_ITEM.ONE_YEAR, (result) =>
            {
                if (!result)
                {
                    return;
                }
                PlayerDataService.Instance.SetInfoBuyIap(IAPService.SUBCRIPTION_YEAR, ConfigManager.Instance.ConfigGameSetting.TIME_YEAR);
                Analytics_VIPRenewYear();
            });
        }
        else if (string.Compare(PlayerDataService.Instance.GetPlayerData().iapData.IdIap, IAPService.SUBCRIPTION_THREE_MONTHS) == 0)
        {
            Evvezo.Utils.Singleton<IAPService>.Instance.BuyItemWithProductID(IAP_ITEM.THREE_MONTHS, (result) =>
            {
                if (!result)
                {
                    return;
                }
                PlayerDataService.Instance.SetInfoBuyIap(IAPService.SUBCRIPTION_THREE_MONTHS, ConfigManager.Instance.ConfigGameSetting.TIME_THREE_MONTH);
                Analytics_VIPThreeMonth();
            });
        }
        
    }

    private bool isCheckBuyIapMonth()
    {
        if (IsHaveBuyBallByVideo())
        {
            return true;
        }
        return false;
    }

    public TimeSpan GetTimeFromLastSave()
    {
        var timeEnd = DateTime.Now;
        var resultTime = timeEnd - PlayerDataService.Instance.GetPlayerData().iapData.TimeBegin;
        return resultTime;
    }

    public bool IsHaveBuyBallByVideo()
    {
        var resultTime = GetTimeFromLastSave();
        // Elapsed hours are divided by the period length in hours, and the ratio is compared with
        // TimeDayActive. For example, with TimeDayActive 1 and 36 hours elapsed, 36/24 = 1.5 >= 1
        // gives true.
        var totalDay = Math.Abs(resultTime.TotalHours / (PlayerDataService.Instance.GetPlayerData().iapData.TimeDayActive * 24));
        if (totalDay >= PlayerDataService.Instance.GetPlayerData().iapData.TimeDayActive)
        {
            return true;
        }
        return false;
    }

    private void Analytics_VIPRenewMonth()
    {
        // The event's RenewTime value is the count read from PlayerPrefs plus one, defaulting to 1
        // when the key is absent.
        int renewCount = PlayerPrefs.GetInt(RENEW_VIP_MONTH_COUNT, 0) + 1;
        shareAnalyticsMap.Clear();
        shareAnalyticsMap.Add("RenewTime", renewCount);
        AnalyticService.instance.LogEvent("VIP_Renew_Month", shareAnalyticsMap, ANALYTIC_MODULE.ALL);
    }

    private void Analytics_VIPRenewYear()
    {
        int renewCount = PlayerPrefs.GetInt(RENEW_VIP_YEAR_COUNT, 0) + 1;
        shareAnalyticsMap.Clear();
        shareAnalyticsMap.Add("RenewTime", renewCount);
        AnalyticService.instance.LogEvent("VIP_Renew_Year", shareAnalyticsMap, ANALYTIC_MODULE.ALL);
    }

    private void Analytics_VIPThreeMonth()
    {
        int renewCount = PlayerPrefs.GetInt(RENEW_VIP_THREE_MONTH_COUNT, 0) + 1;
        shareAnalyticsMap.Clear();
        shareAnalyticsMap.Add("RenewTime", renewCount);
        AnalyticService.instance.LogEvent("VIP_Renew_Three_Month", shareAnalyticsMap, ANALYTIC_MODULE.ALL);
    }

    private void Analytics_VIPCancel()
    {
        shareAnalyticsMap.Clear();
    }

}
