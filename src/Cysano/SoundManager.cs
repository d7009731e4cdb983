using System.Collections.Generic;
using UnityEngine;

namespace Cysano
{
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
