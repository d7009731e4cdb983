using Evvezo.Utils;
using UnityEngine;

/// <summary>
/// Plays the background song once per launch.
/// </summary>
public class AudioManager : SingletonMono<AudioManager>
{
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private AudioClip backgroundSong;

    private bool playedFirstTime;

    public void PlayBackgroundSongFirstTime()
    {
        if (playedFirstTime)
        {
            return;
        }
        playedFirstTime = true;
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = backgroundSong;
        source.loop = true;
        source.Play();
    }

    /// <summary>
    /// The song belongs to the splash; it stops when the splash opens the game scene.
    /// </summary>
    public void StopBackgroundSong()
    {
        if (source != null)
        {
            source.Stop();
        }
    }
}
