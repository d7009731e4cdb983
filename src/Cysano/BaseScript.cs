/*
 * Builds and runs a level. Start reads the level chosen by GameDetails.playerLevel, spawns one
 * stage prefab per StageData entry chained end to end, and places the player at the current stage.
 * Each stage's MovePos points go into one flat list, and each StageCompleted call moves the
 * player's target index forward by one, with every even index meaning a new stage.
 * SetCurrentLevelInfo turns the level's text fields into an enum, an obstacle colour and an evenly
 * spaced gradient. Other scripts reach the object through the static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Cysano
{
    public class BaseScript : MonoBehaviour
    {
        /// <summary>
        /// Set by the first object to wake; later ones leave it unchanged.
        /// </summary>
        public static BaseScript instance;


        [SerializeField] GameObject stagePrefab;

        [SerializeField] GameObject chestPrefab;
        public GameObject ChestPrefab { get => chestPrefab; }

        [SerializeField] ShapeData[] shapeData;

        [SerializeField] LevelScripts levelScripts;
        /// <summary>
        /// MovePos points of all stages in spawn order; the code takes index 2*s as the start of
        /// stage s.
        /// </summary>
        List<GameObject> movePos;
        List<StageScript> stageList;
        List<int> levelCount;


        Vector3 targetPos;
        Vector3 stageSpawnPos;

        bool stageComplete;
        public bool StageComplete { get => stageComplete; set => stageComplete = value; }
        public LevelInfo CurrentLevelInfo { get => currentLevelInfo; }

        int stageSpawned;
        public int StageSpawned { get => stageSpawned; }

        LevelInfo currentLevelInfo;

        ShapeData currentLevelShape;
        int currentTarget;

        public LevelScripts mLevelScripts { get => levelScripts; }

        GradientColorKey[] colorKey;
        GradientAlphaKey[] alphakey;

        private void Awake()
        {
            if(instance == null)
            {
                instance = this;
            }
        }

        public void Start()
        {
            stageSpawned = 0;
            // LevelScripts must be initialized before SetCurrentLevelInfo reads LevelList.
            levelScripts = LevelScripts.instance;
            levelScripts.InitializeList();
            SetCurrentLevelInfo();
            movePos = new List<GameObject>();
            stageList = new List<StageScript>();
            stageSpawnPos = new Vector3(0, 0, 0);
            // x holds the stage count, and each new stage spawns at stageSpawnPos.
            for (int x = currentLevelInfo.StageData.Count, i = 0; i < x; i++)
            {
                GameObject stageObj = Instantiate(stagePrefab, stageSpawnPos, Quaternion.identity);
                StageScript stage = stageObj.GetComponent<StageScript>();
                stageList.Add(stage);
                for (int j = 0; j < stage.MovePos.Length; j++)
                {
                    movePos.Add(stage.MovePos[j]);
                }

                // From the second stage on, the stage is rotated around the previous stage's end
                // point by StageAngle about world up, so the path bends there while staying
                // joined; the angle is stored for the player's turn.
                if(i != 0)
                {
                    float angle = currentLevelInfo.StageData[i].StageAngle;
                    stageObj.transform.RotateAround(stageList[i - 1].MovePos[1].transform.position, Vector3.up, angle);
                    stage.Angle = angle;
                }

                // Read after the rotation, so the next stage starts half a unit below this stage's
                // turned end point.
                stageSpawnPos = stage.MovePos[1].transform.position - new Vector3(0, .5f, 0);
            }

            // For example, currentStage 1 gives target index 2, the first point of the second
            // stage; the player is placed there at height 0.5 and turned to that stage's angle.
            currentTarget = GameDetails.instance.currentStage * 2;
            targetPos = movePos[currentTarget].transform.position;
            PlayerScript.instance.transform.position = new Vector3(targetPos.x, 0.5f, targetPos.z);
            float newAngle = currentLevelInfo.StageData[GameDetails.instance.currentStage].StageAngle;
            PlayerScript.instance.transform.rotation = Quaternion.Euler(new Vector3(0, newAngle, 0));
            GUIManager.instance.SetLevelSlider(stageList.Count);
            // Must run before the stages are initialized, since each receives currentLevelShape.
            CurrentShape();

            // Every stage is initialized here, but only the current one is started by StartStage.
            for (int i = 0; i < stageList.Count; i++)
            {
                stageList[i].InitializeTheStage(currentLevelShape, currentLevelInfo.StageData[i]);
                stageSpawned++;
            }

            StartStage();

            PlayerScript.instance.BasicSettings();
        }

        private void CurrentShape()
        {
            // Matches shapeName to the enum's name; the last match wins, and no match leaves
            // currentLevelShape unchanged.
            for (int i = 0; i < shapeData.Length; i++)
            {
                if(shapeData[i].shapeName == currentLevelInfo.ShapeType.ToString())
                {
                    currentLevelShape = shapeData[i];
                }
            }
        }

        private void SetCurrentLevelInfo()
        {
            currentLevelInfo = levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel];
            // Upper-casing makes the match case-insensitive, so "same" and "Same" both map; any
            // other text leaves targetSizeType as it was.
            if(levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel].TargetSizeType.ToUpper() == "SAME")
            {
                currentLevelInfo.targetSizeType = TargetSizeType.Same;
            }
            else if(levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel].TargetSizeType.ToUpper() == "TWO")
            {
                currentLevelInfo.targetSizeType = TargetSizeType.Two;
            }
            else if(levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel].TargetSizeType.ToUpper() == "THREE")
            {
                currentLevelInfo.targetSizeType = TargetSizeType.Three;
            }

            List<Color> _colors = new List<Color>();
            for (int i = 0; i < levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel].ColorLists.Count; i++)            
            {
                Color myColor = new Color();
                // Hex codes are stored without "#"; entries that fail to parse are skipped, so the
                // gradient can have fewer keys than ColorLists.
                if(ColorUtility.TryParseHtmlString("#" + levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel].ColorLists[i].HexaCode, out myColor))
                {
                    _colors.Add(myColor);
                }
            }

            Color _obstacleColor = new Color();
            // If parsing fails, the obstacle colour keeps its earlier value.
            if(ColorUtility.TryParseHtmlString("#" + levelScripts.LevelList.LevelInfo[GameDetails.instance.playerLevel].ObstacleColor, out _obstacleColor))
            {
                currentLevelInfo.m_obstacleColor = _obstacleColor;
            }            
            
            colorKey = new GradientColorKey[_colors.Count];
            alphakey = new GradientAlphaKey[_colors.Count];

            for (int i = 0; i < _colors.Count; i++) 
            {
		  		// Keys are spread evenly from 0 to 1, e.g. 3 colours give times 0, 0.5 and 1. A
		  		// single colour sits at 0.
		  		float fN = ((1.0f / Mathf.Max(_colors.Count - 1, 1)) * i);
		  		colorKey[i].color = _colors[i];
		  		colorKey[i].time = fN;
          		// Every alpha key is 1, so the gradient is fully opaque.
          		alphakey[i].alpha = 1f;
         		alphakey[i].time = fN;
			} 
            currentLevelInfo.ColorGradient.SetKeys(colorKey, alphakey);
        }

        public void StartStage()
        {
            // Starts only the stage at currentStage, refreshes the stage display and plays the
            // level's music by name.
            stageList[GameDetails.instance.currentStage].StartStage(currentLevelShape, currentLevelInfo.StageData[GameDetails.instance.currentStage]);
            GUIManager.instance.UpdateStageStatus();
            var index = SoundManager.instance.GetMusicIndex(currentLevelInfo.MusicName);
            SoundManager.instance.PlayMusic(index);
        }

        public void RemoveObstacles()
        {
            // Both obstacles of the current stage stop rotating, sink 1.1 units over 0.5 seconds
            // and are then deactivated.
            GameObject bigObstacle = stageList[GameDetails.instance.currentStage].BigObstacle;
            bigObstacle.GetComponent<RotateScript>().StartRotating = false;
            bigObstacle.transform.DOMoveY((bigObstacle.transform.position.y - 1.1f), 0.5f).OnComplete(() => 
            {
                bigObstacle.SetActive(false);
            });

            GameObject smallObstacle = stageList[GameDetails.instance.currentStage].SmallObstacle;
            smallObstacle.GetComponent<RotateScript>().StartRotating = false;
            smallObstacle.transform.DOMoveY((smallObstacle.transform.position.y - 1.1f), 0.5f).OnComplete(() => 
            {
                smallObstacle.SetActive(false);
            });
        }

        public void StageCompleted() //after the ball goes inside the hole, this function is being called
        {
            // Set to currentStage + 1 on every call, including one that only reaches a stage's
            // middle point.
            GameDetails.instance.totalStagesCompleted = GameDetails.instance.currentStage + 1;
            currentTarget += 1;

            // The level ends when the index reaches the last point; with 3 stages (6 points),
            // starting at 0, the fifth call brings it to 5 and trips this check.
            if(currentTarget >= movePos.Count - 1)
            {
                //Level Completed
                SoundManager.instance.PlayPlayerFX("StageComplete", 1f);
                GameDetails.instance.levelCompleted = true;
                return;
            }

            if(PlayerScript.instance != null) //means the player already spawned                
            {
                PlayerScript.instance.CanShoot = false;

                targetPos = movePos[currentTarget].transform.position;
                // An even index is a new stage's first point, so only then does currentStage grow;
                // going from index 1 to 2 moves currentStage from 0 to 1.
                if(currentTarget % 2 == 0)
                {
                    //only updated after the complete stage is done and not only the hole
                    GameDetails.instance.currentStage += 1;
                    GUIManager.instance.UpdateStageStatus();
                }

                // The angle is read after the possible increment, so crossing into a new stage
                // turns the player to that stage's angle.
                PlayerScript.instance.MoveTowardTarget(targetPos, currentTarget, stageList[GameDetails.instance.currentStage].Angle);
            }
        }
    }
}

[Serializable]
public class ColorPattern
{
    public Color skyColor;
    public Gradient shapeGradient;
}

[Serializable]
public class ShapeData
{
    /// <summary>
    /// Compared against the name of LevelInfo.ShapeType in CurrentShape.
    /// </summary>
    public string shapeName;
    public float sizeY;
}
