/*
 * Holds the behavior shared by cards that help the heroes: hero sources can't damage them, and at
 * the end of their own turn they rearrange the top of a deck and then strike. Subclasses pick the
 * deck through DeckToManipulate. Villain has the player choose an active villain, Environment uses
 * the environment deck, and any other value skips the deck step. The strike comes from the villain
 * character card with the highest HP, against this card or a hero character at the lowest HP.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
	public abstract class GoodGuyCardController : CardController
	{
		/// <summary>
		/// Read when the end-of-turn response fires, not when the triggers are added; if never set
		/// it keeps the enum's default value.
		/// </summary>
		protected DeckDefinition.DeckKind DeckToManipulate;

		public GoodGuyCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// These show the two sides of the end-of-turn strike: its source and the lowest-HP
			// hero character.
			this.SpecialStringMaker.ShowVillainCharacterCardWithHighestHP(1, 1);
			this.SpecialStringMaker.ShowHeroCharacterCardWithLowestHP(1, 1);
		}

		public override void AddTriggers()
		{
			// Only damage to this card itself from a hero source is prevented.
			this.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target == this.Card && dd.DamageSource.IsHero);
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction pca) => this.ManipulateDeckAndTakeDamage(pca), new TriggerType[]
			{
				TriggerType.MoveCard,
				TriggerType.DealDamage
			}, null);
		}

		private IEnumerator ManipulateDeckAndTakeDamage(PhaseChangeAction action)
		{
			TurnTakerController whoseDeck = null;
			
			// Find the active villain player
			if (this.DeckToManipulate == DeckDefinition.DeckKind.Villain)
			{
				List<TurnTakerController> storedResults = new List<TurnTakerController>();
				// Only villain turn takers that are not incapacitated or out of game are offered.
				IEnumerator coroutine = this.FindVillainTurnTakerController(this.DecisionMaker, SelectionType.RevealCardsFromDeck, storedResults, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// Null when nothing was selected, which skips the reveal below.
				whoseDeck = this.GetSelectedTurnTakerController(storedResults);
			}
			// Or the environment
			else if (this.DeckToManipulate == DeckDefinition.DeckKind.Environment)
			{
				whoseDeck = this.FindEnvironment();
			}
			
			// Reveal the top 2 cards of their deck. Put one on the top of their deck and one on the bottom of their deck.
			if (whoseDeck != null)
			{
				// The decision maker puts one of the two revealed cards on top and the other on
				// the bottom.
				IEnumerator coroutine = RevealTwoCardsFromTopOfDeck_PutOnTopAndOnBottom(this.DecisionMaker, whoseDeck.TurnTaker.Deck);
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				List<Location> revealedLocations = new List<Location>();
				revealedLocations.Add(whoseDeck.TurnTaker.Revealed);
                // Sends any card left in the turn taker's revealed zone back to that same deck
                // after the reveal step.
                IEnumerator cleanupCoroutine = this.CleanupCardsAtLocations(revealedLocations, whoseDeck.TurnTaker.Deck, false, true, false, false, false, true);
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(cleanupCoroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(cleanupCoroutine);
					yield return null;
				}
			}

            // Example: hero characters at 12, 8 and 8 HP give lowestHP 8, and both 8-HP heroes
            // become valid targets below.
            int lowestHP = (from c in base.GameController.FindTargetsInPlay((Card c) => true)
                   where c.IsHeroCharacterCard && c.HitPoints != null
                   select c.HitPoints.Value).Min();

            // A deferred query, so it runs again on each Contains call in the target filter,
            // always against the lowestHP value fixed above.
            var lowestHPHeroes = from c in base.GameController.FindTargetsInPlay((Card c) => true)
                                 where (c.IsHeroCharacterCard && c.HitPoints != null && c.HitPoints.Value == lowestHP)
                                 select c;

            List<Card> storedHighest = new List<Card>();
            // The damage source is the villain character card with the highest HP.
            IEnumerator coroutine4 = this.FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillainCharacterCard, storedHighest);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine4);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine4);
                yield return null;
            }

            Card highestHPOtherNonhero = storedHighest.FirstOrDefault();
            // If no villain character target is found, no damage is dealt.
            if (highestHPOtherNonhero != null)
            {
                // The player picks one target, either this card or a lowest-HP hero character, for
                // H melee damage.
                coroutine4 = this.SelectTargetAndDealDamage(highestHPOtherNonhero, H, DamageType.Melee, false, false, (Card c) => c == this.Card || lowestHPHeroes.Contains(c));
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine4);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine4);
                    yield return null;
                }
            }
        }
	}
}
