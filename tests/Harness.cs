// Helpers: a fresh launch of the app on the frame driver, as the example starts it, with its own
// data folder; levels made for a test; reading the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Cysano;
using Evvezo.Utils;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Relaunch keeps this folder, so PlayerPrefs and save files written before it are read again
    /// after it.
    /// </summary>
    protected readonly string data = Directory.CreateTempSubdirectory("game-test").FullName;
    protected static readonly string Server = Path.Combine(AppContext.BaseDirectory, "ConfigServer");

    protected GameTest() => Relaunch();

    /// <summary>Also fails a test whose scripts threw inside the frame loop.</summary>
    public void Dispose()
    {
        // The log is read before the reset, and the assertion comes after the folder is deleted,
        // so a failing test still cleans up.
        string error = FrameDriver.Log.Find(l => l != null && l.StartsWith("Exception in"));
        FrameDriver.Reset();
        Directory.Delete(data, true);
        Assert.Null(error);
    }

    /// <summary>Ends the app and starts it again with the same data folder.</summary>
    protected void Relaunch(string link = null)
    {
        FrameDriver.Reset();
        // Clears the static _instance field of Singleton<T> for these three types, so each is
        // built anew as on a fresh start.
        foreach (Type t in new[] { typeof(ConfigManager), typeof(IAPService), typeof(PlayerDataService) })
            typeof(Singleton<>).MakeGenericType(t).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        // Resets the static config to the defaults the tests rely on. A remote value that does not
        // parse above zero leaves 30, 30, 2 and 30 in place.
        ConfigScript.LEVEL_CONFIG = ConfigScript.MUSIC_SEQUENCE = string.Empty;
        ConfigScript.FIRE_RATE = 0.15f;
        ConfigScript.FIRST_INTERSTITIAL_DELAY = ConfigScript.BWT_INTERSTITIAL_DELAY = ConfigScript.REWARD_INTERSTITIAL_DELAY = 30;
        ConfigScript.MAXGAMES_INTERSTITIAL_DELAY = 2;
        IronSourceEvents.Clear();
        IronSource.VideoFill = IronSource.InterstitialFill = true;
        IronSource.CloseVideoEarly = IronSource.VideoShowFails = IronSource.ClickInterstitial = false;
        UnityEngine.Purchasing.StoreStandIn.Clear();
        Application.persistentDataPath = data;
        Application.version = "1.0";
        Scenes.Register(link ?? new Uri(Path.Combine(Server, "game_version.json")).AbsoluteUri);
    }

    /// <summary>Remote config values, as the console would serve them.</summary>
    protected void Remote(object values)
    {
        // The values go to a JSON file in the test's folder, and a fetch is started at once.
        string file = Path.Combine(data, "remote.json");
        File.WriteAllText(file, JsonSerializer.Serialize(values));
        Firebase.RemoteConfig.FirebaseRemoteConfig.ValuesFile = file;
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.FetchAndActivateAsync();
    }

    /// <summary>Starts at the splash and runs until the game scene is up.</summary>
    protected void Launch(object remote = null)
    {
        Remote(remote ?? new Dictionary<string, string>());
        FrameDriver.LoadScene("Splash");
        // Three seconds of frames carry the app from the splash into the game scene.
        FrameDriver.Advance(3f);
    }

    /// <summary>A level of stages whose obstacles stand still beside the path; from stage blockFrom on, the big one blocks it.</summary>
    protected static string Level(int[] counts, int blockFrom = 99, string sizes = "One", int levels = 1, int bigAngle = 90)
    {
        // Both rotation patterns have speed 0, so each obstacle keeps its start angle. The big one
        // sits at bigAngle, beside the path, or from stage index blockFrom on at 0, across it. For
        // counts {3, 3, 3, 3} the stages stand at 0, 30, 60 and 90 degrees, indexed "1" to "4".
        var still = new[] { new { Speed = 0, Duration = 5 } };
        var level = new
        {
            LevelName = "Test", ShapeType = "Cube", AngleBtwShape = 10, MusicName = "Track2", TargetSizeType = sizes,
            Displacement = new { Xpos = 0.1, Ypos = 0.1 }, ObstacleColor = "FF0000",
            ColorLists = new[] { new { HexaCode = "FF0000" }, new { HexaCode = "0000FF" } },
            StageData = counts.Select((c, i) => new
            {
                StageIndex = (i + 1).ToString(), StageAngle = i * 30, ShapeCount = c, BigRotPattern = still, SmallRotPattern = still,
                ObstacleData = new[] { new { ObstacleType = "Bar", ObstacleSize = "Big", StartAngle = i >= blockFrom ? 0 : bigAngle }, new { ObstacleType = "Bar", ObstacleSize = "Small", StartAngle = 270 } },
            }),
        };
        return JsonSerializer.Serialize(new { LevelInfo = Enumerable.Repeat(level, levels) });
    }

    /// <summary>
    /// The invariant culture writes 0.2 with a dot whatever the machine's culture.
    /// </summary>
    protected static void LaunchLevel(GameTest test, string level, float fireRate = 0.2f) =>
        test.Launch(new Dictionary<string, string> { ["LEVEL_CONFIG"] = level, ["FIRE_RATE"] = fireRate.ToString(System.Globalization.CultureInfo.InvariantCulture) });

    protected static void Hold(float seconds)
    {
        FrameDriver.SetMouse(true);
        FrameDriver.Advance(seconds);
        FrameDriver.SetMouse(false);
        // One more frame runs with the button up, so the release is seen.
        FrameDriver.Step();
    }

    protected static void Button(string name)
    {
        GUIManager.instance.ButtonMethod(name);
        FrameDriver.Step();
    }

    /// <summary>
    /// Counts the log lines that contain the text, skipping null entries.
    /// </summary>
    protected static int Logged(string text) => FrameDriver.Log.Count(l => l != null && l.Contains(text));
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    protected static GameObject Named(string name) => FindAll<Transform>().Select(t => t.gameObject).First(g => g.name == name);

    protected static List<T> FindAll<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().ToList();

    protected static GUIManager Gui => GUIManager.instance;
    protected static GameDetails Details => GameDetails.instance;
    protected static bool Active(string name) => FindAll<Transform>().Any(t => t.name == name);
    protected static string TextOf(string name) => FindAll<UnityEngine.UI.Text>().First(t => t.name == name).text;
}
