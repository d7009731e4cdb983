// The example plays the engine's part: it registers the scenes, starts the splash, runs frames at
// a fixed step and feeds the player's input, one action a line on standard input:
//   wait S | hold S | key Escape | button NAME | pay PRODUCT | screen | quit
// The run is chosen through environment variables (README.md): GAME_DATA_DIR, GAME_CONFIG_LINK,
// GAME_REMOTE_CONFIG, GAME_VIDEO_FILL, GAME_VIDEO_CLOSE_EARLY, GAME_APP_VERSION.
using System;
using System.Globalization;
using System.IO;
using Cysano;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Application.persistentDataPath = Env("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-data"));
        Application.version = Env("GAME_APP_VERSION", Application.version);
        Firebase.RemoteConfig.FirebaseRemoteConfig.ValuesFile = Env("GAME_REMOTE_CONFIG", null);
        IronSource.VideoFill = Env("GAME_VIDEO_FILL", "1") != "0";
        IronSource.CloseVideoEarly = Env("GAME_VIDEO_CLOSE_EARLY", "0") == "1";
        string link = Env("GAME_CONFIG_LINK", new Uri(Path.Combine(AppContext.BaseDirectory, "ConfigServer", "game_version.json")).AbsoluteUri);

        FrameDriver.Output = line => Console.WriteLine("[" + Time.realtimeSinceStartup.ToString("F2", CultureInfo.InvariantCulture) + "] " + line);
        Scenes.Register(link);
        FrameDriver.LoadScene("Splash");

        string input;
        while (!FrameDriver.HasQuit && (input = Console.ReadLine()) != null)
        {
            Run(input.Trim());
        }
        FrameDriver.Quit();
    }

    static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : fallback;

    public static void Run(string line)
    {
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        string arg = parts.Length > 1 ? parts[1] : string.Empty;
        switch (parts[0])
        {
            case "wait":
                FrameDriver.Advance(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "hold":
                FrameDriver.SetMouse(true);
                FrameDriver.Advance(float.Parse(arg, CultureInfo.InvariantCulture));
                FrameDriver.SetMouse(false);
                FrameDriver.Step();
                break;
            case "key":
                FrameDriver.PressKey(Enum.Parse<KeyCode>(arg));
                FrameDriver.Step();
                break;
            case "button":
                Press(arg);
                FrameDriver.Step();
                break;
            case "pay":
                GUILayout.Type("Product: ", arg);
                GUILayout.Press("Call Pay");
                FrameDriver.Step();
                Console.WriteLine("Pay result: " + Facebook.Unity.Example.MenuBase.LastResponse);
                break;
            case "screen":
                Console.WriteLine(FrameDriver.ScreenPrint());
                break;
            case "quit":
                FrameDriver.Quit();
                break;
            default:
                Console.WriteLine("Unknown input: " + line);
                break;
        }
    }

    /// <summary>What the scene's button calls.</summary>
    static void Press(string name)
    {
        SplashScene splash = UnityEngine.Object.FindObjectOfType<SplashScene>();
        if (splash != null && name == "Retry") splash.Retry();
        else if (GUIManager.instance != null) GUIManager.instance.ButtonMethod(name);
        else Console.WriteLine("No button " + name + " on this screen");
    }
}
