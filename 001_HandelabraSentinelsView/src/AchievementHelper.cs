using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using UnityEngine;
using UnityEngine.SocialPlatforms;



namespace Handelabra.Sentinels.View
{


	/// <summary>
	/// Static helper shared by all callers. It converts between our achievement ids and Google Play
	/// ids, reports progress, and keeps a cache of engine achievements keyed by our ids.
	/// </summary>
	public class AchievementHelper
	{
		/// <summary>
		/// Our variant id is this prefix plus a promo identifier, e.g. "Variant_" +
		/// "RaSettingSunCharacter" gives "Variant_RaSettingSunCharacter", which maps to
		/// GOOGLE_PLAY_ACHIEVEMENT_ID_72.
		/// </summary>
		public const string VariantAchievementPrefix = "Variant_";
		public const string BaseAchievementPrefix = "Base_";
		/// <summary>
		/// Gives "Base_MultiplayerInfection". The same string is also the PlayerPrefs key that
		/// records the infection award locally.
		/// </summary>
		public const string MultiplayerInfectionAchievementIdentifier = BaseAchievementPrefix + "MultiplayerInfection";

		// Map Google Play IDs to our IDs
		private static Dictionary<string, string> GooglePlayIDMap;

		// Map our achievement IDs to Google Play IDs (reverse of above)
		private static Dictionary<string, string> GooglePlayIDReverseMap;


		// A cache of engine achievements
		private static Dictionary<string, Achievement> _engineAchievementCache;


		// Get our representations of our achievements
		// Do NOT actually load the icons, we don't need them yet....
		public static void GetEngineAchievements(Action<IEnumerable<Achievement>> callback, bool onlyUnearned = true)
		{
			// When not signed in, the callback gets null rather than an empty list, so callers
			// must handle null.
			if (!UnityEngine.Social.localUser.authenticated)
			{
				UnityEngine.Debug.Log("Not authenticated!");
				if (callback != null)
					callback(null);
				return;
			}


			// If we have the cache, return those instead
			if (_engineAchievementCache != null)
			{
				// Once built, the cache is served from here and nothing in this class resets it.
				// Later server changes only show up through UpdateCache.
				IEnumerable<Achievement> achievements = _engineAchievementCache.Values;
				if (onlyUnearned)
					achievements = achievements.Where(a => !a.HasBeenUnlocked);
				// On a cache hit the callback runs synchronously. Otherwise it runs later, from
				// the service's callbacks.
				if (callback != null)
					callback(achievements);
				return;
			}
			
			// Descriptions load first, then the player's records, so each description can be
			// paired with any partial progress.
			UnityEngine.Social.LoadAchievementDescriptions(descriptions => {
				UnityEngine.Social.LoadAchievements(achievements => {
					// Create engine representations of each achievement
					List<Achievement> engineAchievements = new List<Achievement>();
					foreach (IAchievementDescription description in descriptions)
					{
						// Look for one of the player's achievements for the possibility of partial progress
						IAchievement achievement = achievements.Where(a => a.id.Equals(description.id)).FirstOrDefault();

						// Store cache
						if (_engineAchievementCache == null)
							_engineAchievementCache = new Dictionary<string, Achievement>();

						// If the player has no record for this achievement, progress counts as
						// zero.
						double percentComplete = achievement == null ? 0d : achievement.percentCompleted;
						string identifier = description.id;

						// Convert to our ID
						identifier = GetOurID(identifier);

						// Every description is cached whatever onlyUnearned is, so a later call
						// with the other flag can filter the cache instead of reloading.
						Achievement engineAchievement = new Achievement(identifier, description.points, percentComplete, description.hidden);
						_engineAchievementCache[identifier] = engineAchievement;

						// Add if in the list of earned achievements (and not complete), OR if we want to see them all
						if (!onlyUnearned || achievement == null || !achievement.completed)
							engineAchievements.Add(engineAchievement);
					}

					// Invoke callback
					if (callback != null)
						callback(engineAchievements);
				});
			});
		}


