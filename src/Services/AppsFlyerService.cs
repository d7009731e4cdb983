/*
 * Starts the AppsFlyer SDK with the keys held below, configuring it with initSDK before startSDK
 * begins tracking.
 */
using AppsFlyerSDK;
using Evvezo.Utils;

public class AppsFlyerService : Singleton<AppsFlyerService>
{
    private const string DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
    private const string APP_ID = "YOUR_APP_ID";

    public void Init()
    {
        AppsFlyer.initSDK(DEV_KEY, APP_ID);
        AppsFlyer.startSDK();
    }
}
