/*
 * Exercises view-layer work with no screen. It turns set-ups and weekly scenarios into Game
 * objects, reads the product and help data copied beside the test binaries, saves and reloads
 * games, and creates Unity GameObjects with view components. Unity lifecycle calls such as Awake,
 * OnEnable and Start are sent with SendMessage in the order the comments describe. Private fields
 * and methods are reached through reflection. Tests that create GameObjects destroy them at the
 * end, and StartBoard is the single path from a NewGameDataContainer to a Game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.View;
using PlayGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace HandelabraSentinels.Tests
{
    /// <summary>
    /// The view's jobs that run without a screen. One class, so the view's static state is not
    /// shared between tests running at the same time.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// Passes the set-up's identifier lists and flags straight into the Game constructor. The
        /// order of TurnTakerIdentifiers sets the turn taker order, which the tests expect as
        /// villain, heroes, then environment.
        /// </summary>
        private static Game StartBoard(NewGameDataContainer setUp)
        {
            // As UIGameView builds the game it starts from the set-up.
            return new Game(setUp.TurnTakerIdentifiers, setUp.IsAdvanced, setUp.PromoIdentifiers, 1, false, null, setUp.FoilIdentifiers, setUp.AdvancedIdentifiers, setUp.IsChallenge, setUp.ChallengeIdentifiers);
        }

        [Fact]
        public void ChosenDecksBecomeTheGameTheBoardStarts()
        {
            var setUp = NewGameDataContainer.CreateInstance();
            setUp.VillainIdentifiers.Add("BaronBlade");
            setUp.HeroIdentifiers.AddRange(new[] { "Legacy", "Ra" });
            setUp.EnvironmentIdentifiers.Add("Megalopolis");
            // With only two heroes, Validate returns the message asking for three to five heroes.
            Assert.Equal("Place three to five heroes in the heroes selection area.", setUp.Validate());

            setUp.HeroIdentifiers.Add("Tachyon");
            setUp.PromoIdentifiers["Legacy"] = "YoungLegacyCharacter";
            // With a third hero added, Validate returns null, meaning the set-up is accepted. The
            // Legacy promo is set before the board is built.
            Assert.Null(setUp.Validate());
            var game = StartBoard(setUp);

            Assert.Equal(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, game.TurnTakers.Select(t => t.Identifier));
            Assert.Equal("YoungLegacyCharacter", game.TurnTakers.First(t => t.Identifier == "Legacy").CharacterCard.PromoIdentifierOrIdentifier);
        }

        [Fact]
        public void StoreAnswersUnpaidSoAnExpansionStaysLocked()
        {
            // The product data the view ships, copied beside the tests by the test project.
            DLCHelper.InitializeProductDataModel(new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Products.json"))));

            // Before anything is marked owned, Guise is unpurchased and missing from playable
            // heroes, KaargraWarfang is missing from playable villains, and Legacy counts as
            // purchased.
            Assert.False(DLCHelper.IsDeckPurchased("Guise"));
            Assert.DoesNotContain("Guise", DLCHelper.AllPlayableHeroIdentifiers);
            Assert.DoesNotContain("KaargraWarfang", DLCHelper.AllPlayableVillainIdentifiers);
            Assert.True(DLCHelper.IsDeckPurchased("Legacy"));

            // Marking this product owned makes Guise purchased, so the product data ties Guise to
            // it.
            Unibiller.MarkOwnedForTest("MiniPack3");
            Assert.True(DLCHelper.IsDeckPurchased("Guise"));
        }

        [Fact]
        public void SavedGameLoadsBackToTheSameState()
        {
            var consoleGame = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 5, TextWriter.Null);
            // Twelve phases are played, so the saved game is taken mid-game rather than at set-up.
            for (int i = 0; i < 12; i++)
            {
                consoleGame.PlayNextPhase();
            }
            Game game = consoleGame.GameController.Game;

            // SaveGame reports success with true. The same name is used to load and then delete
            // the save.
            Assert.True(GameSerializer.SaveGame(game, "ViewTests"));
            Game loaded = GameSerializer.LoadGame("ViewTests");
            GameSerializer.DeleteSaveFilename("ViewTests");

            // The loaded game must produce the same state string and the same active phase text.
            Assert.Equal(game.ToStateString(), loaded.ToStateString());
            Assert.Equal(game.ActiveTurnPhase.ToString(), loaded.ActiveTurnPhase.ToString());
            // Once deleted, loading the name gives null.
            Assert.Null(GameSerializer.LoadGame("ViewTests"));
        }

        [Fact]
        public void WeeklyScenarioBecomesAGameSetUp()
        {
            var scenario = new Scenario();
            scenario[Scenario.VillainsKey] = new List<object> { "Omnitron" };
            scenario[Scenario.HeroesKey] = new List<object> { "Legacy", "Ra", "Haka" };
            scenario[Scenario.EnvironmentsKey] = new List<object> { "RookCity" };
            scenario[Scenario.VariantsKey] = new Dictionary<string, object> { { "Omnitron", "CosmicOmnitronCharacter" } };
            // Each save is waited on synchronously, so the periodical exists before it is fetched.
            scenario.SaveAsync().Wait();
            var periodical = new Periodical();
            periodical[Periodical.ScenarioKey] = scenario;
            // The start date is one day in the past.
            periodical[Periodical.StartDateKey] = DateTime.UtcNow.AddDays(-1);
            periodical.SaveAsync().Wait();

            // The fetch is awaited with an empty callback, and the periodical is then looked up by
            // its object id.
            ScenarioManager.FetchAllPeriodicalsAsync(periodicals => { }).Wait();
            var setUp = NewGameDataContainer.CreateInstance();
            setUp.ConfigureWithScenario(ScenarioManager.GetPeriodicalByID(periodical.ObjectId).Scenario);

            Assert.Null(setUp.Validate());
            var game = StartBoard(setUp);
            Assert.Equal(new[] { "Omnitron", "Legacy", "Ra", "Haka", "RookCity" }, game.TurnTakers.Select(t => t.Identifier));
            // The scenario's variants entry must become the villain's promo, so the first turn
            // taker plays the CosmicOmnitronCharacter card.
            Assert.Equal("CosmicOmnitronCharacter", game.TurnTakers.First().CharacterCard.PromoIdentifierOrIdentifier);
        }

        [Fact]
        public void KeyboardControllerAddedLastIsTheEnabledInstance()
        {
            // The main menu's controller, then help's over it, each woken as Unity adds it.
            var mainMenu = new GameObject("MainMenu").AddComponent<MainMenuKeyboardController>();
            var help = new GameObject("Help").AddComponent<HelpKeyboardController>();

            // The controller added last becomes the static Instance and stays enabled, while the
            // earlier one is disabled.
            Assert.Same(help, KeyboardController.Instance);
            Assert.True(help.enabled);
            Assert.False(mainMenu.enabled);
            UnityEngine.Object.Destroy(mainMenu.gameObject);
            UnityEngine.Object.Destroy(help.gameObject);
        }

        [Fact]
        public void RoomGetsANameWhenNoComicTitleIsLoaded()
        {
            // No deck list names a comic, so there is nothing to draw and the fallback name is used.
            var naming = Task.Run(() => RoomNameGenerator.GetRandomName());
            Assert.True(naming.Wait(TimeSpan.FromSeconds(30)));
            Assert.StartsWith("Handelabra Comics #", naming.Result);
        }

        [Fact]
        public void StartUpReadiesBackendAndAnalyticsAppliesSavedOptionsAndOpensMainMenu()
        {
            // Saved options are written before the scene starts, so the splash screen's Start can
            // read and apply them.
            PlayerPrefsX.SetInt(GameConstants.ScreenResolutionWidthKey, 1280);
            PlayerPrefsX.SetInt(GameConstants.ScreenResolutionHeightKey, 720);
            PlayerPrefsX.SetFloat(GameConstants.MusicVolumeKey, 0.25f);
            PlayerPrefsX.SetFloat(GameConstants.EffectsVolumeKey, 0.5f);
            var googleAnalytics = new GoogleAnalyticsV4();

            // As Unity starts the first scene: its objects are made (Awake, OnEnable), then sent Start.
            SceneManager.LoadScene("SplashScreen");
            // The audio controller is created before the splash screen controller, so it exists
            // when Start runs and category volumes can be read.
            new GameObject("AudioController").AddComponent<AudioController>();
            var splashScreen = new GameObject("SplashScreen").AddComponent<SplashScreenViewController>();
            splashScreen.GoogleAnalytics = googleAnalytics;
            splashScreen.gameObject.SendMessage("Start");

            Assert.True(ParseManager.Initialized);
            Assert.Same(googleAnalytics, typeof(Analytics).GetField("_googleAnalytics", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
            Assert.Equal(0.25f, AudioController.GetCategoryVolume(GameConstants.MusicCategory));
            Assert.Equal(0.5f, AudioController.GetCategoryVolume(GameConstants.EffectsCategory));
            // The UI sound volume must match the effects volume, 0.5, not the music volume.
            Assert.Equal(0.5f, NGUITools.soundVolume);
            // Start must leave MainMenu as the active scene.
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void HelpFindsEveryPageTheCodeAsksFor()
        {
            // The stand-in wakes the panel as it is added, with no file yet; the shipped help file is
            // then set, as the scene sets it, and the panel woken again to read it.
            var panel = new GameObject("HelpPanel").AddComponent<HelpPanel>();
            panel.HelpDataFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Help.json")));
            // The second Awake reads the help file that has just been assigned.
            panel.gameObject.SendMessage("Awake");
            // _currentPage is private, so reflection is the only way to see which page ShowPage or
            // ShowSection picked.
            var currentPage = typeof(HelpPanel).GetField("_currentPage", BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var pageId in new[] { "playing-cards", "using-powers", "turn-villain", "turn-environment", "target-selection" })
            {
                // Each requested page id in the gameplay section must become the current page, so
                // a missing id would fail here.
                panel.ShowPage("gameplay", pageId);
                Assert.Equal(pageId, ((HelpPage)currentPage.GetValue(panel)).Identifier);
            }
            // Showing a section alone must pick a page that belongs to the multiplayer section.
            panel.ShowSection("multiplayer");
            Assert.Equal("multiplayer", ((HelpPage)currentPage.GetValue(panel)).Section.Identifier);
            UnityEngine.Object.Destroy(panel.gameObject);
        }

        [Fact]
        public void OptionsCheckboxStoresTheUsersFirstChange()
        {
            // The key is deleted first, so the checkbox starts with no stored value and the first
            // click is what gets saved.
            PlayerPrefsX.DeleteKey(GameConstants.OpenHandsKey);
            var options = new GameObject("OpenHands");
            // The object is kept inactive while the components are added and the key and default
            // are assigned.
            options.SetActive(false);
            var toggle = options.AddComponent<UIToggle>();
            var checkbox = options.AddComponent<OptionsCheckbox>();
            checkbox.PlayerPrefsKey = GameConstants.OpenHandsKey;
            checkbox.DefaultValue = GameConstants.OpenHandsDefaultValue;

            // As Unity opens the options panel: enabled, then started; then the user clicks once.
            options.SetActive(true);
            options.SendMessage("OnEnable");
            options.SendMessage("Start");
            // The user's click is imitated by setting the toggle value, after which the key must
            // exist and hold true.
            toggle.value = true;

            Assert.True(PlayerPrefsX.HasKey(GameConstants.OpenHandsKey));
            Assert.True(PlayerPrefsX.GetBool(GameConstants.OpenHandsKey));
            UnityEngine.Object.Destroy(options);
        }

        [Fact]
        public void WeeklyScenarioKeepsItsVariantsWhenSetUpAgain()
        {
            var scenario = new Scenario();
            scenario[Scenario.VillainsKey] = new List<object> { "Omnitron" };
            scenario[Scenario.HeroesKey] = new List<object> { "Legacy", "Ra", "Haka" };
            scenario[Scenario.EnvironmentsKey] = new List<object> { "RookCity" };
            scenario[Scenario.VariantsKey] = new Dictionary<string, object> { { "Omnitron", "CosmicOmnitronCharacter" } };
            var setUp = NewGameDataContainer.CreateInstance();

            // As when the same weekly game is chosen a second time.
            setUp.ConfigureWithScenario(scenario);
            setUp.ConfigureWithScenario(scenario);

            // The variant must survive configuring twice, so the first turn taker still uses
            // CosmicOmnitronCharacter.
            Assert.Equal("CosmicOmnitronCharacter", StartBoard(setUp).TurnTakers.First().CharacterCard.PromoIdentifierOrIdentifier);
        }

        [Fact]
        public void CoreAssetBundleIsLookedForInStreamingAssetsOnDesktop()
        {
            // On desktop the core bundle path is Core-Standalone.unity3d inside
            // Application.streamingAssetsPath.
            Assert.Equal(Path.Combine(Application.streamingAssetsPath, "Core-Standalone.unity3d"), DLCHelper.AssetBundlePathForExpansionIdentifier(ResourceHelper.CoreAssetBundleIdentifier));
        }

        [Fact]
        public void WeeklyGameWithNoVillainStillShowsItsButtons()
        {
            // This scenario has no villains entry, and its periodical has no start date.
            var scenario = new Scenario();
            scenario[Scenario.HeroesKey] = new List<object> { "Legacy", "Ra", "Haka" };
            scenario[Scenario.EnvironmentsKey] = new List<object> { "RookCity" };
            scenario.SaveAsync().Wait();
            var periodical = new Periodical();
            periodical[Periodical.ScenarioKey] = scenario;
            periodical.SaveAsync().Wait();
            var view = new GameObject("PeriodicalView").AddComponent<PeriodicalView>();
            // Only the villain texture and the new-game label are assigned, the minimum this check
            // reads.
            view.LargeVillainTexture = new GameObject("LargeVillain").AddComponent<UITexture>();
            view.NewGameLabel = new GameObject("NewGame").AddComponent<UILabel>();

            view.ConfigureWithPeriodical(periodical);

            // Even without a villain, the label must read "New Game". Each of the three separately
            // created objects is destroyed afterwards.
            Assert.Equal("New Game", view.NewGameLabel.text);
            UnityEngine.Object.Destroy(view.gameObject);
            UnityEngine.Object.Destroy(view.LargeVillainTexture.gameObject);
            UnityEngine.Object.Destroy(view.NewGameLabel.gameObject);
        }

        [Fact]
        public void CardSelectionWithNoChoicesStillGetsAPresentation()
        {
            var consoleGame = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 5, TextWriter.Null);
            var gameController = consoleGame.GameController;
            var legacy = gameController.FindHeroTurnTakerController(gameController.FindTurnTakerController("Legacy").TurnTaker.ToHero());
            // The decision is built with an empty card list, so there is nothing to choose.
            var decision = new Handelabra.Sentinels.Engine.Controller.SelectCardDecision(gameController, legacy, Handelabra.Sentinels.Engine.Controller.SelectionType.PlayCard, new Card[0]);

            var presentation = new UIDecisionPresentation(decision, new[] { decision });

            // With no choices, CardChoices stays null and the presentation falls back to the
            // Window style.
            Assert.Null(presentation.CardChoices);
            Assert.Equal(DecisionPresentationStyle.Window, presentation.PresentationStyle);
        }

        [Fact]
        public void HandSortsACardViewWithoutACardAfterTheOthers()
        {
            var consoleGame = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 5, TextWriter.Null);
            var table = new GameObject("Hand").AddComponent<UIHandTable>();
            // The empty card view is parented first and the held one second, so creation order
            // alone would put empty first.
            var empty = new GameObject("Empty").AddComponent<UICardView>();
            empty.transform.parent = table.transform;
            var held = new GameObject("Held").AddComponent<UICardView>();
            held.transform.parent = table.transform;
            held.Card = consoleGame.GameController.FindCardController("LegacyCharacter").Card;

            // GetChildList must place the view that holds a card before the view without one.
            Assert.Equal(new[] { held.transform, empty.transform }, table.GetChildList());
            UnityEngine.Object.Destroy(table.gameObject);
        }

        [Fact]
        public void KeyboardControllerResetsTheColorOfTheObjectsItIsGiven()
        {
            var keyboard = new GameObject("MainMenu").AddComponent<MainMenuKeyboardController>();
            var item = new GameObject("Item");
            var sprite = item.AddComponent<UISprite>();
            // The button's default color is white and the sprite is tinted red, so a reset is
            // visible.
            item.AddComponent<UIButton>().defaultColor = Color.white;
            sprite.color = Color.red;

            // AssureNotSelected is private, so it is invoked through reflection with an array
            // holding the single item.
            typeof(KeyboardController).GetMethod("AssureNotSelected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(keyboard, new object[] { new[] { item } });

            // The sprite must return to the button's default color.
            Assert.Equal(Color.white, sprite.color);
            UnityEngine.Object.Destroy(keyboard.gameObject);
            UnityEngine.Object.Destroy(item);
        }
    }
}