		// Convert a platform array of achievements into Engine achievements
		public static void SyncVariantAchievements(IAchievementDescription[] descriptions, IAchievement[] achievements)
		{
			if (!SocialHelper.IsAuthenticated())
			{
				Debug.Log("Not authenticated!");
				return;
			}



			// Get dictionary of all available variants mapped to whether they've been unlocked.
			Dictionary<Engine.Model.CardDefinition, bool> availableVariants = PromoHelper.GetAllAvailableVariants(false);



			// Convert variant identifiers to key names used in PlayerPrefs
			Dictionary<string, string> identifiersToKeys = new Dictionary<string, string>();
			foreach (KeyValuePair<Engine.Model.CardDefinition, bool> kvp in availableVariants)
			{
				// PlayerPrefs key under which the local unlock of this promo card is stored.
				string hasBeenUnlockedKey = GameController.PromoCardHasBeenUnlockedKey(kvp.Key.PromoIdentifier);

				string identifier = VariantAchievementPrefix + kvp.Key.PromoIdentifier;

				// The indexer lets a repeated identifier overwrite its earlier entry instead of
				// throwing.
				identifiersToKeys[identifier] = hasBeenUnlockedKey;
			}



			// Only variants are synced here. Each entry pairs our id with its PlayerPrefs key.
			SyncAchievementsToPlayerPrefs(identifiersToKeys, descriptions, achievements);
		}


		// Sync any achievements we have PlayerPrefs locally
		private static void SyncAchievementsToPlayerPrefs(Dictionary<string, string> identifiersToKeys, IAchievementDescription[] descriptions, IAchievement[] achievements)
		{
			// Two-way sync. A local unlock is pushed to the server, and a completion on the server
			// is restored into PlayerPrefs. A local unlock is never cleared.
			if (!SocialHelper.IsAuthenticated())
			{
				Debug.Log("Not authenticated!");
				return;
			}


			// Go through each achievement identifier and its PlayerPref key
			foreach (KeyValuePair<string, string> kvp in identifiersToKeys)
			{
				// kvp.Value is the player pref key
				string achievementID = kvp.Key;


				string keyName = kvp.Value;


				// See if the achievements even exist
				achievementID = GetGooglePlayID(achievementID);
				// Ids that have no description on the service are skipped, so variants with no
				// server achievement are ignored.
				IAchievementDescription desc = descriptions.Where(a => a.id.Equals(achievementID)).FirstOrDefault();
				if (desc == null)
				{
					continue;
				}


				// Check whether achievement has been unlocked
                bool hasBeenUnlocked = PlayerPrefsX.GetBool(keyName, false);

				// Get respective achievement
				IAchievement achievement = achievements.Where(a => a.id.Equals(achievementID)).FirstOrDefault();


				// If the server's state differs from ours
				if (achievement == null || achievement.completed != hasBeenUnlocked)
				{
					// If we've unlocked the achievement, but it's not on the server (only one), send it to the server
					if (hasBeenUnlocked && achievement == null)
						ReportProgress(achievementID, 100d, (result) => {
						});
					// If the player has earned it, but the server hasn't marked it complete
					else if (hasBeenUnlocked && achievement != null && !achievement.completed)
					{
						// IAchievement.ReportProgress sends the object's own percentCompleted, so
						// it must be set to 100 first.
						achievement.percentCompleted = 100d;
						ReportProgress(achievement, (result) => {
						});
					}
					// If server has it completed, but the player doesn't have unlocked (maybe deleted app?), then re-enable it
					else if (!hasBeenUnlocked && achievement != null && achievement.completed)
						PlayerPrefsX.SetBool(keyName, true);
				}
			}
			// One save after the loop persists any flags restored from the server.
			PlayerPrefsX.Save();
		}


