/*
 * Tests the in-app purchase flow in a launched game: the remove-ads button, restore, subscription
 * renewal at start-up, the Facebook pay example menu and the purchase-failure callback. Each test
 * drives a button, menu or service, steps frames with FrameDriver, then checks log lines counted
 * by Logged and the state held in GameDetails and PlayerDataService. StoreStandIn.Grant marks
 * which product ids the store answers as paid; the first test shows an ungranted id leaving ads
 * on.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : GameTest
{
    [Fact]
    public void RemoveAdsIsAskedOfTheStoreWhichAnswersUnpaid()
    {
        Launch();
        Button("RemoveAds");
        // One frame lets the store's answer arrive before the flag and button are checked.
        FrameDriver.Step();
        Assert.Equal(1, Logged("[Store] purchase asked: game.noads"));
        Assert.True(GameDetails.instance.canShowAds);
        Assert.True(Active("NoAdsBtn"));
        Button("Restored");
        FrameDriver.Step();
        Assert.Equal(1, Logged("[Store] restore asked"));
        Assert.True(GameDetails.instance.canShowAds);
    }

    [Fact]
    public void ABoughtRemoveAdsTurnsAdsOffAndIsFoundOwnedOnTheNextStart()
    {
        Launch();
        // Granting before the press makes the store report this purchase as paid.
        StoreStandIn.Grant("game.noads");
        Button("RemoveAds");
        FrameDriver.Step();
        Assert.False(GameDetails.instance.canShowAds);
        Assert.False(Active("NoAdsBtn"));
        Assert.Equal(2, Logged("event iap_click {name=removeAds, value=0}"));

        // Forcing the flag back on proves the next start rebuilds ownership itself; the purchase
        // count of 1 shows it did so without asking the store to buy again.
        GameDetails.instance.canShowAds = true;
        Button("Home");
        FrameDriver.Step();
        Assert.False(GameDetails.instance.canShowAds);
        Assert.False(Active("NoAdsBtn"));
        Assert.Equal(1, Logged("[Store] purchase asked"));
    }

    /// <summary>
    /// Seeds a subscription with its id and active days, and stores a begin time `ago` before now
    /// in the GameConsts.FMT format.
    /// </summary>
    static void Subscribe(string id, int days, TimeSpan ago)
    {
        PlayerDataService.Instance.SetInfoBuyIap(id, days);
        PlayerPrefs.SetString("Pref_Iap_Begin", (DateTime.Now - ago).ToString(Evvezo.Utils.GameConsts.FMT));
    }

    [Fact]
    public void AnEndedSubscriptionIsRenewedOnlyWhenTheStorePays()
    {
        // A one-day plan begun one day minus 5 s ago still has 5 s left at launch, so nothing is
        // asked; after Advance(5f) it has ended and one renewal is asked.
        Subscribe("game.vip.month", 1, TimeSpan.FromDays(1) - TimeSpan.FromSeconds(5));
        Launch();
        Assert.Equal(0, Logged("[Store] purchase asked"));
        FrameDriver.Advance(5f);
        Assert.Equal(1, Logged("[Store] purchase asked: game.vip.month"));
        // The unpaid renewal leaves the old begin time, still over 23 hours back.
        Assert.True(PlayerDataService.Instance.GetPlayerData().iapData.TimeBegin < DateTime.Now.AddHours(-23));

        Relaunch();
        // A 365-day plan begun 366 days ago has ended; with the store paying, launch resets the
        // begin time to now and keeps days and id.
        Subscribe("game.vip.year", 365, TimeSpan.FromDays(366));
        StoreStandIn.Grant("game.vip.year");
        Launch();
        var iap = PlayerDataService.Instance.GetPlayerData().iapData;
        Assert.True(iap.TimeBegin > DateTime.Now.AddMinutes(-1));
        Assert.Equal((365, "game.vip.year"), (iap.TimeDayActive, iap.IdIap));
        Assert.Equal((1, 1), (Logged("[Firebase] event VIP_Renew_Year"), Logged("[AppsFlyer] event VIP_Renew_Year")));
    }

    [Fact]
    public void FacebookPayAsksForOneItemAndShowsTheUnpaidResult()
    {
        Launch();
        // Fills the menu's product field and presses pay; an empty product must give a response
        // starting with "Failed".
        GUILayout.Type("Product: ", "coins");
        GUILayout.Press("Call Pay");
        FrameDriver.Step();
        Assert.Equal(1, Logged("[Facebook] Pay coins action=purchaseitem quantity=1"));
        Assert.StartsWith("Not paid", Facebook.Unity.Example.MenuBase.LastResponse);
        GUILayout.Type("Product: ", "");
        GUILayout.Press("Call Pay");
        FrameDriver.Step();
        Assert.StartsWith("Failed", Facebook.Unity.Example.MenuBase.LastResponse);
    }

    /// <summary>
    /// Only a duplicate transaction on game.noads counts as bought; the same reason for the
    /// subscription, or a cancel, does not.
    /// </summary>
    [Theory]
    [InlineData("game.noads", "DuplicateTransaction", true)]
    [InlineData("game.vip.month", "DuplicateTransaction", false)]
    [InlineData("game.noads", "UserCancelled", false)]
    public void AFailedPurchaseCountsAsBoughtOnlyForADuplicateNonConsumable(string id, string reason, bool bought)
    {
        Launch();
        // Starts as null so a callback that never runs fails the comparison with either bool.
        bool? result = null;
        IAPService.Instance.BuyItemWithProductID(IAP_ITEM.REMOVE_ADS, r => result = r);
        // Replays a failed store answer directly; the requested item is always REMOVE_ADS while
        // the reported id varies per case.
        IAPUnity.Instance.onFinishPurchase(false, id, reason);
        Assert.Equal(bought, result);
    }
}
