using System;
using System.Collections;
using Evvezo.Utils;
using Unity.Notifications.Android;
using UnityEngine;

public enum TransitionShowHideEffect
{
    ShowImmediately,
    HideImmediately
}

/// <summary>
/// Services shared by the scenes: the transition screen over the splash and the local pushes.
/// </summary>
public class GameGlobalServices : SingletonMono<GameGlobalServices>
{
    private const string PUSH_CHANNEL = "game_channel";

    [SerializeField]
    private GameObject transition;

    public void ShowHideTransition(float delay, TransitionShowHideEffect effect)
    {
        StartCoroutine(ShowHideTransitionRoutine(delay, effect));
    }

    private IEnumerator ShowHideTransitionRoutine(float delay, TransitionShowHideEffect effect)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // The transition belongs to the splash scene, so it is gone once the game scene is loaded.
        if (transition != null)
        {
            transition.SetActive(effect == TransitionShowHideEffect.ShowImmediately);
        }
    }

    /// <summary>
    /// Replaces the scheduled pushes with one reminder a day from now.
    /// </summary>
    public void ProcessingLocalPush()
    {
        AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel { Id = PUSH_CHANNEL, Name = "Game", Description = "Reminders", Importance = Importance.Default });
        AndroidNotificationCenter.CancelAllScheduledNotifications();
        AndroidNotificationCenter.SendNotification(new AndroidNotification { Title = "Time to play", Text = "Your next level is waiting.", FireTime = DateTime.Now.AddDays(1) }, PUSH_CHANNEL);
    }
}
