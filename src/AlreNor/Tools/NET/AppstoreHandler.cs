using UnityEngine;

namespace AlreNor.Tools.NET
{
    /// <summary>
    /// Opens an application's page in the device's store.
    /// </summary>
    public class AppstoreHandler
    {
        public static AppstoreHandler Instance { get; } = new AppstoreHandler();

        public void openAppInStore(string appId)
        {
#if UNITY_IOS
            Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appId);
#else
            Application.OpenURL("market://details?id=" + appId);
#endif
        }
    }
}
