/*
 * Routes app and gameplay telemetry to up to four backends through static methods. Initialize
 * starts the Google Analytics and Flurry sessions, reports an app open to Parse when Parse is
 * ready, and sends a Startup custom event to Unity Analytics. Each public Log helper builds a
 * small parameter dictionary and passes it to one of the two LogEvent overloads, or calls LogError
 * or LogScreen; these always write to the Unity console and then forward to each backend whose
 * static enabled flag is set. Those flags are shared state: Flurry and Google stay off until
 * Initialize runs, while Unity is on from the start but only receives events marked important.
 * Game start and end events describe the lineup through BuildGameParameters, which flattens a Game
 * into slot or hero keys padded to five entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;
using Prime31;
using Parse;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine.Analytics;
using Debug = UnityEngine.Debug;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class Analytics
	{
		// Flurry keys
		private const string FlurryDevelopmentKey_iOS = "YOUR_FLURRY_DEVELOPMENT_KEY_IOS";
		private const string FlurryProductionKey_iOS = "YOUR_FLURRY_PRODUCTION_KEY_IOS";

		private const string FlurryDevelopmentKey_Android = "YOUR_FLURRY_DEVELOPMENT_KEY_ANDROID";
		private const string FlurryProductionKey_Android = "YOUR_FLURRY_PRODUCTION_KEY_ANDROID";

		/// <summary>
		/// Unity starts enabled, so important events reach Unity Analytics even before Initialize
		/// runs. The other two flags are only turned on inside Initialize, and they also guard
		/// every use of _googleAnalytics, which stays null until then.
		/// </summary>
		private static bool UnityEnabled = true;
		private static bool FlurryEnabled = false;
		private static bool GoogleEnabled = false;
		private static GoogleAnalyticsV4 _googleAnalytics;

		/// <summary>
		/// Must run before Flurry or Google receive anything, because only this method sets their
		/// flags and stores the tracker. Order here is Google session, then Flurry session, then
		/// Parse, then the Startup event to Unity.
		/// </summary>
		public static void Initialize(GoogleAnalyticsV4 googleAnalytics)
		{
			_googleAnalytics = googleAnalytics;
			GoogleEnabled = true;
			_googleAnalytics.StartSession();

			string key = null;
			key = FlurryProductionKey_Android;

			FlurryAnalytics.startSession(key, false);
			if (key != null)
			{
				Debug.Log("Used Flurry Key");
				FlurryEnabled = true;
			}
			else
			{
				Debug.Log("Not using Flurry");
			}

			// Parse is only told about the app opening if its manager finished initializing before
			// this call; otherwise this launch is not reported to Parse.
			if (ParseManager.Initialized)
			{
				ParseAnalytics.TrackAppOpenedAsync();
			}

			// Send the greater startup event
			var dict = new Dictionary<string, object>();
			// The Startup payload holds build flags from GameConstants and goes straight to
			// UnityEngine.Analytics, so it bypasses LogEvent and never reaches Flurry or Google,
			// and it is sent whether or not the event is marked important.
			dict["platform"] = GameConstants.Platform;
			dict["store"] = GameConstants.Store;
			dict["production"] = GameConstants.IsProduction;
			dict["beta"] = GameConstants.IsBeta;
			dict["learnToPlay"] = GameConstants.IsLearnToPlay;

			AnalyticsResult result = UnityEngine.Analytics.Analytics.CustomEvent("Startup", dict);
			// A non-Ok result is only logged as a warning; initialization carries on either way.
			if (result != AnalyticsResult.Ok)
			{
				Debug.LogWarningFormat("Unity Analytics error: {0}", result);
			}
		}

		/// <summary>
		/// Parameterless overload. Flurry and Google get every event once enabled; Unity gets it
		/// only when important is true.
		/// </summary>
		public static void LogEvent(string name, bool prependSceneName = false, bool important = false)
		{
			if (prependSceneName)
			{
				// Prefixes the active scene name and a space, e.g. scene "MainMenu" with name
				// "Options" gives "MainMenu Options", and that prefixed name is what every backend
				// and the console see.
				name = SceneManager.GetActiveScene().name + " " + name;
			}

			Debug.Log("Analytics event: " + name);
			if (FlurryEnabled)
			{
				FlurryAnalytics.logEvent(name, false);
			}
			if (GoogleEnabled)
			{
				_googleAnalytics.LogEvent(new EventHitBuilder()
					.SetEventCategory("Events")
					.SetEventAction(name));
			}

			// Both conditions are needed: Unity is enabled by default, so the important flag alone
			// decides whether Unity Analytics gets this event.
			if (UnityEnabled && important)
			{
				AnalyticsResult result = UnityEngine.Analytics.Analytics.CustomEvent(name);
				if (result != AnalyticsResult.Ok)
				{
					Debug.LogWarningFormat("Unity Analytics error: {0}", result);
				}
			}
		}

		/// <summary>
		/// Parameterized overload. Flurry and Google get a string-only copy of parameters, while
		/// Unity gets the original dictionary with bools and numbers unchanged. boolTrue and
		/// boolFalse set the wording for bools, e.g. LogRequiredExpansionToggled passes "on"/"off",
		/// so a value of true is sent as on instead of yes.
		/// </summary>
		public static void LogEvent(string name, Dictionary<string, object> parameters, string boolTrue = "yes", string boolFalse = "no", bool important = false)
		{
			Debug.Log("Analytics event: " + name);

			// Convert bool params to strings
			var flurryParams = new Dictionary<string, string>();
			// The conversion runs even when no backend is enabled. Non-bool values use ToString,
			// so an int 3 becomes "3" and an enum becomes its name.
			foreach (var kvp in parameters)
			{
				string val;
				if (kvp.Value is bool)
				{
					val = ((bool)kvp.Value) ? boolTrue : boolFalse;
				}
				else
				{
					val = kvp.Value.ToString();
				}
				flurryParams[kvp.Key] = val;
			}

			if (FlurryEnabled)
			{
				FlurryAnalytics.logEvent(name, flurryParams, false);
			}

			if (GoogleEnabled)
			{
				// Google Analytics assumably only lets you put one custom dimension per event,
				// so just dump all the parameters into it...
				var json = flurryParams.toJson();
				// The whole converted parameter set is serialized with toJson and stored in custom
				// dimension 1, with "Events" as the category and the event name as the action,
				// matching the parameterless overload.
				_googleAnalytics.LogEvent(new EventHitBuilder()
					.SetEventCategory("Events")
					.SetEventAction(name)
					.SetCustomDimension(1, json));
			}

			if (UnityEnabled && important)
			{
				// Unity receives the untouched parameters; on failure the warning includes them as
				// JSON so the rejected payload is visible in the log.
				AnalyticsResult result = UnityEngine.Analytics.Analytics.CustomEvent(name, parameters);
				if (result != AnalyticsResult.Ok)
				{
					Debug.LogWarningFormat("Unity Analytics error: {0} parameters: {1}", result, parameters.toJson());
				}
			}
		}

		/// <summary>
		/// Errors always reach the Unity console as errors; Google gets them as exception hits
		/// carrying the fatal flag, and neither Flurry nor Unity Analytics is told.
		/// </summary>
		public static void LogError(string message, bool isFatal = false)
		{
			Debug.LogError(message);
			if (GoogleEnabled)
			{
				_googleAnalytics.LogException(message, isFatal);
			}
		}

		/// <summary>
		/// Screen views go only to the console and to Google Analytics.
		/// </summary>
		public static void LogScreen(string screen)
		{
			Debug.Log("Analytics screen: " + screen);
			if (GoogleEnabled)
			{
				_googleAnalytics.LogScreen(screen);
			}
		}

		/// <summary>
		/// The deck browser helpers log nothing for a null or empty identifier; otherwise each
		/// sends it under the key "identifier".
		/// </summary>
		public static void LogDeckBrowserMenuSelect(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("DeckBrowserMenu Select", parameters);
			}
		}

		public static void LogDeckBrowserShowCards(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("DeckBrowserDetail Show Cards", parameters);
			}
		}

		public static void LogDeckBrowserShowBio(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("DeckBrowserDetail Show Bio", parameters);
			}
		}

		public static void LogDeckBrowserNext(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("DeckBrowserDetail Next", parameters);
			}
		}

		public static void LogDeckBrowserPrevious(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("DeckBrowserDetail Previous", parameters);
			}
		}

		/// <summary>
		/// Sends both the page's section identifier and the page identifier; a null page logs
		/// nothing.
		/// </summary>
		public static void LogHelpPanelShowPage(HelpPage page)
		{
			if (page != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["section"] = page.Section.Identifier;
				parameters["page"] = page.Identifier;
				LogEvent("Help Panel Show Page", parameters);
			}
		}

		public static void LogHelpPanelNavigateToSection(string identifier)
		{
			if (!string.IsNullOrEmpty(identifier))
			{
				var parameters = new Dictionary<string, object>();
				parameters["section"] = identifier;
				LogEvent("Help Panel Navigate To Section", parameters);
			}
		}

		/// <summary>
		/// The option key becomes part of the event name, e.g. key "Music" switched off logs
		/// "Options Toggle Music" with value=no for Flurry and Google. It is not important, so
		/// Unity does not receive it.
		/// </summary>
		public static void LogOptionsCheckboxChanged(string key, bool value)
		{
			if (!string.IsNullOrEmpty(key))
			{
				var parameters = new Dictionary<string, object>();
				parameters["value"] = value;
				LogEvent("Options Toggle " + key, parameters);
			}
		}

		/// <summary>
		/// Flattens a game's lineup into analytics parameters. Team mode writes slot1 to slot5 plus
		/// comma-joined advanced and challenge strings; normal mode writes villainCharacter,
		/// heroCharacter1 to heroCharacter5 and bool advanced and challenge. Both add environment,
		/// the first environment turn taker's identifier, or null when there is none.
		/// </summary>
		private static Dictionary<string, object> BuildGameParameters(Game game)
		{
			var parameters = new Dictionary<string, object>();

			if (game.IsVillainTeamMode)
			{
				// slotIndex is declared outside the loop so the padding loop below continues from
				// where the villain count stopped.
				int slotIndex = 1;
				for (; slotIndex <= game.VillainTurnTakers.Count(); slotIndex++)
				{
					// Villains and heroes are paired by position, so slot N holds villain N and
					// hero N. This needs at least as many hero turn takers as villain turn takers,
					// or ElementAt throws.
					var villainer = game.VillainTurnTakers.ElementAt(slotIndex - 1);
					var heroer = game.HeroTurnTakers.ElementAt(slotIndex - 1);

					var characters = new List<string>{};
					// The identifier chosen at setup wins; when it is null the current character
					// card's promo-or-plain identifier is used instead. The same fallback is
					// applied to every turn taker below.
					var villainString = villainer.InitialCharacterCardIdentifier ?? villainer.CharacterCard.PromoIdentifierOrIdentifier;
					characters.Add(villainString);

					var heroString = heroer.InitialCharacterCardIdentifier ?? heroer.CharacterCard.PromoIdentifierOrIdentifier;
					characters.Add(heroString);

					// For a hero with several character cards the list grows by each individual
					// card identifier after the main hero, giving villain, hero, then each member.
					if (heroer.HasMultipleCharacterCards)
					{
						if (heroer.InitialCharacterCardIdentifiers != null)
						{
							characters.AddRange(heroer.InitialCharacterCardIdentifiers);
						}
						else
						{
							var heroChararacters = heroer.CharacterCards.Select(c => c.PromoIdentifierOrIdentifier);
							characters.AddRange(heroChararacters);
						}
					}

					// ToRecursiveString with a comma separator combines the list into one value
					// per slot.
					parameters["slot" + slotIndex] = characters.ToRecursiveString(",");
				}

				// Pads the remaining slots up to five with "none", e.g. three villains leave slot4
				// and slot5 as none; with five or more villains no padding is added.
				for (; slotIndex <= 5; slotIndex++)
				{
					parameters["slot" + slotIndex] = "none";
				}

				// In team mode difficulty is per villain, so these are strings such as
				// "yes,no,yes" in villain order rather than bools.
				parameters["advanced"] = game.VillainTurnTakers.Select(tt => tt.IsAdvanced ? "yes" : "no").ToRecursiveString(",");
				parameters["challenge"] = game.VillainTurnTakers.Select(tt => tt.IsChallenge ? "yes" : "no").ToRecursiveString(",");
			}
			else
			{
				// Normal mode takes the first turn taker in the game as the villain.
				var villainTurnTaker = game.TurnTakers.First();
				var villainString = villainTurnTaker.InitialCharacterCardIdentifier ?? villainTurnTaker.CharacterCard.PromoIdentifierOrIdentifier;

				parameters["villainCharacter"] = villainString;
				int heroIndex = 1;
				// heroIndex starts at 1 and follows the order of HeroTurnTakers; after the loop it
				// is one past the last hero, so the padding loop carries on from there.
				foreach (var heroTurnTaker in game.HeroTurnTakers)
				{
					string heroString = null;
					// A hero with several character cards is sent as one comma-joined value of the
					// main identifier followed by each card's identifier; a single-card hero is
					// sent as just its identifier.
					if (heroTurnTaker.HasMultipleCharacterCards)
					{
						var characters = new List<string>{};
						characters.Add(heroTurnTaker.InitialCharacterCardIdentifier ?? heroTurnTaker.CharacterCard.PromoIdentifierOrIdentifier);
						if (heroTurnTaker.InitialCharacterCardIdentifiers != null)
						{
							characters.AddRange(heroTurnTaker.InitialCharacterCardIdentifiers);
						}
						else
						{
							characters.AddRange(heroTurnTaker.CharacterCards.Select(c => c.PromoIdentifierOrIdentifier));
						}
						heroString = characters.ToRecursiveString(",");
					}
					else
					{
						heroString = heroTurnTaker.InitialCharacterCardIdentifier ?? heroTurnTaker.CharacterCard.PromoIdentifierOrIdentifier;
					}

					parameters["heroCharacter" + heroIndex] = heroString;
					heroIndex++;
				}
				// Pads up to heroCharacter5 with "none", e.g. three heroes leave heroCharacter4
				// and heroCharacter5 as none.
				for (; heroIndex <= 5; heroIndex++)
				{
					parameters["heroCharacter" + heroIndex] = "none";
				}

				// These stay bools, so LogEvent turns them into yes or no for Flurry and Google
				// while Unity gets true or false.
				parameters["advanced"] = game.IsAdvanced;
				parameters["challenge"] = game.IsChallenge;
			}

			parameters["environment"] = game.EnvironmentTurnTakers.Select(t => t.Identifier).FirstOrDefault();
			return parameters;
		}

		/// <summary>
		/// Name precedence: tutorial beats continued, and team mode appends a suffix, e.g. a
		/// continued team game logs "Game Continue (Team Mode)". Marked important, so Unity
		/// receives it. A null game logs nothing.
		/// </summary>
		public static void LogStartGame(Game game, bool isTutorial, bool isContinued)
		{
			if (game != null)
			{
				var parameters = BuildGameParameters(game);
				string name = "Game Start";
				if (isTutorial)
				{
					name = "Game Start Tutorial";
				}
				else if (isContinued)
				{
					name = "Game Continue";
				}

				if (game.IsVillainTeamMode)
				{
					name += " (Team Mode)";
				}

				LogEvent(name, parameters, important: true);
			}
		}

		/// <summary>
		/// Reuses the lineup parameters from the action's game and adds the ending result as text
		/// and won as a bool, so Flurry and Google see won=yes or won=no.
		/// </summary>
		public static void LogGameOver(GameOverAction action)
		{
			if (action != null)
			{
				var parameters = BuildGameParameters(action.GameController.Game);
				parameters["result"] = action.EndingResult.ToString();
				parameters["won"] = action.ResultIsVictory;
				string name = "Game End";
				if (action.GameController.Game.IsVillainTeamMode)
				{
					name += " (Team Mode)";
				}

				LogEvent(name, parameters, important: true);
			}
		}

		/// <summary>
		/// turnPhaseIndex is an int that Flurry and Google receive as its ToString text; turn is
		/// the identifier of the undo file's turn taker and phase is the phase's ToString text.
		/// </summary>
		public static void LogSelectUndo(UndoManager.UndoFile undoFile)
		{
			if (undoFile != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["turnPhaseIndex"] = undoFile.TurnPhaseIndex;
				parameters["turn"] = undoFile.TurnTaker.Identifier;
				parameters["phase"] = undoFile.Phase.ToString();

				LogEvent("Game Select Undo", parameters);
			}
		}

		/// <summary>
		/// Shared by the full-card helpers: the card identifier is always sent, the location name
		/// only when the card has a location. A null card logs nothing.
		/// </summary>
		private static void LogCardEvent(string eventName, Card card)
		{
			if (card != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["card"] = card.Identifier;
				if (card.Location != null)
				{
					parameters["location"] = card.Location.Name.ToString();
				}
				LogEvent(eventName, parameters);
			}
		}

		public static void LogShowFullCard(Card card)
		{
			LogCardEvent("Game Show Full Card", card);
		}

		public static void LogShowNextFullCard(Card card)
		{
			LogCardEvent("Game Show Full Card (Next)", card);
		}

		public static void LogShowPreviousFullCard(Card card)
		{
			LogCardEvent("Game Show Full Card (Previous)", card);
		}

		public static void LogShowDamagePreviewFullCard(Card card)
		{
			LogCardEvent("Game Show Full Card (Damage Preview)", card);
		}

		public static void LogShowEffectListFullCard(Card card)
		{
			LogCardEvent("Game Show Full Card (Effect List)", card);
		}

		public static void LogShowHeroDetailPopup(HeroTurnTaker hero)
		{
			if (hero != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["hero"] = hero.Identifier;
				LogEvent("Game Show Hero Detail", parameters);
			}
		}

		/// <summary>
		/// Answer, presentation and decision must all be non-null or nothing is logged. Both
		/// play-card selection types log "Game Card Played", UsePower logs "Game Power Used", and
		/// every other type keeps the generic name; the selection type and interaction are sent in
		/// every case.
		/// </summary>
		public static void LogDecisionAnswered(UIDecisionAnswer answer, DecisionAnswerInteraction interaction)
		{
			if (answer != null && answer.DecisionPresentation != null && answer.DecisionPresentation.Decision != null)
			{
				var decision = answer.DecisionPresentation.Decision;
				var parameters = new Dictionary<string, object>();
				parameters["selectionType"] = decision.SelectionType.ToString();
				parameters["interaction"] = interaction.ToString();

				string eventName = "Game Decision Answered";
				if (decision.SelectionType == SelectionType.PlayCard || decision.SelectionType == SelectionType.PlayCardNowOptional)
				{
					eventName = "Game Card Played";
				}
				else if (decision.SelectionType == SelectionType.UsePower)
				{
					eventName = "Game Power Used";
				}

				LogEvent(eventName, parameters);
			}
		}

		/// <summary>
		/// The owning turn taker is preferred, and the owning card is only sent when there is no
		/// owner turn taker. Trash and under-card locations get their own event names; any other
		/// location uses the generic window name.
		/// </summary>
		public static void LogShowCardsWindow(Location location)
		{
			if (location != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["location"] = location.Name.ToString();
				if (location.OwnerTurnTaker != null)
				{
					parameters["turnTaker"] = location.OwnerTurnTaker.Identifier;
				}
				else if (location.OwnerCard != null)
				{
					parameters["card"] = location.OwnerCard.Identifier;
				}

				string eventName = "Game Show Cards Window";
				if (location.Name == LocationName.Trash)
				{
					eventName = "Game Show Trash";
				}
				else if (location.Name == LocationName.UnderCard)
				{
					eventName = "Game Show Cards Under";
				}
				LogEvent(eventName, parameters);
			}

		}

		/// <summary>
		/// These setup helpers skip only null identifiers, so unlike the deck browser helpers an
		/// empty string is still logged.
		/// </summary>
		public static void LogSetupGameVariantsTapped(string deckIdentifier)
		{
			if (deckIdentifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = deckIdentifier;
				LogEvent("SetupGame Variants Tapped", parameters);
			}
		}

		public static void LogSetupGameVariantLearnMore(string identifier)
		{
			if (identifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("SetupGame Variant Learn More", parameters);
			}
		}

		public static void LogSetupGameVariantCheatUnlocked(string identifier)
		{
			if (identifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("SetupGame Variant Cheat Unlocked", parameters);
			}
		}

		public static void LogSetupGameExpansionPurchaseShown(string deckIdentifier)
		{
			if (deckIdentifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = deckIdentifier;
				LogEvent("SetupGame Expansion Purchase Shown", parameters);
			}
		}

		public static void LogSetupGameExpansionPurchaseBuyPressed(string expansionIdentifier)
		{
			if (expansionIdentifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = expansionIdentifier;
				LogEvent("SetupGame Expansion Purchase Buy Pressed", parameters);
			}
		}

		public static void LogSetupGameExpansionUpdatePressed(string expansionIdentifier)
		{
			if (expansionIdentifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = expansionIdentifier;
				LogEvent("SetupGame Expansion Update Pressed", parameters);
			}
		}

		public static void LogSetupGameExpansionPurchaseSeasonPassPressed(string expansionIdentifier)
		{
			if (expansionIdentifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = expansionIdentifier;
				LogEvent("SetupGame Expansion Purchase Season Pass Pressed", parameters);
			}
		}

		/// <summary>
		/// The choice is sent as the text "foil" or "regular" rather than as a bool.
		/// </summary>
		public static void LogSetupGameFoilWelcomeButtonPressed(bool defaultToFoils)
		{
			var parameters = new Dictionary<string, object>();
			parameters["default"] = defaultToFoils ? "foil" : "regular";
			LogEvent("SetupGame Foil Welcome Button Pressed", parameters);
		}

		public static void LogDeckBrowserVariantsTapped(string deckIdentifier)
		{
			if (deckIdentifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = deckIdentifier;
				LogEvent("DeckBrowserDetail Variants Tapped", parameters);
			}
		}

		/// <summary>
		/// Variant unlocks are important, so Unity Analytics receives them as well.
		/// </summary>
		public static void LogVariantUnlocked(string identifier)
		{
			if (identifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = identifier;
				LogEvent("Variant Unlocked", parameters, important: true);
			}
		}

		/// <summary>
		/// Purchase, download and product-shown events all go through LogProductEvent and are
		/// therefore important.
		/// </summary>
		public static void LogInitiatePurchase(Product product)
		{
			LogProductEvent("Purchase Initiated", product);
		}

		public static void LogInitiateDownload(Product product)
		{
			LogProductEvent("Download Initiated", product);
		}

		/// <summary>
		/// Uses the parameterless overload without the important flag, so Unity does not receive
		/// it.
		/// </summary>
		public static void LogRestorePurchases()
		{
			LogEvent("Restore Purchases");
		}

		public static void LogPurchaseTransactionCompleted(Product product)
		{
			LogProductEvent("Purchase Transaction Completed", product);
		}

		public static void LogPurchaseTransactionFailed(Product product)
		{
			LogProductEvent("Purchase Transaction Failed", product);
		}

		public static void LogPurchaseTransactionCancelled(Product product)
		{
			LogProductEvent("Purchase Transaction Cancelled", product);
		}

		public static void LogPurchaseDownloadCompleted(Product product)
		{
			LogProductEvent("Purchase Download Completed", product);
		}

		public static void LogProductShown(Product product)
		{
			LogProductEvent("Product Shown", product);
		}

		public static void LogExpansionInfoShown(string expansionIdentifier, string context)
		{
			LogExpansionInfoEvent("Expansion Info Shown", expansionIdentifier, context);
		}

		public static void LogExpansionInfoPositiveAction(string expansionIdentifier, string context)
		{
			LogExpansionInfoEvent("Expansion Info Positive Action", expansionIdentifier, context);
		}

		public static void LogExpansionInfoNegativeAction(string expansionIdentifier, string context)
		{
			LogExpansionInfoEvent("Expansion Info Negative Action", expansionIdentifier, context);
		}

		/// <summary>
		/// Each parameter is added only when non-null, and the event is logged even when both are
		/// null and the parameter set is empty.
		/// </summary>
		private static void LogExpansionInfoEvent(string eventName, string expansionIdentifier, string context)
		{
			var parameters = new Dictionary<string, object>();
			if (expansionIdentifier != null)
			{
				parameters["expansionIdentifier"] = expansionIdentifier;
			}
			if (context != null)
			{
				parameters["context"] = context;
			}
			LogEvent(eventName, parameters);
		}

		/// <summary>
		/// Both the product and its identifier must be non-null, otherwise nothing is logged.
		/// </summary>
		private static void LogProductEvent(string eventName, Product product)
		{
			if (product != null && product.Identifier != null)
			{
				var parameters = new Dictionary<string, object>();
				parameters["identifier"] = product.Identifier;
				LogEvent(eventName, parameters, important: true);
			}
		}

		/// <summary>
		/// The hero key is left out when null, but the event is still sent.
		/// </summary>
		public static void LogMultiplayerQuickPlayHeroChanged(string heroName)
		{
			var parameters = new Dictionary<string, object>();
			if (heroName != null)
			{
				parameters["hero"] = heroName;
			}
			LogEvent("Multiplayer Quick Play Hero Changed", parameters);
		}

		public static void LogMultiplayerQuickPlay(string heroIdentifier)
		{
			var parameters = new Dictionary<string, object>();
			if (heroIdentifier != null)
			{
				parameters["hero"] = heroIdentifier;
			}
			LogEvent("Multiplayer Quick Play", parameters);
		}

		public static void LogRequiredExpansionToggled(string identifier, bool on)
		{
			var parameters = new Dictionary<string, object>();
			if (identifier != null)
			{
				parameters["expansion"] = identifier;
			}
			parameters["on"] = on;
			// Passes "on" and "off" as the bool wording, so Flurry and Google show on=on or
			// on=off.
			LogEvent("Multiplayer Required Expansion Toggled", parameters, "on", "off");
		}

		public static void LogVotingStyleChanged(GameConstants.VotingStyle style)
		{
			var parameters = new Dictionary<string, object>();
			parameters["style"] = style.ToString();
			LogEvent("Multiplayer Voting Style Changed", parameters);
		}

		public static void LogMultiplayerCustomGameCreated(ExitGames.Client.Photon.Hashtable settings)
		{
			LogEventWithMultiplayerSettings("Multiplayer Custom Game Created", settings);
		}

		/// <summary>
		/// isMaster stays a bool and is converted by LogEvent, while the player count is turned
		/// into text here; important, so Unity receives it too.
		/// </summary>
		public static void LogMultiplayerGameStarted()
		{
			var parameters = new Dictionary<string, object>();
			parameters["isMaster"] = MultiplayerManager.IsRoomMaster;
			parameters["numPlayers"] = MultiplayerManager.PlayersInCurrentRoom.Count.ToString();
			LogEvent("Multiplayer Game Started", parameters, important: true);
		}

		/// <summary>
		/// Copies a Photon hashtable into parameters with every key and value turned into text.
		/// Null values become the text "null", so LogEvent's later ToString is never called on a
		/// null value from here. A null hashtable logs the event with no parameters.
		/// </summary>
		private static void LogEventWithMultiplayerSettings(string eventName, ExitGames.Client.Photon.Hashtable settings)
		{
			var parameters = new Dictionary<string, object>();
			if (settings != null)
			{
				foreach (DictionaryEntry entry in settings)
				{
					parameters[entry.Key.ToString()] = (entry.Value == null) ? "null" : entry.Value.ToString();
				}
			}
			LogEvent(eventName, parameters);
		}

		public static void LogMultiplayerResyncRequested(int turnPhaseIndex, string turnTaker, string phase, string key)
		{
			var parameters = new Dictionary<string, object>();
			// The index is passed as an int and becomes text for Flurry and Google.
			parameters["turnPhaseIndex"] = turnPhaseIndex;
			parameters["turn"] = turnTaker;
			parameters["phase"] = phase;
			parameters["key"] = key;
			LogEvent("Multiplayer Resync Requested", parameters);
		}

		public static void LogMultiplayerResyncReceived(string key)
		{
			var parameters = new Dictionary<string, object>();
			parameters["key"] = key;
			LogEvent("Multiplayer Resync Received", parameters);
		}

		public static void LogMultiplayerPublicSlotsChanged(int number)
		{
			var parameters = new Dictionary<string, object>();
			// The slot count is sent as an int under "public" and becomes text for Flurry and
			// Google.
			parameters["public"] = number;
			LogEvent("Multiplayer Public Slots Changed", parameters);
		}

		public static void LogMultiplayerExpansionEnforcementChanged(bool enforce)
		{
			var parameters = new Dictionary<string, object>();
			parameters["enforce"] = enforce;
			LogEvent("Multiplayer Expansion Enforcement Changed", parameters);
		}

		/// <summary>
		/// Periodical events send the object id and title and are all important, so Unity receives
		/// them.
		/// </summary>
		private static void LogPeriodicalEvent(string eventName, Periodical periodical)
		{
			var parameters = new Dictionary<string, object>();
			parameters["id"] = periodical.ObjectId;
			parameters["title"] = periodical.Title;
			LogEvent(eventName, parameters, important: true);
		}

		public static void LogPeriodicalGamesPlayLocal(Periodical periodical)
		{
			LogPeriodicalEvent("PeriodicalGames Play Local", periodical);
		}

		public static void LogPeriodicalGamesPlayOnlineQuick(Periodical periodical)
		{
			LogPeriodicalEvent("PeriodicalGames Play Online Quick", periodical);
		}

		public static void LogPeriodicalGamesPlayOnlineCustom(Periodical periodical)
		{
			LogPeriodicalEvent("PeriodicalGames Play Online Custom", periodical);
		}

		public static void LogMultiplayerPlayCustomPeriodical(Periodical periodical)
		{
			LogPeriodicalEvent("Multiplayer Play Periodical Custom", periodical);
		}

		public static void LogMultiplayerPlayQuickPeriodical(Periodical periodical)
		{
			LogPeriodicalEvent("Multiplayer Play Periodical Quick", periodical);
		}

		public static void LogSetupGameToggleGameMode(GameSetupViewController.GameMode mode)
		{
			var parameters = new Dictionary<string, object>();
			// The mode enum is sent by its name.
			parameters["mode"] = mode.ToString();
			LogEvent("SetupGame Toggle Mode", parameters);
		}

		public static void LogSetupGameToggleVillainDifficulty(bool advanced, bool challenge)
		{
			var parameters = new Dictionary<string, object>();
			// Both flags are bools, so Flurry and Google see yes or no.
			parameters["advanced"] = advanced;
			parameters["challenge"] = challenge;
			LogEvent("SetupGame Toggle Villain Difficulty", parameters);
		}

		public static void LogSetupGameToggleTeamVillainDifficulty(string identifier, bool advanced, bool challenge)
		{
			var parameters = new Dictionary<string, object>();
			parameters["identifier"] = identifier;
			parameters["advanced"] = advanced;
			parameters["challenge"] = challenge;
			LogEvent("SetupGame Toggle Team Villain Difficulty", parameters);
		}

		public static void LogSetupGameShowNextMember(string identifier)
		{
			var parameters = new Dictionary<string, object>();
			parameters["identifier"] = identifier;
			LogEvent("SetupGame Show Next Member", parameters);
		}
	}
}
