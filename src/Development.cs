using UnityEngine;
using Evvezo.Utils;

/// <summary>
/// Development log, written only while GameConsts.IS_ACTIVE_LOG is on.
/// </summary>
public static class Development
{
    public static void Log(string message)
    {
        if (GameConsts.IS_ACTIVE_LOG)
        {
            Debug.Log(message);
        }
    }
}
