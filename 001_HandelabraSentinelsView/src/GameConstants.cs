/*
 * Holds the view layer's stored-preference keys with their defaults, file-name pieces, colors,
 * sound identifiers and timing values. Timing properties start from a canonical duration and
 * rescale it on every read. Animations go through GetAnimationDuration, text prompts through
 * GetPromptTextDuration and GetPromptTextCalculation, and full-card displays through
 * GetFullCardDuration, each reading a user preference through PlayerPrefsX. When
 * UIGameView.Instance exists and is fast forwarding, a fixed fast-forward factor replaces that
 * preference. Prompt and full-card scalars of 1.5 or more give a very large duration that stands
 * for waiting on a tap. Apart from two const values, the fields are non-readonly statics, so an
 * assignment anywhere changes them for every caller.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using Handelabra.Sentinels.Engine;
using System;
using System.Collections.Generic;

namespace Handelabra.Sentinels.View
{
    public static class GameConstants
    {
        //How quickly should the prompts fast forward?
        public static float FastForwardSpeedFactor = 0.3f;
        /// <summary>
        /// Unlike FastForwardSpeedFactor, which replaces the animation scalar as is, this replaces
        /// the prompt and full-card scalar, which is then squared, so a 2-second canonical prompt
        /// becomes 2 × 0.3 × 0.3 = 0.18 seconds while fast forwarding.
        /// </summary>
        public static float FastForwardDuration = 0.3f;

		//Blocking text takes some time to clear out the screen
		public static float BlockingTextShowDelay = 0.3f;

        //What constants govern animations when the deck browser changes the active hero
        public static float DeckBrowserChangeDuration = 0.3f;
        public static float DeckBrowserFadeInDuration = 0.3f;

        public static float SingleClickDelay = 0.35f;
        /// <summary>
        /// Base value for PromptDuration and FastForwardButtonDelay. With default text settings the
        /// scalar is exactly 1, so a prompt lasts exactly this long.
        /// </summary>
        public static float CannonicalPromptDuration = 2f;
        /// <summary>
        /// Threshold for the prompt scalar: at or above it, a tap-to-continue prompt gets the
        /// 9999999 duration instead of a finite one. FastForwardButtonDelay also uses it as the
        /// largest finite scalar, giving 2 × 1.5 × 1.5 = 4.5 seconds.
        /// </summary>
        public static float MaximumPromptDurationMultiplier = 1.5f;

        public static string SaveGameFilenamePrefix = "save-";
        public static string EndGameFilenamePrefix = "EndGame-";
        public static string UndoFilenamePrefix = "undo-";
        public static string LogFilename = "log.txt";
        public static string LogCopyFilename = "log-copy.txt";
        public static string SaveGameSuffix = ".dat";
        public static string ContinueFilename = "ContinueGame";
        public static string ContinuePlayerPrefsKey = "ContinueGameFile";
        public static string DeckBrowserIdentifierKey = "DeckBrowserIdentifier";
        public static string TrelloUsernameKey = "TrelloUsername";

        //Game Settings
        public static string MusicVolumeKey = "MusicVolume";
        /// <summary>
        /// Each ...Key names a stored preference, and the matching ...DefaultValue is what a read
        /// returns when nothing is stored under it, as in the PlayerPrefsX calls further down.
        /// Renaming a key leaves values saved under the old name unread.
        /// </summary>
        public static float MusicVolumeDefaultValue = 1f;

        public static string EffectsVolumeKey = "EffectsVolume";
        public static float EffectsVolumeDefaultValue = 1f;

        public static string TextChatSoundEffectsKey = "TextChatSoundEffects";
        public static bool TextChatSoundEffectsDefaultValue = true;

        public static string VotingSoundEffectsKey = "VotingSoundEffects";
        public static bool VotingSoundEffectsDefaultValue = true;

        public static string LeaveJoinSoundEffectsKey = "LeaveJoinSoundEffects";
        public static bool LeaveJoinSoundEffectsDefaultValue = true;

        public static string UsePageFlipTransitionKey = "UsePageFlipTransition";
        public static bool UsePageFlipDefaultValue = true;

        public static string LoadEnvironmentKey = "LoadEnvironment";

        public static string AnimationSpeedKey = "AnimationSpeed";
        /// <summary>
        /// The stored value gets 0.5 added in GetAnimationDuration, so this default gives a scalar
        /// of 1.0 and animations run at their canonical durations.
        /// </summary>
        public static float AnimationSpeedDefaultValue = 0.5f;

        public static string TextDurationKey = "TextDuration";
        /// <summary>
        /// After the +0.5 offset in GetPromptTextDuration this becomes a scalar of 1.0, below the
        /// 1.5 threshold, so default prompts are finite and last their canonical duration.
        /// </summary>
        public static float TextDurationDefaultValue = 0.5f;

        public static string FullCardDurationKey = "FullCardDuration";
        /// <summary>
        /// After the +0.5 offset in GetFullCardDuration this gives a scalar of 1.0, so a full card
        /// shown on play or draw stays up for its canonical 4 seconds.
        /// </summary>
        public static float FullCardDurationDefaultValue = 0.5f;

        public static string EnforceRequiredExpansionsKey = "EnforceRequiredExpansions";
        public static bool EnforceRequiredExpansionsDefaultValue = false;

        public static string RequiredExpansionsKey = "RequiredExpansions";
        public static string RequiredExpansionsDefaultValue = string.Empty;

        //Game Settings

        public static string AutoDrawKey = "AutoDraw";
        public static bool AutoDrawDefaultValue = true;
        public static string AutoGainHPOrderKey = "AutoGainHPOrder";
        public static bool AutoGainHPOrderDefaultValue = true;
        public static string AutoDiscardHandKey = "AutoDiscardHand";
        public static bool AutoDiscardHandDefaultValue = true;
        public static string AutoOptionalRedirectOrderKey = "AutoOptionalRedirectOrder";
        public static bool AutoOptionalRedirectOrderDefaultValue = true;
        public static string AutoActivateNaturalistEffectsKey = "AutoActivateNaturalistEffects";
        public static bool AutoActivateNaturalistEffectsDefaultValue = true;

        public static string OpenHandsKey = "OpenHands";
        public static bool OpenHandsDefaultValue = false;

        public static string VotingStyleKey = "VotingStyle";
        public static GameConstants.VotingStyle VotingStyleDefaultValue = GameConstants.VotingStyle.Majority;

        public static string NumberOfPublicPlayersKey = "NumberOfPublicPlayers";
        public static int NumberOfPublicPlayersDefaultValue = 4;

        public static string HasCompletedTutorialKey = "HasCompletedTutorial";
        public static bool HasCompletedTutorialDefaultValue = false;

        public static string IsPlayingTutorialKey = "IsPlayingTutorial";
        public static bool IsPlayingTutorialDefaultValue = false;

        public static string ShowGameIntroKey = "ShowGameIntro";
        public static bool ShowGameIntroDefaultValue = true;

        public static string UseEnvironmentBackgroundsKey = "UseEnvironmentBackgrounds";
        public static bool UseEnvironmentBackgroundsDefaultValue = true;

        public static string UseCharacterCutoutsKey = "UseCharacterCutouts";
        public static bool UseCharacterCutoutsDefaultValue = true;

        public static string FullScreenKey = "FullScreen";
        public static bool FullScreenDefaultValue = true;

        //Only used for standalone version
        public static string ScreenResolutionWidthKey = "ScreenResolutionWidth";
        public static string ScreenResolutionHeightKey = "ScreenResolutionHeight";

        //Only used for demo version
        public static string DemoDurationKey = "DemoDuration";
        public static float DemoDurationDefaultValue = 600f;

		/// <summary>
		/// Read by the AnimatedDealDamage and AnimatedDealDamageModifiers properties below, each
		/// defaulting to true when nothing is stored.
		/// </summary>
		public static string AnimatedDealDamageKey = "AnimatedDealDamage";
        public static bool AnimatedDealDamageDefaultValue = true;
		public static string AnimatedDealDamageModifiersKey = "AnimatedDealDamageModifiers";
		public static bool AnimatedDealDamageModifiersDefaultValue = true;

        public static bool IsPortrait
        {
            get
            {
                // Uses a strict comparison, so a square screen counts as landscape. It is
                // evaluated on every read, so it follows rotation or window resizing.
                return Screen.width < Screen.height;
            }
        }

        public static bool IsLandscape
        {
            get
            {
                return !IsPortrait;
            }
        }

        public static float DealDamageInitialDisplayDuration
        {
			get
			{
				// Passes allowTapToContinue as false, so this duration is always finite even at
				// the highest text setting: a scalar of 1.5 gives 1.0 × 2.25 = 2.25 seconds, and
				// the default gives 1 second.
				return GetPromptTextDuration(1.0f, false);
			}
        }

        public static float DealDamageModifierAnimationDuration
        {
            get
            {
				return GetAnimationDuration(0.5f);
            }
        }

        public static float DealDamageModifierDisplayDuration
        {
            get
            {
				// Like the initial display, tap-to-continue is disabled here, so damage modifiers
				// never wait for a tap.
				return GetPromptTextDuration(1.0f, false);
            }
        }

        public static float DealDamageEndingDisplayDuration
        {
            get
            {
                // The only deal-damage duration that allows tap-to-continue. The default gives 1.5
                // seconds, but a text scalar of 1.5 or more returns 9999999 so the result waits
                // for the player.
                return GetPromptTextDuration(1.5f, true);
            }
        }

        public static float ShuffleMoveDuration
        {
            get
            {
                return GetAnimationDuration(1.0f);
            }
        }

        public static float ShuffleAnimationDuration
        {
            get
            {
                // At the default speed this is 0.07 seconds. While fast forwarding it becomes 0.07
                // × 0.3 = 0.021 seconds.
                return GetAnimationDuration(0.07f);
            }
        }

        public static float DealDamagePanelHideDelay
        {
            get
            {
                // Fixed value, not scaled by the animation speed preference or by fast forwarding,
                // unlike most durations here.
                return 0.3f;
            }
        }

        public static float FadeUpdateCardDuration
        {
            get
            {
                // Also fixed at 1 second regardless of speed settings or fast forwarding.
                return 1;
            }
        }

        public static float FastForwardButtonDelay
        {
            get
            {
                // Caps the delay at the longest finite prompt plus 0.2 seconds. With defaults it
                // is min(2 + 0.2, 4.5 + 0.2) = 2.2. When PromptDuration is the 9999999
                // tap-to-continue value, the second term wins and the delay is 4.7 seconds rather
                // than effectively forever.
                return Mathf.Min(PromptDuration + 0.2f, GetPromptTextCalculation(CannonicalPromptDuration, MaximumPromptDurationMultiplier) + 0.2f);
            }
        }

        public static string ExpansionInfoHasBeenShownKeySuffix = "ExpansionInfoHasBeenShown";
        public static string VariantCheatCodeEnteredKeySuffix = "CheatCodeEntered";
        public static string KeyboardHintPolicyKey = "KeyboardHintPolicy";
        public static KeyboardHintPolicy KeyboardHintPolicyDefaultValue = KeyboardHintPolicy.Some;
        /// <summary>
        /// Concatenated with an expansion identifier in IsExpansionFilterEnabled and
        /// SetExpansionFilterEnabled, so each expansion has its own stored flag.
        /// </summary>
        public static string ExpansionFilterKeyPrefix = "GameSetupFilterExpansion_";

        public static string DeckSortingKey = "GroupByExpansion";
        public static GameConstants.DeckSorting DeckSortingDefaultValue = GameConstants.DeckSorting.ByExpansion;

        //An override value for the player's name in multiplayer
        public static string MultiplayerOverridePlayerNameKey = "OverridePlayerName";
        public static string MultiplayerOverrideServerAddressKey = "OverrideServerAddress";
        public static string MultiplayerProfileColorKey = "ProfileColor";
        public static string MultiplayerProfileImageKey = "ProfileImage";
        public static string MultiplayerLastRoomNameKey = "LastRoomName";
        public static string MultiplayerLastRoomHeroIdentifiersKey = "LastRoomHeroIdentifiers";

        public static string MultiplayerPublicBetaAgreedKey = "MultiplayerPublicBetaAgreedKey";

        //How many seconds we wait before fast forwarding the game automatically after
        //the master client goes AFK in multiplayer
        public const float AfkTimeLimit = 30;

        public static string MultiplayerChatWindowWidthKey = "ChatWidth";
        public static string MultiplayerChatWindowHeightKey = "ChatHeight";
        public static string MultiplayerChatWindowXKey = "ChatX";
        public static string MultiplayerChatWindowYKey = "ChatY";

        //How long to wait before randomizing factors if a randomize comes up in multiplayer
        public const float MultiplayerRandomizeTimeout = 5.0f;

        //Monetization 2.0
        public static string MultiplayerQuickPlayPeriodicalIDKey = "QuickPlayPeriodicalID";
        public static string MultiplayerCustomGamePeriodicalIDKey = "CustomGamePeriodicalID";
        public static string MultiplayerRequiredExpansionsNewsHasBeenShownKey = "MultiplayerRequiredExpansionsNewsHasBeenShown";

        public static string DebugReplayKey = "DebugReplay";
        public static string DefaultFoilsKey = "DefaultFoils";
        public static string FoilIdentifiersKey = "FoilIdentifiers";
        public static string UseFoilEffectKey = "UseFoilEffect";

        public static string GameSetupModeKey = "GameSetupMode";
        public static GameSetupViewController.GameMode GameSetupModeDefaultValue = GameSetupViewController.GameMode.Normal;
        public static string GameSetupAdvancedHintShownKey = "AdvancedCheckboxExplanationHasBeenShown";
        public static string GameSetupChallengeHintShownKey = "ChallengeModeExplanationHasBeenShown";
        public static string GameSetupAdvancedChallengeHintShownKey = "AdvancedChallengeModeExplanationHasBeenShown";
        

        //Colors
        public static Color HeroBackgroundColor = HexColor.HexToRGB("ffd800");
        /// <summary>
        /// Every color here is computed by HexColor.HexToRGB once, during static initialization of
        /// GameConstants, not on each read.
        /// </summary>
        public static Color EnvironmentBackgroundColor = HexColor.HexToRGB("64bc46");
        public static Color VillainBackgroundColor = HexColor.HexToRGB("3e64af");
        public static Color DecisionListDefaultButtonColor = HexColor.HexToRGB("3991B5");
        public static Color DecisionListSkipButtonColor = HexColor.HexToRGB("960018");
        public static Color DecisionListChooseForMeButtonColor = HexColor.HexToRGB("228B22");
        public static Color RedButtonColor = HexColor.HexToRGB("FF0000");
        public static Color RedButtonHoverColor = HexColor.HexToRGB("FF6565");
        public static Color RedButtonPressedColor = HexColor.HexToRGB("C40000");
        public static Color GreenButtonColor = HexColor.HexToRGB("00C600");
        public static Color GreenButtonHoverColor = HexColor.HexToRGB("00FF00");
        public static Color GreenButtonPressedColor = HexColor.HexToRGB("009F00");

        /// <summary>
        /// Looking up a DamageType missing from this table with the indexer throws
        /// KeyNotFoundException, so new damage types need an entry here. A duplicate key in this
        /// initializer would throw during type initialization and make the whole class unusable.
        /// </summary>
        public static Dictionary<DamageType, Color> DamageTypeColors = new Dictionary<DamageType, Color>
        {
            { DamageType.Cold,       HexColor.HexToRGB("20DDFF") },
            { DamageType.Energy,     HexColor.HexToRGB("F1457E") },
            { DamageType.Fire,       HexColor.HexToRGB("FF8000") },
            { DamageType.Infernal,   HexColor.HexToRGB("D50000") },
            { DamageType.Lightning,  HexColor.HexToRGB("C3F6FE") },
            { DamageType.Radiant,    HexColor.HexToRGB("FEF27D") },
            { DamageType.Projectile, HexColor.HexToRGB("6B6B6B") },
            { DamageType.Psychic,    HexColor.HexToRGB("A748FA") },
            { DamageType.Sonic,      HexColor.HexToRGB("FCF2B9") },
            { DamageType.Toxic,      HexColor.HexToRGB("005B81") },
            { DamageType.Melee,      HexColor.HexToRGB("97D800") },
        };

        public static Color DamageIncreaseTopColor = HexColor.HexToRGB("7CE259");
        public static Color DamageIncreaseBottomColor = HexColor.HexToRGB("05853F");

        public static Color DamageReduceTopColor = HexColor.HexToRGB("FF0E19");
        public static Color DamageReduceBottomColor = HexColor.HexToRGB("A00E11");

        public static Color DamageUnchangedTopColor = HexColor.HexToRGB("FFF402");
        public static Color DamageUnchangedBottomColor = HexColor.HexToRGB("FF9B00");

        public static Color DamageDisabledTopColor = HexColor.HexToRGB("DBDBDB");
        public static Color DamageDisabledBottomColor = HexColor.HexToRGB("DBDBDB");

        public static Color DamageNormalOutlineColor = HexColor.HexToRGB("000000");
        /// <summary>
        /// Only the outline color differs between normal and irreducible damage. The fill colors
        /// come from the increase, reduce, unchanged or disabled pairs above.
        /// </summary>
        public static Color DamageIrreducibleOutlineColor = HexColor.HexToRGB("D92CE2");

        public static Color LinkDefaultColor = HexColor.HexToRGB("FF3030");
        public static Color LinkLettersPageColor = HexColor.HexToRGB("11A0FF");
        public static Color LinkStatProjectColor = HexColor.HexToRGB("00D008");
        public static Color LinkWikiColor = HexColor.HexToRGB("C170FF");
        public static Color LinkStrategyColor = HexColor.HexToRGB("FF8000");
        public static string LinkLettersPageKind = "Letters";
        public static string LinkStatProjectKind = "Stat";
        public static string LinkWikiKind = "Wiki";
        public static string LinkStrategyKind = "Strategy";
        /// <summary>
        /// Static field initializers run in textual order, so this array picks up the four kind
        /// strings only because they are declared above it. Moved higher, it would hold nulls. The
        /// array order, not the declaration order, is the sorting order.
        /// </summary>
        public static string[] LinkKindSorting = new string[]
        {
            LinkWikiKind,
            LinkLettersPageKind,
            LinkStatProjectKind,
            LinkStrategyKind,
        };

        //Audio Constants
        public static float MusicFadeOutTime = 2.0f;
        public static string MusicCategory = "Music";
        public static string MainMenuMusicID = "MainMenu";
        public static string EndGameDefeatMusicID = "EndGame-Defeat";
        public static string EndGameVictoryMusicID = "EndGame-Victory";
        /// <summary>
        /// Both end-game music identifiers above start with this prefix.
        /// </summary>
        public static string EndGameMusicPrefix = "EndGame-";

        public static string EffectsCategory = "Effects";
        public static string SelectSoundID = "Select";
        public static string ErrorSoundID = "Error";
        public static string VoteSoundID = "Vote";
        public static string SuggestSoundID = "Suggest";
        public static string TextChatIncomingSoundID = "TextChatIncoming";
        public static string TextChatOutgoingSoundID = "TextChatOutgoing";
        public static string GameStartSoundID = "GameStart";
        public static string JoinedSoundID = "Joined";
        public static string LeftSoundID = "Left";
        public static string ReadySoundID = "Ready";
        public static string NewGameSoundID = "NewGame";
        /// <summary>
        /// Reuses the same identifier as TextChatIncomingSoundID, so tutorial popups and incoming
        /// chat play the same sound.
        /// </summary>
        public static string TutorialPopupSoundID = "TextChatIncoming";

        //Bloodsworn buildup sounds
        public static string BloodswornCrowdLoopSoundID = "CrowdLoop";
        public static string BloodswornFavorBloodswornSoundID = "FavorBloodsworn";
        public static string BloodswornFavorHeroSoundID = "FavorHero";
        public static string BloodswornFickleFansBloodswornSoundID = "FickleFansBloodsworn";
        public static string BloodswornFickleFansHeroSoundID = "FickleFansHero";
        public static string BloodswornKaargraFlipSoundID = "KaargraFlip";
        public static string BloodswornVoicesSoundID = "Voices";

        public static string PretendPromptText = "Calculating...";

        public static string GoogleStoreURL = "https://play.google.com/store/apps/details?id=com.handelabra.Sentinels";
        public static string GoogleMarketURL = "market://details?id=com.handelabra.Sentinels";
        public static string AmazonStoreURL = "http://www.amazon.com/gp/mas/dl/android?p=com.handelabra.Sentinels";
        public static string AmazonMarketURL = "amzn://apps/android?p=com.handelabra.Sentinels";
        public static string AppleStoreURL = "https://itunes.apple.com/us/app/sentinels-of-the-multiverse/id923772792?ls=1&mt=8";
        public static string AppleStoreID = "APPLE_STORE_APP_ID";
        public static string AppleStoreAffiliateToken = "APPLE_AFFILIATE_TOKEN";
        public static string WebsiteURL = "http://cardgame.example";
        public static string WebsiteFullGameURL = "http://cardgame.example/buyfullgame.html";
        public static string SteamStoreURL = "https://store.steampowered.com/app/337150";
        public static uint SteamFullGameAppID = 337150;

        public static string FacebookLaunchGameURL = "https://fb.me/201514023522258";

        public static string FacebookLaunchGameImageURL = "http://cardgame.example/images/appinvite-banner.jpg";

        public static UInt32 SteamAppID = 337150;

        public static float PromptDuration
        {
            get
            {
                // With default settings this is 2 seconds. At a text scalar of 0.5 it is 2 × 0.25
                // = 0.5 seconds. At 1.5 or more it becomes the 9999999 tap-to-continue value.
                return GetPromptTextDuration(CannonicalPromptDuration);
            }
        }

        public static float ChangeHPAnimationFractionPerSecond
        {
            get
            {
                //This is a number between 0 and 1. It means how many seconds it takes for the hp bar to smoothly
                //change by some fraction of a percent as it goes between full animation and instant animation.
                return GetAnimationDuration(1.0f);
            }
        }

        public static float CardPlayFullCardShowDuration
        {
            get
            {
                // Goes through GetFullCardDuration, so the default is 4 seconds, a full-card
                // scalar of 0.5 gives 4 × 0.25 = 1 second, and fast forwarding gives 4 × 0.09 =
                // 0.36 seconds.
                return GetFullCardDuration(4f);
            }
        }

        public static float CardPlayFullCardAppearDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float CardPlayFullCardDisappearDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float FadeInDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float FadeOutDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float MultiplayerMissingExpansionFadeOutDuration
        {
            get
            {
                // Longest canonical animation here: 2 seconds by default, 0.6 seconds while fast
                // forwarding.
                return GetAnimationDuration(2f);
            }
        }

        public static float CardDrawFullCardShowDuration
        {
            get
            {
                // Same calculation as CardPlayFullCardShowDuration, so card draws and card plays
                // stay on screen equally long.
                return GetFullCardDuration(4f);
            }
        }

        public static float CardDrawFullCardAppearDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float CardDrawFullCardDisappearDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float CardGiftDuration
        {
            get
            {
                return GetAnimationDuration(1.0f);
            }
        }

        public static float PageTurnDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float AnimatedWidgetDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float ShowFullCardAppearDuration
        {
            get
            {
                return GetAnimationDuration(0.3f);
            }
        }

        public static float PanelRotationDelay
        {
            get
            {
                return GetAnimationDuration(0.2f);
            }
        }
        
        public static float CardHighlightDuration
        {
            get
            {
                return GetAnimationDuration(0.3f);
            }
        }

        public static float DialogAppearDuration
        {
            get
            {
                return GetAnimationDuration(0.3f);
            }
        }

        public static float DialogDisappearDuration
        {
            get
            {
                return GetAnimationDuration(0.3f);
            }
        }

        public static float YesNoDialogButtonFadeDuration
        {
            get
            {
                return GetAnimationDuration(0.25f);
            }
        }

        public static float FlipDuration
        {
            get
            {
                return GetAnimationDuration(0.5f);
            }
        }

        public static float PanelFadeDuration
        {
            get
            {
                return GetAnimationDuration(1.0f);
            }
        }

        public static float TutorialPopupAppearDuration
        {
            get
            {
                return GetAnimationDuration(0.3f);
            }
        }

        public static float TutorialPopupDisappearDuration
        {
            get
            {
                return GetAnimationDuration(0.3f);
            }
        }

		public static bool AnimatedDealDamage
        {
            get
            {
				// Read from PlayerPrefsX on every access, so a changed setting takes effect on the
				// next deal-damage display without a restart.
				return PlayerPrefsX.GetBool(AnimatedDealDamageKey, AnimatedDealDamageDefaultValue);
            }
        }

		public static bool AnimatedDealDamageModifiers
        {
            get
            {
				return PlayerPrefsX.GetBool(AnimatedDealDamageModifiersKey, AnimatedDealDamageModifiersDefaultValue);
            }
        }

		/// <summary>
		/// Multiplies only animation durations, not prompt or full-card durations. Within this
		/// class it is only read, and at 1 it has no effect.
		/// </summary>
		private static float SuperSlowMotionFactor = 1f;
		/// <summary>
		/// Adds 0.5 to the stored animation speed and multiplies the canonical duration by the
		/// result. For example, a canonical 0.5 seconds gives 0.5 at the default 0.5 preference
		/// (scalar 1.0), 0.75 at a preference of 1.0 (scalar 1.5), and 0.15 while fast forwarding.
		/// Unlike the text and full-card paths, the scalar is not squared and has no upper cutoff.
		/// </summary>
		private static float GetAnimationDuration(float canonicalDuration)
		{
			//This is the animation speed selected by the user
			float canonicalScalar = PlayerPrefsX.GetFloat(AnimationSpeedKey, AnimationSpeedDefaultValue) + 0.5f;
			// Outside a game scene there is no UIGameView instance, so fast forwarding cannot
			// apply and the user preference is used.
			if (UIGameView.Instance != null)
			{
				//Override this value if we are fast forwarding
				if (UIGameView.Instance.IsFastForwarding || UIGameView.Instance.IsFastForwardingProgrammatically)
				{
					// Replaces the user's speed rather than multiplying it, so while fast
					// forwarding every animation runs at 0.3 of canonical whatever speed was
					// chosen.
					canonicalScalar = GameConstants.FastForwardSpeedFactor;
				}
			}

			return canonicalDuration * canonicalScalar * SuperSlowMotionFactor;
		}

		/// <summary>
		/// Adds 0.5 to the stored text-duration preference to get a scalar, swaps in
		/// FastForwardDuration while fast forwarding, and passes the scalar to
		/// GetPromptTextCalculation. If the scalar reaches MaximumPromptDurationMultiplier and the
		/// caller allows tap-to-continue, it returns a very large duration instead.
		/// </summary>
		public static float GetPromptTextDuration(float canonicalDuration, bool allowTapToContinue = true)
        {
            //This is a value between 0 and 1. It allows a multiplication factor where it is possible to configure text duration to less than 1,
            //but also configurable to a maximum multiplication factor which allows the user to tap-to-continue
            float scalar = PlayerPrefsX.GetFloat(TextDurationKey, TextDurationDefaultValue) + 0.5f;
            if (UIGameView.Instance != null)
            {
                if (UIGameView.Instance.IsFastForwarding || UIGameView.Instance.IsFastForwardingProgrammatically)
                {
                    scalar = GameConstants.FastForwardDuration;
                }
            }

            //If we are displaying a prompt with a finite duration, we should not return a manual duration
            if (scalar < MaximumPromptDurationMultiplier || allowTapToContinue == false)
            {
                // Reached whenever the scalar is below 1.5, or for any scalar when the caller
                // passed false. In the second case a scalar of 1.5 still gives a finite canonical
                // × 2.25.
                return GetPromptTextCalculation(canonicalDuration, scalar);
            }
            else
            {
                // Effectively infinite, so the prompt stays until something else ends it. Adding
                // small offsets to it, as FastForwardButtonDelay does, keeps it huge, which is why
                // that property takes a minimum.
                return 9999999f;
            }
        }

        /// <summary>
        /// Shared by GetPromptTextDuration and FastForwardButtonDelay, where the second passes the
        /// 1.5 maximum to get the longest finite prompt. For example, a scalar of 0.5 gives 0.25
        /// and 1.5 gives 2.25.
        /// </summary>
        private static float GetPromptTextCalculation(float canonicalDuration, float manualDuration)
        {
            //Force more extreme changes when values are close to 0. At a scalar of exactly 1, this equals 1 (no effect)
            //As scalar gets closer to 0, this number decreases faster than scalar
            float quadraticScalar = manualDuration * manualDuration;
            return canonicalDuration * quadraticScalar;
        }

        /// <summary>
        /// Mirrors GetPromptTextDuration, but its threshold is the literal 1.5 rather than
        /// MaximumPromptDurationMultiplier, and callers cannot opt out of the tap-to-continue
        /// value. While fast forwarding the scalar is 0.3, so the result is always finite.
        /// </summary>
        private static float GetFullCardDuration(float canonicalDuration)
        {
            //This is a value between 0 and 1. It allows a multiplication factor where it is possible to configure text duration to less than 1,
            //but also configurable to a maximum multiplication factor which allows the user to tap-to-continue
            float scalar = PlayerPrefsX.GetFloat(FullCardDurationKey, FullCardDurationDefaultValue) + 0.5f;
            if (UIGameView.Instance != null)
            {
                if (UIGameView.Instance.IsFastForwarding || UIGameView.Instance.IsFastForwardingProgrammatically)
                {
                    scalar = GameConstants.FastForwardDuration;
                }
            }

            //If we are displaying a prompt with a finite duration, we should not return a manual duration
            if (scalar < 1.5)
            {
                //Force more extreme changes when values are close to 0. At a scalar of exactly 1, this equals 1 (no effect)
                //As scalar gets closer to 0, this number decreases faster than scalar
                scalar *= scalar;
                // The scalar is squared in place, so a canonical 4 seconds becomes 4 × 0.25 = 1 at
                // a scalar of 0.5 and 4 × 1.21 = 4.84 at 1.1.
                return canonicalDuration * scalar;
            }
            else
            {
                // Reached only when the stored full-card preference is 1.0 or more, making the
                // scalar at least 1.5.
                return 9999999f;
            }
        }

        public static void SetKeyboardHintPolicy(KeyboardHintPolicy value)
        {
            // Stored as the enum's integer value, which GetKeyboardHintPolicy casts back.
            PlayerPrefsX.SetInt(KeyboardHintPolicyKey, (int)value);
        }

        public static KeyboardHintPolicy GetKeyboardHintPolicy()
        {
            int current = PlayerPrefsX.GetInt(KeyboardHintPolicyKey, (int)KeyboardHintPolicyDefaultValue);
            // The cast does not check the number against the enum's members, so any stored integer
            // is returned as a KeyboardHintPolicy value.
            return (KeyboardHintPolicy)current;
        }

        public static bool IsExpansionFilterEnabled(string expansionIdentifier)
        {
            // Defaults to true, so an expansion whose filter was never set counts as enabled.
            return PlayerPrefsX.GetBool(ExpansionFilterKeyPrefix + expansionIdentifier, true);
        }

        public static void SetExpansionFilterEnabled(string expansionIdentifier, bool enabled)
        {
            PlayerPrefsX.SetBool(ExpansionFilterKeyPrefix + expansionIdentifier, enabled);
        }

        //Scroll Contexts are saved on a per screen basis
        public static void SaveScrollContext(string levelName, int value)
        {
            // Save and read build the same "ScrollContext-" key from the screen name, so each
            // screen keeps one stored integer.
            PlayerPrefsX.SetInt("ScrollContext-" + levelName, value);
        }

        public static int GetSavedScrollContext(string levelName)
        {
            return PlayerPrefsX.GetInt("ScrollContext-" + levelName);
        }

        public static void SaveScrollContextForCurrentScreen(int value)
        {
            // Uses whichever screen is on top at call time, so saving and restoring must happen
            // while the same screen is topmost to read back the same key.
            SaveScrollContext(MenuController.TopViewController, value);
        }
        public static int GetSavedScrollContextForCurrentScreen()
        {
            return GetSavedScrollContext(MenuController.TopViewController);
        }

        public static bool ShouldUseFoilEffect()
        {
            // Unlike most settings here, the default is the literal true rather than a
            // ...DefaultValue field.
            return PlayerPrefsX.GetBool(UseFoilEffectKey, true);
        }

        public static string PlayerLogPath
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Explicit values keep each member's number fixed if members are reordered. The colors and
        /// lowercase strings below follow the same four levels in the same order.
        /// </summary>
        public enum Difficulty
        {
            Standard = 0,
            Advanced = 1,
            Challenge = 2,
            Ultimate = 3
        }

        public static Color StandardDifficultyColor = HexColor.HexToRGB("77C442");
        public static Color AdvancedDifficultyColor = HexColor.HexToRGB("F4F23F");
        public static Color ChallengeDifficultyColor = HexColor.HexToRGB("F5233D");
        public static Color UltimateDifficultyColor = HexColor.HexToRGB("AC6EB1");

        public static string StandardDifficulty = "standard";
        public static string AdvancedDifficulty = "advanced";
        public static string ChallengeDifficulty = "challenge";
        public static string UltimateDifficulty = "ultimate";

        public static string Platform
        {
            get
            {
                string platform = "unknown";
                platform = "Android";
                return platform;
            }
        }

        public static string Store
        {
            get
            {
                string store = "unknown";

                store = "Google";
                return store;
            }
        }

        /// <summary>
        /// This and IsBeta and IsProduction return fixed values, so code branching on them always
        /// takes the same path.
        /// </summary>
        public static bool IsLearnToPlay
        {
            get
            {
                return false;
            }
        }

        public static bool IsBeta
        {
            get
            {
                return false;
            }
        }

        public static bool IsProduction
        {
            get
            {
                return true;
            }
        }

        //cheatcode name -> date it is available
        public static Dictionary<string, DateTime> VariantCheatAvailableDates = new Dictionary<string, DateTime>()
        {
            { "CaptainCosmicRequitalCharacter", new DateTime(2017, 11, 24) },
            { "FreedomFiveAbsoluteZeroCharacter", new DateTime(2017, 12, 31) },
            { "FreedomFiveLegacyCharacter", new DateTime(2017, 12, 31) },
            { "RaSettingSunCharacter", new DateTime(2017, 12, 31) },
            { "ExtremistSkyScraperNormalCharacter", new DateTime(2017, 12, 31) },
            { "FreedomFiveTachyonCharacter", new DateTime(2017, 12, 31) },
            { "DarkConductorArgentAdeptCharacter", new DateTime(2017, 12, 31) },
            { "FreedomFiveWraithCharacter", new DateTime(2017, 12, 31) },
            { "FreedomFiveBunkerCharacter", new DateTime(2017, 12, 31) }
        };

        /// <summary>
        /// Explicit numbers keep each member's value fixed if members are reordered. The default,
        /// ByExpansion, is 1.
        /// </summary>
        public enum DeckSorting
        {
            Alphabetical = 0,
            ByExpansion = 1,
            ByComplexityDifficulty = 2
        }

        /// <summary>
        /// Members take the implicit values 0, 1 and 2 in declaration order, so inserting a member
        /// before Plurality changes its number. The default, Majority, is 1.
        /// </summary>
        public enum VotingStyle
        {
            Unanimous,
            Majority,
            Plurality
        }

        public static int NumberOfEnvironmentBackgrounds = 12;
    }
}