		// Replace a cached achievement with one carrying the new progress
		private static void UpdateCache(string identifier, double percentCompleted)
		{
			// Only entries that already exist are replaced. If the cache hasn't been built,
			// nothing happens and the next GetEngineAchievements loads fresh values.
			if (_engineAchievementCache != null && _engineAchievementCache.ContainsKey(identifier))
			{
				Achievement cached = _engineAchievementCache[identifier];
				// A new Achievement is built instead of changing the cached one in place.
				Achievement updated = new Achievement(cached.Identifier, cached.PointValue, percentCompleted, cached.IsHidden);
				_engineAchievementCache[identifier] = updated;
			}
		}


		// Shortcut to ReportProgress that also updates the cache
		private static void ReportProgress(string identifier, double percentCompleted, Action<bool> callback)
		{
			// The cache is keyed by our id, so it is updated before the id is converted for the
			// service.
			UpdateCache(identifier, percentCompleted);
			identifier = GetGooglePlayID(identifier);
			UnityEngine.Social.ReportProgress(identifier, percentCompleted, callback);
		}
		/// <summary>
		/// Overload for an achievement object already loaded from the service. Its service id is
		/// converted back to ours to find the cache entry.
		/// </summary>
		private static void ReportProgress(IAchievement achievement, Action<bool> callback)
		{
			UpdateCache(GetOurID(achievement.id), achievement.percentCompleted);
			achievement.ReportProgress(callback);
		}



		// Wrapper around ReportProgress (can't hurt to have a method that only awards the achievement)
		public static void AwardAchievement(string identifier, bool isVariantAchievement = false)
		{
			// Don't allow setting variant achievements indiscriminately! This will not know to respect the player's choice in game!
			if (!isVariantAchievement && identifier.Contains(VariantAchievementPrefix))
			{
				// The check matches the prefix anywhere in the id. Only AwardVariantAchievement
				// passes true.
				Debug.LogWarning("Not awarding variant achievement improperly: " + identifier);
				return;
			}

			// 100 percent means fully earned.
			IncrementAchievement(identifier, 100, true);
		}


		// Counts events to trigger achievements
		public static void IncrementAchievement(string identifier, double percentCompleted, bool showSteamPopup = true)
		{
			// Progress reported while signed out is dropped, not queued.
			if (!UnityEngine.Social.localUser.authenticated)
			{
				Debug.Log("Not authenticated!");
				return;
			}

			
			// The report's result is ignored, so a failed report is not retried here.
			ReportProgress(identifier, percentCompleted, (result) => {
				});
		}



		/// <summary>
		/// The only path that may award a variant. It builds the prefixed id itself.
		/// </summary>
		public static void AwardVariantAchievement(string promoIdentifier)
		{
			AwardAchievement(VariantAchievementPrefix + promoIdentifier, true);
		}


		// Should be called when loading a new profile
		public static void CheckAndSyncInitialMultiplayerInfection(TextAsset profileData)
		{
			// Skipped entirely unless a multiplayer player name exists.
			if (MultiplayerManager.HasPlayerName)
			{
				// Check if we've already done this and awarded the achievement once
				bool gotMultiplayerInfectionAchievement = PlayerPrefsX.GetBool(MultiplayerInfectionAchievementIdentifier);

				// If we haven't got the multiplayer infection, check to see if the player had an unlocked variant at the time
				if (!gotMultiplayerInfectionAchievement)
				{
					// Only these two colors are checked
					ProfileDataModel profile = new ProfileDataModel(profileData.text);
					IEnumerable<ProfileColor> validColors = profile.Colors.Where(c => c.Identifier == "HandelabraRed" || c.Identifier == "DORRENIXBlue");
					// A color counts only if it has required ids and is allowed.
					gotMultiplayerInfectionAchievement = validColors.Any(c => c.RequiredIDs != null && c.IsAllowed);
					
					// Save that we've checked and shouldn't again (don't record negative results or the player would always have infection immediately after login)
					if (gotMultiplayerInfectionAchievement)
					{
                        // The local flag means later calls skip the profile check and go straight
                        // to awarding.
                        PlayerPrefsX.SetBool(MultiplayerInfectionAchievementIdentifier, gotMultiplayerInfectionAchievement);
						PlayerPrefsX.Save();
					}
				}

				// The award is reported on every call once the flag is true, not just the first
				// time.
				if (gotMultiplayerInfectionAchievement)
					AwardAchievement(MultiplayerInfectionAchievementIdentifier);
			}
		}



