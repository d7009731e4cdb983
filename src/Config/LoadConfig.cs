using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public enum LoadingConfigStatus
{
    Success,
    Failed
}

public enum SplashLoadingStatus
{
    LoadConfigCache,
    GameVersion,
    GameSetting,
    SongData,
    UserLevel,
    Localization,
    IapData
}

/// <summary>
/// One config file: its cache under persistentDataPath, the built-in copy in Resources/Configs and
/// its download. The cache keeps the link it came from, so a new link in the version config makes
/// the cached copy stale.
/// </summary>
public abstract class LoadConfigBase
{
    protected abstract string FileName { get; }

    /// <summary>
    /// The link that the version config gives for this file now.
    /// </summary>
    protected abstract string Link { get; }

    protected abstract void Apply(string text, string url);

    private string CachePath
    {
        get { return Path.Combine(Application.persistentDataPath, "Configs", FileName + ".json"); }
    }

    private string LinkPath
    {
        get { return CachePath + ".link"; }
    }

    public void ClearCacheFile()
    {
        if (File.Exists(CachePath))
        {
            File.Delete(CachePath);
            File.Delete(LinkPath);
        }
    }

    public void LoadFromLocal(bool useOnline)
    {
        if (useOnline && File.Exists(CachePath))
        {
            Apply(File.ReadAllText(CachePath), File.Exists(LinkPath) ? File.ReadAllText(LinkPath) : null);
        }
        else
        {
            Apply(Resources.Load<TextAsset>("Configs/" + FileName).text, null);
        }
    }

    public bool CheckNeedDownload()
    {
        return !File.Exists(CachePath) || !File.Exists(LinkPath) || File.ReadAllText(LinkPath) != Link;
    }

    public void LoadFromInternet(string url, Action<LoadingConfigStatus> done, Action<float> progress)
    {
        Development.Log("Download " + FileName + " from " + url);
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.SendWebRequest().completed += operation =>
        {
            progress?.Invoke(request.downloadProgress);
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Download " + FileName + " failed: " + request.error);
                done(LoadingConfigStatus.Failed);
                return;
            }
            try
            {
                Apply(request.downloadHandler.text, url);
            }
            catch (Exception e)
            {
                Debug.LogError("Config " + FileName + " unreadable: " + e.Message);
                done(LoadingConfigStatus.Failed);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
            File.WriteAllText(CachePath, request.downloadHandler.text);
            File.WriteAllText(LinkPath, url);
            done(LoadingConfigStatus.Success);
        };
    }
}

public class LoadConfigVersion : LoadConfigBase
{
    protected override string FileName { get { return "game_version"; } }
    protected override string Link { get { return null; } }

    /// <summary>
    /// Links may be relative to the version file's own link.
    /// </summary>
    protected override void Apply(string text, string url)
    {
        ConfigGameVersion version = JsonUtility.FromJson<ConfigGameVersion>(text);
        version.link_game_config = Resolve(url, version.link_game_config);
        version.link_song_data = Resolve(url, version.link_song_data);
        version.link_user_level = Resolve(url, version.link_user_level);
        version.link_game_localization = Resolve(url, version.link_game_localization);
        version.link_iap_data = Resolve(url, version.link_iap_data);
        ConfigManager.Instance.ConfigGameVersion = version;
    }

    private static string Resolve(string baseUrl, string link)
    {
        return string.IsNullOrEmpty(baseUrl) || string.IsNullOrEmpty(link) ? link : new Uri(new Uri(baseUrl), link).AbsoluteUri;
    }
}

public class LoadConfigGameSetting : LoadConfigBase
{
    protected override string FileName { get { return "game_setting"; } }
    protected override string Link { get { return ConfigManager.Instance.ConfigGameVersion.link_game_config; } }

    protected override void Apply(string text, string url)
    {
        ConfigManager.Instance.ConfigGameSetting = JsonUtility.FromJson<ConfigGameSetting>(text);
    }
}

public class LoadConfigSongData : LoadConfigBase
{
    protected override string FileName { get { return "song_data"; } }
    protected override string Link { get { return ConfigManager.Instance.ConfigGameVersion.link_song_data; } }

    protected override void Apply(string text, string url)
    {
        ConfigScript.MUSIC_SEQUENCE = JsonUtility.FromJson<ConfigSongData>(text).MUSIC_SEQUENCE;
    }
}

public class LoadConfigLevel : LoadConfigBase
{
    protected override string FileName { get { return "user_level"; } }
    protected override string Link { get { return ConfigManager.Instance.ConfigGameVersion.link_user_level; } }

    /// <summary>
    /// The text is parsed once here so that a broken file fails its step instead of the game scene.
    /// </summary>
    protected override void Apply(string text, string url)
    {
        JsonUtility.FromJson<LevelList>(text);
        ConfigScript.LEVEL_CONFIG = text;
    }
}

public class LoadConfigLocalization : LoadConfigBase
{
    protected override string FileName { get { return "localization"; } }
    protected override string Link { get { return ConfigManager.Instance.ConfigGameVersion.link_game_localization; } }

    protected override void Apply(string text, string url)
    {
        ConfigManager.Instance.ConfigLocalization = JsonUtility.FromJson<ConfigLocalization>(text);
    }
}

public class LoadConfigIap : LoadConfigBase
{
    protected override string FileName { get { return "iap_data"; } }
    protected override string Link { get { return ConfigManager.Instance.ConfigGameVersion.link_iap_data; } }

    protected override void Apply(string text, string url)
    {
        ConfigManager.Instance.ConfigIAPData = JsonUtility.FromJson<ConfigIAPData>(text);
    }
}
