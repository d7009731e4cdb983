// Stand-in for the engine's UI, scene management, event system, immediate-mode GUI and web
// requests. The event system has no raycaster: a finger on the screen touches no UI. GUILayout
// answers what the host types and presses. A web request reads file:// links and local paths;
// there is no network, so any other link fails.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Font font;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) => FrameDriver.RequestLoad(sceneName);
        public static Scene GetActiveScene() => new Scene { name = FrameDriver.activeScene };
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        void OnEnable() => current = this;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine
{
    public static class GUILayout
    {
        static readonly Dictionary<string, string> typed = new Dictionary<string, string>();
        static readonly HashSet<string> pressed = new HashSet<string>();
        static string lastLabel = string.Empty;

        /// <summary>The host types into the field that follows a label.</summary>
        public static void Type(string label, string value) => typed[label] = value;
        /// <summary>The host presses a button; it answers true once.</summary>
        public static void Press(string label) => pressed.Add(label);

        public static void Label(string text) => lastLabel = text;
        public static string TextField(string text) => typed.Remove(lastLabel, out string value) ? value : text;
        public static bool Button(string text) => pressed.Remove(text);
        public static void Space(float pixels) { }
    }

    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;
        internal void Complete() => completed?.Invoke(this);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        public string url { get; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public float downloadProgress { get; private set; }

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url);

        /// <summary>Answers at the end of the frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            FrameDriver.frameTasks.Add(() =>
            {
                string path = url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                if (path == null || path.Contains("://"))
                {
                    result = Result.ConnectionError;
                    error = "No network in the stand-in: only file links are read";
                }
                else if (!File.Exists(path))
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 404 Not Found";
                }
                else
                {
                    downloadHandler.text = File.ReadAllText(path);
                    result = Result.Success;
                    downloadProgress = 1f;
                }
                Debug.Log("[Web] GET " + url + " -> " + (error ?? "200 OK"));
                op.Complete();
            });
            return op;
        }
    }
}
