using System.Text.RegularExpressions;
using Evvezo.Utils;
using UnityEngine;

/// <summary>
/// Device facts that the audio latency table is keyed on.
/// </summary>
public class MobileNativeService : Singleton<MobileNativeService>
{
    public int GetAndroidSDKVersion()
    {
        Match api = Regex.Match(SystemInfo.operatingSystem, @"API-(\d+)");
        return api.Success ? int.Parse(api.Groups[1].Value) : 0;
    }

    public int GetBufferSize()
    {
        int bufferLength, numBuffers;
        AudioSettings.GetDSPBufferSize(out bufferLength, out numBuffers);
        return bufferLength;
    }
}
