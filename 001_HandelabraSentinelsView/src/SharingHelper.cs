using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class SharingHelper
    {
        public static Texture2D TakeScreenshot(Camera cam, Camera watermarkCam = null)
        {
            Debug.Log("TakeScreenshot");
            CameraClearFlags originalClear = cam.clearFlags;
            cam.clearFlags = CameraClearFlags.SolidColor;
            // capture at full screen resolution
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
            cam.targetTexture = rt;
            Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            // render screen and read from rendered texture
            cam.Render();
            RenderTexture.active = rt;

            if (watermarkCam != null)
            {
                watermarkCam.targetTexture = rt;
                watermarkCam.Render();
                watermarkCam.targetTexture = null;
            }

            image.ReadPixels(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), 0, 0);
            // clean up cam/tex
            cam.targetTexture = null;
            RenderTexture.active = null;
            UnityEngine.GameObject.Destroy(rt);
            cam.clearFlags = originalClear;
            // return the captured image
            return image;
        }

        public static bool ShareImage(Texture2D image, string text)
        {
            bool success = true;
            ShareImageAndroid(image, text);
            return success;
        }

        public static void ShareText(string text, string androidCaption = "", string androidSubject = "")
        {
            AndroidSocialGate.StartShareIntentWithSubject(androidCaption, text, androidSubject, string.Empty);
        }

        static void ShareImageAndroid(Texture2D image, string text)
        {
            byte[] bytes = image.EncodeToPNG();
            string message = System.Convert.ToBase64String(bytes);
            CallSharingFunction("StartShareIntentMedia", "Share Screenshot", text, "Screenshot from Sentinels of the Multiverse", message, string.Empty);
        }

        static void CallSharingFunction(string methodName, params object[] args)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

#if UNITY_ANDROID
            try
            {
                var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                var socialClass = new AndroidJavaClass("com.androidnative.features.social.common.SocialGate");
                activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                    socialClass.CallStatic(methodName, args);
                }));
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message);
            }
#endif
        }
    }
}
