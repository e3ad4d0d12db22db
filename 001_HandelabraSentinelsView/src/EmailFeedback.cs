using System;
using UnityEngine;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.View
{
    public class EmailFeedback : MonoBehaviour
    {
        #region Public Properties

        public static string SystemInformationText
        {
            get
            {
                string storeName = string.Empty;

#if UNITY_IOS
                storeName += " App Store";
#elif UNITY_ANDROID
                storeName += " Google";
#endif

                var systemInformation = "SotM version " + VersionLabel.VersionString + storeName + Environment.NewLine;

#if UNITY_ANDROID
                systemInformation += "Bundle Identifier: " + CurrentBundleVersion.bundleIdentifier + Environment.NewLine;
#endif

                systemInformation += "System Information:" + Environment.NewLine;
                systemInformation += "OS: " + SystemInfo.operatingSystem + Environment.NewLine;
                systemInformation += "Device Model: " + SystemInfo.deviceModel + Environment.NewLine;
                systemInformation += "Screen: " + Screen.width + 'x' + Screen.height + Environment.NewLine;
                systemInformation += "GPU: " + SystemInfo.graphicsDeviceVendor + ", " + SystemInfo.graphicsDeviceName + Environment.NewLine;
                systemInformation += "GPU ID: " + SystemInfo.graphicsDeviceVendorID + ", " + SystemInfo.graphicsDeviceID + ", " + SystemInfo.graphicsDeviceVersion + Environment.NewLine;
                systemInformation += "GPU Memory: " + SystemInfo.graphicsMemorySize + Environment.NewLine;
                systemInformation += "Max Texture Size: " + SystemInfo.maxTextureSize + Environment.NewLine;
                systemInformation += "CPU: " + SystemInfo.processorType + " x" + SystemInfo.processorCount + Environment.NewLine;
                systemInformation += "RAM: " + SystemInfo.systemMemorySize + Environment.NewLine;

                return systemInformation;
            }
        }

        #endregion

        #region Methods

        public void OnClick()
        {
            var to = "feedback@studio.example";
            var subject = "Sentinels of the Multiverse Feedback";
            var firstLineBreaks = Environment.NewLine + Environment.NewLine + "-------------------------" + Environment.NewLine;
            var body = firstLineBreaks + EmailFeedback.SystemInformationText;

#if UNITY_ANDROID
            SendEmail_Android(to, subject, body);
#else
            Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
#endif
        }

        private void SendEmail_Android(string to, string subject, string body)
        {
            using (var intentClass = new AndroidJavaClass("android.content.Intent")) 
            {
                var uriClass = new AndroidJavaClass("android.net.Uri");
                using (var uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "mailto", to, null))
                {
                    using (var intentObject = new AndroidJavaObject("android.content.Intent", intentClass.GetStatic<string>("ACTION_SENDTO"), uriObject))
                    {
                        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
                        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
                        using (var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
                        {
                            using (var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
                            {
                                currentActivity.Call("startActivity", intentObject);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
