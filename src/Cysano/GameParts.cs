using System.Collections.Generic;
using DG.Tweening;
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

    /// <summary>
    /// One piece of the stack, or a diamond.
    /// </summary>
    public class TargetScript : MonoBehaviour
    {
        [SerializeField] MeshRenderer meshRenderer;

        public MeshRenderer _MeshRenderer { get => meshRenderer; }

        // The hit piece jumps up and shrinks away, then goes back to the pool ready to be hit again.
        public void AnimateTarget()
        {
            transform.DOMoveY(transform.position.y + 1f, 0.3f);
            transform.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
            {
                GetComponent<Collider>().enabled = true;
                transform.SetParent(ObjectPooling.instance.transform);
                gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Music by the level's track name, the player's effects, and the output level for the visuals.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager instance;

        [SerializeField] AudioSource musicSource;
        [SerializeField] AudioSource fxSource;
        [SerializeField] AudioClip[] tracks;
        [SerializeField] AudioClip[] effects;
        [SerializeField] float visualModifier = 50f;

        readonly float[] samples = new float[1024];
        readonly Dictionary<int, float> stageStartTimes = new Dictionary<int, float>();
        int playingIndex = -1;

        public float VisualModifier { get => visualModifier; }

        private void Awake()
        {
            instance = this;
        }

        public int GetMusicIndex(string musicName)
        {
            return LevelScripts.instance.music_sequence.IndexOf(musicName);
        }

        // A level's track keeps playing from stage to stage; the time each stage starts at is kept
        // for a revive.
        public void PlayMusic(int index)
        {
            if (index < 0 || index >= tracks.Length)
            {
                return;
            }
            if (index != playingIndex || !musicSource.isPlaying)
            {
                playingIndex = index;
                stageStartTimes.Clear();
                musicSource.clip = tracks[index];
                musicSource.time = 0;
                musicSource.Play();
            }
            stageStartTimes[GameDetails.instance.currentStage] = musicSource.time;
        }

        public void StopMusic()
        {
            musicSource.Stop();
        }

        public void ReviveMusic(int stage)
        {
            if (playingIndex < 0)
            {
                return;
            }
            float startTime;
            musicSource.clip = tracks[playingIndex];
            musicSource.time = stageStartTimes.TryGetValue(stage, out startTime) ? startTime : 0;
            musicSource.Play();
        }

        public void PlayPlayerFX(string fxName, float pitch)
        {
            AudioClip clip = System.Array.Find(effects, c => c.name == fxName);
            if (clip == null)
            {
                return;
            }
            fxSource.pitch = pitch;
            fxSource.clip = clip;
            fxSource.time = 0;
            fxSource.Play();
        }

        public float GetRMS()
        {
            musicSource.GetOutputData(samples, 0);
            float sum = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                sum += samples[i] * samples[i];
            }
            return Mathf.Sqrt(sum / samples.Length);
        }
    }
}

/// <summary>
/// Gives out inactive copies of the pooled prefabs by name, making more as needed.
/// </summary>
public class ObjectPooling : MonoBehaviour
{
    public static ObjectPooling instance;

    [SerializeField] GameObject[] pooledPrefabs;

    readonly Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPooledObject(string objectName)
    {
        List<GameObject> copies;
        if (!pool.TryGetValue(objectName, out copies))
        {
            copies = pool[objectName] = new List<GameObject>();
        }
        copies.RemoveAll(o => o == null);
        GameObject free = copies.Find(o => !o.activeSelf);
        if (free != null)
        {
            return free;
        }
        // The prefab is copied while inactive, so the copy does not wake before it is used.
        GameObject prefab = System.Array.Find(pooledPrefabs, p => p.name == objectName);
        bool prefabActive = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject copy = Instantiate(prefab);
        prefab.SetActive(prefabActive);
        copy.name = objectName;
        copy.transform.SetParent(transform);
        copies.Add(copy);
        return copy;
    }
}

public static class RectTransformExtensions
{
    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}

namespace Common
{
}
