using System;
using Handelabra.Sentinels.View;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StartView
{
    /// <summary>
    /// Does Unity's part for the view's first scene and no more: loads SplashScreen, makes the
    /// start-up's object as that scene holds it, sends it the messages Unity sends, and stops where
    /// Unity would load the next scene, printing that scene's name.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SceneManager.LoadScene("SplashScreen");
            // The stand-in's AddComponent sends Awake and OnEnable, as Unity does when it makes the
            // scene's object; the scene's GoogleAnalyticsV4 is assigned before Start.
            var splashScreen = new GameObject("SplashScreen").AddComponent<SplashScreenViewController>();
            splashScreen.GoogleAnalytics = new GoogleAnalyticsV4();
            splashScreen.gameObject.SendMessage("Start");
            Console.WriteLine("Next scene: " + SceneManager.GetActiveScene().name);
        }
    }
}