		// Should be called when the game is over
		public static void CheckAndSyncEndGameMultiplayerInfection()
		{
			// Only checked while still in a room, since the player list comes from the current
			// room.
			if (MultiplayerManager.IsInRoom)
			{
				// Check if we've already done this and awarded the achievement once
                bool gotMultiplayerInfectionAchievement = PlayerPrefsX.GetBool(MultiplayerInfectionAchievementIdentifier);

				// If we haven't got the multiplayer infection, check to see if any players had an unlocked variant at the time
				if (!gotMultiplayerInfectionAchievement)
				{
					// A single player in the room with the "ia" property set to true is enough,
					// and that includes the local player.
					Dictionary<int, ExitGames.Client.Photon.LoadBalancing.Player> playersInRoom = MultiplayerManager.PlayersInCurrentRoom;
					foreach (ExitGames.Client.Photon.LoadBalancing.Player player in playersInRoom.Values)
					{
						// Custom player properties passed here
						if (MultiplayerManager.GetPlayerProperty<bool>("ia", player))
						{
							gotMultiplayerInfectionAchievement = true;
							break;
						}
					}

					// Save that we've checked and shouldn't again (don't record negative results or the player would always have infection immediately after login)
					if (gotMultiplayerInfectionAchievement)
					{
                        PlayerPrefsX.SetBool(MultiplayerInfectionAchievementIdentifier, gotMultiplayerInfectionAchievement);
						PlayerPrefsX.Save();
					}
				}

				if (gotMultiplayerInfectionAchievement)
					AwardAchievement(MultiplayerInfectionAchievementIdentifier);
			}
		}

		/// <summary>
		/// Debug stubs. On this platform they only log a warning.
		/// </summary>
		public static void DebugClearAllAchievements() {
            Debug.LogWarning("No function to clear achievements on this platform");
		}

		public static void DebugClearAchievement(string id) {
            Debug.LogWarning("No function to clear single achievement on this platform");
		}
		
		// Get Google Play ID from given our ID
		private static string GetGooglePlayID(string ourID)
		{
            // The maps are built lazily on first lookup.
            SetupGooglePlayIDMappings();

            // If there's not a match, just return the given ID
            string googlePlayID = ourID;

            // If we have the id, return the Google Play id
            if (GooglePlayIDReverseMap != null && GooglePlayIDReverseMap.ContainsKey(ourID))
                googlePlayID = GooglePlayIDReverseMap[ourID];

            // An id with no mapping passes through unchanged, so an unknown id is sent to the
            // service as is.
            return googlePlayID;
		}


		// Get our ID from given Google Play ID
		private static string GetOurID(string googlePlayID)
		{
            SetupGooglePlayIDMappings();

            // If there's not a match, just return the given ID
            string ourID = googlePlayID;

            // If we have the id, return our id
            if (GooglePlayIDMap != null && GooglePlayIDMap.ContainsKey(googlePlayID))
                ourID = GooglePlayIDMap[googlePlayID];

            return ourID;
		}


        // Get the SOURCE (our) achievement IDs, rather than the Google Play ones
        public static IEnumerable<string> GetOurIDs()
        {
            // Keys of the reverse map, sorted with the default string comparer. Only mapped ids
            // are listed.
            SetupGooglePlayIDMappings();

            // Get our IDs
            List<string> ourIDs = GooglePlayIDReverseMap.Keys.ToList();

            // Sort
            ourIDs.Sort();

            // Echo
            return ourIDs;
        }


        // Helper method to add a new mapping from Google Play ID to our ID and back
        private static void AddGooglePlayMapping(string googleID, string ourID)
        {
            // The indexers let a repeated id overwrite its earlier entry. The two maps stay exact
            // inverses only while both ids are unique across all mappings.
            GooglePlayIDMap[googleID] = ourID;
            GooglePlayIDReverseMap[ourID] = googleID;
        }


