/*
 * A character card whose power adds a status effect that lasts until the start of its owner's next
 * turn. Whenever a construct is destroyed while the effect lasts, the hero may send that construct
 * to their deck, then shuffle and either draw or play a card. The effect names its response method
 * by string, and the response gets the destroy action, a hero and the effect. The response only
 * redirects the card and queues ShuffleAndDrawOrPlayResponse to run after the destruction. The
 * incapacitated abilities are picked by index.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class PrimeWardensCaptainCosmicCharacterCardController : HeroCharacterCardController
	{
		//=============================================================================
		//		CONSTRUCTOR
		//=============================================================================
		#region Constructor
		public PrimeWardensCaptainCosmicCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		#endregion Constructor

		//=============================================================================
		//		METHODS VIRTUAL
		//=============================================================================
		#region VirtualMethods
		public override IEnumerator UsePower(int index = 0)
		{
			//"Whenever a Construct is destroyed, {CaptainCosmic} may shuffle it into their deck and either draw a card or play a card."

			HeroTurnTaker ttaker = null;

			string heroName;
			// When this turn taker is not a hero, ttaker stays null and the effect text names the
			// card's title instead of a turn taker name.
			if (TurnTaker.IsHero)
			{
				ttaker = HeroTurnTaker;
				heroName = TurnTaker.Name;
			}
			else
			{
				heroName = Card.Title;
			}

			//"Whenever a Construct is destroyed, {CaptainCosmic} may shuffle it into their deck and either draw a card or play a card."
			WhenCardIsDestroyedStatusEffect statusEffect = new WhenCardIsDestroyedStatusEffect(CardWithoutReplacements, "WhenCardIsDestroyedShuffleItIntoYourDeckAndEitherDrawACardOrPlayACardResponse", "Whenever a construct is destroyed, " + heroName + " may shuffle it into their deck and either draw or play a card.", new TriggerType[] { TriggerType.ShuffleDeck, TriggerType.DrawCard, TriggerType.PlayCard }, ttaker, Card);
			// Only destroyed cards with the construct keyword match the effect.
			statusEffect.CardDestroyedCriteria.HasAnyOfTheseKeywords = new List<string> { "construct" };
			// The effect expires at the start of the owner's next turn.
			statusEffect.UntilStartOfNextTurn(TurnTaker);
			statusEffect.Priority = StatusEffectPriority.High;
			// With stacking off, using the power again does not pile up further copies of this
			// effect.
			statusEffect.CanEffectStack = false;
			// The effect applies only to destructions whose destination can still be redirected.
			// The response checks the same thing again.
			statusEffect.PostDestroyDestinationMustBeChangeable = true;
			
			IEnumerator coroutine = AddStatusEffect(statusEffect);

			//"Whenever a Construct is destroyed, {CaptainCosmic} may shuffle it into their deck and either draw a card or play a card."
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			yield break;
		}
		
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Indexes 0 to 2 map to the three incapacitated abilities, and any other index does
			// nothing.
			switch (index)
			{
				case 0:
				{
					//One hero may draw a card.
					IEnumerator coroutine = SelectHeroToDrawCard(DecisionMaker);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
					break;
				}
				case 1:
				{
					//One target regains 2 HP.
					IEnumerator coroutine = SelectAndGainHP(DecisionMaker, 2);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
					break;
				}
				case 2:
				{
					// storedResults records the discard, so the next step can tell whether a card
					// was discarded and which hero did it.
					List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
					//One hero may discard a card. If they do, they may draw 3 cards.
					IEnumerator coroutine = SelectHeroToDiscardCard(HeroTurnTakerController, selectionType: SelectionType.DiscardCard, storedResultsDiscard: storedResults);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
					// If a discard happened, that same hero is offered 3 draws. If a hero was
					// chosen but discarded nothing, a message explains why no draw follows.
					if (DidDiscardCards(storedResults))
					{
						coroutine = DrawCards(storedResults.First().HeroTurnTakerController, 3, true);
						
					}
					else if(storedResults.FirstOrDefault() != null)
					{
						coroutine = SendMessage(storedResults.First().HeroTurnTakerController.Name + " did not discard a card, so they may not draw 3 cards.");
					}
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
					break;
				}
			}

			yield break;
		}
		#endregion VirtualMethods

		//=============================================================================
		//		METHODS
		//=============================================================================
		#region Methods
		[Obfuscation(Exclude = true)]
		public IEnumerator WhenCardIsDestroyedShuffleItIntoYourDeckAndEitherDrawACardOrPlayACardResponse(DestroyCardAction destroy, HeroTurnTaker hero, StatusEffect effect)
		{
			// Nothing happens if there is no hero or if the destroyed card's destination can no
			// longer be changed. Otherwise the hero is asked yes or no about shuffling this
			// particular card into their deck.
			if (hero != null && destroy.PostDestroyDestinationCanBeChanged)
			{
				List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
				HeroTurnTakerController actualHero = FindHeroTurnTakerController(hero);
				IEnumerator coroutine = MakeYesNoCardDecision(actualHero, SelectionType.ShuffleCardIntoDeck, destroy.CardToDestroy.Card, storedResults: storedResults);

				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
				}

				// Only a completed decision that has an answer counts, so a skipped choice leaves
				// the card's destination as it was.
				YesNoCardDecision decision = storedResults.Where(d => d.Completed && d.Answer != null).FirstOrDefault();
				if (decision != null)
				{
					if (decision.Answer == true)
					{
						// A yes sends the destroyed card to the hero's deck, with the decision
						// recorded as its source. It also queues the shuffle-and-draw-or-play step
						// to run after the destruction, so the card is already in the deck when it
						// is shuffled.
						destroy.SetPostDestroyDestination(hero.Deck, false, storedResults.CastEnumerable<YesNoCardDecision, IDecision>() );
						destroy.AddAfterDestroyedAction(() => this.ShuffleAndDrawOrPlayResponse(hero), this);
					}
				}
			}
			yield break;
		}

		private IEnumerator ShuffleAndDrawOrPlayResponse(HeroTurnTaker hero)
		{
			HeroTurnTakerController decisionMaker = FindHeroTurnTakerController(hero);
			// The deck is shuffled first, so the returned construct is mixed in before the hero
			// chooses between drawing and playing.
			IEnumerator coroutine = this.GameController.ShuffleCards(hero.Deck, null);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			coroutine = DrawACardOrPlayACard(decisionMaker, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
		#endregion Methods
	}
}
