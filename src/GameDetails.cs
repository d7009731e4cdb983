/*
 * Keeps the game's run state, settings and ad and session counters on one object that survives
 * scene loads, and stores the saved part in a binary file under the app's persistent data path. On
 * Awake the first instance claims the static instance, then Load reads the file into data. When
 * nothing loads, or the loaded data still flags a first start, DefaultData and SetData fill a
 * fresh GameData, which is saved and read back; otherwise GetData copies the loaded values into
 * the public fields. Callers change the public fields and call Save, which first copies them into
 * data through SetData. A restricting binder limits which types the file may name during loading.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using UnityEngine.SceneManagement;

public class GameDetails : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameDetails to wake; later copies destroy their own GameObject and leave
    /// this pointing at the first.
    /// </summary>
    public static GameDetails instance = null;
    /// <summary>
    /// Serializable copy of the saved fields; it stays null until Load reads a file or DefaultData
    /// creates one, and Save serializes nothing while it is null.
    /// </summary>
    private GameData data = null;

    //game variables
    public bool levelFailed;
    public bool gameStarted;
    public bool levelCompleted;
    public bool rewardAdsShown;
    public bool rewardAdsCompleted;

    [HideInInspector]
    public int currentScore;
    [HideInInspector]
    public int gamesPlayed;
    [HideInInspector]
    public int lastScore;
    [HideInInspector]
    public int currentStage;
    [HideInInspector]
    public int soundTrack;
    [HideInInspector]
    public int currenDiamondEarned;
    [HideInInspector]
    public int totalStagesCompleted;
    [HideInInspector]
    public int totalSkins;

    [HideInInspector]
    public float firstVideoAdsDelay;
    [HideInInspector]
    public float btwVideoAdsDelay;
    [HideInInspector]
    public float btwRewardAdsDelay;

    //game data variables
    public bool isGameStartedFirstTime;
    public bool canShowAds;
    public int bestScore;
    public int playerLevel;
    public int diamonds;

    //setting variables
    [HideInInspector]
    public bool isMusicOn;
    [HideInInspector]
    public bool isVibrationOn;

    //Game Analytics variables
    [HideInInspector]
    public float gameStartTime;
    [HideInInspector]
    public float gameEndTime;
    [HideInInspector]
    public float totalPlayingTime;
    [HideInInspector]
    public float totalVideoTime;
    [HideInInspector]
    public float totalGameTime;

    [HideInInspector]
    public int totalRewardAdsShown;
    [HideInInspector]
    public int totalRewardAdsFinished;
    [HideInInspector]
    public int totalClickOnRewardAds;
    [HideInInspector]
    public int totalFullAdsShown;
    [HideInInspector]
    public int totalFullAdsFinished;
    [HideInInspector]
    public int totalClickOnFullAds;
    [HideInInspector]
    public int bannerAdsShow;
    [HideInInspector]
    public int bannerAdsClicked;
    [HideInInspector]
    public int totalSessions;
    [HideInInspector]
    public int totalIAPRevenue;
    [HideInInspector]
    public int songEnd;
    [HideInInspector]
    public int songStart;


    private void Awake()
    {

        // Records the real seconds since startup at wake time.
        firstVideoAdsDelay = Time.realtimeSinceStartup;
        MakeSingleton();
        InitializeGameVariables();
        // Runs after InitializeGameVariables, so the loaded or default diamond count is the value
        // sent as the Firebase user property.
        Firebase.Analytics.FirebaseAnalytics.SetUserProperty("ccol", instance.diamonds.ToString());

        gameStartTime = Time.realtimeSinceStartup;
    }

    void MakeSingleton()
    {
        if (instance != null)
        {

            Destroy(gameObject);
        }
        else
        {
            instance = this;
            // DontDestroyOnLoad keeps the object and its fields alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }
    }

    void InitializeGameVariables()
    {
        // Load leaves data unchanged when the file is missing or unreadable, so at startup a
        // failed load leaves it null and the branch below treats the run as a first start.
        Load();

        if (data != null)
            isGameStartedFirstTime = data.getIsGameStartedFirstTime();
        else
            isGameStartedFirstTime = true;


        if (isGameStartedFirstTime)
        {
            // The flag is cleared before SetData so the file records it as false and the next
            // launch takes the GetData branch; the final Load reads back what was just written.
            isGameStartedFirstTime = false;
            DefaultData();
            SetData();
            Save();
            Load();

        }
        else
        {
            GetData();
        }
    }

    /// <summary>
    /// Resets settings, progress and ad counters, then replaces data with a new GameData whose
    /// contents are filled only once SetData runs.
    /// </summary>
    void DefaultData()
    {

        isMusicOn = true;
        isVibrationOn = true;
        canShowAds = true;
        bestScore = 0;
        diamonds = 0;
        playerLevel = 0;

        totalRewardAdsShown = 0;
        totalRewardAdsFinished = 0;
        totalClickOnRewardAds = 0;
        totalFullAdsShown = 0;
        totalFullAdsFinished = 0;
        totalClickOnFullAds = 0;
        bannerAdsShow = 0;
        bannerAdsClicked = 0;

        totalSessions = 0;
        songEnd = 0;
        songStart = 0;

        //Initilalize Game Data
        data = new GameData();

    }

    /// <summary>
    /// Copies the saved values from data into the public fields; it needs data to be non-null,
    /// which holds at startup because this branch is reached only after a successful load.
    /// </summary>
    void GetData()
    {

        isGameStartedFirstTime = data.getIsGameStartedFirstTime();
        isMusicOn = data.getMusicOn();
        isVibrationOn = data.getVibrationOn();
        canShowAds = data.getCanShowAds();

        bestScore = data.getBestScore();
        diamonds = data.getDiamonds();
        playerLevel = data.getPlayerLevel();
        totalSessions = data.getTotalSessions();
        totalIAPRevenue = data.getTotalIAPRevenue();
        songEnd = data.getSongEnd();
        songStart = data.getSongStart();

        totalRewardAdsShown = data.getTotalRewardAdsShown();
        totalRewardAdsFinished = data.getTotalRewardAdsFinished();
        totalClickOnRewardAds = data.getTotalClickOnRewardAds();
        totalFullAdsShown = data.getTotalFullAdsShown();
        totalFullAdsFinished = data.getTotalFullAdsFinished();
        totalClickOnFullAds = data.getTotalClickOnFullAds();
        bannerAdsShow = data.getBannerAdsShow();
        bannerAdsClicked = data.getBannerAdsClicked();
    }

    /// <summary>
    /// Reverse of GetData: pushes the public fields into data so Save serializes current values; a
    /// field must appear in both methods to survive a restart.
    /// </summary>
    void SetData()
    {
        data.setIsGameStartedFirstTime(isGameStartedFirstTime);
        //Game settings
        data.setMusicOn(isMusicOn);
        data.setVibrationOn(isVibrationOn);
        data.setCanShowAds(canShowAds);


        //Player Data
        data.setBestScore(bestScore);
        data.setDiamonds(diamonds);
        data.setPlayerLevel(playerLevel);

        data.setTotalSessions(totalSessions);
        data.setTotalIAPRevenue(totalIAPRevenue);
        data.setSongEnd(songEnd);
        data.setSongStart(songStart);

        data.setTotalRewardAdsShown(totalRewardAdsShown);
        data.setTotalRewardAdsFinished(totalRewardAdsFinished);
        data.setTotalClickOnRewardAds(totalClickOnRewardAds);
        data.setTotalFullAdsShown(totalFullAdsShown);
        data.setTotalFullAdsFinished(totalFullAdsFinished);
        data.setTotalClickOnFullAds(totalClickOnFullAds);
        data.setBannerAdsShow(bannerAdsShow);
        data.setBannerAdsClicked(bannerAdsClicked);

    }

  

    public void Save()
    {

        FileStream file = null;
        try
        {

            BinaryFormatter bf = new BinaryFormatter();
            // The data is written to a new file that replaces the save only once it is whole, so a
            // failed write keeps the last save.
            file = File.Create(Application.persistentDataPath + "/GameData.dat.tmp");
            // With no data, nothing is serialized and the existing save file is left untouched.
            if (data != null)
            {
                //Before Saving Data, we put all vriable data in our public data variable
                SetData();
                bf.Serialize(file, data);
                file.Close();
                // Closing first releases the handle so the move can replace GameData.dat; the true
                // argument overwrites the old save.
                File.Move(Application.persistentDataPath + "/GameData.dat.tmp", Application.persistentDataPath + "/GameData.dat", true);
            }

        }
        catch (Exception e)
        {

            Debug.LogError("GameDetails - save failed, the last save is kept: " + e.Message);
        }
        finally
        {
            // Closes the stream on paths where an exception skipped the close above; closing a
            // FileStream twice is harmless.
            if (file != null)
            {
                file.Close();
            }
        }
    }

    public void Load()
    {


        FileStream file = null;
        try
        {

            BinaryFormatter bf = new BinaryFormatter();
            // The binder makes deserialization throw for any type it does not allow, so such a
            // file fails to load.
            bf.Binder = new GameDataBinder();
            file = File.Open(Application.persistentDataPath + "/GameData.dat", FileMode.Open);

            // If opening, reading or the cast fails, the exception is swallowed and data keeps its
            // previous value.
            data = (GameData)bf.Deserialize(file);
        }
        catch (Exception)
        {

        }
        finally
        {
            if (file != null)
            {
                file.Close();
            }
        }
    }

    /// <summary>
    /// Runs the same sequence as a first start: defaults are written to disk and read back,
    /// discarding saved settings, progress and ad counters.
    /// </summary>
    public void ResetGameManager()
    {
        isGameStartedFirstTime = false;
        DefaultData();
        SetData();
        Save();
        Load();
        Debug.Log("GameManager Reset");

    }

    //Only lets the save file name the game data type and plain value types
    private sealed class GameDataBinder : SerializationBinder
    {
        /// <summary>
        /// Example: the root object resolves by full name to GameData; a field typed int[] arrives
        /// as System.Int32[] and passes IsAllowed through its element type, while any other type
        /// throws SerializationException, which Load catches.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(GameData).FullName)
                return typeof(GameData);

            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type != null && IsAllowed(type))
                return type;

            throw new SerializationException("Unexpected type in save file: " + typeName);
        }

        private static bool IsAllowed(Type type)
        {
            // Checks recurse through arrays and List<T>: List<List<int>> passes two List checks
            // and ends at int, while a dictionary or any other class returns false.
            if (type == typeof(GameData) || type.IsPrimitive || type == typeof(string))
                return true;
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsAllowed(type.GetGenericArguments()[0]);
            return false;
        }
    }

}
