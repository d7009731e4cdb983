using UnityEngine;

/// <summary>
/// Keeps the built-in level config that the game falls back to.
/// </summary>
public class SplashScript : MonoBehaviour
{
    public static SplashScript instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public string BackUp()
    {
        return Resources.Load<TextAsset>("Configs/user_level").text;
    }
}
