/*
 * At the end of its owner's turn, finds the hero target with the lowest HP and has that target's
 * owner discard a card, dealing the target H melee damage if nothing ends up discarded. The
 * constructor shows that lowest-HP target in the card's display text, and AddTriggers wires the
 * end-of-turn trigger to DiscardOrDamageResponse. Each engine step either runs as a Unity
 * coroutine or is exhausted synchronously, depending on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class EnforcersCardController : CardController
    {
        public EnforcersCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			//Display Hero Target with Lowest HP
			SpecialStringMaker.ShowHeroTargetWithLowestHP();
		}

        public override void AddTriggers()
        {
			//At the end of this turn, the player whose hero target has the lowest HP discards 1 card.
			//If they discard nothing, this card deals that target H melee damage.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker,
				DiscardOrDamageResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
		}

		private IEnumerator DiscardOrDamageResponse(PhaseChangeAction phaseChange)
		{
			List<Card> storedResults = new List<Card>();
			// The search returns its card through storedResults because a coroutine cannot return
			// a value, and the count of 1 means the list holds at most one card.
			IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsHero, storedResults);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// With no hero target in play, the list is empty and the response does nothing.
			if(storedResults.Count() > 0)
			{
				Card lowest = storedResults.First();
				// The discard is asked of the card's owner, and the IsHero check below skips any
				// target whose owner is not a hero turn taker.
				TurnTaker tt = lowest.Owner;
				if(tt.IsHero)
                {
					if (tt.ToHero().HasCardsInHand)
					{
						// DidDiscardCards reads these recorded actions afterwards, so any outcome
						// in which no card ends up discarded leads to the damage.
						List<DiscardCardAction> storedDiscard = new List<DiscardCardAction>();
						//Discard 1 card
						coroutine = SelectAndDiscardCard(GameController.FindHeroTurnTakerController(tt.ToHero()), true, storedResults: storedDiscard);
						if (UseUnityCoroutines)
						{
							yield return GameController.StartCoroutine(coroutine);
						}
						else
						{
							GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						//If they didn't discard anything...
						if (!DidDiscardCards(storedDiscard))
						{
							//Deal damage
							coroutine = DealDamage(Card, lowest, H, DamageType.Melee);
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
					}
					else
                    {
						//Message
						IEnumerator messageCoroutine = SendMessage(tt.Name + " has no cards in their hand to discard.", Priority.High);
						//Deal damage
						coroutine = DealDamage(Card, lowest, H, DamageType.Melee);
						// With an empty hand there is nothing to choose, so the message is sent
						// first and then damage is dealt unconditionally.
						if (UseUnityCoroutines)
						{
							yield return GameController.StartCoroutine(messageCoroutine);
							yield return GameController.StartCoroutine(coroutine);
						}
						else
						{
							GameController.ExhaustCoroutine(messageCoroutine);
							GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
				}
			}

			yield break;
		}
	}
}
