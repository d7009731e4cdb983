/*
 * Runs the splash sequence that prepares config and services before the gameplay scene loads.
 * Start sets an Android resolution and the frame rate, then after a one-second wait the six config
 * loaders read their local caches. With isUseOnlineConfig set, a chain of download steps follows;
 * each step moves on only from its success callback, or at once when its loader reports no
 * download is needed. A failed download hides the transition and leaves status on that step so
 * Retry resumes there. The last step starts SDKs and player data, tunes audio latency, sets up IAP
 * and loads the gameplay scene, announcing progress percentages on the message bus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evvezo.Utils;
using Evvezo.Push;

public class SplashScene : MonoBehaviour
{
    
    /// <summary>
    /// Set on entry by each download step, so after a failure it names the step that Retry must run
    /// again.
    /// </summary>
    private SplashLoadingStatus status;

    /// <summary>
    /// Delegates
    /// </summary>
    private LoadConfigVersion loadConfigVersion = new LoadConfigVersion();
    private LoadConfigGameSetting loadGameSetting = new LoadConfigGameSetting();
    private LoadConfigSongData loadConfigSongData = new LoadConfigSongData();
    private LoadConfigLocalization loadConfigLocaliation = new LoadConfigLocalization();
    private LoadConfigLevel loadConfigUserLevel = new LoadConfigLevel();
    private LoadConfigIap loadConfigIap = new LoadConfigIap();
    private static Action<float> onLoadConfigLocaliaztion;
    private static Action<float> onLoadConfigIAP;
    private static Action<float> onLoadConfigLevel;
    private static Action<float> onLoadConfigRemote;
    private static Action<float> sceneLoadingProgress;
    private static Action<float> onDownloadGameConfig;
    private static Action<bool> onAccessGame;

    /// <summary>
    /// Paramaters
    /// </summary>
    [Header("Debug")]
    public string gameVersionAndroidLink = string.Empty;
    public string gameVersionIOSLink = string.Empty;
    public string contentToolLink = string.Empty;
    /// <summary>
    /// When false, the version check that clears caches is skipped and the chain of downloads is
    /// bypassed, going straight from local caches to InitialService.
    /// </summary>
    public bool isUseOnlineConfig = true;

    private void Start()
    {
        // The base height of 1136 is kept for screens within 0.02 of a 9:16 aspect. For example,
        // 1080x1920 gives 0.5625 on both sides, so 640x1136 is used.
        int width = 640, height = 1136;
        float spectrum = 9f / 16, screenSpectrum = Screen.width * 1.0f / Screen.height;
        if (Mathf.Abs(spectrum - screenSpectrum) > 0.02f)
        {
            // Other aspects derive the height from the fixed width of 640. For 1080x2160, 640 /
            // 0.5 = 1280; for 1536x2048, 640 / 0.75 truncates to 853; for 2:3, 640 / (2/3) = 960.
            height = (int)(width / screenSpectrum);
            // A result within 2 of a known height snaps to it, which absorbs rounding from the
            // float ratio; any other height is used as computed.
            if (Mathf.Abs(height - 1280) < 2)
            {
                height = 1280; //2:1
            }
            else if (Mathf.Abs(height - 853) < 2)
            {
                height = 853; //4:3
            }
            else if (Mathf.Abs(height - 960) < 2)
            {
                height = 960; //3:2
            }
        }
        // The computed resolution is applied only on Android, in fullscreen; other platforms keep
        // their native resolution.
        if (Application.platform == RuntimePlatform.Android)
        {
            Screen.SetResolution(width, height, true);
        }
        Application.targetFrameRate = 60;
        Initial();

        UserPropertiesTracker.Instance.AddSessionCount();

        NotificationManager.Instance.SetActiveLog(true);
        NotificationManager.Instance.CheckFirstTimeComeFrom();
        NotificationManager.Instance.ClearAllShowingNotification();
    }
    #region Step1: Initial start

    public void Initial()
    {
        StartCoroutine(RoutineInitial());
    }

    IEnumerator RoutineInitial()
    {
        // Cache loading begins only after this one-second delay, so the splash is on screen for at
        // least that long.
        yield return new WaitForSeconds(1);

        ShowLog("Load Config...");
        OnLoadCacheConfig();
    }

    public void Retry()
    {
        // Shows the transition again before the step is rerun; ShowRetryScreen hid it when the
        // step failed.
        GameGlobalServices.Instance.ShowHideTransition(0f, TransitionShowHideEffect.ShowImmediately);
        // Reruns only the step recorded in status. Each case calls the same method the chain uses,
        // so a successful retry carries on through the remaining steps.
        switch (status)
        {
            case SplashLoadingStatus.LoadConfigCache:
                {
                    OnLoadCacheConfig();
                    break;
                }
            case SplashLoadingStatus.GameVersion:
                {
                    OnDownloadFromInternet_Step1_GameVersion();
                    break;
                }
            case SplashLoadingStatus.GameSetting:
                {
                    OnDownloadFromInternet_Step2_GameSetting();
                    break;
                }
            case SplashLoadingStatus.SongData:
                {
                    OnDownloadFromInternet_Step3_SongData();
                    break;
                }
            case SplashLoadingStatus.UserLevel:
                {
                    OnDownloadFromInternet_Step4_UserLevel();
                    break;
                }
            case SplashLoadingStatus.Localization:
                {
                    OnDownloadFromInternet_Step5_Localization();
                    break;
                }
            case SplashLoadingStatus.IapData:
                {
                    OnDownloadFromInternet_Step7_IapData();
                    break;
                }
        }
    }
    #endregion

    #region Step2: Load Config Cache
    void OnLoadCacheConfig()
    {
        string currentVersion = Application.version;
        string versionCache = PlayerPrefs.GetString("Pref_Cache_Version", string.Empty);
        // On a first run the stored version is empty and so never matches, which means every cache
        // is cleared once before the first online load.
        if (isUseOnlineConfig && !currentVersion.Equals(versionCache))
        {
            Debug.LogError("Clear Cache Version:" + currentVersion + "," + versionCache);
            loadConfigVersion.ClearCacheFile();
            loadGameSetting.ClearCacheFile();
            loadConfigSongData.ClearCacheFile();
            loadConfigLocaliation.ClearCacheFile();
            loadConfigUserLevel.ClearCacheFile();
            loadConfigIap.ClearCacheFile();
            // Storing the new version after clearing keeps the caches from being wiped again until
            // the app version changes.
            PlayerPrefs.SetString("Pref_Cache_Version", currentVersion);
        }

        StartCoroutine(OnLoadCacheConfigRoutine());
    }

    private IEnumerator OnLoadCacheConfigRoutine()
    {
        ShowLog("OnLoadCacheConfigRoutine");
        AnalyticService.Instance.LogEvent("SplashLoading_Step0_CacheConfig", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        // All six loaders read from local storage first, which gives each download step's
        // CheckNeedDownload something to compare against.
        loadConfigVersion.LoadFromLocal(isUseOnlineConfig);
        loadGameSetting.LoadFromLocal(isUseOnlineConfig);
        loadConfigSongData.LoadFromLocal(isUseOnlineConfig);
        loadConfigLocaliation.LoadFromLocal(isUseOnlineConfig);
        loadConfigUserLevel.LoadFromLocal(isUseOnlineConfig);
        loadConfigIap.LoadFromLocal(isUseOnlineConfig);

        yield return new WaitForSeconds(0.1f);

        AnalyticService.Instance.LogEvent("SplashLoading_Step1_CacheConfig", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        // Either branch may finish synchronously when nothing needs downloading, so InitialService
        // and the scene load can be requested before the background song below starts.
        if (isUseOnlineConfig)
        {
            OnDownloadFromInternet_Step1_GameVersion();
        }
        else
        {
            InitialService();
        }


        AudioManager.Instance.PlayBackgroundSongFirstTime();
    }
    #endregion

    #region Step3: Load Online Config
    void OnDownloadFromInternet_Step1_GameVersion()
    {
        // This step always downloads: there is no CheckNeedDownload guard. The links that every
        // later step downloads from are read from ConfigGameVersion.
        status = SplashLoadingStatus.GameVersion;
        // load config version
        string gameVersion = gameVersionAndroidLink;

        Debug.Log("Use Android Link");

        // On success the chain continues to the game-setting step; on any other result the retry
        // screen is shown and status stays GameVersion. The progress callback is empty.
        loadConfigVersion.LoadFromInternet(gameVersion, (res) =>
        {
            if (res == LoadingConfigStatus.Success)
            {
                OnDownloadFromInternet_Step2_GameSetting();
            }
            else
            {
                ShowRetryScreen();
            }

        }, (progress) =>
        {
        });
        // This is announced right after the download starts, not when it completes.
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 50));
    }

    private void OnDownloadFromInternet_Step2_GameSetting()
    {
        status = SplashLoadingStatus.GameSetting;
        // When no download is needed, the next step runs synchronously before this method reaches
        // its own announcement. The higher percentage from later steps is then sent before this
        // step's 65.
        if (loadGameSetting.CheckNeedDownload())
        {
            // The URL comes from the version config, so this step must run only after the version
            // step has succeeded.
            string urlDownload = ConfigManager.Instance.ConfigGameVersion.link_game_config;
            loadGameSetting.LoadFromInternet(urlDownload, (result) =>
            {
                if (result == LoadingConfigStatus.Success)
                {
                    OnDownloadFromInternet_Step3_SongData();
                }
                else
                {
                    ShowRetryScreen();
                }

            }, (progress) =>
            {
            });
        }
        else
        {
            OnDownloadFromInternet_Step3_SongData();
        }
        AnalyticService.Instance.LogEvent("SplashLoading_Step3_GameSetting", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 65));
    }

    private void OnDownloadFromInternet_Step3_SongData()
    {
        status = SplashLoadingStatus.SongData;
        if (loadConfigSongData.CheckNeedDownload())
        {
            string urlDownload = ConfigManager.Instance.ConfigGameVersion.link_song_data;
            loadConfigSongData.LoadFromInternet(urlDownload, (result) =>
            {
                if (result == LoadingConfigStatus.Success)
                {
                    OnDownloadFromInternet_Step4_UserLevel();
                }
                else
                {
                    ShowRetryScreen();
                }

            }, (progress) =>
            {
            });
        }
        else
        {
            OnDownloadFromInternet_Step4_UserLevel();
        }
        AnalyticService.Instance.LogEvent("SplashLoading_Step4_SongData", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 70));
    }

    /// <summary>
    /// This follows the same pattern as the steps before it. Success leads to localization, and
    /// failure shows the retry screen with status left on UserLevel.
    /// </summary>
    private void OnDownloadFromInternet_Step4_UserLevel()
    {
        status = SplashLoadingStatus.UserLevel;
        if (loadConfigUserLevel.CheckNeedDownload())
        {
            string urlDownload = ConfigManager.Instance.ConfigGameVersion.link_user_level;
            loadConfigUserLevel.LoadFromInternet(urlDownload, (result) =>
             {
                 if (result == LoadingConfigStatus.Success)
                 {
                     OnDownloadFromInternet_Step5_Localization();
                 }
                 else
                 {
                     ShowRetryScreen();
                 }

             }, (progress) =>
             {
             });
        }
        else
        {
            OnDownloadFromInternet_Step5_Localization();
        }
        AnalyticService.Instance.LogEvent("SplashLoading_Step5_UserLevel", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 75));
    }

    private void OnDownloadFromInternet_Step5_Localization()
    {
        status = SplashLoadingStatus.Localization;
        if (loadConfigLocaliation.CheckNeedDownload())
        {
            string urlDownload = ConfigManager.Instance.ConfigGameVersion.link_game_localization;
            loadConfigLocaliation.LoadFromInternet(urlDownload, (result) =>
            {
                if (result == LoadingConfigStatus.Success)
                {
                    OnDownloadFromInternet_Step7_IapData();
                }
                else
                {
                    ShowRetryScreen();
                }

            }, (progress) =>
            {
            });
        }
        else
        {
            OnDownloadFromInternet_Step7_IapData();
        }
        AnalyticService.Instance.LogEvent("SplashLoading_Step5_Localization", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 80));
    }
    /// <summary>
    /// Final download step. Success, or no download being needed, leads to InitialService; failure
    /// leaves status on IapData for Retry.
    /// </summary>
    void OnDownloadFromInternet_Step7_IapData()
    {
        status = SplashLoadingStatus.IapData;
        if (loadConfigIap.CheckNeedDownload())
        {
            string urlDownload = ConfigManager.Instance.ConfigGameVersion.link_iap_data;
            loadConfigIap.LoadFromInternet(urlDownload, (result) =>
             {
                 if (result == LoadingConfigStatus.Success)
                 {
                     InitialService();
                 }
                 else
                 {
                     ShowRetryScreen();
                 }

             }, (progress) =>
             {
             });
        }
        else
        {
            InitialService();
        }

        AnalyticService.Instance.LogEvent("SplashLoading_Step7_IapData", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 90));
    }

    private void ShowRetryScreen()
    {
        // The transition is hidden immediately and nothing else happens, so the chain stays on the
        // failed step until Retry is called.
        GameGlobalServices.Instance.ShowHideTransition(0f, TransitionShowHideEffect.HideImmediately);
    }
    #endregion
    #region Step4: Initial Service
    public void InitialService()
    {
        FirebaseManager.instance.Init();
        ShowLog("Load Player Data Services...");
        // Player data must be initialized here because CheckBuyIapAuto reads it at the end of this
        // method.
        PlayerDataService.Instance.Init();
        AdHelper.Instance.Initialize();
        FacebookManager.instance.Init();
        AppsFlyerService.Instance.Init();
        ShowLog("Load Remain Config...");
        int mobileApi = MobileNativeService.Instance.GetAndroidSDKVersion();
        int bufferSize = MobileNativeService.Instance.GetBufferSize();
        // The latency looked up from the Android SDK version and buffer size is divided by 1000,
        // then clamped to the range 0 to 0.5. For example, 120 becomes 0.12, 800 becomes 0.5, and
        // a negative value becomes 0.
        var latencyTest = ConfigManager.Instance.ConfigLatency.GetLatency(mobileApi, bufferSize) / 1000f;
        if (latencyTest < 0)
        {
            latencyTest = 0;
        }
        else if (latencyTest > 0.5f)
        {
            latencyTest = 0.5f;
        }
        // The audio sync delay is this clamped value plus a fixed warm-up constant.
        GameConsts.TIME_DELAY_REALTIME_AUDIO_SYNC = latencyTest + GameConsts.TIME_LATENCY_WARNUP_AUDIO;
        Development.Log("Mobile API:" + mobileApi + ", BufferSize:" + bufferSize + ", Latency:" + latencyTest + "," + GameConsts.TIME_DELAY_REALTIME_AUDIO_SYNC);
        AnalyticService.Instance.LogEvent("SplashLoading_Step7_InitialService", null, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);

        GameGlobalServices.Instance.ProcessingLocalPush();

        // IAP is set up from ConfigIAPData, which was filled by the IAP config step or the local
        // cache. AccessGame then starts the scene load before CheckBuyIapAuto runs.
        InitIAPService();
        AccessGame();
        CheckBuyIapAuto();

        // Progress reaches 100 only after the scene load has been requested.
        MessageBus.Annouce(new Message(MessageBusType.ProgressLoading, 100));
    }

    public void AccessGame()
    {
        ShowLog("AccessGame From Splash Scene");
        // Hands off to the shared loader to open the gameplay scene. Nothing in this class runs
        // after the hand-off except the rest of InitialService.
        Cysano.Loading.instance.LoadGameScene(GameConsts.GAMEPLAY_SCENE);
    }

    public void ShowLog(string message)
    {
        Development.Log("Unity MagicPad:SplashController->" + message);
    }
    #endregion

    /// <summary>
    /// Init for IAP Service
    /// </summary>
    public void InitIAPService()
    {
        // The three product ID lists are passed as the IAP config holds them, and the completion
        // callback is empty.
        IAPService.Instance.Init(ConfigManager.Instance.ConfigIAPData.consumableProductIDs, ConfigManager.Instance.ConfigIAPData.nonConsumableProductIDs, ConfigManager.Instance.ConfigIAPData.subscriptionProductIDs,
            (onComplete) =>
            {
            }, ConfigManager.instance
        );
    }
    private void CheckBuyIapAuto()
    {
        // The countdown check runs only for players whose IAP data is marked as bought; otherwise
        // the method does nothing.
        if (PlayerDataService.Instance.GetPlayerData().iapData.IsBuyed)
        {
            IapCountDown.Instance.CheckTimeCoutDown();
            return;
        }
    }
}
