using System;
using System.Collections.Generic;
using UnityEngine;
using Evvezo.Utils;

/// <summary>
/// Holds the configs that the splash loads. Each LoadConfig class fills its own part.
/// </summary>
public class ConfigManager : Singleton<ConfigManager>
{
    public ConfigGameVersion ConfigGameVersion = new ConfigGameVersion();
    public ConfigGameSetting ConfigGameSetting = new ConfigGameSetting();
    public ConfigLocalization ConfigLocalization = new ConfigLocalization();
    public ConfigIAPData ConfigIAPData = new ConfigIAPData();

    private ConfigLatency configLatency;

    /// <summary>
    /// The latency table ships with the game only, so it is read from the built-in copy on first use.
    /// </summary>
    public ConfigLatency ConfigLatency
    {
        get
        {
            if (configLatency == null)
            {
                configLatency = JsonUtility.FromJson<ConfigLatency>(Resources.Load<TextAsset>("Configs/latency").text);
            }
            return configLatency;
        }
    }
}

[Serializable]
public class ConfigGameVersion
{
    public string link_game_config;
    public string link_song_data;
    public string link_user_level;
    public string link_game_localization;
    public string link_iap_data;
}

[Serializable]
public class ConfigGameSetting
{
    public string LINK_GAME;
    public string IRONSRC_ANDROID_KEY;
    public List<string> CONSUMABLE_IAP = new List<string>();
    public List<string> SUBCRIPTION_IAP = new List<string>();
    public string SUBCRIPTION_WEEK;
    public string SUBCRIPTION_MONTH;
    public string SUBCRIPTION_YEAR;
    public string SUBCRIPTION_THREE_MONTHS;
    public string REMOVE_ADS_PRODUCT_ID;
    public int TIME_MONTH;
    public int TIME_YEAR;
    public int TIME_THREE_MONTH;
}

[Serializable]
public class ConfigSongData
{
    public string MUSIC_SEQUENCE;
}

[Serializable]
public class LocalizationText
{
    public int id;
    public string text;
}

[Serializable]
public class ConfigLocalization
{
    public List<LocalizationText> texts = new List<LocalizationText>();

    public string GetTextByID(int id)
    {
        LocalizationText found = texts.Find(t => t.id == id);
        return found != null ? found.text : string.Empty;
    }
}

[Serializable]
public class LatencyEntry
{
    public int api;
    public int bufferSize;
    public int latency;
}

[Serializable]
public class ConfigLatency
{
    public int defaultLatency;
    public List<LatencyEntry> entries = new List<LatencyEntry>();

    /// <summary>
    /// Latency in milliseconds: the entry for this API level and buffer size, else the first entry
    /// for the buffer size, else the default.
    /// </summary>
    public int GetLatency(int api, int bufferSize)
    {
        LatencyEntry found = entries.Find(e => e.api == api && e.bufferSize == bufferSize) ?? entries.Find(e => e.bufferSize == bufferSize);
        return found != null ? found.latency : defaultLatency;
    }
}

[Serializable]
public class ConfigIAPData
{
    public List<string> consumableProductIDs = new List<string>();
    public List<string> nonConsumableProductIDs = new List<string>();
    public List<string> subscriptionProductIDs = new List<string>();
}
