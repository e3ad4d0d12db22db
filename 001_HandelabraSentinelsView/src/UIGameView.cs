/*
 * Partial view class whose fields hold scene references, such as prefabs, dialogs, panels and
 * per-player-count layouts, alongside helpers that build preset engine games for testing
 * particular board states. Each scenario method constructs a Game from an ordered list of
 * turn-taker identifiers, then adjusts it through small helpers. Every helper finds a turn taker
 * by identifier and delegates to engine calls that put cards into play, in hand or in the trash,
 * stack decks, flip cards, set tokens or hit points. Each scenario calls SetTurnTaker last, making
 * the first phase of the chosen turn taker active before returning the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.View;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public partial class UIGameView : MonoBehaviour
	{
		/// <summary>
		/// NonSerialized keeps Unity from saving this flag with the component, so it resets to
		/// false whenever the object is loaded.
		/// </summary>
		[NonSerialized]
		public bool IsTutorialMode;
		public TextAsset TutorialJSON;
		public TextAsset TutorialJSONPortrait;
		public UITutorialPanel TutorialPanel;
		public UIButton StopTutorialButton;
		public GameObject AnimatedArrowSingleClickPrefab;
		public GameObject AnimatedArrowDoubleClickPrefab;
		public GameObject AnimatedArrowDragUpPrefab;
		public GameObject ActiveArrow;
		[NonSerialized]
		private TutorialDataModel _tutorialDataModel;
		[NonSerialized]
		private bool _tutorialAllowTemporaryHideButton;
		private static UIGameView _instance;
		public Dictionary<string, UICharacterPanel> characterPanels = new Dictionary<string, UICharacterPanel>();
		public Dictionary<string, UICharacterPanel> heroPanels = new Dictionary<string, UICharacterPanel>();
		public Dictionary<string, UICharacterPanel> villainPanels = new Dictionary<string, UICharacterPanel>();
		[NonSerialized]
		private Stack<GameObject> _temporarilyHiddenDecisionDialogs = new Stack<GameObject>();
		[NonSerialized]
		private Stack<UIDecisionList> _decisionLists = new Stack<UIDecisionList>();
		[NonSerialized]
		private Dictionary<int, RemoteUndo> _remoteUndoVotes = new Dictionary<int, RemoteUndo>();
		[NonSerialized]
		private bool _allowViewingOtherTurnTakers = true;
		[NonSerialized]
		private StreamWriter LogFileOutput;
		public FeedbackPanelController FeedbackPanel;
		public Camera UICamera;
		public UIRoot GameRoot;
		public UITurnTakerLayout[] Layouts;
		/// <summary>
		/// Nine plain layouts cover hero, villain and environment areas at three, four and five
		/// players; the TeamMode fields below repeat that grid.
		/// </summary>
		public UIHeroLayout HeroLayout3Players;
		public UIHeroLayout HeroLayout4Players;
		public UIHeroLayout HeroLayout5Players;
		public UIVillainLayout VillainLayout3Players;
		public UIVillainLayout VillainLayout4Players;
		public UIVillainLayout VillainLayout5Players;
		public UIEnvironmentLayout EnvironmentLayout3Players;
		public UIEnvironmentLayout EnvironmentLayout4Players;
		public UIEnvironmentLayout EnvironmentLayout5Players;
		public UIHeroLayout TeamModeHeroLayout3Players;
		public UIHeroLayout TeamModeHeroLayout4Players;
		public UIHeroLayout TeamModeHeroLayout5Players;
		public UIVillainLayout TeamModeVillainLayout3Players;
		public UIVillainLayout TeamModeVillainLayout4Players;
		public UIVillainLayout TeamModeVillainLayout5Players;
		public UIEnvironmentLayout TeamModeEnvironmentLayout3Players;
		public UIEnvironmentLayout TeamModeEnvironmentLayout4Players;
		public UIEnvironmentLayout TeamModeEnvironmentLayout5Players;
		public UITurnTakerLayout currentView;
		public UITurnTakerLayout temporaryView;
		public UIHeroLayout heroLayout;
		public UIVillainLayout villainLayout;
		public UIEnvironmentLayout environmentLayout;
		public GameObject StatusText;
		[NonSerialized]
		private UnityEngine.Rect decisionWindowRect;
		public UIDecisionWindow decisionWindow;
		public UIPowerConfirmDialog powerConfirmDialog;
		public GameObject HeroDetailPopupPrefab;
		public UIHeroDetailPopup heroDetailPopup;
		public UIHudBar hudBar;
		public UIPromptDisplay promptDisplay;
		public UIYesNoDialog yesNoDialog;
		public UIUndoDialog UndoDialog;
		public HelpPanel HelpPanel;
		public UIPanel HelpPanelContainer;
		public UIEffectListPanel EffectListPanel;
		public UIPanel MenuPanel;
		public UICharacterPanel villainPanel;
		public UICharacterPanel environmentPanel;
		public UICardPrefabs CardPrefabs;
		public Transform CharacterPanelPrefab;
		public Transform DecisionListPrefab;
		public GameObject HandsUpYellWooDialogPrefab;
		public UIDamageTypeDialog DamageTypeDialog;
		public UIGiveHighFiveDialog GiveHighFiveDialog;
		public UIPanel TemporaryFullCardPanel;
		public GameObject relatedCardContainer;
		public UIPanel relatedCardPanel;
		private UICardView relatedCardView;
		public BookController BookController;
		public UIButton ShowHiddenDecisionDialogButton;
		public UIButton ConfirmRestartButton;
		public UIPanel ActionHintPanel;
		public UILabel ActionHintLabel;
		public GameObject InteractionBlocker;
		public UISprite InteractionBlockerBlackSprite;
		public UIButton StartGameButton;
		public UIReassignHeroesPanel ReassignHeroesPanel;
		public GameObject PlayerMarkerPrefab;
		public UITextChatButton TextChatButton;
		public UIBlockingTextPanel BlockingTextPanel;
		public UIFastForward FastForwarder;
		[NonSerialized]
		private Coroutine _showFastForwardSoon;
		public UIResyncPanel ResyncPanel;
		public GameObject MegaComputerIntervenePrefab;
		public GameObject ShowCardsWindowPrefab;
		public GameObject FullCardPanelPrefab;
		public GameObject FullCardPanelPortraitPrefab;
		[NonSerialized]
		private bool _isRegisteredForBackButton;
		[NonSerialized]
		private IEnumerable<UIDecisionPresentation> _mostRecentDecisionChooserList;
		[NonSerialized]
		private float? _blockingTextDelay;
		[NonSerialized]
		private UIDecisionPresentation _currentDecisionPresentation;
		[NonSerialized]
		private UIDecisionPresentation _otherHeroDecisionPresentation;
		[NonSerialized]
		private IEnumerator _decisionTimer;
		[NonSerialized]
		private float? _decisionTimerStart;
		[NonSerialized]
		private Dictionary<string, DecisionAnswerJournalEntry> _replayDecisionAnswers;
		[NonSerialized]
		private bool _canShowDialogs;
		[NonSerialized]
		public TurnTaker FocusedVillainTeamTurnTaker;
		public UIPanel DemoPanel;
		public List<UnityEngine.MonoBehaviour> VisibleForegroundElements = new List<UnityEngine.MonoBehaviour>();
		/// <summary>
		/// Scenario with seven turn takers where Electroshackles is placed on top of the
		/// GreazerTeam deck so it is the next card drawn there; Ra's first phase is made active.
		/// </summary>
		private Game LaCapitanTeamTest()
		{
			Game game = new Game(
				new[]
				{
					"LaCapitanTeam",
					"Ra",
					"GreazerTeam",
					"Fanatic",
					"FrightTrainTeam",
					"Haka",
					"TimeCataclysm",
				},
				isAdvanced: false
			);
			StackDeck( game, "GreazerTeam", "Electroshackles" );
			SetTurnTaker( game, "Ra" );
			return game;
		}
		private Game LaCapitanTest()
		{
			// Maps a turn-taker identifier to an alternate character card identifier, passed to
			// the Game as its promo set.
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add( "Bunker", "TermiNationBunkerCharacter" );
			Game game = new Game(
				new[]
				{
					"LaCapitan",
					"Ra",
					"Bunker",
					"OmnitronX",
					"Megalopolis",
				},
				isAdvanced: false,
				promoIdentifiers: dictionary
			);
			// Two environment cards and one Bunker card start in play before Bunker's first phase
			// becomes active.
			PutIntoPlay( game, "Megalopolis", "HostageSituation" );
			PutIntoPlay( game, "Megalopolis", "TrafficPileup" );
			PutIntoPlay( game, "Bunker", "FlakCannon" );
			SetTurnTaker( game, "Bunker" );
			return game;
		}
		/// <summary>
		/// The ref parameter is always set to true. First() throws if the game has no hero turn
		/// taker.
		/// </summary>
		private Game SetupTestingGameDavid( ref bool shouldStartGame )
		{
			shouldStartGame = true;
			Game game = LaCapitanTeamTest();
			TurnTaker turnTaker = game.TurnTakers.Where( (TurnTaker tt) => tt.IsHero ).First();
			// If no player controls the first hero, the local side takes that hero. Otherwise it
			// takes every hero after the first, leaving the first with whoever already has it.
			if( (MultiplayerManager.PlayerControllingHero( turnTaker.Identifier ) == null) )
			{
				MultiplayerManager.StartControllingHero( turnTaker.Identifier );
			}
			else
			{
				game.TurnTakers.Where( (TurnTaker tt) => tt.IsHero ).Skip( 1 ).ForEach( delegate( TurnTaker tt )
				{
					MultiplayerManager.StartControllingHero( tt.Identifier );
				} );
			}
			return game;
		}
		/// <summary>
		/// Thin wrapper over the Game constructor; leaving randomSeed at its default of 1 gives
		/// every call the same seed.
		/// </summary>
		private Game MakeGame(
			IEnumerable<string> ttIdentifiers,
			bool isAdvanced = false,
			Dictionary<string, string> promos = null,
			int randomSeed = 1
		)
		{
			return new Game(
				ttIdentifiers,
				isAdvanced: isAdvanced,
				promoIdentifiers: promos,
				randomSeed: randomSeed
			);
		}
		/// <summary>
		/// With a single identifier argument, C# picks the non-params overload further down, so
		/// this one receives calls with zero, two or more identifiers or an explicit array.
		/// </summary>
		private void PutIntoPlay( Game game, string ttIdentifier, params string[] cardIdentifiers )
		{
			game.FindTurnTaker( ttIdentifier ).PutIntoPlay( cardIdentifiers );
		}
		private void FlipCard( Game game, string ttIdentifier, string cardIdentifier )
		{
			// Only cards in play and not under another card can match; the first match is taken.
			Card card = game.FindTurnTaker( ttIdentifier ).GetAllCards( true ).Where( (Card c) => c.IsInPlayAndNotUnderCard && (c.Identifier == cardIdentifier) ).FirstOrDefault();
			// An identifier with no matching card does nothing instead of failing.
			if( (card != null) )
			{
				// Toggles rather than sets, so calling this twice on the same card returns it to
				// its starting face.
				card.SetFlipped( !((card.IsFlipped)) );
			}
		}
		private void SetTokenPool( Game game, string ttIdentifier, string cardIdentifier, string tokenPoolId, int numberOfTokens )
		{
			// Overwrites the pool's token count with the given number rather than adding to it.
			game.FindTurnTaker( ttIdentifier ).FindCard( cardIdentifier, true ).FindTokenPool( tokenPoolId ).SetNumberOfTokens( numberOfTokens );
		}
		private void PutIntoPlay( Game game, string ttIdentifier, string cardIdentifier )
		{
			game.FindTurnTaker( ttIdentifier ).PutIntoPlay( new string[] { cardIdentifier } );
		}
		private void PutInHand( Game game, string httIdentifier, params string[] cardIdentifiers )
		{
			// ToHero is applied before the hand is used, so this expects a hero turn taker
			// identifier.
			game.FindTurnTaker( httIdentifier ).ToHero().PutInHand( cardIdentifiers );
		}
		private void PutInHand( Game game, string httIdentifier, string cardIdentifiers )
		{
			// Wraps the single identifier in a one-element array and forwards to the params
			// overload.
			PutInHand( game, httIdentifier, new string[] { cardIdentifiers } );
		}
		private void PutInTrash( Game game, string httIdentifier, string[] cardIdentifiers )
		{
			game.FindTurnTaker( httIdentifier ).ToHero().PutInTrash( cardIdentifiers );
		}
		private void SetHitPoints( Game game, string ttIdentifier, int points )
		{
			// Only lowers hit points: the difference is applied as damage, so a target above the
			// current value leaves the card unchanged. Example: current 26, target 10 gives hpDifference
			// -16, so 16 damage is dealt; target 30 gives +4 and nothing happens.
			int hpDifference = (points - game.FindTurnTaker( ttIdentifier ).CharacterCard.HitPoints.Value);
			if( (hpDifference < 0) )
			{
				game.FindTurnTaker( ttIdentifier ).CharacterCard.TakeDamage( (hpDifference * -1) );
			}
		}
		/// <summary>
		/// Unlike the character-card overload above, this sets the named card's hit points
		/// directly, so it can raise them as well as lower them.
		/// </summary>
		private void SetHitPoints( Game game, string ttIdentifier, string cardIdentifier, int points )
		{
			game.FindTurnTaker( ttIdentifier ).FindCard( cardIdentifier, true ).SetHitPoints( points );
		}
		private void StackDeck( Game game, string ttIdentifier, string[] cardIdentifiers )
		{
			// Places the named cards on top of the deck; takeFromAnywhere is false here and in
			// both other stacking helpers.
			game.FindTurnTaker( ttIdentifier ).StackDeck( cardIdentifiers, toBottom: false, takeFromAnywhere: false );
		}
		private void StackDeck( Game game, string ttIdentifier, string cardIdentifier )
		{
			game.FindTurnTaker( ttIdentifier ).StackDeck( new string[] { cardIdentifier }, toBottom: false, takeFromAnywhere: false );
		}
		private void StackBottomOfDeck( Game game, string ttIdentifier, string[] cardIdentifiers )
		{
			// Same as StackDeck but with toBottom true, so the cards go beneath the rest of the
			// deck.
			game.FindTurnTaker( ttIdentifier ).StackDeck( cardIdentifiers, toBottom: true, takeFromAnywhere: false );
		}
		private void SetTurnTaker( Game game, string ttIdentifier )
		{
			TurnTaker turnTaker = game.FindTurnTaker( ttIdentifier );
			// Activates the turn taker's first phase; ElementAt(0) throws if the turn taker has no
			// phases.
			game.SetActiveTurnPhase( turnTaker.TurnPhases.ElementAt( 0 ), false );
		}
		/// <summary>
		/// Absolute Zero starts with three cards in play and Hoarfire in hand, an environment card
		/// in play, and its character card damaged down to 1 hit point.
		/// </summary>
		private Game Pre_AbsoluteZeroDealingColdDamageToHimself()
		{
			Game game = new Game(
				new[]
				{
					"BaronBlade",
					"AbsoluteZero",
					"Legacy",
					"Haka",
					"RuinsOfAtlantis",
				},
				isAdvanced: false
			);
			HeroTurnTaker heroTurnTaker = game.FindTurnTaker( "AbsoluteZero" ).ToHero();
			heroTurnTaker.PutIntoPlay( new[]
			{
				"NullPointCalibrationUnit",
				"FocusedApertures",
				"CryoChamber",
			} );
			heroTurnTaker.PutInHand( new[]
			{
				"Hoarfire",
			} );
			PutIntoPlay( game, "RuinsOfAtlantis", "PhosphorescentChamber" );
			// Uses the damage-based overload, so this lowers hit points only if the character card
			// currently has more than 1.
			SetHitPoints( game, "AbsoluteZero", 1 );
			SetTurnTaker( game, "AbsoluteZero" );
			return game;
		}
		/// <summary>
		/// Stacks the top of the villain and environment decks, puts Smoke Bombs into play, and
		/// drops two heroes to 10 hit points.
		/// </summary>
		private Game Pre_SmokeBombs()
		{
			Game game = new Game(
				new[]
				{
					"BaronBlade",
					"TheWraith",
					"Legacy",
					"Haka",
					"InsulaPrimalis",
				},
				isAdvanced: false
			);
			StackDeck( game, "BaronBlade", "SlashAndBurn" );
			StackDeck( game, "InsulaPrimalis", "ObsidianField" );
			PutIntoPlay( game, "TheWraith", "SmokeBombs" );
			SetHitPoints( game, "TheWraith", 10 );
			SetHitPoints( game, "Legacy", 10 );
			// The environment's first phase is made active here, not a hero's.
			SetTurnTaker( game, "InsulaPrimalis" );
			return game;
		}
	}
}
