/*
 * Drives the main menu screen: its buttons, a news area, a weekly periodical teaser, a back-button
 * quit prompt and a set of debug tools. Awake shows Continue only when a saved game exists. Start
 * prepares global state (asset bundles, random seed, root view controller, product data, music,
 * multiplayer teardown) and shows cached news. When NewsHelper says an update is due and Parse is
 * ready, Start refreshes news in a coroutine and downloads the image if no cached copy exists. The
 * periodical fetch is asynchronous and reveals its views only in its callback. Button handlers
 * save a scroll context for the portrait layout and move on by pushing view controllers by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
namespace Handelabra.Sentinels.View
{
    public class MainMenuViewController : MonoBehaviour
    {
        public UIButton ContinueButton;
        public UIButton NewGameButton;
        public UIButton MultiverseButton;
        public UIButton OptionsButton;
        public UIButton CreditsButton;
        public UIButton MultiplayerButton;

        public HideOnClick OptionsHideOnClick;

        public UIInput DebugURLLabel;
        public UILabel DebugErrorLabel;
        public UIToggle DebugDownloadUndoFilesCheckbox;
        public UIToggle DebugReplayCheckbox;

        public UILabel NewsHeadingLabel;
        public UITexture NewsTexture;
        public UILabel NewsDescriptionLabel;
        public UIButton NewsButton;
        public UILabel NewsButtonLabel;
        /// <summary>
        /// News fields show NewsHelper.DisplayNewsItem. UpdateNewsArea fills them from cache and
        /// DownloadNewsImage fills the texture later.
        /// </summary>
        public UIWebViewPanel NewsWebPanel;

        public UIPanel TutorialPanel;
        public FeedbackPanelController FeedbackPanel;

        /// <summary>
        /// Handed to DLCHelper.InitializeProductDataModel in Start.
        /// </summary>
        public TextAsset ProductData;

        public ExpansionInfoPanel ExpansionInfoPanel;

        public GameObject MultiplayerPublicBetaMessage;

        public UIButton PeriodicalGameButton;
        public UILabel PeriodicalGameButtonLabel;
        public TweenScale PeriodicalGameButtonTweenScale;

        public UIPanel UpdateExpansionsPanel;
        
        /// <summary>
        /// Optional; null-checked before use. It stays hidden until the periodical fetch returns a
        /// result.
        /// </summary>
        public PeriodicalView SmallPeriodicalView;
        
        public UILabel NewsTeaserLabel;
        /// <summary>
        /// Optional and null-checked; it only exists in the portrait layout, and Start restores its
        /// saved horizontal position.
        /// </summary>
        public UIScrollView PortraitScrollView;
        public UIWidget NewsContainer;
        public UIWidget MoreContainer;
        

        private void Awake()
        {
            var hasContinue = GameSerializer.HasContinue();
            ContinueButton.gameObject.SetActive(hasContinue);
        }

        // Use this for initialization
        private void Start()
        {
            ResourceHelper.UnloadAllAssetBundles(true);
            // ToFileTimeUtc is a long. The cast keeps only its low 32 bits in the default
            // unchecked context, which is enough for a seed that changes from launch to launch.
            UnityEngine.Random.InitState((int)DateTime.Now.ToFileTimeUtc());

            if (MenuController.Instance.RootViewControllerName == null)
            {
                MenuController.SetRootViewController();
            }
            
            DLCHelper.InitializeProductDataModel(ProductData);

            UpdateNewsArea();

            // Cached news was already drawn above. The network refresh runs only when it is due
            // and Parse is initialized.
            if (NewsHelper.ShouldUpdate && ParseManager.Initialized)
            {
                StartCoroutine(RefreshNews());
            }
            MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);
            
            MemoryHelper.DebugPrintReport();

            MenuController.RegisterForBackButton(this);

            if (SmallPeriodicalView != null)
            {
                SmallPeriodicalView.gameObject.SetActive(false);
            }

            // Its callback runs later, so the periodical button and small view change only after
            // the fetch completes.
            if(ParseManager.Initialized)
                ScenarioManager.FetchLatestPeriodicalAsync(OnPeriodicalQuerySingleResult);

            PluginListener.ActOnURLIfNecessary();

            if (PortraitScrollView != null)
            {
                var savedScrollContext = GameConstants.GetSavedScrollContext(MenuController.TopViewController);
                // The saved context is 0 after Continue or New Game and 1 after the news button.
                // Returning from the news page therefore shifts the view by 540 × 1 = 540 units.
                PortraitScrollView.MoveRelative(new Vector3(540 * savedScrollContext, 0));
            }

            MultiplayerManager.DisconnectAndDestroy();
            DLCHelper.UpdatePlayableDeckCache();

            // The asset bundle version check runs only when no product info panel was shown. A
            // failed check opens the update panel.
            var productInfoPanelWasShown = ExpansionInfoPanel.ShowProductInfo();
            if (!productInfoPanelWasShown) // If we don't have anything else to show
            {
                if (!DLCHelper.CheckAllBundleVersions())
                {
                    Debug.LogWarning("CheckAllBundleVersions failed! An update is required.");
                    UpdateExpansionsPanel.gameObject.SetActive(true);
                    return;
                }
            }
        }

        /// <summary>
        /// Waits one second, sets animation speed and card/text durations to zero, then opens game
        /// setup.
        /// </summary>
        IEnumerator StressTest()
        {
            yield return new WaitForSeconds(1);

            PlayerPrefsX.SetFloat(GameConstants.AnimationSpeedKey, 0);
            PlayerPrefsX.SetFloat(GameConstants.FullCardDurationKey, 0);
            PlayerPrefsX.SetFloat(GameConstants.TextDurationKey, 0);
            MenuController.PushViewController("SetupGame");
        }

        // Update is called once per frame
		void Update()
        {
            // Unregistering keeps further back presses from stacking dialogs while this one is
            // open. OnDialogComplete registers again if the user cancels.
            if (MenuController.ShouldGoBack(this))
            {
                MenuController.UnregisterForBackButton(this);
                var androidDialog = AndroidDialog.Create(String.Empty, "Are you sure you want to quit?", "Quit", "Cancel");
                androidDialog.OnComplete += OnDialogComplete;
            }
        }

        /// <summary>
        /// Receives the async periodical fetch; a null periodical leaves the button and small view
        /// untouched.
        /// </summary>
        void OnPeriodicalQuerySingleResult(Periodical periodical)
        {
            if (periodical != null)
            {
                // With no award yet for this periodical, the button turns green, gets a new label
                // and starts its scale tween as a prompt.
                if (!ScenarioManager.HasAnyAwardForPeriodical(periodical.ObjectId))
                {
                    PeriodicalGameButton.defaultColor = GameConstants.GreenButtonColor;
                    PeriodicalGameButton.hover = GameConstants.GreenButtonHoverColor; 
                    PeriodicalGameButton.pressed = GameConstants.GreenButtonPressedColor;
                    PeriodicalGameButtonLabel.text = "new weekly one-shot!";
                    PeriodicalGameButtonTweenScale.enabled = true;
                }

                if (SmallPeriodicalView != null)
                {
                    SmallPeriodicalView.gameObject.SetActive(true);
                    SmallPeriodicalView.ConfigureWithPeriodical(periodical);
                }
            }
        }

        private void OnDialogComplete(AndroidDialogResult result)
        {
            if (result == AndroidDialogResult.Affirmative)
            {
                Application.Quit();
            }
            else
            {
                MenuController.RegisterForBackButton(this);
            }
        }

        /// <summary>
        /// Returns true only when a news item exists and NewsHelper already holds its cached image.
        /// The texture is assigned even when null, which clears any earlier item's picture.
        /// </summary>
        bool UpdateNewsArea()
        {
            var loadedCachedTexture = false;
            if (NewsHelper.DisplayNewsItem != null)
            {
                NewsHeadingLabel.text = NewsHelper.DisplayNewsItem.Title;
                NewsDescriptionLabel.text = NewsHelper.DisplayNewsItem.Description;
                if (NewsTeaserLabel != null)
                {
                    NewsTeaserLabel.text = NewsHelper.DisplayNewsItem.Title;
                }

                var buttonTitle = NewsHelper.DisplayNewsItem.ButtonTitle;
                var buttonURL = NewsHelper.DisplayNewsItem.ButtonURL;

                // The action button appears only if the item has both a title and a URL.
                if (!string.IsNullOrEmpty(buttonTitle) && !string.IsNullOrEmpty(buttonURL))
                {
                    NewsButton.gameObject.SetActive(true);
                    NewsButtonLabel.text = buttonTitle;
                }
                else
                {
                    NewsButton.gameObject.SetActive(false);
                }

                var t2d = NewsHelper.CachedNewsImageTexture;
                NewsTexture.mainTexture = t2d;

                loadedCachedTexture = t2d != null;
            }

            return loadedCachedTexture;
        }

        /// <summary>
        /// UpdateNewsItems completes in the background. This loop checks once per frame until
        /// LastUpdated has a value, then stores the time and redraws the area.
        /// </summary>
        IEnumerator RefreshNews()
        {
            NewsHelper.UpdateNewsItems();

            while (!NewsHelper.LastUpdated.HasValue)
            {
                yield return null;
            }
            
            NewsHelper.StoreUpdatedTime();

            var loadedCachedTexture = UpdateNewsArea();

            // If the refreshed item has no cached picture, this coroutine waits for the download
            // to finish.
            if (!loadedCachedTexture)
            {
                yield return StartCoroutine(DownloadNewsImage());
            }
        }

        /// <summary>
        /// Repeats until NewsHelper reports a cached texture. A failed download waits five seconds
        /// and tries again, and a null URL ends the loop.
        /// </summary>
        IEnumerator DownloadNewsImage()
        {
            while (NewsHelper.CachedNewsImageTexture == null)
            {
                var url = NewsHelper.DisplayNewsItem.ImageURL;
                if (url != null)
                {
                    Debug.Log("Downloading news image: " + url);
                    // The path is captured before the download so the bytes are saved under the
                    // item that was current when the request started.
                    var path = NewsHelper.CachedNewsImagePath;
                    var imageWWW = new WWW(url);
                    yield return imageWWW;
					Debug.Log("ImageWWW isDone: " + imageWWW.isDone + " bytes: " + imageWWW.bytesDownloaded + " error: " + imageWWW.error);
                    if (imageWWW.isDone && imageWWW.bytesDownloaded > 0 && String.IsNullOrEmpty(imageWWW.error))
                    {
                        NewsHelper.SaveImage(path, imageWWW.bytes);
                        // If Next was pressed during the download, the cached path no longer
                        // matches. The image is then saved but not shown over the newer item.
                        if (NewsHelper.CachedNewsImagePath == path)
                        {
                            NewsTexture.mainTexture = imageWWW.textureNonReadable;
                        }
                    }
                    else
                    {
                        Debug.LogError("Failed to download image, trying again in a bit.");
                        yield return new WaitForSeconds(5f);
                    }
                }
                else
                {
                    Debug.LogWarning("News image URL is null!");
                    break;
                }
            }
        }
        
        public void NewsActionPressed()
        {
            // Context 1 makes Start scroll back to the news page when the user returns.
            GameConstants.SaveScrollContextForCurrentScreen(1);
            var url = NewsHelper.ReplaceURLTemplates(NewsHelper.DisplayNewsItem.ButtonURL);
            NewsWebPanel.OpenURL(url);
        }
        
        public void NextNewsPressed()
        {
            if (NewsHelper.DisplayNewsItem != null)
            {
                NewsHelper.DisplayNextItem();
                Debug.Log("Next news: " + NewsHelper.DisplayNewsItem.Title);
                // Redraws with the new item and starts a download only when its image is not
                // cached.
                var cached = UpdateNewsArea();
                if (!cached)
                {
                    StartCoroutine(DownloadNewsImage());
                }
            }
        }

        public void ContinuePressed()
        {
            GameConstants.SaveScrollContextForCurrentScreen(0);
            MultiplayerManager.DisconnectAndDestroy();

            // Checks for a saved game again at press time rather than trusting the button's
            // visibility.
            if (GameSerializer.HasContinue())
            {
                MenuController.PushViewController("Loading");
            }
        }

        public void NewGamePressed()
        {
            GameConstants.SaveScrollContextForCurrentScreen(0);
            MultiplayerManager.DisconnectAndDestroy();

            // Players who have completed or declined the tutorial go straight to setup. Everyone
            // else sees the tutorial offer panel first.
            if (PlayerPrefsX.GetBool(GameConstants.HasCompletedTutorialKey, GameConstants.HasCompletedTutorialDefaultValue))
            {
                MenuController.PushViewController("SetupGame");
            }
            else
            {
                Analytics.LogEvent("MainMenu Offer Tutorial");
                TutorialPanel.gameObject.SetActive(true);
            }
        }


        public void PlayTutorialPressed()
        {
            // The new-game data is configured for the tutorial before the next screen loads. The
            // game intro plays first only if its preference is on.
            var data = NewGameDataContainer.CreateInstance(true);
            data.ConfigureForTutorial();
            if (PlayerPrefsX.GetBool(GameConstants.ShowGameIntroKey, GameConstants.ShowGameIntroDefaultValue))
            {
                MenuController.PushViewController("GameIntro");
            }
            else
            {
                MenuController.PushViewController("Loading");
            }
        }

        public void TutorialNotNowPressed()
        {
            MenuController.PushViewController("SetupGame");
        }

        public void TutorialNeverPressed()
        {
            // Setting the completed flag means NewGamePressed will not offer the tutorial again.
            PlayerPrefsX.SetBool(GameConstants.HasCompletedTutorialKey, true);
            MenuController.PushViewController("SetupGame");
        }

        public void FacebookInvitePressed()
        {
            // Does nothing if the Facebook SDK is not initialized yet.
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.Mobile.AppInvite(
                    new Uri(GameConstants.FacebookLaunchGameURL),
                    new Uri(GameConstants.FacebookLaunchGameImageURL)
                    );
            }
        }
        public void ShowAchievements()
        {
            // The achievements UI is shown whether or not authentication succeeded.
            SocialHelper.AuthenticateIfNecessary((success, error) =>
            {
                Social.ShowAchievementsUI();
            });
        }

        public void DebugContinueFromURLPressed()
        {
            StartCoroutine(DebugDownloadContinue());
        }

        IEnumerator DebugDownloadContinue()
        {
            yield return null;
        }

        public void DebugClearPlayerPrefs()
        {
            PlayerPrefsX.DeleteAll();
            PlayerPrefsX.Save();
            // Clearing prefs can change whether a saved game is found, so the Continue button is
            // updated again.
            ContinueButton.gameObject.SetActive(GameSerializer.HasContinue());
        }

        public void DebugSyncAchievements()
        {
        }

        public void DebugClearAchievements()
        {
            AchievementHelper.DebugClearAllAchievements();
        }

        public void DebugFindSeeds()
        {
            StartCoroutine(DebugSeeds());
        }

        public string DebugCustomURL;

        /// <summary>
        /// Runs DebugCustomURL, set in the inspector, through the normal custom-URL handler.
        /// </summary>
        public void DebugTestURL()
        {
            CustomURLHelper.ActOnURL(DebugCustomURL);
        }

        public void DebugScreenshot()
        {
            // Needs a scene object named "Camera" with a Camera component.
            var camera = GameObject.Find("Camera").GetComponent<Camera>();
            var screenshot = SharingHelper.TakeScreenshot(camera);
            SharingHelper.ShareImage(screenshot, "Test screenshot");
        }

        /// <summary>
        /// Searches upward from seed 1000 for games whose environment deck starts with three
        /// TheKraken cards. Each game is run to completion on the spot through ExhaustCoroutine. It
        /// stops after finding requiredCardCount seeds or after passing seed 1,000,000.
        /// </summary>
        IEnumerator DebugSeeds()
        {
            var seeds = new List<int>();
            var heroes = new [] {"GrandWarlordVoss", "Legacy", "SkyScraper", "Guise", "Setback", "RuinsOfAtlantis"};

            bool mods = false;

            bool downArrow = false;

            var playerNames = new Dictionary<string, string>() {};
            int seed = 1000;
            var requiredEncounterCard = "TheKraken";

            var requiredCardCount = 1;

            while (true)
            {
                var game = new Game(heroes, mods, playerNames, seed, false, null, null, null, downArrow);
                var gc = new GameController(game);
                gc.PushFastCoroutines(true);
                gc.StartCoroutine = StartCoroutine;
                gc.ExhaustCoroutine = ExhaustCoroutine;
                ExhaustCoroutine(gc.StartGame(true));

                var desiresCardFound = false;

                var et = game.EnvironmentTurnTakers.First();

                var topCards = et.Deck.GetTopCards(3);

                // All three top cards must match; two matches and one other card does not count.
                if (topCards.All(c => c.Identifier == requiredEncounterCard))
                {
                    desiresCardFound = true;
                }

                if (desiresCardFound)
                {
                    Debug.Log("Found a desired seed: " + seed);
                    seeds.Add(seed);

                    if (seeds.Count >= requiredCardCount)
                    {
                        Debug.Log("Seeds: " + seeds.ToRecursiveString());
                        break;
                    }
                }

                seed++;
                // After every 100 seeds it logs and yields one frame so the editor stays
                // responsive, for example at 1100, 1200 and so on.
                if (seed % 100 == 0)
                {
                    Debug.Log("Seed " + seed);
                    yield return null;
                }

                if (seed > 1000000)
                {
                    Debug.LogWarning("Ran too long, stopping.");
                    break;
                }
            }

            yield return null;
        }

        /// <summary>
        /// Calls MoveNext until it returns false, so the coroutine finishes within this call.
        /// Yielded values, including nested IEnumerators, are discarded rather than run.
        /// </summary>
        public void ExhaustCoroutine(IEnumerator e)
        {
            while (e.MoveNext())
            {
            }
        }

        public void ShowFeedbackPanel()
        {
			// Opened from the menu, the feedback panel does not capture a screenshot.
			FeedbackPanel.ShouldCaptureScreenshot = false;
            FeedbackPanel.gameObject.SetActive(true);
        }

        public void Quit()
        {
            Debug.Log("Bye!");
            // Saves preferences before quitting so settings made this session are kept.
            PlayerPrefsX.Save();
            Application.Quit();
        }

        public void SelectOptionsButton(Transform optionsPanel)
        {
            // Sets NGUI's selected object and forces the hover look so the Options button shows as
            // highlighted.
            UICamera.selectedObject = OptionsButton.gameObject;
            OptionsButton.SetState(UIButtonColor.State.Hover, true);
        }

        private void ShowMultiplayerBetaMessage()
        {
            // The beta notice shows only until the player has agreed once.
            if (!PlayerPrefsX.GetBool(GameConstants.MultiplayerPublicBetaAgreedKey))
            {
                MultiplayerPublicBetaMessage.SetActive(true);
            }
        }

        public void MultiplayerBetaAgree()
        {
            PlayerPrefsX.SetBool(GameConstants.MultiplayerPublicBetaAgreedKey, true);
            MultiplayerPublicBetaMessage.SetActive(false);
        }

        public void MultiplayerBetaDisagree()
        {
            // Declining the beta terms closes the application.
            Application.Quit();
        }

        #region Portrait-only UI

        public void PortraitShowNews()
        {
            // Both portrait helpers scroll the paged view so that the given container is centered.
            PortraitScrollView.centerOnChild.CenterOn(NewsContainer.transform);
        }

        public void PortraitShowMore()
        {
            PortraitScrollView.centerOnChild.CenterOn(MoreContainer.transform);
        }

        #endregion

        #region Platform-specific functions

        static bool? _assetBundleCheckResult = null;

        #endregion
    }
}
