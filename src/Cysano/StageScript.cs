using System.Collections.Generic;
using UnityEngine;

namespace Cysano
{
    /// <summary>
    /// One stage: two move points, the stack holder and the two rotating obstacles around it.
    /// </summary>
    public class StageScript : MonoBehaviour
    {
        [SerializeField] GameObject[] movePos;
        [SerializeField] ShapeHolder shapeHolder;
        [SerializeField] GameObject bigObstacle;
        [SerializeField] GameObject smallObstacle;

        public GameObject[] MovePos { get => movePos; }
        public float Angle { get; set; }
        public GameObject BigObstacle { get => bigObstacle; }
        public GameObject SmallObstacle { get => smallObstacle; }

        public void InitializeTheStage(ShapeData shape, StageData stageData)
        {
            shapeHolder.InitializeTheStage(shape, stageData);
            SetUpObstacle(bigObstacle, "Big", stageData.BigRotPattern, stageData.ObstacleData);
            SetUpObstacle(smallObstacle, "Small", stageData.SmallRotPattern, stageData.ObstacleData);
        }

        // The obstacle starts at the angle its data gives, turns by its pattern and takes the level's
        // obstacle colour.
        private void SetUpObstacle(GameObject obstacle, string size, List<RotationElement> pattern, List<ObstacleData> obstacleData)
        {
            ObstacleData data = obstacleData.Find(o => o.ObstacleSize == size);
            if (data != null)
            {
                obstacle.transform.localRotation = Quaternion.Euler(0, data.StartAngle, 0);
            }
            obstacle.GetComponent<RotateScript>().SetSettings(pattern.ToArray());
            obstacle.GetComponentInChildren<ObstacleScript>().SetColor(BaseScript.instance.CurrentLevelInfo.m_obstacleColor);
        }

        public void StartStage(ShapeData shape, StageData stageData)
        {
            shapeHolder.RiseShape();
        }
    }
}
