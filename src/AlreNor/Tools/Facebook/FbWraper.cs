using Facebook.Unity;

namespace AlreNor.Tools.Facebook
{
    /// <summary>
    /// Starts the Facebook SDK and activates the app once it is initialised.
    /// </summary>
    public static class FbWraper
    {
        public static void Init()
        {
            if (FB.IsInitialized)
                FB.ActivateApp();
            else
                FB.Init(FB.ActivateApp);
        }
    }
}
