using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Built-in game values. Remote config values and the downloaded configs replace them at run time.
/// </summary>
public static class ConfigScript
{
    public static float SKIP_BUTTON_TIME = 1.5f;

    public static int FIRST_INTERSTITIAL_DELAY = 30;
    public static int BWT_INTERSTITIAL_DELAY = 30;
    public static int MAXGAMES_INTERSTITIAL_DELAY = 2;
    public static int REWARD_INTERSTITIAL_DELAY = 30;

    public static string FONT_STYLE = "HELIOS";
    public static float FIRE_RATE = 0.15f;

    /// <summary>
    /// Level list JSON from the user level config; empty until a config is loaded.
    /// </summary>
    public static string LEVEL_CONFIG = string.Empty;

    /// <summary>
    /// Track names separated by spaces, from the song data config; empty until it is loaded.
    /// </summary>
    public static string MUSIC_SEQUENCE = string.Empty;

    public static List<string> GetStringListFromString(string value)
    {
        return value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }
}

public enum TargetSizeType
{
    One,
    Same,
    Two,
    Three
}
