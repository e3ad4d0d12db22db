using UnityEngine;
using UnityEngine.SceneManagement;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The first scene (SplashScreen): makes the backend ready, starts analytics, applies the saved
    /// screen size and volumes, then opens the main menu.
    /// </summary>
    public class SplashScreenViewController : MonoBehaviour
    {
        public GoogleAnalyticsV4 GoogleAnalytics;

        private void Start()
        {
            // Set before analytics starts, so the app-open event is sent.
            ParseManager.Initialized = true;
            Analytics.Initialize(GoogleAnalytics);

            var resolution = OptionsPanelController.GetCurrentResolution();
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

            // The volumes the options sliders stored, applied as the sliders apply them.
            if (AudioController.DoesInstanceExist())
            {
                AudioController.SetCategoryVolume(GameConstants.MusicCategory, PlayerPrefsX.GetFloat(GameConstants.MusicVolumeKey, GameConstants.MusicVolumeDefaultValue));
                float effectsVolume = PlayerPrefsX.GetFloat(GameConstants.EffectsVolumeKey, GameConstants.EffectsVolumeDefaultValue);
                AudioController.SetCategoryVolume(GameConstants.EffectsCategory, effectsVolume);
                NGUITools.soundVolume = effectsVolume;
            }

            SceneManager.LoadScene(MenuController.GetActualLevelName("MainMenu"));
        }
    }
}
