using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.View
{
    public class DemoMenuViewController : MonoBehaviour
    {
        public UILabel DemoDurationLabel;

        private void Start()
        {
            
            // Each demo return drops any multiplayer session and rebuilds the kiosk defaults
            // below.
            MultiplayerManager.DisconnectAndDestroy();

            //User shouldn't normally get this far without some data being set, but if for some reason this call
            //results in MenuController.Instance.RootViewControllerName being null/empty the game crashes
            //for Android. This is just a safeguard to prevent this situation.
            if(MenuController.Instance.RootViewControllerName == null)
                MenuController.SetRootViewController();

            MemoryHelper.DebugPrintReport();

            MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);

            // reset some other player preferences, instead of doing all this every time we should see if we really want to keep playing with the same room name and stuff
            float demoDuration = PlayerPrefsX.GetFloat(GameConstants.DemoDurationKey, GameConstants.DemoDurationDefaultValue);

            // Multiplayer settings survive the wipe; only keys that existed are restored, as
            // strings.
            var dataToSave = new[]
            {
                GameConstants.MultiplayerOverrideServerAddressKey,
                GameConstants.MultiplayerOverridePlayerNameKey,
                GameConstants.MultiplayerProfileColorKey,
                GameConstants.MultiplayerProfileImageKey,
                GameConstants.MultiplayerLastRoomNameKey,
                GameConstants.MultiplayerLastRoomHeroIdentifiersKey,
            };

            var tempSave = new Dictionary<string, string>();
            
            foreach (var key in dataToSave)
            {
                if (PlayerPrefsX.HasKey(key))
                {
                    tempSave[key] = PlayerPrefsX.GetString(key);
                }
            }

            // Everything else, including volumes and options, returns to its default for the next
            // visitor.
            PlayerPrefsX.DeleteAll();

            // Stored in seconds, shown in whole minutes, e.g. 600 shows "10".
            DemoDurationLabel.text = ((int) demoDuration / 60).ToString();

            PlayerPrefsX.SetFloat(GameConstants.DemoDurationKey, demoDuration);

            foreach (var pair in tempSave)
            {
                PlayerPrefsX.SetString(pair.Key, pair.Value);
            }

            // Toggle all Artwork Variants to be unlocked
            var variants = PromoHelper.GetAllAvailableVariants(true);
    
            // Every artwork variant is unlocked so demo players see all of them.
            foreach (var variant in variants.Keys)
            {
                PromoHelper.UnlockVariant(variant.PromoIdentifier, false, true);
            }

            if(AudioController.DoesInstanceExist())
            {
                AudioController.SetCategoryVolume(GameConstants.MusicCategory, GameConstants.MusicVolumeDefaultValue);
                AudioController.SetCategoryVolume(GameConstants.EffectsCategory, GameConstants.EffectsVolumeDefaultValue);
                NGUITools.soundVolume = GameConstants.EffectsVolumeDefaultValue;
            }
            
            PlayerPrefsX.SetBool(GameConstants.OpenHandsKey, true);     // Open Hand Mode is always enabled

            FoilHelper.ChangeDefaults(false);
        }
        
        private IEnumerator StressTest()
        {
            yield return new WaitForSeconds(1);
            PlayerPrefsX.SetFloat(GameConstants.AnimationSpeedKey, 0);
            PlayerPrefsX.SetFloat(GameConstants.FullCardDurationKey, 0);
            PlayerPrefsX.SetFloat(GameConstants.TextDurationKey, 0);
            MenuController.PushViewController("SetupGame");
        }

        public void PlayTutorialPressed()
        {
            var data = NewGameDataContainer.CreateInstance(true);
            data.ConfigureForTutorial();
            MenuController.PushViewController("DemoLoading");
        }
        
        public void PlayFixedDemoPressed()
        {
            var data = NewGameDataContainer.CreateInstance(true);
            data.ConfigureForFixedDemo();
            MenuController.PushViewController("GameIntro");
        }

        /// <summary>
        /// Steps by a minute; a result of 1 second or less is rejected, so the label and the stored
        /// value stay as they were.
        /// </summary>
        private void AdjustDuration(float delta)
        {
            DemoDurationLabel.gameObject.SetActive(true);

            float demoDuration = PlayerPrefsX.GetFloat(GameConstants.DemoDurationKey, GameConstants.DemoDurationDefaultValue);

            demoDuration += delta;

            //Negative time may be interpreted as no time limit so we won't allow it.
            if (demoDuration > 1)
            {
                // Integer minutes, e.g. 540 seconds shows "9".
                DemoDurationLabel.text = ((int)demoDuration / 60).ToString();

                PlayerPrefsX.SetFloat(GameConstants.DemoDurationKey, demoDuration);
            }
        }

        public void IncreaseDemoDurationPressed()
        {
            AdjustDuration(60);
        }

        public void DecreaseDemoDurationPressed()
        {
            AdjustDuration(-60);
        }
        
    }
}
