/*
 * Collects the choices for a game that is about to start: villain, hero and environment deck
 * identifiers, plus promo variants, foil, advanced and challenge markers, a random seed and a
 * periodical ID. The data sits on a Unity component that is reached through the static Instance.
 * It is filled in one of several ways: copied from a running Game, loaded from a Scenario, set
 * from fixed tutorial or demo lineups, or built up piece by piece by the board-controller methods
 * as cards are placed and removed. Each Configure method starts with ResetIdentifiers, so earlier
 * choices do not carry over. Validate then checks the lists against the playable-deck sets and the
 * multiplayer room state, and GetExportScenarioJSON writes the selection out as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.View
{
	public class NewGameDataContainer : MonoBehaviour
	{
		/// <summary>
		/// NonSerialized keeps Unity's serializer away from these public fields, so the state
		/// exists only on the runtime object and is never saved with a scene or prefab.
		/// </summary>
		[NonSerialized]
		public bool IsAdvanced;
        /// <summary>
        /// Only ConfigureForTutorial sets this to true, while ConfigureForLearnToPlayNoTutorial and
        /// ConfigureWithScenario set it to false. ResetIdentifiers leaves it alone, so a later
        /// ConfigureWithGame or ConfigureForFixedDemo keeps whatever value was there before.
        /// </summary>
        public bool IsTutorial { get; private set; }
        [NonSerialized]
        public bool IsChallenge;

        /// <summary>
        /// Awake sets this on every container that is created, and CreateInstance replaces it, so
        /// it always points at the container that woke most recently.
        /// </summary>
        public static NewGameDataContainer Instance { get; private set; }

		[NonSerialized]
		public List<string> VillainIdentifiers = new List<string>();
		[NonSerialized]
		public List<string> HeroIdentifiers = new List<string>();
		[NonSerialized]
		public List<string> EnvironmentIdentifiers = new List<string>();
        
        /// <summary>
        /// Builds a new list on each read, alternating villain and hero by position and then adding
        /// all environments. For example, villains [V] with heroes [A, B, C] and environment [E]
        /// gives V, A, B, C, E. ElementAtOrDefault returns null once past the end, so the shorter
        /// list just stops adding entries.
        /// </summary>
        public IEnumerable<string> TurnTakerIdentifiers
        {
            get
            {
                List<string> identifiers = new List<string>();

                // interleave the two since multiplayer is drawing them in order
                int max = Mathf.Max(VillainIdentifiers.Count, HeroIdentifiers.Count);
                for (int i = 0; i < max; ++i)
                {
                    string villainIdentifier = VillainIdentifiers.ElementAtOrDefault(i);
                    if (villainIdentifier != null)
                    {
                        identifiers.Add(villainIdentifier);
                    }

                    string heroIdentifier = HeroIdentifiers.ElementAtOrDefault(i);
                    if (heroIdentifier != null)
                    {
                        identifiers.Add(heroIdentifier);
                    }
                }

                identifiers.AddRange(EnvironmentIdentifiers);
                
                return identifiers;
            }
        }
        /// <summary>
        /// Keys are usually deck identifiers, but SetPromoCard and ConfigureWithGame also key some
        /// entries by card identifier. Values are the chosen promo or variant identifiers.
        /// </summary>
        [NonSerialized]
		public Dictionary<string, string> PromoIdentifiers = new Dictionary<string, string>();

        //Set of deck identifiers
        [NonSerialized]
        public HashSet<string> FoilIdentifiers = new HashSet<string>();

        /// <summary>
        /// IsVillainAdvanced also requires the identifier to be in VillainIdentifiers, so an entry
        /// left here after a villain is swapped out has no effect on that query.
        /// </summary>
        [NonSerialized]
        public HashSet<string> AdvancedIdentifiers = new HashSet<string>();

        [NonSerialized]
        public HashSet<string> ChallengeIdentifiers = new HashSet<string>();

        /// <summary>
        /// Null means no seed is carried into the game. ConfigureWithGame sets a value only when
        /// the game has a periodical ID, and ConfigureWithScenario always copies the scenario's
        /// seed.
        /// </summary>
        [NonSerialized]
        public int? RandomSeed;

        /// <summary>
        /// A non-null value skips the promo-unlock check in SetVillainFromCard and AddHeroFromCard.
        /// A non-empty value keeps promos in place in RemoveHero and adds the hero-count check to
        /// Validate. ResetIdentifiers sets it back to null.
        /// </summary>
        [NonSerialized]
        public string PeriodicalObjectID;

		public bool HasVillain
		{
			get
			{
				return VillainIdentifiers.Count > 0;
			}
		}

        public bool HasEnvironment
		{
			get
			{
				return EnvironmentIdentifiers.Count > 0;
			}
		}

        public bool HasEnoughHeroes
        {
            get
            {
                // Only a lower bound is checked here; Validate separately caps heroes at five.
                return HeroIdentifiers.Count >= 3;
            }
        }

        public bool HasEnoughTeamVillains
        {
            get
            {
                // Counts every villain entry, whether or not it is a team villain.
                return VillainIdentifiers.Count >= 3;
            }
        }

        // If HasVillain and HasEnvironment and HasHero then we can start play
        public bool IsFullySpecified(GameSetupViewController.GameMode mode)
		{
            // Normal mode needs at least one villain, at least one environment and three or more
            // heroes. Team-villain mode instead needs the hero count to equal the villain count,
            // so four villains need exactly four heroes. Any other mode returns false.
            if (mode == GameSetupViewController.GameMode.Normal)
            {
                return HasVillain && HasEnvironment && HasEnoughHeroes;
            }
            else if (mode == GameSetupViewController.GameMode.TeamVillain)
            {
                return HasVillain && HasEnvironment && HeroIdentifiers.Count == VillainIdentifiers.Count;
            }
            
            return false;
		}

        //returns the type name of the villain character card controlled by a player which is expected to be in the first position.
        public string VillainCharacter
        {
            get
            {
                string villain = null;
                // Only the first villain is considered. For a villain "X" with no promo the result
                // is "XCharacter"; if PromoIdentifiers["X"] is "Y" the result is "Y". With no
                // villains the result is null, and Validate compares this value against two
                // character identifiers in challenge mode.
                string identifier = VillainIdentifiers.FirstOrDefault();
                if (identifier != null)
                {
                    villain = identifier + "Character";
                    if (PromoIdentifiers.ContainsKey(identifier))
                    {
                        villain = PromoIdentifiers[identifier];
                    }
                }

                return villain;
            }
        }

        public static NewGameDataContainer CreateInstance( bool dontDestroy = false )
        {
            // Destroys the previous container's GameObject before making a new one, so this path
            // never leaves two containers registered. Unity's Destroy is deferred, so the old
            // object can still exist until the end of the frame, which is why Instance is cleared
            // here straight away.
            if (Instance != null)
            {
                Destroy( Instance.gameObject );
                Instance = null;
            }

            GameObject gameObject = new GameObject( "NewGameDataContainer" );
            
            // AddComponent runs Awake immediately, and Awake has already set Instance; this
            // assignment sets the same value again.
            Instance = gameObject.AddComponent< NewGameDataContainer >( );
            // Without this flag the container belongs to the current scene and is destroyed when
            // another scene loads.
            if (dontDestroy)
            {
                //Need to keep things alive between scenes...
                DontDestroyOnLoad( gameObject );
            }

            return Instance;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Destroy()
        {
            // Clears Instance only when it still refers to this object, so a newer container
            // registered through Awake or CreateInstance is left alone.
            if ( this == Instance )
            {
                Instance = null;
            }
        }

		public void ConfigureWithGame(Game game)
		{
			// Clears the collections and the periodical ID first; the flags and the seed are then
			// set again below.
			ResetIdentifiers();
            
			// Identifiers are copied in the game's own order, which later decides the interleaving
			// in TurnTakerIdentifiers.
			var villainTurnTakerIdentifiers = game.VillainTurnTakers.Select(t => t.Identifier);
            var heroTurnTakerIdentifiers = game.HeroTurnTakers.Select(t => t.Identifier);
            var environmentTurnTakerIdentifiers = game.EnvironmentTurnTakers.Select(t => t.Identifier);

			VillainIdentifiers.AddRange (villainTurnTakerIdentifiers);
			EnvironmentIdentifiers.AddRange (environmentTurnTakerIdentifiers);
			HeroIdentifiers.AddRange (heroTurnTakerIdentifiers);
			
			IsAdvanced = game.IsAdvanced;
			IsChallenge = game.IsChallenge;
            // A seed is kept only for periodical games. It comes from the periodical's scenario
            // when one is found, and otherwise from the game's own seed. Games without a
            // periodical ID end up with null.
            RandomSeed = null;

            if ( game.PeriodicalObjectID != null )
            {
                Periodical periodical = ScenarioManager.GetPeriodicalByID( game.PeriodicalObjectID );
                if ( periodical != null && periodical.Scenario != null )
                {
                    RandomSeed = periodical.Scenario.RandomSeed;
                }
                else
                {
                    RandomSeed = game.RandomSeed;
                }
            }

            PeriodicalObjectID = game.PeriodicalObjectID;

            // A deck-level promo is stored under the turn taker's identifier. Each character promo
            // is stored under the identifier of the first card whose definition carries that
            // promo, and promos with no matching card are skipped.
            foreach (TurnTaker tt in game.TurnTakers)
			{
				if (tt.PromoIdentifier != null)
				{
					PromoIdentifiers[tt.Identifier] = tt.PromoIdentifier;
				}
                if (tt.CharacterPromoIdentifiers != null)
                {
                    foreach (string promoIdentifier in tt.CharacterPromoIdentifiers)
                    {
                        Card card = tt.GetAllCards().Where(c => c.Definition.PromoIdentifier == promoIdentifier).FirstOrDefault();
                        if (card != null)
                        {
                            PromoIdentifiers[card.Identifier] = promoIdentifier;
                        }
                    }
                }

				if (tt.IsAdvanced)
				{
					AdvancedIdentifiers.Add(tt.Identifier);
				}

                if (tt.IsChallenge)
				{
					ChallengeIdentifiers.Add(tt.Identifier);
				}
			}

			// Foil entries use PromoIdentifierOrIdentifier, so a foil promo card is recorded under
			// its promo identifier and any other foil card under its card identifier.
			foreach (Card card in game.GetAllCards(true))
			{
                if ( card.IsFoilVersion )
                {
                    FoilIdentifiers.Add(card.PromoIdentifierOrIdentifier);
                }
			}
		}

		public void ConfigureForTutorial()
		{
			// Sets a fixed lineup of one villain, one environment and four heroes in a set order.
			// IsAdvanced and IsChallenge keep their earlier values because the reset does not
			// touch them.
			ResetIdentifiers();
			
			VillainIdentifiers.Add("BaronBlade");
			EnvironmentIdentifiers.Add("InsulaPrimalis");
            // Assigning a new list replaces the HeroIdentifiers object, so any outside reference
            // to the old list no longer sees changes.
            HeroIdentifiers = new[] { "Legacy", "Bunker", "TheWraith", "Tachyon" }.ToList();
            IsTutorial = true;
		}
        public void ConfigureForLearnToPlayNoTutorial()
        {
            // Uses the same lineup as the tutorial, but the heroes are shuffled with an unseeded
            // Random and IsTutorial is false. Because the hero order changes, the turn order from
            // TurnTakerIdentifiers changes too.
            ResetIdentifiers();

            VillainIdentifiers.Add("BaronBlade");
            EnvironmentIdentifiers.Add("InsulaPrimalis");
            HeroIdentifiers = new[] { "Legacy", "Bunker", "TheWraith", "Tachyon" }.ToList();
            // ensure non-deterministic ordering
            HeroIdentifiers.Shuffle(new System.Random());

            IsTutorial = false;
        }

        public void ConfigureForFixedDemo()
        {
            // Loads a fixed five-hero demo with a promo for every hero and turns on the advanced
            // and challenge flags. AdvancedIdentifiers and ChallengeIdentifiers stay empty after
            // the reset, so IsVillainAdvanced and IsVillainChallenge return false until
            // SetAdvanced or SetChallenge fills them.
            ResetIdentifiers();

            VillainIdentifiers = new[] { "BaronBlade" }.ToList();

            IsChallenge = true;
            IsAdvanced = true;

            EnvironmentIdentifiers.Add("FreedomTower");

            HeroIdentifiers = new[] { "Legacy", "Tachyon", "Bunker", "TheWraith", "AbsoluteZero" }.ToList(); 
            PromoIdentifiers["Legacy"] = "FreedomFiveLegacyCharacter";
            PromoIdentifiers["Tachyon"] = "FreedomFiveTachyonCharacter";
            PromoIdentifiers["Bunker"] = "FreedomFiveBunkerCharacter";
            PromoIdentifiers["TheWraith"] = "FreedomFiveWraithCharacter";
            PromoIdentifiers["AbsoluteZero"] = "FreedomFiveAbsoluteZeroCharacter";
        }

        /// <summary>
        /// Clears every collection and PeriodicalObjectID. It leaves IsAdvanced, IsChallenge,
        /// IsTutorial and RandomSeed alone, and each Configure method sets those itself or leaves
        /// them as they are.
        /// </summary>
        public void ResetIdentifiers()
		{
			VillainIdentifiers.Clear();
			EnvironmentIdentifiers.Clear();
			HeroIdentifiers.Clear();

            PromoIdentifiers.Clear();
            PeriodicalObjectID = null;
            FoilIdentifiers.Clear();
			AdvancedIdentifiers.Clear();
			ChallengeIdentifiers.Clear();
		}

        public void ClearHeroes()
        {
            // Removes only promo entries keyed by a hero deck identifier; card-keyed promo entries
            // and foil entries are kept.
            foreach (string identifier in HeroIdentifiers)
            {
                if (PromoIdentifiers.ContainsKey(identifier))
                {
                    PromoIdentifiers.Remove(identifier);
                }
			}
			HeroIdentifiers.Clear ();
		}
		
		public string Validate()
		{
            // Returns null when the setup is valid, and otherwise the message from the first check
            // that fails. The order is: villain present and playable, team-villain count, heroes
            // playable, environment, hero count, team parity, mixed team, duplicates, room checks,
            // and then challenge requirements. A player who is in a room but is not its master
            // gets wording that points to the team leader.
            string errorMessage = null;
            Debug.Log("Validating: " + TurnTakerIdentifiers.ToRecursiveString());
            // The list must not be empty, and each entry must be playable either as a normal
            // villain or as a team villain.
            if (VillainIdentifiers.Count == 0 || !VillainIdentifiers.All(i => DLCHelper.AllPlayableVillainIdentifiers.Contains(i) || DLCHelper.AllPlayableTeamVillainIdentifiers.Contains(i)))
            {
                if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                    errorMessage = "Place a villain in the villain selection area.";
                else
                    errorMessage = "The team leader must select a villain.";
            }
            else if (VillainIdentifiers.All(i => DLCHelper.AllPlayableTeamVillainIdentifiers.Contains(i)) && (VillainIdentifiers.Count < 3 || VillainIdentifiers.Count > 5))
            {
                // This branch is reached only when every villain is a team villain. For example,
                // two team villains fail here, while a single normal villain skips this branch.
                if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                    errorMessage = "Place three to five villains in the villains selection area.";
                else
                    errorMessage = "The team leader must select three to five villains.";
            }
            else if (!HeroIdentifiers.All(i => DLCHelper.AllPlayableHeroIdentifiers.Contains(i)))
            {
                // All returns true for an empty hero list, so zero heroes passes this step and is
                // caught by the count check below.
                errorMessage = "Place only heroes in the heroes selection area.";
            }
            else if (EnvironmentIdentifiers.Count == 0 || !EnvironmentIdentifiers.All(i => DLCHelper.AllPlayableEnvironmentIdentifiers.Contains(i)))
            {
                if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                    errorMessage = "Place an environment in the environment selection area.";
                else
                    errorMessage = "The team leader must select an environment";
            }
            else if (HeroIdentifiers.Count() < 3 || HeroIdentifiers.Count() > 5)
            {
                // This wording depends only on being in a room, not on being its master, because
                // in a room all players pick heroes.
                if (!MultiplayerManager.IsInRoom)
                    errorMessage = "Place three to five heroes in the heroes selection area.";
                else
                    errorMessage = "Three to five heroes must be selected by the players.";
            }
            else if (VillainIdentifiers.All(i => DLCHelper.AllPlayableTeamVillainIdentifiers.Contains(i)) && VillainIdentifiers.Count != HeroIdentifiers.Count)
            {
                // For example, four team villains with three heroes fail here, even though both
                // counts are within their own allowed ranges.
                errorMessage = "There must be an equal number of heroes and villains.";
            }
            else if (VillainIdentifiers.Count > 1 && VillainIdentifiers.Any(i => !DLCHelper.AllPlayableTeamVillainIdentifiers.Contains(i)))
            {
                // Reached only when there are two or more villains and at least one of them is not
                // a team villain; a single normal villain passes.
                errorMessage = "Only team villains may be used in team mode. Please report this as a bug to Handelabra Games.";
            }
            else if (VillainIdentifiers.Distinct().Count() != VillainIdentifiers.Count())
            {
                // The lists hold deck identifiers, so two variants of the same deck share one
                // identifier and count as a duplicate here.
                errorMessage = "You can't have two versions of the same villain selected.";
            }
            else if (HeroIdentifiers.Distinct().Count() != HeroIdentifiers.Count())
            {
                errorMessage = "You can't have two versions of the same hero selected.";
            }
            else if (MultiplayerManager.IsInRoom)
            {
                // If it is a scenario network session, then it is a scenario, not a new game, so we expect the heroes list to be empty here.
                bool isScenarioNetworkSession = false;
                if (!isScenarioNetworkSession)
                {
                    // In a room, the list returned by GetHeroesControlledByPlayer must not be
                    // empty, every player in the room must control a hero, and for a periodical
                    // there must be at least as many heroes as the scenario lists.
                    if (MultiplayerManager.GetHeroesControlledByPlayer().Count() == 0)
                    {
                        errorMessage = "Place at least one hero in the hero selection area.";
                    }
                    else if (MultiplayerManager.GetPlayersControllingAnyHeroes().Count() < MultiplayerManager.PlayersInCurrentRoom.Count)
                    {
                        errorMessage = "Each player must select at least one hero.";
                    }
                    else if (!string.IsNullOrEmpty(PeriodicalObjectID))
                    {
                        Periodical periodical = ScenarioManager.GetPeriodicalByID(PeriodicalObjectID);
                        if (periodical != null && HeroIdentifiers.Count() < periodical.Scenario.Heroes.Count())
                        {
                            errorMessage = "Each hero must be controlled by a player.";
                        }
                    }
                }
            }

            if (errorMessage == null)
            {
                // Runs only after every other check has passed, and only for two particular
                // villain character identifiers. Both decks must be playable. Then, when playing
                // locally or as room master, both character promos must be unlocked; other players
                // in a room skip the unlock checks.
                if (this.IsChallenge)
                {
                    if (this.VillainCharacter == "SpiteAgentOfGloomCharacter" || this.VillainCharacter == "GloomWeaverSkinWalkerCharacter")
                    {
                        if (!DLCHelper.IsDeckPlayable("Spite"))
                        {
                            errorMessage = "Rook City is required to play Challenge Mode with this villain.";
                        }
                        else if (!DLCHelper.IsDeckPlayable("GloomWeaver"))
                        {
                            errorMessage = "Infernal Relics is required to play Challenge Mode with this villain.";
                        }
                        else if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                        {
                            if (!PromoHelper.IsPromoUnlocked("SpiteAgentOfGloomCharacter", true))
                            {
                                errorMessage = "Spite: Agent of Gloom must be unlocked to play Challenge Mode with this villain.";
                            }
                            else if (!PromoHelper.IsPromoUnlocked("GloomWeaverSkinWalkerCharacter", true))
                            {
                                errorMessage = "Skinwalker GloomWeaver must be unlocked to play Challenge Mode with this villain.";
                            }
                        }
                    }
                }
            }

            return errorMessage;
        }
        

        #region Methods used by board controller

        // Sets it back to default.
        public void SetVillainFromCard(Card card)
        {
            // Replaces the whole villain list with the card's deck, or empties it when card is
            // null. Before that, it drops the promo and foil entries keyed by the old first
            // villain. Entries for the old villain stay in AdvancedIdentifiers and
            // ChallengeIdentifiers, but IsVillainAdvanced and IsVillainChallenge ignore them
            // because the identifier is no longer a villain.
            string existingVillainIdentifier = VillainIdentifiers.FirstOrDefault();
            if (!string.IsNullOrEmpty(existingVillainIdentifier))
            {
                if (PromoIdentifiers.ContainsKey(existingVillainIdentifier))
                {
                    PromoIdentifiers.Remove(existingVillainIdentifier);
                }
                if (FoilIdentifiers.Contains(existingVillainIdentifier))
                {
                    FoilIdentifiers.Remove(existingVillainIdentifier);
                }
            }

            VillainIdentifiers.Clear();
            if (card != null)
            {
                // Villains are stored by parent deck identifier, so any card from a deck selects
                // that deck.
                var Identifier = card.ParentDeck.Identifier;

                VillainIdentifiers.Add(Identifier);
                if (card.IsPromoCard)
                {
                    // don't allow undesired promo cards, but let any form be set for periodicals
                    if (PromoHelper.IsPromoUnlocked(card, true) || PeriodicalObjectID != null)
                    {
                        PromoIdentifiers[Identifier] = card.Definition.PromoIdentifier;
                    }
                }

                if (card.IsFoilVersion)
                {
                    FoilIdentifiers.Add(card.PromoIdentifierOrIdentifier);
                }

                // The villain is marked advanced or challenge from the current global flags, not
                // from anything on the card.
                if (this.IsAdvanced)
                {
                    AdvancedIdentifiers.Add(Identifier);
                }

                if (this.IsChallenge )
                {
                    ChallengeIdentifiers.Add(Identifier);
                }
            }
        }

        // New spot
        public void AddVillainFromCard(Card card, int? index = null)
        {
            // A null card still takes a slot, as an empty string, and that string is counted by
            // every list check and shown in TurnTakerIdentifiers.
            string Identifier = string.Empty;
            if (card != null)
            {
                Identifier = card.ParentDeck.Identifier;

                UpdateFoilIdentifersForCard(card);

                if (this.IsAdvanced)
                {
                    AdvancedIdentifiers.Add(Identifier);
                }

                // Unlike SetVillainFromCard, challenge is marked only when the card definition has
                // challenge text, and no promo is recorded here.
                if (this.IsChallenge && card.Definition.ChallengeText != null && card.Definition.ChallengeText.Count() > 0 )
                {
                    ChallengeIdentifiers.Add(Identifier);
                }
            }

            // An index equal to Count appends, and a larger index falls back to Add. A negative
            // index would make List.Insert throw.
            if (index != null && index.Value <= VillainIdentifiers.Count())
            {
                VillainIdentifiers.Insert(index.Value, Identifier);
            }
            else
            {
                VillainIdentifiers.Add(Identifier);
            }
        }

        // Resets it, NOTE it's plural!
        public void SetEnvironmentFromCard(Card card)
        {
            // At most one environment is kept: each call replaces the previous one, and a null
            // card leaves none.
            EnvironmentIdentifiers.Clear();

            if (card != null)
            {
                var Identifier = card.ParentDeck.Identifier;
                EnvironmentIdentifiers.Add(Identifier);
            }
        }

        /*
         * Allows multiple heroes (different decks)
         * Used by board controller.
         */
        public void AddHeroFromCard(Card card, int? index = null)
		{
			// As with villains, a null card adds an empty-string placeholder. Every call either
			// sets or clears the promo for the card, so placing a plain card after a variant of
			// the same deck removes the earlier promo.
			string Identifier = string.Empty;
			if (card != null)
			{
                Identifier = card.ParentDeck.Identifier;
                
                if ( card.IsPromoCard )
		        {
                    // Don't allow locked or unused promos,
                    // but let any form be set for periodicals
                    if ( PromoHelper.IsPromoUnlocked( card, true ) || PeriodicalObjectID != null )
                    {
                        SetPromoCard(card);
                    }
                    else
                    {
                        ClearPromoForCard( card );
                    }
		        }
                else
                {
                    ClearPromoForCard( card );
                }

                UpdateFoilIdentifersForCard( card );
                
                // For these two deck identifiers, every other character card of the same owner
                // also gets its foil entry refreshed, along with the card that was placed.
                if ( Identifier == "SkyScraper" || Identifier == "TheSentinels" )
                {
                    foreach ( Card otherCard in card.Owner.GetCardsWhere( c => c != card && c.IsCharacter ) )
                    {
                        UpdateFoilIdentifersForCard( otherCard );
                    }
                }
            }

			if (index != null && index.Value <= HeroIdentifiers.Count())
            {
				HeroIdentifiers.Insert(index.Value, Identifier);
			}
			else
			{
				HeroIdentifiers.Add(Identifier);
			}
		}

        /// <summary>
        /// In a multiplayer room, a foil card is checked again with FoilHelper.CanUseFoil, and the
        /// result is written back to the card's IsFoilVersion. The card itself is changed, not just
        /// this container.
        /// </summary>
        public void UpdateFoilIdentifersForCard( Card card )
        {
            bool foil = card.IsFoilVersion;

            if ( foil && MultiplayerManager.IsInRoom )
            {
                foil = FoilHelper.CanUseFoil( card );
                card.IsFoilVersion = foil;
            }

            // A foil card is added under PromoIdentifierOrIdentifier. A non-foil card removes both
            // its card identifier and its promo identifier, so whichever key an earlier call used
            // is cleared.
            if ( foil )
            {
                FoilIdentifiers.Add(card.PromoIdentifierOrIdentifier);
            }
            else
            {
                if ( FoilIdentifiers.Contains( card.Identifier ) )
                {
                    FoilIdentifiers.Remove( card.Identifier );
                }
                if ( card.Definition.PromoIdentifier != null && FoilIdentifiers.Contains( card.Definition.PromoIdentifier ) )
                {
                    FoilIdentifiers.Remove( card.Definition.PromoIdentifier );
                }
            }
        }

        public void RemoveHero(string deckIdentifier)
        {
            // For a periodical, the promo entry is kept so that a different hero placed later in
            // the same slot still gets it.
            if (PromoIdentifiers.ContainsKey(deckIdentifier))
            {
                //a promo is set
                if ( string.IsNullOrEmpty( PeriodicalObjectID ) ) 
                {
                    // these are shared across periodical environments, so don't unset them
                    PromoIdentifiers.Remove(deckIdentifier);
                }
            }

			// List.Remove takes out only the first matching entry.
			if (HeroIdentifiers.Contains(deckIdentifier))
			{
				HeroIdentifiers.Remove(deckIdentifier);
			}

            // Removes foil entries for every normal and promo card definition in the deck,
            // whichever key each one was stored under.
            DeckDefinition deck = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            foreach (CardDefinition card in deck.CardDefinitions.Concat(deck.PromoCardDefinitions))
            {
                string promoIdentifier = card.PromoIdentifierOrIdentifier;
                if (FoilIdentifiers.Contains(promoIdentifier))
                {
                    FoilIdentifiers.Remove(promoIdentifier);
                }
            }
		}

        public void RemoveTurnTaker(string ttIdentifier)
        {
            // RemoveHero runs first for any kind of turn taker, so its promo and foil cleanup also
            // applies to villains and environments.
            RemoveHero(ttIdentifier);
            
            if (VillainIdentifiers.Contains(ttIdentifier))
            {
                VillainIdentifiers.Remove(ttIdentifier);
            }

            if (EnvironmentIdentifiers.Contains(ttIdentifier))
            {
                EnvironmentIdentifiers.Remove(ttIdentifier);
            }

            if (AdvancedIdentifiers.Contains(ttIdentifier))
            {
                AdvancedIdentifiers.Remove(ttIdentifier);
            }

            if (ChallengeIdentifiers.Contains(ttIdentifier))
            {
                ChallengeIdentifiers.Remove(ttIdentifier);
            }
        }

        public void SetPromoCard(CardDefinition card)
        {
            // For most decks the promo is stored under the deck identifier. For the TheSentinels
            // deck, a card whose IsRealCard is true is stored under its own identifier. A card
            // whose IsRealCard is false is stored under the deck identifier, and in that case each
            // of the deck's promo definitions with IsRealCard true is also written under its own
            // identifier with its own promo.
            string promoIdentifier = card.PromoIdentifier;
            
            // see Card.PromoIdentifierOrIdentifier
            // see Card.ParentDeck
            // we need certain cards in Sentinels not to be promos
            if (card.ParentDeck.Identifier == "TheSentinels")
            {
                if (card.IsRealCard)
                {
                    PromoIdentifiers[card.Identifier] = promoIdentifier;
                }
                else
                {
                    PromoIdentifiers[card.ParentDeck.Identifier] = promoIdentifier;

                    // also go update the real cards that MIGHT have a corresponding promo
                    foreach ( CardDefinition promoCard in card.ParentDeck.PromoCardDefinitions )
                    {
                        if ( promoCard.IsRealCard )
                        {
                            PromoIdentifiers[promoCard.Identifier] = promoCard.PromoIdentifier;
                        }
                    }
                }
            }
            else
            {
                PromoIdentifiers[card.ParentDeck.Identifier] = promoIdentifier;
            }
        }

        public void SetPromoCard(Card card)
        {
            this.SetPromoCard(card.Definition );
        }

        public void ClearPromoForCard( CardDefinition card )
        {
            // Removes the card-keyed entry if there is one, and otherwise the deck-keyed entry; it
            // never removes both in one call.
            if ( PromoIdentifiers.ContainsKey( card.Identifier ) )
            {
                PromoIdentifiers.Remove( card.Identifier );
            }
            else if ( PromoIdentifiers.ContainsKey( card.ParentDeck.Identifier ) )
            {
                PromoIdentifiers.Remove( card.ParentDeck.Identifier );
            }

            // if the deck was set for being a promo card, we need to also unset all the real cards that
            // are corresponding...
            if ( card.ParentDeck.Identifier == "TheSentinels"
                 && !card.IsRealCard )
            {
                // Undoes the extra per-card entries that SetPromoCard writes when a card whose
                // IsRealCard is false is chosen for that deck.
                foreach ( CardDefinition promoCard in card.ParentDeck.PromoCardDefinitions )
                {
                    if ( promoCard.IsRealCard && PromoIdentifiers.ContainsKey( promoCard.Identifier ) )
                    {
                        PromoIdentifiers.Remove( promoCard.Identifier );
                    }
                }
            }
        }

        public void ClearPromoForCard( Card card )
        {
            this.ClearPromoForCard( card.Definition );
        }

        public void SetAdvanced(bool advanced, string identifier = null)
        {
            // With no identifier, this sets the global flag and rebuilds the set from the current
            // villains. With an identifier, only that entry changes and IsAdvanced stays as it is.
            // For example, villains [A, B] with SetAdvanced(true) gives {A, B}, and
            // SetAdvanced(false, "B") after that gives {A}.
            if (identifier == null)
            {
                IsAdvanced = advanced;
                AdvancedIdentifiers.Clear();
                if (advanced)
                {
                    AdvancedIdentifiers.UnionWith(VillainIdentifiers);
                }
            }
            else if (advanced && !AdvancedIdentifiers.Contains(identifier))
            {
                AdvancedIdentifiers.Add(identifier);
            }
            else if (!advanced && AdvancedIdentifiers.Contains(identifier))
            {
                AdvancedIdentifiers.Remove(identifier);
            }
        }

		public void SetChallenge(bool challenge, string identifier = null)
		{
			// Works like SetAdvanced: with no identifier it sets the global flag and rebuilds the
			// set from the current villains, and with an identifier only that entry changes.
			if (identifier == null)
			{
				IsChallenge = challenge;
                ChallengeIdentifiers.Clear();
                if (challenge)
				{
                    ChallengeIdentifiers.UnionWith(VillainIdentifiers);
                }
			}
			else if (challenge && !ChallengeIdentifiers.Contains(identifier))
			{
				ChallengeIdentifiers.Add(identifier);
			}
			else if (!challenge && ChallengeIdentifiers.Contains(identifier))
			{
				ChallengeIdentifiers.Remove(identifier);
			}
		}

        public bool IsVillainAdvanced(string identifier)
        {
            // Both memberships are required, so an identifier marked advanced that is not
            // currently a villain reads as false.
            return VillainIdentifiers.Contains(identifier) && AdvancedIdentifiers.Contains(identifier);
        }
        public bool IsVillainChallenge(string identifier)
		{
			return VillainIdentifiers.Contains(identifier) && ChallengeIdentifiers.Contains(identifier);
        }

        #endregion Methods used by board controller

        public Dictionary<string, object> GetPromoIdentifiersForDeck(string deckIdentifier)
        {
            // Returns a new dictionary that holds the deck-level promo, if any. For the
            // TheSentinels deck it also includes the per-card promos of its promo definitions
            // whose IsRealCard is true. The result is empty when nothing is set.
            Dictionary<string, object> identifiers = new Dictionary<string, object>();

            if (PromoIdentifiers.ContainsKey(deckIdentifier))
            {
                identifiers[deckIdentifier] = PromoIdentifiers[deckIdentifier];
            }

            // see also: SetPromoCard
            // another exception to the "promo deck identifier" rule
            if ( deckIdentifier == "TheSentinels" )
            {
                DeckDefinition deck = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
                var cardsToExport = from c in deck.PromoCardDefinitions where c.IsRealCard select c;
                foreach (CardDefinition card in cardsToExport)
                {
                    if (PromoIdentifiers.ContainsKey(card.Identifier))
                    {
                        identifiers[card.Identifier] = PromoIdentifiers[card.Identifier];
                    }
                }
            }

            return identifiers;
        }

        public override string ToString()
        {
            // Shows only the promo values, not their keys, so it does not show which deck or card
            // each variant belongs to.
            return $"[NewGameDataContainer: TurnTakerIdentifiers={TurnTakerIdentifiers.ToRecursiveString()}, Variants={PromoIdentifiers.Values.ToRecursiveString()}, Foils={FoilIdentifiers.ToRecursiveString()}, Advanced={AdvancedIdentifiers.ToRecursiveString()}, Challenge={ChallengeIdentifiers.ToRecursiveString()}]";
        }

        /// <summary>
        /// Loads a shared scenario. The scenario's variants dictionary is copied, so later promo
        /// edits here do not change the scenario. Foils come from the player's
        /// preferred settings, not from the scenario.
        /// </summary>
        public void ConfigureWithScenario(Scenario scenario)
        {
            ResetIdentifiers();

            // The lists are appended in the scenario's order. PeriodicalObjectID is left as null,
            // because the reset clears it and nothing here sets it.
            VillainIdentifiers.AddRange(scenario.Villains);
            HeroIdentifiers.AddRange(scenario.Heroes);
            EnvironmentIdentifiers.AddRange(scenario.Environments);
            
            PromoIdentifiers = new Dictionary<string, string>(scenario.Variants);
            IsAdvanced = scenario.Advanced;
            IsChallenge = scenario.Challenge;
            RandomSeed = scenario.RandomSeed;
            IsTutorial = false;

            // The advanced and challenge sets come straight from the scenario rather than being
            // built from its flags.
            AdvancedIdentifiers.UnionWith(scenario.AdvancedIdentifiers);
            ChallengeIdentifiers.UnionWith(scenario.ChallengeIdentifiers);
            
            foreach (var ttIdentifier in scenario.TurnTakerIdentifiers)
            {
                // Foil entries come from the player's preferred foils for each of the scenario's
                // turn takers and are combined into one set.
                var foils = FoilHelper.GetPreferredFoilIdentifiers(ttIdentifier);
                FoilIdentifiers.UnionWith(foils);
            }
        }

        public string GetExportScenarioJSON()
        {
            // Produces {"results": [ {...} ]}, and the ACL entry gives read access to "*". The
            // lists are turned into List<object> before being passed to MiniJson. The two sets
            // come from HashSets, so their order in the output is not fixed. RandomSeed,
            // PeriodicalObjectID and the foil entries are not exported.
            Dictionary<string, object> wrapper = new Dictionary<string, object>();

            List<object> data = new List<object>();
            List<object> environments = EnvironmentIdentifiers.Select(i => (object)i).ToList();
            List<object> villains = VillainIdentifiers.Select(i => (object)i).ToList();
            List<object> heroes = HeroIdentifiers.Select(i => (object)i).ToList();
            List<object> advancedIdentifiers = AdvancedIdentifiers.Select(i => (object)i).ToList();
            List<object> challengeIdentifiers = ChallengeIdentifiers.Select(i => (object)i).ToList();

            Dictionary<string, object> result = new Dictionary<string, object>
            {
                ["ACL"] = new Dictionary<string, object>
                {
                    ["*"] = new Dictionary<string, object>
                    {
                        ["read"] = true
                    }
                },
                ["advanced"] = this.IsAdvanced,
                ["challenge"] = this.IsChallenge,
                ["environments"] = environments,
                ["heroes"] = heroes,
                ["variants"] = PromoIdentifiers,
                ["villains"] = villains,
                ["advancedIdentifiers"] = advancedIdentifiers,
                ["challengeIdentifiers"] = challengeIdentifiers
            };

            data.Add(result);
            wrapper["results"] = data;
            
            return Unibill.Impl.MiniJsonExtensions.toJson(wrapper);
        }
    }
}
