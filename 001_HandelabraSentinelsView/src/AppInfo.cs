using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public static class AppInfo
    {
        /// <summary>
        /// True on Android when the package manager names a store that installed this app; false
        /// for a copy installed by hand and on any other platform.
        /// </summary>
        public static bool IsInstalledViaStore
        {
            get
            {
                if (Application.platform != RuntimePlatform.Android)
                {
                    return false;
                }
                using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
                    var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                    return !string.IsNullOrEmpty(packageManager.Call<string>("getInstallerPackageName", CurrentBundleVersion.bundleIdentifier));
                }
            }
        }
    }
}