        private static void SetupGooglePlayIDMappings()
        {
            // Both maps are created together, so checking one is enough.
            if (GooglePlayIDMap == null)
            {
                GooglePlayIDMap = new Dictionary<string, string>();
                GooglePlayIDReverseMap = new Dictionary<string, string>();


                // Map Google Play achievement IDs to our IDs (custom to the game)
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_01", "Base_LargeAttack");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_02", "Base_WinGame");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_03", "Base_DefeatAllVillains");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_04", "Base_DefeatAllAdvanced");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_05", "Base_DefeatAllEnvironments");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_06", "Base_WinFullHP");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_07", "Base_CumulativeDamage");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_08", "Base_DefeatNemeses");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_09", "Base_CumulativeHeal");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_10", "Base_LastHeroStanding");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_11", "Base_NoPowers");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_12", "Base_NoCards");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_13", "Base_RedirectMany");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_14", "Base_MultiplayerInfection");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_15", "Variant_GIBunkerCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_16", "Variant_RookCityWraithCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_17", "Variant_TheSuperScientificTachyonCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_18", "Variant_YoungLegacyCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_19", "Variant_MadBomberBladeCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_20", "Variant_CosmicOmnitronCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_21", "Variant_AmericasGreatestLegacyCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_22", "Variant_DarkWatchMrFixerCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_23", "Variant_DarkWatchExpatrietteCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_24", "Variant_DarkVisionaryCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_25", "Variant_RaHorusOfTwoHorizonsCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_26", "Variant_RedeemerFanaticCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_27", "Variant_DarkWatchNightMistCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_28", "Variant_GloomWeaverSkinWalkerCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_29", "Variant_SpiteAgentOfGloomCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_30", "Variant_TheEternalHakaCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_31", "Variant_TheScholarOfTheInfiniteCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_32", "Variant_AbsoluteZeroFreedomSixCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_33", "Variant_BunkerFreedomSixCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_34", "Variant_TachyonFreedomSixCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_35", "Variant_TempestFreedomSixCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_36", "Variant_TheWraithFreedomSixCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_37", "Variant_UnityFreedomSixCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_38", "Variant_HeroicInfinitorCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_39", "Variant_OmnitronUCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_40", "Variant_SantaGuiseCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_41", "Variant_DarkWatchSetbackCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_42", "Variant_PrimeWardensArgentAdeptCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_43", "Variant_PrimeWardensCaptainCosmicCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_44", "Variant_PrimeWardensFanaticCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_45", "Variant_PrimeWardensHakaCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_46", "Variant_PrimeWardensTempestCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_47", "Variant_KnyfeRogueAgentCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_48", "Variant_TheHuntedNaturalistCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_49", "Variant_AdamantSentinelsInstructions");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_50", "Base_DefeatAllChallenge");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_51", "Base_DefeatAllAdvancedChallenge");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_52", "Variant_TermiNationAbsoluteZeroCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_53", "Variant_TermiNationBunkerCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_54", "Variant_TermiNationUnityCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_55", "Variant_TricksterKismetCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_56", "Variant_FugueStateParseCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_57", "Variant_XtremePrimeWardensArgentAdeptCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_58", "Variant_XtremePrimeWardensCaptainCosmicCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_59", "Variant_XtremePrimeWardensFanaticCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_60", "Variant_XtremePrimeWardensHakaCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_61", "Variant_XtremePrimeWardensTempestCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_62", "Variant_ChronoRangerBestOfTimesCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_63", "Variant_DarkConductorArgentAdeptCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_64", "Variant_ExtremistSkyScraperNormalCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_65", "Variant_CaptainCosmicRequitalCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_66", "Variant_TheVisionaryUnleashedCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_67", "Variant_FreedomFiveAbsoluteZeroCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_68", "Variant_FreedomFiveBunkerCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_69", "Variant_FreedomFiveLegacyCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_70", "Variant_FreedomFiveTachyonCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_71", "Variant_FreedomFiveWraithCharacter");
                AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_72", "Variant_RaSettingSunCharacter");
            }
        }
	}
}
