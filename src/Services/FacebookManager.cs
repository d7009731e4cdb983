/*
 * Records a Facebook app activation, initializing the SDK first when it is not yet initialized.
 */
using Evvezo.Utils;
using Facebook.Unity;

public class FacebookManager : SingletonMono<FacebookManager>
{
    public void Init()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            return;
        }
        FB.Init(FB.ActivateApp);
    }
}
