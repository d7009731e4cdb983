/*
 * Tests start-up from the Splash scene, which downloads config JSON files from the Server folder
 * in a fixed order and then opens GameScene with values read from them. Other tests check that a
 * retry after a missing file resumes at the failed download, that cached configs are reused across
 * launches and cleared when the app version changes, and the order in which level config sources
 * are chosen. Relaunch restarts the game while PlayerPrefs persist, as the session count of 2
 * shows.
 */
using System.IO;
using System.Linq;
using Cysano;
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SplashTests : GameTest
{
    [Fact]
    public void StartUpDownloadsEachConfigInOrderAndOpensTheGame()
    {
        Launch();
        // Finds where each file's download line sits in the log, with the URL built as a file URI
        // under Server; -1 means that line is missing.
        var order = new[] { "game_version", "game_setting", "song_data", "user_level", "localization", "iap_data" }
            .Select(f => FrameDriver.Log.FindIndex(l => l == "Download " + f + " from " + new System.Uri(Path.Combine(Server, f + ".json")).AbsoluteUri)).ToList();
        Assert.DoesNotContain(-1, order);
        // Equal to its sorted copy only when indices ascend, so the downloads happened in the
        // listed order.
        Assert.Equal(order.OrderBy(i => i), order);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.True(Active("MenuPanel"));
        Assert.False(Named("AudioManager").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Level 1", TextOf("CurrentLevelText"));
        Assert.Equal(1, Logged("event SplashLoading_Step7_InitialService"));
        Assert.Equal(1, PlayerPrefs.GetInt("Pref_Session_Count"));
        // Compared to 4 decimal places.
        Assert.Equal(0.08f + GameConsts.TIME_LATENCY_WARNUP_AUDIO, GameConsts.TIME_DELAY_REALTIME_AUDIO_SYNC, 4);
        Assert.Equal("Track1 Track2 Track3 Track4", ConfigScript.MUSIC_SEQUENCE);
        Assert.Equal("$0.99", IAPUnity.Instance.GetProductLocalPriceString("game.noads"));
    }

    [Fact]
    public void RetryResumesAtTheStepThatFailed()
    {
        // Copies the server into a temporary folder and renames user_level.json away, so start-up
        // fails at that step and stays on Splash.
        string server = Directory.CreateTempSubdirectory("server").FullName;
        foreach (string f in Directory.GetFiles(Server)) File.Copy(f, Path.Combine(server, Path.GetFileName(f)));
        File.Move(Path.Combine(server, "user_level.json"), Path.Combine(server, "user_level.bak"));
        Relaunch(new System.Uri(Path.Combine(server, "game_version.json")).AbsoluteUri);
        Launch();
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Assert.True(Active("RetryPanel"));
        Assert.False(Active("TransitionPanel"));

        // The file is restored before Retry; the bar then shows 0.75 at once.
        File.Move(Path.Combine(server, "user_level.bak"), Path.Combine(server, "user_level.json"));
        Find<SplashScene>().Retry();
        Assert.Equal(0.75f, Named("LoadingBar").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        FrameDriver.Advance(1f);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // Earlier files are fetched once and user_level twice, so the retry did not repeat the
        // finished steps.
        Assert.Equal(1, Logged("Download game_version from"));
        Assert.Equal(2, Logged("Download user_level from"));
        Assert.Equal(1, Logged("Download iap_data from"));
        // Recursive delete removes the copied files too.
        Directory.Delete(server, true);
    }

    [Fact]
    public void CacheIsKeptAcrossLaunchesAndClearedForANewAppVersion()
    {
        Launch();
        Relaunch();
        Launch();
        // On the second launch only game_version is downloaded, yet the cached configs still fill
        // the music sequence and settings.
        Assert.Equal(1, Logged("Download game_version from"));
        Assert.Equal(0, Logged("Download game_setting from") + Logged("Download song_data from") + Logged("Download user_level from") + Logged("Download iap_data from"));
        Assert.NotEqual(string.Empty, ConfigScript.MUSIC_SEQUENCE);
        Assert.Equal("YOUR_IRONSOURCE_APP_KEY", ConfigManager.Instance.ConfigGameSetting.IRONSRC_ANDROID_KEY);
        Assert.Equal(2, PlayerPrefs.GetInt("Pref_Session_Count"));

        Relaunch();
        // A new version before launch clears the cache, logged with new then old version, and the
        // configs are downloaded again.
        Application.version = "2.0";
        Launch();
        Assert.Equal((1, 1), (Logged("Download game_setting from"), Logged("Download song_data from")));
        Assert.Equal(1, Logged("Clear Cache Version:2.0,1.0"));
    }

    [Fact]
    public void LevelConfigComesFromRemoteThenStoredThenBuiltIn()
    {
        Launch(new System.Collections.Generic.Dictionary<string, string> { ["LEVEL_CONFIG"] = Level(new[] { 3, 3, 3, 3 }) });
        LevelScripts levels = LevelScripts.instance;
        Assert.Equal("Test", levels.LevelList.LevelInfo[0].LevelName);

        // With no remote value, the stored LEVEL_CONFIG of three levels is used when the list is
        // rebuilt.
        Remote(new System.Collections.Generic.Dictionary<string, string>());
        ConfigScript.LEVEL_CONFIG = Level(new[] { 3, 3, 3, 3 }, levels: 3);
        levels.InitializeList();
        Assert.Equal(3, levels.LevelList.LevelInfo.Count);

        // An empty stored config falls back to the built-in list, whose first level is "Level 1".
        ConfigScript.LEVEL_CONFIG = string.Empty;
        levels.InitializeList();
        Assert.Equal("Level 1", levels.LevelList.LevelInfo[0].LevelName);
    }
}
