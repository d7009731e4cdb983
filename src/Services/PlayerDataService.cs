/*
 * Holds the player's subscription as an IapData in memory and mirrors each field into its own
 * PlayerPrefs key. GetPlayerData loads it through Init on first use, and SetInfoBuyIap updates
 * memory and prefs together. The begin time is written and read with GameConsts.FMT, so both sides
 * must keep the same format.
 */
using System;
using Evvezo.Utils;
using UnityEngine;

[Serializable]
public class IapData
{
    public bool IsBuyed;
    public int TimeDayActive;
    public DateTime TimeBegin;
    public string IdIap = string.Empty;
}

public class PlayerData
{
    public IapData iapData = new IapData();
}

/// <summary>
/// The player's subscription, kept in PlayerPrefs across launches.
/// </summary>
public class PlayerDataService : Singleton<PlayerDataService>
{
    private const string PREF_IAP_BUYED = "Pref_Iap_Buyed";
    private const string PREF_IAP_DAYS = "Pref_Iap_Days";
    private const string PREF_IAP_BEGIN = "Pref_Iap_Begin";
    private const string PREF_IAP_ID = "Pref_Iap_Id";

    private PlayerData playerData;

    public void Init()
    {
        playerData = new PlayerData();
        IapData iap = playerData.iapData;
        // The flag is stored as an int, with 1 for bought; any other stored value reads as not
        // bought.
        iap.IsBuyed = PlayerPrefs.GetInt(PREF_IAP_BUYED, 0) == 1;
        iap.TimeDayActive = PlayerPrefs.GetInt(PREF_IAP_DAYS, 0);
        iap.IdIap = PlayerPrefs.GetString(PREF_IAP_ID, string.Empty);
        DateTime begin;
        // A missing or unparsable begin string leaves TimeBegin at its default, DateTime.MinValue.
        if (DateTime.TryParseExact(PlayerPrefs.GetString(PREF_IAP_BEGIN, string.Empty), GameConsts.FMT, null, System.Globalization.DateTimeStyles.RoundtripKind, out begin))
        {
            iap.TimeBegin = begin;
        }
    }

    public PlayerData GetPlayerData()
    {
        if (playerData == null)
        {
            // The first request loads from PlayerPrefs; later ones return the same object, so
            // callers share and edit one instance.
            Init();
        }
        return playerData;
    }

    /// <summary>
    /// A bought subscription starts its period now.
    /// </summary>
    public void SetInfoBuyIap(string idIap, int days)
    {
        IapData iap = GetPlayerData().iapData;
        iap.IsBuyed = true;
        iap.IdIap = idIap;
        // The new day count replaces the old period rather than adding to it, and the period
        // restarts now.
        iap.TimeDayActive = days;
        iap.TimeBegin = DateTime.Now;
        PlayerPrefs.SetInt(PREF_IAP_BUYED, 1);
        PlayerPrefs.SetInt(PREF_IAP_DAYS, days);
        PlayerPrefs.SetString(PREF_IAP_ID, idIap);
        PlayerPrefs.SetString(PREF_IAP_BEGIN, iap.TimeBegin.ToString(GameConsts.FMT));
    }
}
