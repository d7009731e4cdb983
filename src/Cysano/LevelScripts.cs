/*
 * Holds the serializable data that JsonUtility fills from a level config JSON, and a persistent
 * singleton that loads it. InitializeList picks the level JSON in this order: the remote config
 * value when non-empty (which also overwrites ConfigScript.LEVEL_CONFIG), then ConfigScript's
 * stored value, then SplashScript's backup. The music sequence follows the same order, with a
 * built-in track list as the last fallback. Awake keeps the first LevelScripts across scene loads
 * and destroys any later copy with its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class LevelList

{
    public List<LevelInfo> LevelInfo=new List<LevelInfo>();
}
[System.Serializable]
public class LevelInfo

{
    public string LevelName;
    public Gradient ColorGradient = new Gradient();
    public string ShapeType;
    public int AngleBtwShape;
    public string MusicName;
    public string TargetSizeType;
    public TargetSizeType targetSizeType;
    public Displacement Displacement;
    public string ObstacleColor;
    public Color m_obstacleColor;
    public List<ColorList> ColorLists;
    public List<StageData> StageData;
}
[System.Serializable]
public class StageData

{
    public string StageIndex;
    public int StageAngle;
    public int ShapeCount;
    public List<RotationElement> BigRotPattern;
    public List<RotationElement> SmallRotPattern;
    public List<ObstacleData> ObstacleData;
}
[System.Serializable]
public class RotationElement

{
    public float Speed;
    public float Duration;
}
[System.Serializable]
public class ObstacleData

{
    public string ObstacleType;
    public string ObstacleSize;
    public int StartAngle;
}

[System.Serializable]
public class Displacement

{
    public float Xpos;
    public float Ypos;
}

[System.Serializable]
public class ColorList

{
    public string HexaCode;
}

namespace Cysano
{
public class LevelScripts : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake, so every caller reaches the same surviving object.
    /// </summary>
    public static LevelScripts instance;
    public LevelList LevelList=new LevelList();
    public List<string> music_sequence = new List<string>();
    public void InitializeList()
    {
        if (FirebaseManager.Instance.GetStringValueRemoteConfig("LEVEL_CONFIG").Length > 0)
        {
            // The remote value replaces ConfigScript's copy, so later readers of
            // ConfigScript.LEVEL_CONFIG see the remote JSON too.
            ConfigScript.LEVEL_CONFIG = FirebaseManager.Instance.GetStringValueRemoteConfig("LEVEL_CONFIG");
        }
        // When the remote value is empty, this falls back to whatever ConfigScript already holds.
        if (ConfigScript.LEVEL_CONFIG.Length > 0)
        {
            LevelList = JsonUtility.FromJson<LevelList>(ConfigScript.LEVEL_CONFIG);
        }
        else
        {
            // Used only when both the remote and the ConfigScript level strings are empty.
            LevelList =  JsonUtility.FromJson<LevelList>(SplashScript.instance.BackUp());
        }
        if (FirebaseManager.Instance.GetStringValueRemoteConfig("MUSIC_SEQUENCE").Length > 0)
        {
            ConfigScript.MUSIC_SEQUENCE = FirebaseManager.Instance.GetStringValueRemoteConfig("MUSIC_SEQUENCE");
        }
        if (ConfigScript.MUSIC_SEQUENCE.Length > 0)
        {
            music_sequence = ConfigScript.GetStringListFromString(ConfigScript.MUSIC_SEQUENCE);
        }
        else
        {
            // Last fallback when neither remote config nor ConfigScript supplies a music sequence.
            string sequence = "Track1 Track2 Track3 Track4";
            music_sequence = ConfigScript.GetStringListFromString(sequence);
        }
    }
    private void Awake()
    {
        // A second LevelScripts, for example from reloading the scene that contains one, destroys
        // its whole GameObject.
        if (instance!=null)
        {
            Destroy(this.gameObject);
        }
        else if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
}
