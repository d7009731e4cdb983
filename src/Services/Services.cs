using System;
using System.Collections;
using System.Text.RegularExpressions;
using Evvezo.Utils;
using Facebook.Unity;
using Unity.Notifications.Android;
using UnityEngine;

public enum TransitionShowHideEffect
{
    ShowImmediately,
    HideImmediately
}

/// <summary>
/// Services shared by the scenes: the transition screen over the splash and the local pushes.
/// </summary>
public class GameGlobalServices : SingletonMono<GameGlobalServices>
{
    private const string PUSH_CHANNEL = "game_channel";

    [SerializeField]
    private GameObject transition;

    public void ShowHideTransition(float delay, TransitionShowHideEffect effect)
    {
        StartCoroutine(ShowHideTransitionRoutine(delay, effect));
    }

    private IEnumerator ShowHideTransitionRoutine(float delay, TransitionShowHideEffect effect)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // The transition belongs to the splash scene, so it is gone once the game scene is loaded.
        if (transition != null)
        {
            transition.SetActive(effect == TransitionShowHideEffect.ShowImmediately);
        }
    }

    /// <summary>
    /// Replaces the scheduled pushes with one reminder a day from now.
    /// </summary>
    public void ProcessingLocalPush()
    {
        AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel { Id = PUSH_CHANNEL, Name = "Game", Description = "Reminders", Importance = Importance.Default });
        AndroidNotificationCenter.CancelAllScheduledNotifications();
        AndroidNotificationCenter.SendNotification(new AndroidNotification { Title = "Time to play", Text = "Your next level is waiting.", FireTime = DateTime.Now.AddDays(1) }, PUSH_CHANNEL);
    }
}

/// <summary>
/// Plays the background song once per launch.
/// </summary>
public class AudioManager : SingletonMono<AudioManager>
{
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private AudioClip backgroundSong;

    private bool playedFirstTime;

    public void PlayBackgroundSongFirstTime()
    {
        if (playedFirstTime)
        {
            return;
        }
        playedFirstTime = true;
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = backgroundSong;
        source.loop = true;
        source.Play();
    }

    /// <summary>
    /// The song belongs to the splash; it stops when the splash opens the game scene.
    /// </summary>
    public void StopBackgroundSong()
    {
        if (source != null)
        {
            source.Stop();
        }
    }
}

/// <summary>
/// Device facts that the audio latency table is keyed on.
/// </summary>
public class MobileNativeService : Singleton<MobileNativeService>
{
    public int GetAndroidSDKVersion()
    {
        Match api = Regex.Match(SystemInfo.operatingSystem, @"API-(\d+)");
        return api.Success ? int.Parse(api.Groups[1].Value) : 0;
    }

    public int GetBufferSize()
    {
        int bufferLength, numBuffers;
        AudioSettings.GetDSPBufferSize(out bufferLength, out numBuffers);
        return bufferLength;
    }
}

public class FacebookManager : SingletonMono<FacebookManager>
{
    public void Init()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            return;
        }
        FB.Init(FB.ActivateApp);
    }
}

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
        iap.IsBuyed = PlayerPrefs.GetInt(PREF_IAP_BUYED, 0) == 1;
        iap.TimeDayActive = PlayerPrefs.GetInt(PREF_IAP_DAYS, 0);
        iap.IdIap = PlayerPrefs.GetString(PREF_IAP_ID, string.Empty);
        DateTime begin;
        if (DateTime.TryParseExact(PlayerPrefs.GetString(PREF_IAP_BEGIN, string.Empty), GameConsts.FMT, null, System.Globalization.DateTimeStyles.RoundtripKind, out begin))
        {
            iap.TimeBegin = begin;
        }
    }

    public PlayerData GetPlayerData()
    {
        if (playerData == null)
        {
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
        iap.TimeDayActive = days;
        iap.TimeBegin = DateTime.Now;
        PlayerPrefs.SetInt(PREF_IAP_BUYED, 1);
        PlayerPrefs.SetInt(PREF_IAP_DAYS, days);
        PlayerPrefs.SetString(PREF_IAP_ID, idIap);
        PlayerPrefs.SetString(PREF_IAP_BEGIN, iap.TimeBegin.ToString(GameConsts.FMT));
    }
}
