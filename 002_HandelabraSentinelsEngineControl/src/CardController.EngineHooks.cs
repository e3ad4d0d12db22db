/*
 * Hooks one card into the game engine: it passes actions, moves, decisions and journal reads and
 * writes to GameController, and stamps most of them with a CardSource from GetCardSource. It also
 * offers virtual Ask and Can hooks with fixed base answers (mostly false, true or null) for
 * subclasses to override. Most coroutine wrappers share one pattern: build the engine enumerator,
 * then either yield it through GameController.StartCoroutine when UseUnityCoroutines is set, or
 * run it fully with ExhaustCoroutine and yield null once. Shared state includes temporary triggers
 * and variables, the powers-in-use list, associated card sources, action sources, associated
 * triggers and card-source limitations, and GetCardSource reads most of these. A power's use has
 * to be bracketed by PrepareToUsePower and FinishUsingPower so that card sources built in between
 * carry that power.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
	// A CardController represents the behaviors of one card existing in one game.
	// It is subscribed to triggers and can add actions, actions can be added to it.
	// The CardController is dependent on the model and the GameController.
	public partial class CardController
	{
		#region Temporary Card Stuff

		#region Temporary Triggers

		/// <summary>
		/// Acts only on triggers registered as temporary. An out-of-play trigger is left untouched,
		/// in both the temporary store and the engine, unless includingOutOfPlay is true.
		/// </summary>
		protected void RemoveTemporaryTrigger(ITrigger trigger, bool includingOutOfPlay = false)
		{
			if (_temporaryTriggers.Contains(trigger))
			{
                if (includingOutOfPlay || !trigger.IsOutOfPlayTrigger)
                {
                    // The trigger leaves the temporary store and is also unregistered through
                    // RemoveTrigger, using the same includingOutOfPlay flag.
                    _temporaryTriggers.Remove(trigger);
                    RemoveTrigger(trigger, includingOutOfPlay);
                }
			}
		}

		#endregion Temporary Triggers

		protected void RemoveTemporaryVariables()
		{
			// Replaces the dictionary instead of clearing it, so any code still holding the old
			// dictionary keeps seeing its old entries.
			_temporaryVariables = new Dictionary<string, object>();
		}

		#endregion Temporary Card Stuff
		#region Actions

		/// <summary>
		/// The cancel is attributed to this card through GetCardSource, and showOutput and
		/// cancelFutureRelatedDecisions pass straight through.
		/// </summary>
		protected IEnumerator CancelAction(GameAction action, bool showOutput = true, bool cancelFutureRelatedDecisions = true)
		{
			var cancelEnumerator = GameController.CancelAction(action, showOutput, cancelFutureRelatedDecisions, GetCardSource());
            // With Unity coroutines the engine drives the enumerator. Otherwise ExhaustCoroutine
            // runs it to the end right away, and the single null yield keeps this method an
            // iterator for callers.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cancelEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(cancelEnumerator);
                yield return null;
            }
		}

		/// <summary>
		/// Unlike most wrappers here, no CardSource is passed alongside the action; it is handed to
		/// the engine as built.
		/// </summary>
		protected IEnumerator DoAction(GameAction action)
		{
			var doActionEnumerator = GameController.DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(doActionEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(doActionEnumerator);
                yield return null;
            }
		}

		#endregion Actions

		/// <summary>
		/// Base answer is false; subclasses override it to answer this query for a specific action.
		/// </summary>
		public virtual bool CanOrderAffectOutcome(GameAction action)
		{
			return false;
		}

		public virtual bool IsActionConditionForRedirect(GameAction action)
		{
			return false;
		}

		#region Card Playing, Restrictions

		/// <summary>
		/// Returns false as soon as any registered criterion matches the card. When the criteria
		/// list is null or empty, every card passes.
		/// </summary>
		public bool AskIfCardCanBePlayed(Card card)
		{
			if (_otherCardsThatCannotBePlayed != null)
			{
				foreach (var cardCriteria in _otherCardsThatCannotBePlayed)
				{
					if (cardCriteria(card))
					{
						return false;
					}
				}
			}

			return true;
		}

		public virtual bool CanBePlayedInTurnPhase(TurnPhase turnPhase)
		{
			return true;
		}

		public virtual bool CanBePlayedFromLocation()
		{
			return true;
		}

		/// <summary>
		/// Null criteria are ignored. The list must already exist, because Add is called on it
		/// directly.
		/// </summary>
		private void CannotBePlayed(Func<Card, bool> cardCriteria)
		{
			if (cardCriteria != null)
			{
				_otherCardsThatCannotBePlayed.Add(cardCriteria);
			}
		}

		#endregion Card Playing, Restrictions
		#region Special Strings

		public virtual System.Collections.Generic.IEnumerable<string> AskIfContributesSpecialStringToCard(Card card)
		{
			return null;
		}

        /// <summary>
        /// A face-down non-character card exposes no special strings. For the card view every
        /// string passes; for the effects list a string also needs AllowSpecialStringsInEffectsList
        /// and its own ShowInEffectsList. Example: forEffectsList true, forCardView false and
        /// AllowSpecialStringsInEffectsList false give an empty list.
        /// </summary>
        public IEnumerable<SpecialString> GetSpecialStrings(bool forEffectsList, bool forCardView)
        {
            List<SpecialString> specialStrings = new List<SpecialString>();
            if(HasSpecialStrings && !Card.IsFaceDownNonCharacter)
            {
                foreach(var specialString in SpecialStrings)
                {
                    if (forCardView || (forEffectsList && AllowSpecialStringsInEffectsList && specialString.ShowInEffectsList()))
                    {
                        specialStrings.Add(specialString);
                    }
                }
            }
            return specialStrings;
        }

        public virtual IEnumerable<SpecialString> GetSpecialStringsForOtherCard(Card card)
        {
            // Starts from the card-view set, then keeps only strings whose RelatedCards delegate
            // is set and whose result contains the given card. Strings without RelatedCards never
            // match.
            return GetSpecialStrings(false, true).Where(ss => ss.RelatedCards != null && ss.RelatedCards().Contains(card));
        }

        public virtual void AddDependentSpecialStrings()
        {

        }

		#endregion Special Strings
		#region Other Immediate Responses

		public virtual bool AskIfCardIsIndestructible(Card card)
		{
			return false;
		}

		public virtual bool CanOtherCardGoNextToThisCard(Card card)
		{
			return true;
		}

		#endregion Other Immediate Responses
		#region Journal Entries

		/// <summary>
		/// overrideCard records the entry against another card; when it is null the entry goes on
		/// this card. boolValue defaults to null.
		/// </summary>
		public void AddCardPropertyJournalEntry(string key, bool? boolValue = null, Card overrideCard = null)
		{
            Card card = Card;
            if (overrideCard != null)
            {
                card = overrideCard;
            }
            GameController.AddCardPropertyJournalEntry(card, key, boolValue);
		}

		/// <summary>
		/// Stores a card as the value, keyed on this card; unlike the bool overload there is no
		/// override card.
		/// </summary>
		public void AddCardPropertyJournalEntry(string key, Card card)
		{
			GameController.AddCardPropertyJournalEntry(Card, key, card);
		}

		public void AddCardPropertyJournalEntry(string key, TurnTaker tt)
		{
			GameController.AddCardPropertyJournalEntry(Card, key, tt);
		}

        /// <summary>
        /// Writes true only when IsRealAction holds; otherwise nothing is written.
        /// </summary>
        public void SetCardPropertyToTrueIfRealAction(string key, Card overrideCard = null)
        {
            if (IsRealAction())
            {
                AddCardPropertyJournalEntry(key, true, overrideCard);
            }
        }

        /// <summary>
        /// These getters always look keys up on this card. An entry written with overrideCard has
        /// to be read through GameController with that other card.
        /// </summary>
        public bool? GetCardPropertyJournalEntryBoolean(string key)
        {
            return GameController.GetCardPropertyJournalEntryBoolean(Card, key);
        }

        public int? GetCardPropertyJournalEntryInteger(string key)
        {
            return GameController.GetCardPropertyJournalEntryInteger(Card, key);
        }

        public Card GetCardPropertyJournalEntryCard(string key)
        {
            return GameController.GetCardPropertyJournalEntryCard(Card, key);
        }

        public TurnTaker GetCardPropertyJournalEntryTurnTaker(string key)
        {
            return GameController.GetCardPropertyJournalEntryTurnTaker(Card, key);
        }

		#endregion Journal Entries

		/// <summary>
		/// Returns false when otherCard is null; otherwise true only when this card's location is
		/// otherCard's NextToLocation.
		/// </summary>
		public bool IsThisCardNextToCard(Card otherCard)
		{
			return otherCard != null && Card.Location == otherCard.NextToLocation;
		}

		/// <summary>
		/// Only card sources can match; a non-card source, or a card source whose Card is null,
		/// gives false.
		/// </summary>
		public bool IsThisCardNextToCard(DamageSource source)
		{
			return source.IsCard && source.Card != null && Card.Location == source.Card.NextToLocation;
		}

		public virtual IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController)
		{
			return null;
		}

		protected bool AllowActionsFromOtherSide { get; set; }

		/// <summary>
		/// Builds the CardSource passed to the engine for actions from this controller. The flipped
		/// state records which side is acting; AllowActionsFromOtherSide clears it to null.
		/// Associated sources, the limitation, associated triggers, action sources and the optional
		/// status effect are attached. The engine may then swap in a replacement.
		/// </summary>
		public CardSource GetCardSource(StatusEffect statusEffectSource = null)
		{
			bool? isFlipped = _thisCard.IsFlipped;
			if (AllowActionsFromOtherSide)
			{
				isFlipped = null;
			}

			// LastOrDefault picks the most recently added power in use, or null when none is in
			// use.
			Power associatedPower = _powersInUse.LastOrDefault();
            // When a status effect is given and the StatusEffectManager finds a controller for it,
            // no power is linked to the source.
            if(statusEffectSource != null)
            {
                StatusEffectController sec = GameController.StatusEffectManager.FindStatusEffectController(statusEffectSource);
                if(sec != null)
                {
                    associatedPower = null;
                }
            }

            // Captures the identifiers of every character card of every villain turn taker at the
            // moment of the call.
            var villainCardIdentifiers = Game.VillainTurnTakers.SelectMany(tt => tt.CharacterCards.Select(c => c.Identifier)).ToList();

            CardSource source = new CardSource(this, isFlipped, false, AssociatedCardSources, associatedPower, CardSourceLimitation, AssociatedTriggers, null, villainCardIdentifiers, ActionSources, statusEffectSource);

			// A non-null replacement from the engine wins; null keeps the source just built.
			CardSource newSource = GameController.DoesCardSourceGetReplaced(source);
			if (newSource != null)
			{
				return newSource;
			}
			return source;
		}

		#region New Onset Functions

		public virtual IEnumerator ActivateAbility(string abilityKey)
		{
			yield return null;
		}

		public virtual IEnumerator BeforeFlipCardImmediateResponse(FlipCardAction flip)
		{
			yield return null;
		}

		/// <summary>
		/// After flipping to the back, this card's triggers other than out-of-play ones are
		/// removed. After flipping to the front while in play, the inhibitor is removed before the
		/// card triggers are added again.
		/// </summary>
		public virtual IEnumerator AfterFlipCardImmediateResponse()
		{
			if (Card.IsFlipped)
			{
				// The card's out-of-play triggers survive the flip; its other triggers are removed.
				RemoveAllTriggers(includingOutOfPlay: false);
			}
			else
			{
				// A card that flips to its front while not in play gets neither step.
				if (Card.IsInPlay)
				{
					RemoveInhibitor();
					AddCardTriggers();
				}
			}
			yield return null;
		}

		public virtual bool AskIfCardIsVisibleToCardSource(Card card, CardSource cardSource)
		{
			return true;
		}

		public virtual bool AskIfTurnTakerIsVisibleToCardSource(TurnTaker tt, CardSource cardSource)
		{
			return true;
		}

		public virtual bool AskIfActionCanBePerformed(GameAction gameAction)
		{
			return true;
		}

		/// <summary>
		/// responsibleTurnTaker must not be null, because its TurnTaker is read before the engine
		/// call. The moves are attributed to this card through GetCardSource.
		/// </summary>
		public IEnumerator BulkMoveCard(TurnTakerController ttc, IEnumerable<Card> cards, Location destination, bool toBottom, bool performBeforeDestroyActions, TurnTakerController responsibleTurnTaker, bool isDiscard)
        {
			IEnumerator gameControllerEnumerator = GameController.BulkMoveCards(ttc, cards, destination, toBottom, performBeforeDestroyActions, responsibleTurnTaker.TurnTaker, isDiscard, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(gameControllerEnumerator);
            }
            else
            {
                GameController.ExhaustCoroutine(gameControllerEnumerator);
                yield return null;
            }
        }

		public TurnTakerController FindTurnTakerController(TurnTaker tt)
		{
			return GameController.FindTurnTakerController(tt);
		}

		public TurnTakerController FindTurnTakerController(string identifier)
		{
			return GameController.FindTurnTakerController(identifier);
		}

		#endregion New Onset Functions

		#region On Destroy Stuff

		/// <summary>
		/// Both the Before and After keys are created with empty lists, so later code can index
		/// either key without checking.
		/// </summary>
		private void InitializeDestroyActionsDictionary()
		{
			_destroyActions = new Dictionary<BeforeOrAfter, List<Func<GameAction, IEnumerator>>>();
			_destroyActions.Add(BeforeOrAfter.Before, new List<Func<GameAction, IEnumerator>>());
			_destroyActions.Add(BeforeOrAfter.After, new List<Func<GameAction, IEnumerator>>());
		}

        /// <summary>
        /// Same layout as the destroy-action dictionary, but these entries take no GameAction
        /// argument.
        /// </summary>
        private void InitializeLeavesPlayActionsDictionary()
        {
            _leavesPlayActions = new Dictionary<BeforeOrAfter, List<Func<IEnumerator>>>();
            _leavesPlayActions.Add(BeforeOrAfter.Before, new List<Func<IEnumerator>>());
            _leavesPlayActions.Add(BeforeOrAfter.After, new List<Func<IEnumerator>>());
        }

		public virtual bool ShouldBeDestroyedNow()
		{
			return false;
		}

		public CardController DoesAnyCardControllerMakeAnotherCardIndestructible(Card card)
		{
			return GameController.DoesAnyCardControllerMakeAnotherCardIndestructible(card);
		}

		#endregion On Destroy Stuff

		#region Power Stuff

		protected void AddAsPowerContributor()
		{
			GameController.AddCardControllerToList(CardControllerListType.AddsPowers, this);
		}

		protected void RemoveAsPowerContributor()
		{
			GameController.RemoveCardControllerFromList(CardControllerListType.AddsPowers, this);
		}

		#endregion Power Stuff

		#region Restriction Helpers

		protected void AddInhibitorException(Func<GameAction, bool> permittedActions)
		{
			GameController.AddInhibitorException(this, permittedActions);
		}

		protected void AddPlayCardInhibitorException()
		{
			// Exempts four kinds of action from this controller's inhibitor: playing the card, the
			// card entering play, a target entering play and a completed card play.
			AddInhibitorException(ga => ga is PlayCardAction || ga is CardEntersPlayAction || ga is TargetEntersPlayAction || ga is CompletedCardPlayAction);
		}

		protected void RemoveInhibitorException()
		{
			GameController.RemoveInhibitorException(this);
		}

		protected void RemoveInhibitor()
		{
			GameController.RemoveInhibitor(this);
		}

		#endregion Card is in play helpers
		#region Power in use handling

		/// <summary>
		/// Note: Always call your parent's PreparetToUsePower method FIRST after you ask your conditions.
		/// </summary>
		public virtual void PrepareToUsePower(Power power)
		{
			// The power is recorded first, so GetCardSource calls made by the override's later
			// steps attach this power.
			AddPowerInUse(power);
		}

		/// <summary>
		/// Note: Always call your parent's FinishUsingPower method LAST.
		/// </summary>
		public virtual void FinishUsingPower(Power power)
		{
			// The power is removed last, so it stays attached to every card source built while the
			// override finishes.
			RemovePowerInUse(power);
		}

		protected void AddPowerInUse(Power power)
		{
			_powersInUse.Add(power);
		}

		protected void RemovePowerInUse(Power power)
		{
			// List.Remove drops only the first matching entry, so a power added twice needs two
			// removals.
			_powersInUse.Remove(power);
		}

		#endregion Power in use handling
        #region Replacing cards

		public virtual Card AskIfCardIsReplaced(Card card, CardSource cardSource)
		{
			return null;
		}

		public virtual CardSource AskIfCardSourceIsReplaced(CardSource cardSource)
		{
			return null;
		}

		public virtual TurnTakerController AskIfTurnTakerControllerIsReplaced(TurnTakerController ttc, CardSource cardSource)
		{
			return null;
		}

		#endregion Replacing cards
		#region List

		public void AddThisCardControllerToList(CardControllerListType list)
		{
			GameController.AddCardControllerToList(list, this);
		}

		public void RemoveThisCardControllerFromList(CardControllerListType list)
		{
			GameController.RemoveCardControllerFromList(list, this);
		}

        public void AddAssociatedCardSource(CardSource cardSource)
        {
            // Duplicates are skipped, so each card source appears at most once when added through
            // this method.
            if(!AssociatedCardSources.Contains(cardSource))
            {
                _associatedCardSources.Add(cardSource);
            }
        }

		/// <summary>
		/// Each action appears at most once; removal below is likewise a no-op when the action is
		/// absent.
		/// </summary>
		public void AddActionSource(GameAction gameAction)
		{
			if (!ActionSources.Contains(gameAction))
			{
				_actionSources.Add(gameAction);
			}
		}

		public void RemoveActionSource(GameAction gameAction)
		{
			if (ActionSources.Contains(gameAction))
			{
				_actionSources.Remove(gameAction);
			}
		}

        public void AddAssociatedTrigger(ITrigger trigger)
        {
            if(!this.AssociatedTriggers.Contains(trigger))
            {
                this.AssociatedTriggers.Add(trigger);
            }
        }

		public void AddAssociatedCardSources(IEnumerable<CardSource> cardSources)
		{
			cardSources.ForEach(cs => AddAssociatedCardSource(cs));
		}

		/// <summary>
		/// The first limitation set for a given source wins. Later calls with the same source are
		/// ignored until RemoveCardSourceLimitation clears it.
		/// </summary>
		public void SetCardSourceLimitation(object source, CardSource.Limitation limitation)
		{
			if (!_cardSourceLimitations.Keys.Contains(source))
			{
				_cardSourceLimitations.Add(source, limitation);
			}
		}

		public void RemoveCardSourceLimitation(object source)
		{
			if (_cardSourceLimitations.ContainsKey(source))
			{
				_cardSourceLimitations.Remove(source);
			}
		}

		public void RemoveCardSourceLimitation(CardSource.Limitation limitation)
		{
			// Removes every source whose limitation equals the given value. The matches are copied
			// with ToList before removal, so the dictionary is not changed while it is being
			// enumerated.
			_cardSourceLimitations.Where(kv => kv.Value == limitation).ToList().ForEach(kv => _cardSourceLimitations.Remove(kv.Key));
		}

		public void RemoveAllCardSourceLimitations()
		{
			// Replaces the dictionary rather than clearing it, as RemoveTemporaryVariables does.
			_cardSourceLimitations = new Dictionary<object, CardSource.Limitation>();
		}

		public void RemoveAssociatedCardSource(CardSource cardSource)
		{
			if (AssociatedCardSources.Contains(cardSource))
			{
				_associatedCardSources.Remove(cardSource);
			}
		}

        /// <summary>
        /// Replaces the whole list with a copy of the input. Unlike AddAssociatedCardSource,
        /// duplicates in the input are kept.
        /// </summary>
        protected void ReplaceAssociatedCardSources(IEnumerable<CardSource> newAssociatedCardSources)
        {
            _associatedCardSources = newAssociatedCardSources.ToList();
        }

        public void RemoveAssociatedTrigger(ITrigger trigger)
        {
            if (this.AssociatedTriggers.Contains(trigger))
            {
                this.AssociatedTriggers.Remove(trigger);
            }
        }

		public void RemoveAssociatedCardSources(IEnumerable<CardSource> cardSources)
		{
			cardSources.ForEach(cs => RemoveAssociatedCardSource(cs));
		}

		#endregion List
		#region Temporarily Changing the Game

		/// <summary>
		/// Base answer is null, like the other replacement hooks here.
		/// </summary>
		public virtual TurnPhase AskIfTurnPhaseShouldBeChanged(TurnPhase fromPhase, TurnPhase toPhase)
		{
			return null;
		}

		/// <summary>
		/// Base answer is Phase.End for every turn taker.
		/// </summary>
		public virtual Phase AskForLastPhase(TurnTaker tt)
		{
			return Phase.End;
		}

		public virtual TurnTaker AskIfTurnTakerOrderShouldBeChanged(TurnTaker fromTurnTaker, TurnTaker toTurnTaker)
		{
			return null;
		}

		/// <summary>
		/// True when some turn taker controller has this identifier and its turn taker is neither
		/// incapacitated nor out of the game.
		/// </summary>
		public bool IsTurnTakerActiveInThisGame(string identifier)
		{
            return GameController.TurnTakerControllers.Any(ttc => (ttc.TurnTaker.Identifier == identifier) && !ttc.TurnTaker.IsIncapacitatedOrOutOfGame);
		}

		public bool IsHeroActiveInThisGame(string identifier)
		{
			// Matches active hero character cards by Identifier or SharedIdentifier. The result is
			// true when at least one such card exists anywhere in the game.
			List<Card> characterCardsInOutOfPlay = GameController.FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsActive && (c.Identifier == identifier || c.SharedIdentifier == identifier)).ToList();
			Card characterCard = null;
			if (characterCardsInOutOfPlay != null)
			{
				characterCard = characterCardsInOutOfPlay.FirstOrDefault();
			}
			return characterCard != null;
		}

		#endregion Temporarily Changing the Game
		#region Getting User Input

		public IEnumerator FindCharacterCard(TurnTaker tt, SelectionType selectionType, List<Card> storedResults, bool activeOnly = true, Func<Card, bool> additionalCriteria = null, IEnumerable<DealDamageAction> damageInfo = null)
		{
			// The decision goes to the decision maker of tt's controller, so tt must have a
			// controller.
			IEnumerator coroutine = GameController.FindCharacterCard(FindTurnTakerController(tt).FindDecisionMaker(), tt, selectionType, storedResults, activeOnly, additionalCriteria, damageInfo, GetCardSource());
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

		public IEnumerator FindCharacterCardToTakeDamage(TurnTaker tt, List<Card> storedResults, Card damageSource, int amount, DamageType damageType)
		{
			// This DealDamageAction has no target. It is built only to be passed as damageInfo to
			// the selection and is not performed here.
			var damageInfo = new DealDamageAction(GetCardSource(), new DamageSource(GameController, damageSource), null, amount, damageType);
			IEnumerator coroutine = GameController.FindCharacterCard(FindTurnTakerController(tt).FindDecisionMaker(), tt, SelectionType.SelectTarget, storedResults, activeOnly: true, cardSource: GetCardSource(), damageInfo: new DealDamageAction[] { damageInfo });
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

		protected bool IsInfected(TurnTaker tt)
		{
            // True if any character card of tt is infected; false for a turn taker with no
            // character cards.
            return tt.CharacterCards.Any(c => c.IsInfected);
		}

		public virtual bool? AskIfActivatesEffect(TurnTakerController turnTakerController, string effectKey)
		{
			return null;
		}

		protected bool CanActivateEffect(TurnTakerController turnTakerController, string effectKey)
		{
			return GameController.CanActivateEffect(turnTakerController, effectKey);
		}

		/// <summary>
		/// Base answer is true for every action type T, turn taker and preventer.
		/// </summary>
		public virtual bool AskIfCardMayPreventAction<T>(TurnTakerController ttc, CardController preventer) where T : GameAction
		{
			return true;
		}

        public virtual bool? AskIfIsVillain(Card card, CardSource cardSource)
        {
            return null;
        }

        public virtual bool? AskIfIsVillain(TurnTaker tt, CardSource cardSource)
        {
            return null;
        }

        #endregion Getting User Input
        #region Utility Properties

        public IEnumerable<Card> AllCards
		{
			get
			{
				return GameController.GetAllCards();
			}
		}

		public bool DoAllNonFlippedHeroesHaveCardsInHand
		{
			get
			{
				// Incapacitated or out-of-game heroes are skipped. If no heroes remain, All
				// returns true.
				return GameController.AllHeroes.Where(hero => !hero.IsIncapacitatedOrOutOfGame).All(hero => hero.Hand.Cards.Count() > 0);
			}
		}

		public bool IsGameAdvanced
		{
			get
			{
				return GameController.Game.IsAdvanced;
			}
		}

		public bool IsGameChallenge
		{
			get
			{
				return GameController.Game.IsChallenge;
			}
		}

		public virtual bool DoesHaveActivePlayMethod
		{
			get
			{
				// Reflection check: true when the public Play method found on the runtime type was
				// declared by a subclass rather than by CardController itself.
				return this.GetType().GetMethod("Play").DeclaringType != typeof(CardController);
			}
		}

		#endregion Utility Properties
		#region Risky Asks

		#region YesNoDecisions

		public IEnumerator MakeYesNoDecision(HeroTurnTakerController hero, SelectionType type, bool requireUnanimous = false, GameAction action = null, List<YesNoDecision> storedResults = null, IEnumerable<Card> associatedCards = null)
		{
			// The decision is stored before it is made, so callers can read its Answer after the
			// coroutine finishes.
			YesNoDecision decision = new YesNoDecision(GameController, hero, type, requireUnanimous, action, associatedCards, GetCardSource());
			if (storedResults != null)
			{
				storedResults.Add(decision);
			}
			IEnumerator yesNoE = GameController.MakeDecisionAction(decision);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(yesNoE);
            }
            else
            {
                GameController.ExhaustCoroutine(yesNoE);
                yield return null;
            }
		}

		public IEnumerator MakeYesNoAmountDecision(HeroTurnTakerController hero, SelectionType type, int amount, bool upTo = false, bool requireUnanimous = false, List<YesNoDecision> storedResults = null, GameAction gameAction = null, IEnumerable<Card> associatedCards = null)
		{
			// amount is wrapped as a nullable int for the decision; upTo, requireUnanimous and the
			// associated cards pass through.
			YesNoAmountDecision decision = new YesNoAmountDecision(GameController, hero, type, new int? (amount), upTo, requireUnanimous, gameAction, associatedCards, GetCardSource());
			if (storedResults != null)
			{
				storedResults.Add(decision);
			}
			IEnumerator yesNoE = GameController.MakeDecisionAction(decision);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(yesNoE);
            }
            else
            {
                GameController.ExhaustCoroutine(yesNoE);
                yield return null;
            }
		}

		/// <summary>
		/// storedResults must not be null. In MultiPlayer mode one decision with no hero and
		/// requireUnanimous true is made, and heroCriteria is unused. Otherwise each matching hero
		/// decides separately.
		/// </summary>
		protected IEnumerator MakeUnanimousDecision(Func<HeroTurnTakerController, bool> heroCriteria, SelectionType type, int? numberOfCards = null, bool upTo = false, List<bool> storedResults = null, IEnumerable<Card> associatedCards = null)
		{
            if (GameController.PlayerMode == PlayerMode.MultiPlayer)
            {
                List<YesNoDecision> storedResultsYesNo = new List<YesNoDecision>();
                IEnumerator yesNoE;
                // Without numberOfCards a plain yes/no decision is made; with it, an amount
                // decision carrying that count and upTo.
                if (!numberOfCards.HasValue)
                {
                    yesNoE = MakeYesNoDecision(null, type, true, null, storedResultsYesNo, associatedCards);
                }
                else
                {
                    yesNoE = MakeYesNoAmountDecision(null, type, numberOfCards.Value, upTo, true, storedResultsYesNo, null, associatedCards);
                }
                if(UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(yesNoE);
                }
                else
                {
                    GameController.ExhaustCoroutine(yesNoE);
                    yield return null;
                }
                // An answer is added only if the decision recorded one, so storedResults may stay
                // empty in this branch.
                if (storedResultsYesNo.Count() > 0)
                {
                    if (storedResultsYesNo.First().Answer.HasValue)
                    {
                        storedResults.Add(storedResultsYesNo.First().Answer.Value);
                    }
                }
            }
            else
            {
                List<YesNoDecision> storedResultsYesNo = new List<YesNoDecision>();
                IEnumerator yesNoE = MakeYesNoDecision_ManyPlayers(heroCriteria, type, numberOfCards, upTo, storedResultsYesNo, associatedCards);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(yesNoE);
                }
                else
                {
                    GameController.ExhaustCoroutine(yesNoE);
                    yield return null;
                }
                // True only if every hero said yes. Example: answers yes, yes, no store false;
                // with zero matching heroes All is true, so true is stored.
                if (storedResultsYesNo.All(d => DidPlayerAnswerYes(d)))
                {
                    storedResults.Add(true);
                }
                else
                {
                    storedResults.Add(false);
                }
            }
		}

		/// <summary>
		/// The engine builds the decision itself and receives storedResults directly, along with
		/// this card's source.
		/// </summary>
		public IEnumerator MakeYesNoCardDecision(HeroTurnTakerController hero, SelectionType type, Card card, GameAction action = null, List<YesNoCardDecision> storedResults = null, IEnumerable<Card> associatedCards = null)
		{
			IEnumerator coroutine = GameController.MakeYesNoCardDecision(hero, type, card, action, storedResults, associatedCards, GetCardSource());
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

		public IEnumerator MakeYesNoDecision_ManyPlayers(Func<HeroTurnTakerController, bool> heroCriteria, SelectionType type, int? numberOfCards, bool upTo, List<YesNoDecision> storedResults = null, IEnumerable<Card> associatedCards = null)
		{
			// Each matching hero gets its own YesNoAmountDecision without requireUnanimous, and
			// numberOfCards may be null. GetCardSource runs inside the factory, so each decision
			// gets a source built when it is created.
			Func<HeroTurnTakerController, YesNoDecision> makeDecision = (HeroTurnTakerController hero) => new YesNoAmountDecision(GameController, hero, type, numberOfCards, upTo, false, null, associatedCards, GetCardSource());
			var yesNoE = GameController.YesNoDoAction_ManyPlayers(heroCriteria, makeDecision, null, null, storedResults);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(yesNoE);
			}
			else
			{
				GameController.ExhaustCoroutine(yesNoE);
				yield return null;
			}
			// This extra null yield means the method yields twice when Unity coroutines are not
			// used.
			yield return null;
		}

		#endregion YesNoDecisions

		#endregion Risky Asks
	}
}
